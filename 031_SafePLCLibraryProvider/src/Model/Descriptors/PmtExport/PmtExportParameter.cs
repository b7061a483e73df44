using System.Xml.Linq;

namespace SafePLC.LibraryProvider.Model.Descriptors.PmtExport
{
    /// <summary>
    /// This class represents the pmt exporting parameter
    /// </summary>
    public class PmtExportParameter
    {
        private readonly XElement _pmtExportParameterElement;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmtExportParameter"/>
        /// </summary>
        /// <param name="pmtExportParameterElement">Xml element for the node</param>
        public PmtExportParameter(XElement pmtExportParameterElement)
        {
            _pmtExportParameterElement = pmtExportParameterElement;
        }

        /// <summary>
        /// Read live from the XML each time, with no caching.
        /// </summary>
        public string Value => _pmtExportParameterElement.Value;

        public string ParentReference => (string)_pmtExportParameterElement.Attribute("To");
    }
}
