/*
 * Gathers the path, device interface, printing, recent files, canvas, main and user settings
 * groups into the single root of the user settings XML file. Loading goes through GetNewInstance
 * and writing through Save. Both use a DataContractSerializer built with identical arguments on
 * AppInfo.Paths.UserSettingsXmlFilePath. Initialize runs from the constructor and before
 * deserialization and gives each group a default instance, so a group missing from the file is
 * never null.
 */
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Runtime.Serialization.Formatters.Binary;
using System.Windows;
using System.Xml;

namespace SafePLC.Core.Settings
{
    /// <summary>
    /// This class is used to administer user settings.
    /// This class is instantiated at the beginning of program
    /// by deserializing an .xml file. 
    /// At the end of the program, settings are serialized to
    /// an .xml file.
    /// </summary>
    [DataContractAttribute(IsReference = false)]
    public class SettingFile
    {
        #region Private Fields

        [DataMemberAttribute]
        private PathSettings _pathSettings;
        [DataMemberAttribute]
        private DeviceInterfaceSettings _deviceInterfaceSettings;
        [DataMemberAttribute]
        private PrintingSettings _printingSettings;
        [DataMemberAttribute]
        private RecentFilesSettings _recentFilesSettings;
        [DataMemberAttribute]
        private CanvasSettings _canvasSettings;
        [DataMemberAttribute]
        private MainSettings _mainSettings;
        [DataMemberAttribute]
        private UserSettings _userSettings;
        #endregion

        public SettingFile()
        {
            Initialize();
        }

        private void Initialize()
        {
            _pathSettings = new PathSettings();
            _deviceInterfaceSettings = new DeviceInterfaceSettings();
            _printingSettings = new PrintingSettings();
            _recentFilesSettings = new RecentFilesSettings();
            _canvasSettings = new CanvasSettings();
            // MainSettings reads the registry in its constructor, so this step touches the
            // registry each time a SettingFile is built or read.
            _mainSettings = new MainSettings();
            _userSettings = new UserSettings();
        }

        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        /// <summary>
        /// Read-only accessors: callers change settings by mutating the returned group objects,
        /// which Save then writes out.
        /// </summary>
        public PathSettings PathSettings { get { return _pathSettings; } }
        public DeviceInterfaceSettings DeviceInterfaceSettings { get { return _deviceInterfaceSettings; } }
        public PrintingSettings PrintingSettings { get { return _printingSettings; } }
        public RecentFilesSettings RecentFilesSettings { get { return _recentFilesSettings; } }
        public CanvasSettings CanvasSettings { get { return _canvasSettings; } }
        public MainSettings MainSettings { get { return _mainSettings; } }
        public UserSettings UserSettings { get { return _userSettings; } }


        public void Save()
        {
            // The fifth argument preserves object references, so the XML carries id attributes.
            // Reading uses the same setup, which keeps the two compatible.
            DataContractSerializer serializer = new DataContractSerializer(typeof(SettingFile), null, Int32.MaxValue, false, true, null);
            XmlWriterSettings settings = new XmlWriterSettings
            {
                Indent = true,
                Encoding = System.Text.Encoding.UTF8
            };
            string path = AppInfo.Paths.UserSettingsXmlFilePath;
            try
            {
                // Any failure to create or write the file is caught and ignored, so Save returns
                // normally in both cases.
                using (XmlWriter writer = XmlWriter.Create(path, settings))
                {
                    serializer.WriteObject(writer, this);
                }
            }
            catch (Exception) { }
        }

        /// <summary>
        /// Finds load file, loads it and deserializes it to object. 
        /// If file cannot be found, new instance is created
        /// and serialized to file.
        /// </summary>
        /// <returns></returns>
        public static SettingFile GetNewInstance()
        {
            SettingFile result;
            string path = AppInfo.Paths.UserSettingsXmlFilePath;
            // File.Exists also returns false when the path is invalid or cannot be checked, which
            // leads to the create-new branch.
            if (File.Exists(path))
            {
                DataContractSerializer deserializer = new DataContractSerializer(typeof(SettingFile), null, Int32.MaxValue, false, true, null);
                string errorInfo = "";
                try
                {
                    using (XmlReader reader = XmlReader.Create(path))
                    {
                        // A root element that does not match the SettingFile contract makes
                        // ReadObject throw, which lands in the SerializationException handler.
                        result = (SettingFile)deserializer.ReadObject(reader, true);
                    }
                }
                catch (SerializationException se)
                {
                    string err = se.ToString();
                    int index = 0;
                    // Keeps the text up to the second newline: the first search starts at index 1,
                    // the next just past that hit. Example: "X\nY\nZ" gives hits 1 and 3, so err
                    // becomes "X\nY...". With fewer than two newlines, index ends at -1 and err
                    // stays whole.
                    for (int i = 2; i > 0 && index < err.Length; --i)
                    {
                        index = err.IndexOf('\n', index + 1);
                        if (index == -1)
                            break;
                    }
                    if (index != -1)
                    {
                        err = err.Substring(0, index) + "...";
                    }
                    errorInfo += "Cannot open file because exception: " + err;
                    // Fresh defaults are returned but not written, so the unreadable file stays as
                    // it is until Save runs.
                    return new SettingFile();
                }
                catch (Exception e)
                {
                    errorInfo += "Cannot open file because exception: " + e.ToString();
                    // Any other failure, such as a file access error while opening, also returns
                    // defaults.
                    return new SettingFile();
                }
            }
            else
            {
                // On first use the defaults are saved immediately; a write failure is ignored and
                // the defaults are still returned.
                result = new SettingFile();
                DataContractSerializer serializer = new DataContractSerializer(typeof(SettingFile), null, Int32.MaxValue, false, true, null);
                XmlWriterSettings settings = new XmlWriterSettings
                {
                    Indent = true,
                    Encoding = System.Text.Encoding.UTF8
                };
                try
                {
                    using (XmlWriter writer = XmlWriter.Create(path, settings))
                    {
                        serializer.WriteObject(writer, result);
                    }
                }
                catch (Exception) { }
            }
            return result;
        }
    }
}
