/*
 * Main application settings that travel through the settings XML: culture name, theme, grid
 * multiplier, save-document choice and device-group text. Initialize supplies the defaults and
 * runs from the constructor and again before deserialization. The starting culture is taken from
 * an installer language value in the current user's registry hive, checked first under the
 * full-version key and then under the Major.Minor key.
 */
using System;
using System.Runtime.Serialization;
using System.Windows;
using Microsoft.Win32;
using System.Reflection;
using SafePLCBase.Core.Utilities;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class MainSettings
    {
        [DataMember]
        private String _currentCulture;

        [DataMember]
        private String _currentTheme;

        [DataMember]
        private double _currentGridMult;

        [DataMember]
        private SaveDocumentSetting _saveDocumentSetting;

        [DataMember]
        private String _deviceGroupSetting;

        public MainSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            System.Version ver = System.Reflection.Assembly.GetEntryAssembly().GetName().Version;
            // For an entry-assembly version a.b.c.d, this key ends in "SafePLC2 a.b.c.d" and the
            // next one in "SafePLC2 a.b". Registry.GetValue returns null for a missing key and the
            // "" default for a missing value.
            object currentCultureCurrentVersion = Registry.GetValue("HKEY_CURRENT_USER\\Software\\" + AppInfo.BrandingNameOrDefault + "\\SafePLC2 " + ver.ToString(), "Installer Language", "");
            object currentCulturePreviousVersion = Registry.GetValue("HKEY_CURRENT_USER\\Software\\" + AppInfo.BrandingNameOrDefault + "\\SafePLC2 " + ver.Major.ToString() + "." + ver.Minor.ToString(), "Installer Language", "");

            // A string "1031" under the full-version key wins. Otherwise the Major.Minor key is
            // tried. Missing, empty or non-string values end in "(Default)".
            if (!String.IsNullOrEmpty(currentCultureCurrentVersion as String) && (String)currentCultureCurrentVersion == "1031")
            {
                _currentCulture = "de-DE";
            }
            else if (!String.IsNullOrEmpty(currentCulturePreviousVersion as String) && (String)currentCulturePreviousVersion == "1031")
            {
                _currentCulture = "de-DE";
            }
            else
            {
                _currentCulture = "(Default)";
            }

            _currentTheme = "";
            _currentGridMult = 1.0;
            _saveDocumentSetting = SaveDocumentSetting.Default;
            _deviceGroupSetting  = "";
        }
        
        /// <summary>
        /// The serializer does not call the constructor, so this hook sets the defaults, including
        /// a fresh registry read, before stored members overwrite them.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public String CurrentCulture
        {
            get { return _currentCulture;  }
            set { _currentCulture = value; }
        }

        public String CurrentTheme
        {
            get { return _currentTheme;  }
            set { _currentTheme = value; }
        }

        public double CurrentGridMult
        {
            get { return _currentGridMult;  }
            set { _currentGridMult = value; }
        }

        public SaveDocumentSetting SaveDocumentSetting
        {
            get { return _saveDocumentSetting;  }
            set { _saveDocumentSetting = value; }
        }

        public String DeviceGroupSetting
        {
            get { return _deviceGroupSetting;  }
            set { _deviceGroupSetting = value; }
        }

        /// <summary>
        /// Static members are not data members, so they are never written to or read from the
        /// settings file, and one value is shared process-wide.
        /// </summary>
        public static String DefaultTheme = "Office2010Black";
        public const String DefaultCulture = "en-US";
        public static bool BrandingKey = true;
    }
}
