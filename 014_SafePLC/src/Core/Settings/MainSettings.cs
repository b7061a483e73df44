/*
 * Serialized main settings (culture, theme, grid multiplier, save-document choice, device-group
 * text) plus static switches and strings that stay outside the settings file. Initialize supplies
 * every serialized default. It runs from the constructor and again before deserialization, so any
 * member absent from the XML keeps its default. The culture default comes from an installer
 * language value in the registry.
 */
using System;
using SafePLCBase.Core.Utilities;
using System.Runtime.Serialization;
using System.Windows;
using System.Resources;
using System.Reflection;
using System.Security;
using Microsoft.Win32;

namespace SafePLC.Core.Settings
{
    [DataContract(IsReference=false)]
    public class MainSettings
    {
        
        /// <summary>
        /// The field names below become XML element names, so renaming one makes existing files
        /// lose that value, which then stays at its Initialize default.
        /// </summary>
        [DataMember]
        private string _currentCulture;
        [DataMember]
        private string _currentTheme;
        [DataMember]
        private double _currentGridMult;
        [DataMember]
        private SaveDocumentSetting _saveDocumentSetting;
        [DataMember]
        private string _deviceGroupSetting;

        /// <summary>
        /// A const is copied into callers in other assemblies when they compile, so a change
        /// reaches them only after they are rebuilt.
        /// </summary>
        public const string DefaultCulture = "en-US";
        /// <summary>
        /// Not readonly, so any code can replace it at run time; _currentTheme still starts as ""
        /// rather than this value.
        /// </summary>
        public static string DefaultTheme = "Office2010Black";
        

        public MainSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            Version v = Assembly.GetEntryAssembly().GetName().Version;
            // For version a.b.c.d, this key ends in "SafePLC2 a.b.c.d" and the next in "SafePLC2
            // a.b", so a value under either name is found. A missing key gives null, a missing
            // value gives the "" default, and a non-string value becomes null through the as-cast.
            // All three cases fall through to "(Default)".
            string registryLanguageSetting = (Registry.GetValue("HKEY_CURRENT_USER\\Software\\" + AppInfo.BrandingNameOrDefault + "\\SafePLC2 " + v.ToString(), "Installer Language", "")) as string;
            string registryLanguageSetting2 = (Registry.GetValue("HKEY_CURRENT_USER\\Software\\" + AppInfo.BrandingNameOrDefault + "\\SafePLC2 " + v.Major.ToString() + "." + v.Minor.ToString(), "Installer Language", "")) as string;

            // Test if registry key contains a string AND if that string is "1031" (German)
            // IF YES: Set Culture to German (using string "de-DE")
            if (!string.IsNullOrEmpty(registryLanguageSetting) && registryLanguageSetting == "1031")
            {
                _currentCulture = "de-DE";
            }
            else if (!string.IsNullOrEmpty(registryLanguageSetting2) && registryLanguageSetting2 == "1031")
            {
                _currentCulture = "de-DE";
            }
            else
            {
                _currentCulture = "(Default)";
            }

            _currentTheme = "";
            _currentGridMult = 1;
            _saveDocumentSetting = SaveDocumentSetting.None;
            _deviceGroupSetting = "";
        }

        /// <summary>
        /// Deserialization skips the constructor. Without this call, members missing from the XML
        /// would stay null or 0 instead of taking the defaults and the registry-based culture.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public string CurrentCulture
        {
            get { return _currentCulture; }
            set { _currentCulture = value; }
        }

        public string CurrentTheme
        {
            get { return _currentTheme; }
            set { _currentTheme = value; }
        }

        public double CurrentGridMult
        {
            get { return _currentGridMult; }
            set { _currentGridMult = value; }
        }

        public SaveDocumentSetting SaveDocumentSetting
        {
            get { return _saveDocumentSetting; }
            set { _saveDocumentSetting = value; }
        }

        public string DeviceGroupSetting
        {
            get { return _deviceGroupSetting; }
            set { _deviceGroupSetting = value; }
        }

        /// <summary>
        /// These fields belong to the type rather than to an instance, so they are not serialized,
        /// and every reader in the process shares one value.
        /// </summary>
        public static bool BrandingKey = true; 
        public static bool RPCActivate = false;
        public static bool SelectEthernetPort = false;
        public static bool SCXSerialDialog = false;
        public static bool ShowK2S = false;
        public static bool NoSaveAsPDF = false;
        public static string HelpUrl = null;
        public static string DefaultDiagnosis = null;
        public static string DefaultMasterLibID = null;
    }
}
