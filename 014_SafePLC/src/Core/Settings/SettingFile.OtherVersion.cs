/*
 * Bundles seven settings groups into one root object that a DataContractSerializer writes to and
 * reads from the user settings XML file. GetNewInstance loads that file if it exists, returns
 * fresh defaults if reading fails, and creates the file from defaults if it is missing. Save
 * writes the current object back to the same path.
 */
using System;
using System.Runtime.Serialization;
using System.Xml;
using System.Text;
using System.IO;

namespace SafePLC.Core.Settings
{
    [DataContract]
    public class SettingFile
    {
        [DataMember]
        private PathSettings _pathSettings;

        [DataMember]
        private DeviceInterfaceSettings _deviceInterfaceSettings;

        [DataMember]
        private PrintingSettings _printingSettings;

        [DataMember]
        private RecentFilesSettings _recentFilesSettings;

        [DataMember]
        private CanvasSettings _canvasSettings;

        [DataMember]
        private MainSettings _mainSettings;

        [DataMember]
        private UserSettings _userSettings;

        public SettingFile()
        {
            Initialize();
        }

        /// <summary>
        /// Constructing MainSettings here also reads the registry, so every new or loaded
        /// SettingFile causes that read.
        /// </summary>
        private void Initialize()
        {
            _pathSettings = new PathSettings();
            _deviceInterfaceSettings = new DeviceInterfaceSettings();
            _printingSettings = new PrintingSettings();
            _recentFilesSettings = new RecentFilesSettings();
            _canvasSettings = new CanvasSettings();
            _mainSettings = new MainSettings();
            _userSettings = new UserSettings();
        }
        
        /// <summary>
        /// With a default in every slot, a file that lacks a group still yields a non-null object
        /// for it; groups present in the file replace these defaults.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Getters only: the groups are replaced only through construction or deserialization, and
        /// callers change settings by mutating the returned objects.
        /// </summary>
        public PathSettings PathSettings
        {
            get { return _pathSettings; }
        }

        public DeviceInterfaceSettings DeviceInterfaceSettings
        {
            get { return _deviceInterfaceSettings; }
        }

        public PrintingSettings PrintingSettings
        {
            get { return _printingSettings; }
        }

        public RecentFilesSettings RecentFilesSettings
        {
            get { return _recentFilesSettings; }
        }

        public CanvasSettings CanvasSettings
        {
            get { return _canvasSettings; }
        }

        public MainSettings MainSettings
        {
            get { return _mainSettings; }
        }

        public UserSettings UserSettings
        {
            get { return _userSettings; }
        }

        public void Save()
        {
            // The arguments are: no known types, an object-graph limit of int.MaxValue, extension
            // data kept, object references preserved, and no surrogate. GetNewInstance builds its
            // serializers with the same arguments, so writing and reading agree.
            DataContractSerializer serializer = new DataContractSerializer
                (typeof(SettingFile), null, int.MaxValue, false, true, null);

            XmlWriterSettings writerSettings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };

            string settingsFilePath = AppInfo.Paths.UserSettingsXmlFilePath;

            try
            {
                // XmlWriter.Create replaces any existing file at this path. Any exception while
                // creating or writing is caught, so Save returns normally either way.
                using (XmlWriter writer = XmlWriter.Create(settingsFilePath, writerSettings))
                {
                    serializer.WriteObject(writer, this);
                }
            }
            catch (Exception)
            {
            }

        }

        public static SettingFile GetNewInstance()
        {
            SettingFile settings;

            string settingsFilePath = AppInfo.Paths.UserSettingsXmlFilePath;

            if (File.Exists(settingsFilePath))
            {
                DataContractSerializer serializer = new DataContractSerializer
                    (typeof(SettingFile), null, int.MaxValue, false, true, null);

                string settingsFileDetailedErrorMessage = "";

                try
                {
                    using (XmlReader reader = XmlReader.Create(settingsFilePath))
                    {
                        // The true argument makes ReadObject check that the root element matches
                        // the SettingFile contract before reading.
                        settings = (SettingFile)serializer.ReadObject(reader, true);
                    }
                }
                catch (SerializationException ex)
                {
                    string exceptionMsg       = ex.ToString();
                    int idx1 = 0;
                    // Finds the second newline: the first pass searches from index 1, the second
                    // from just past that hit. For "A\nB\nC" the hits are 1 and then 3, so the
                    // text becomes "A\nB...". With fewer than two newlines the search ends at -1
                    // and the full text is kept.
                    for (int k=2; k>0 && idx1<exceptionMsg.Length; k--) { idx1 = exceptionMsg.IndexOf('\n', idx1+1); if (idx1 == -1) break; }
                    if (idx1 != -1)
                        exceptionMsg = exceptionMsg.Substring(0, idx1) + "...";
                    settingsFileDetailedErrorMessage += "Cannot open file because exception: " + exceptionMsg;

                    // The unreadable file stays unchanged on disk; only the returned object holds
                    // defaults.
                    return new SettingFile();
                }
                catch (Exception ex)
                {
                    // Other exceptions can be handled silently - we will just create a new SettingsFile instance.
                    settingsFileDetailedErrorMessage += "Cannot open file because exception: " + ex.ToString();
                    return new SettingFile();
                }
            }
            else
            {
                // A missing file is written right away from defaults; if writing fails, the
                // defaults are still returned.
                settings = new SettingFile();
                // Save the file.
                DataContractSerializer serializer = new DataContractSerializer
                                                        (typeof(SettingFile), null, int.MaxValue, false, true, null);
                XmlWriterSettings writerSettings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };

                try
                {
                    using (XmlWriter writer = XmlWriter.Create(settingsFilePath, writerSettings))
                    {
                        serializer.WriteObject(writer, settings);
                    }
                }
                catch (Exception)
                {
                    // Cannot save or create the file.
                }
            }

            return settings;
        }
    }
    
}
