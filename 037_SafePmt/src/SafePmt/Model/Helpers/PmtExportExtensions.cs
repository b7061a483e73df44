/*
 * Serializes PMT data or a single sheet to XML as UTF-16, into a file or into a string. Each path
 * builds an XmlSerializer for the object's runtime type and adds an empty namespace mapping. It
 * then writes through a writer subclass whose Encoding property reports UTF-16.
 */
using System.IO;
using System.Text;
using System.Xml.Serialization;
using SafePmt.Model.Interfaces;

namespace SafePmt.Model.Helpers
{
    public static class PmtExportExtensions
    {
        /// <summary>
        /// Transforms object to pmt file
        /// </summary>
        /// <param name="pmtData"></param>
        /// <param name="filePath">Full file path with its name</param>
        public static void ToPmtFile(this IPmtData pmtData, string filePath)
        {
            // A null object writes nothing and creates no file.
            if (pmtData == null)
            {
                return;
            }

            // Runtime type, so PmtData's XmlRoot name DataScheme becomes the root element.
            var serializer = new XmlSerializer(pmtData.GetType());
            var emptyNamepsaces = new XmlSerializerNamespaces();
            // Mapping the empty prefix to the empty namespace drops the default xsi and xsd
            // declarations from the root.
            emptyNamepsaces.Add("", "");

            // Overwrites any existing file rather than appending; disposing the writer flushes and
            // closes it.
            using (var f = new UnicodeStreamWriter(filePath))
            {
                serializer.Serialize(f, pmtData, emptyNamepsaces);
            }
        }

        /// <summary>
        /// Transforms object to pmt file
        /// </summary>
        /// <param name="pmtData"></param>
        /// <param name="filePath">Full file path with its name</param>
        public static void ToPmtFile(this PmtExportableSheet pmtData, string filePath)
        {
            if (pmtData == null)
            {
                return;
            }

            // PmtExportableSheet has no XmlRoot, so the root element takes the type name.
            var serializer = new XmlSerializer(pmtData.GetType());
            var emptyNamepsaces = new XmlSerializerNamespaces();
            emptyNamepsaces.Add("", "");

            using (var f = new UnicodeStreamWriter(filePath))
            {
                serializer.Serialize(f, pmtData, emptyNamepsaces);
            }
        }

        public static string PmtToString(this IPmtData pmtData)
        {
            if (pmtData == null)
            {
                // Null yields an empty string instead of XML.
                return string.Empty;
            }

            var serializer = new XmlSerializer(pmtData.GetType());

            var emptyNamepsaces = new XmlSerializerNamespaces();
            emptyNamepsaces.Add("", "");

            
            // Its Encoding reports UTF-16, so the returned string's XML declaration names UTF-16.
            UnicodeStringWriter sww = new UnicodeStringWriter();
            serializer.Serialize(sww, pmtData, emptyNamepsaces);
            return sww.ToString();
        }


        /// <summary>
        /// Encoding.Unicode is little-endian UTF-16.
        /// </summary>
        private static readonly Encoding _pmtFileEncoding = Encoding.Unicode;

        private class UnicodeStreamWriter : StreamWriter
        {
            public UnicodeStreamWriter(string path) : base(path, false, _pmtFileEncoding) { }
            /// <summary>
            /// Reports UTF-16 to the serializer, which writes that name into the XML declaration;
            /// the bytes are written in the same encoding.
            /// </summary>
            public override Encoding Encoding => _pmtFileEncoding;
        }

        private class UnicodeStreamReader : StreamReader
        {
            public UnicodeStreamReader(string path) : base(path) { }
            public override Encoding CurrentEncoding => _pmtFileEncoding;
        }

        private class UnicodeStringWriter : StringWriter
        {
            public UnicodeStringWriter() : base() { }
            public override Encoding Encoding => _pmtFileEncoding;
        }
    }
}
