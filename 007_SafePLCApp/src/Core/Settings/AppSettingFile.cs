/*
 * Persists application settings, currently the main window state, as XML at the user settings path
 * using DataContractSerializer. Current loads the instance once: it reads the file if it exists,
 * or creates defaults and writes them out. Any read failure yields a default instance and leaves
 * the file as it is. Save writes the instance back. Write failures in both places are swallowed.
 */
using SafePLC;
using System;
using System.IO;
using System.Runtime.Serialization;
using System.Text;
using System.Xml;

namespace SafePLCApp.Core.Settings
{
    [DataContract]
    public class AppSettingFile
    {
        [DataMember] 
        private MainWindowStateSettings _mainWindowStateSettings;

        /// <summary>
        /// Backing field for Current. Because it is public, it can be replaced directly, and
        /// setting it to null makes the next Current access reload from disk.
        /// </summary>
        public static AppSettingFile _current = null;

        public AppSettingFile()
        {
            Initialize();
        }

        private void Initialize()
        {
            _mainWindowStateSettings = new MainWindowStateSettings();
        }

        /// <summary>
        /// DataContractSerializer does not run constructors, so defaults are set here before the
        /// stored members are read. A member absent from the file keeps its default.
        /// </summary>
        [OnDeserializing]
        private void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public static AppSettingFile Current
        {
            get
            {
                return _current ?? (_current = GetNewInstance());
            }
        }

        public MainWindowStateSettings MainWindowStateSettings
        {
            get { return _mainWindowStateSettings; }
        }

        public void Save()
        {
            // Arguments: no known types, an unlimited object graph, extension data kept, and
            // object references preserved. Preserving references writes id and ref attributes, so
            // reading must use the same settings, as GetNewInstance does.
            var serializer = new DataContractSerializer(typeof(AppSettingFile), null, int.MaxValue, false, true, null);

            // Save it
            var settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };

            var uriAppSetting = AppInfo.Paths.UserAppSettingsXmlFilePath;
            try
            {
                using (var writer = XmlWriter.Create(uriAppSetting, settings))
                {
                    serializer.WriteObject(writer, this);
                }
            }
            catch (Exception _e) { }

        }

        public static AppSettingFile GetNewInstance()
        {
            AppSettingFile appSett;

            string uriAppSetting = AppInfo.Paths.UserAppSettingsXmlFilePath;

            if (File.Exists(uriAppSetting))
            {
                var serializer = new DataContractSerializer(typeof(AppSettingFile), null, int.MaxValue, false, true, null);

                var errMsg = String.Empty;

                try
                {
                    using (var reader = XmlReader.Create(uriAppSetting))
                    {
                        // The true argument makes the reader check that the root element name
                        // matches the contract before deserializing.
                        appSett = (AppSettingFile)serializer.ReadObject(reader, true);
                    }


                }
                catch (SerializationException exSerialize)
                {
                    // Cuts the text just before its second newline and appends "...". If there are
                    // fewer than two newlines, the full text is kept.
                    int nArg = 2;   // leave only 2 lines in exception msg
                    var str = exSerialize.ToString();
                    var nPos = 0;
                    for (; nArg > 0 && nPos < str.Length; --nArg)
                    {
                        nPos = str.IndexOf('\n', nPos + 1);
                        if (nPos == -1) break;
                    }
                    if (nPos != -1)
                        str = str.Substring(0, nPos) + "...";

                    errMsg += "Cannot open file because exception: " + str;
                    return new AppSettingFile(); ;
                }
                catch (Exception exOther)
                {
                    errMsg += "Cannot open file because exception: " + exOther.ToString();
                    return new AppSettingFile(); ;
                }
            }
            else
            {
                // Defaults are written out right away, so the file exists for the next start.
                appSett = new AppSettingFile();

                var serializer = new DataContractSerializer(typeof(AppSettingFile), null, int.MaxValue, false, true, null);

                // Save it
                var settings = new XmlWriterSettings { Indent = true, Encoding = Encoding.UTF8 };
                try
                {
                    using (var writer = XmlWriter.Create(uriAppSetting, settings))
                    {
                        serializer.WriteObject(writer, appSett);
                    }
                }
                catch (Exception _e) { }
            }

            return appSett;
        }

    }

}
