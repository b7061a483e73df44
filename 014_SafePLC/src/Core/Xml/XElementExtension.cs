/*
 * Reports where an XML element came from: a file path read from the "FilePathForXmlLine" attribute
 * on the document root, or an empty string when that attribute is absent, and the element's line
 * number through IXmlLineInfo, both returned in an XElementLocationInfo.
 */
namespace SafePLC.Core.Xml
{
    using System;
    using System.Xml;
    using System.Xml.Linq;

    /// <summary>
    /// Extension methods for XElement.
    /// </summary>
    internal static class XElementExtension
    {
        // --------------- Methods ---------------

        public static XElementLocationInfo GetLocationInfo(this XElement element)
        {
            // The element must belong to a document, or this line throws.
            var filePathAttribute = element.Document.Root.Attribute("FilePathForXmlLine");

            string filenamePath = filePathAttribute != null
                ? filePathAttribute.Value
                : string.Empty;
            // The line number is 0 unless the document was loaded with LoadOptions.SetLineInfo.
            int linenumber = ((IXmlLineInfo)element).LineNumber;

            return new XElementLocationInfo(filenamePath, linenumber);
        }
    }

    /// <summary>
    /// Structure to hold the File and Line numbers form an XElement.
    /// </summary>
    internal struct XElementLocationInfo
    {
        // ------------- Constructors ------------

        public XElementLocationInfo(string fileName, int lineNumber)
            : this()
        {
            this.FileName = fileName;
            this.LineNumber = lineNumber;
        }

        public string FileName { get; set; }

        public int LineNumber { get; set; }
    }
}
