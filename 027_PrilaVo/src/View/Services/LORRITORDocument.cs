/*
 * Loads a document from a URI into an EtherCATInfo object model. Load gets an XDocument through
 * LORRITORContentProvider and then deserializes it with XmlSerializer. Failure at either step
 * returns null rather than throwing, so callers must check for null.
 */
using System.Xml;
using System.Xml.Linq;
using System.Xml.Serialization;
using SafePLC.LORRITOR.Model;

namespace PrilaVo.View.Services
{
    public class LORRITORDocument
    {
        /// <summary>
        /// Private, so instances only come from Load and always hold a deserialized model.
        /// </summary>
        private LORRITORDocument(EtherCATInfo lorritorModel)
        {
            LORRITOR = lorritorModel;
        }

        public EtherCATInfo LORRITOR { get; }

        public static LORRITORDocument Load(string uri)
        {
            var contentProvider = new LORRITORContentProvider(uri);
            if (!contentProvider.TryCreateDocument(out var document))
            {
                return null;
            }

            if (!TryDeserializeLORRITORDocument(document, out var lorritorModel))
            {
                return null;
            }

            return new LORRITORDocument(lorritorModel);
        }

        private static bool TryDeserializeLORRITORDocument(XDocument document, out EtherCATInfo lorritorModel)
        {
            // Any exception from deserialization, such as XML that does not fit the EtherCATInfo
            // shape, is swallowed and reported as false.
            try
            {
                lorritorModel = DeserializeLORRITORDocument(document);
                return true;
            }
            catch
            {
                lorritorModel = null;
                return false;
            }
        }

        private static EtherCATInfo DeserializeLORRITORDocument(XDocument document)
        {
            var serializer = new XmlSerializer(typeof(EtherCATInfo));
            // XML comments are skipped while reading.
            var settings = new XmlReaderSettings { IgnoreComments = true };
            using (var reader = XmlReader.Create(document.CreateReader(), settings))
            {
                return (EtherCATInfo) serializer.Deserialize(reader);
            }
        }
    }
}
