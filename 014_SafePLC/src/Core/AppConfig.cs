/*
 * Loads the application's configuration from an "Application.config" XML file beside the executing
 * assembly, and writes a default file there when none exists. Only the branding value comes from
 * that file; the other flags and the help URL are read live from Settings.MainSettings each time
 * they are accessed.
 */
using System.IO;
using System.Xml;
using System.Runtime.Serialization;
using System.Reflection;

namespace SafePLC.Core
{
    [DataContract(IsReference = false)]
    internal class AppConfig
    {
        [DataMember]
        private string _branding;

        [DataMember]
        private string _allowk2s;

        public AppConfig()
        {
            // A newly written default file therefore holds an empty branding element. A
            // deserialized instance is created without running this constructor, so a file lacking
            // the element leaves the field null.
            _branding = "";
        }

        public string Branding
        {
            get { return _branding; }
        }

        public bool Allowk2s
        {
            get { return Settings.MainSettings.ShowK2S; }
        }

        public bool NoSaveAsPDF
        {
            get { return Settings.MainSettings.NoSaveAsPDF; }
        }

        public string HelpUrl
        {
            get { return Settings.MainSettings.HelpUrl; }
        }

        public static AppConfig GetNewInstance()
        {
            var instance = new AppConfig();
            var appConfigPath = Path.Combine(Path.GetDirectoryName(Assembly.GetExecutingAssembly().Location), "Application.config");
            if (File.Exists(appConfigPath))
            {
                // The arguments are no known types, an unlimited object-graph size, extension data
                // kept, object references preserved (Id/Ref attributes) and no surrogate. Writing
                // uses the same arguments, so the file it writes reads back with the same shape.
                var deserializer = new DataContractSerializer(typeof(AppConfig), null, int.MaxValue, false, true, null);
                XmlReader reader = XmlReader.Create(appConfigPath);
                // With verifyObjectName true, ReadObject throws a SerializationException when the
                // root element does not match the AppConfig data contract.
                instance = (AppConfig)deserializer.ReadObject(reader, verifyObjectName: true);
                reader.Close();
            }
            else
            {
                var serializer = new DataContractSerializer(typeof (AppConfig), null, int.MaxValue, false, true, null);
                var settings = new XmlWriterSettings
                {
                    Indent = true,
                    Encoding = System.Text.Encoding.UTF8
                };

                // Creating the writer fails if the program folder cannot be written to.
                var writer = XmlWriter.Create(appConfigPath, settings);
                serializer.WriteObject(writer, instance);
                writer.Close();
            }
            return instance;
        }
    }
}
