using System.Collections.Generic;
using System.Xml.Linq;

namespace SafePLC.LibraryProvider.Model.Descriptors.PmtExport
{
    /// <summary>
    /// This class represents the pmt exporting node
    /// </summary>
    public class PmtExportNode
    {
        private readonly XElement _pmtExportNodeElement;
        private string _parentReference;
        private string _displayName;
        private string _value;
        private string _iconPath;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmtExportNode"/>
        /// </summary>
        private PmtExportNode()
        {
            
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PmtExportNode"/>
        /// </summary>
        /// <param name="pmtExportNodeElement">Xml element for the node</param>
        public PmtExportNode(XElement pmtExportNodeElement)
        {
            _pmtExportNodeElement = pmtExportNodeElement;
        }

        /// <summary>
        /// Creates a new root node
        /// </summary>
        /// <returns>root node</returns>
        public static PmtExportNode CreateRoot()
        {
            return new RootNode();
        }
    
        /// <summary>
        /// Fields are set up front, so the lazy getters never read the null element.
        /// </summary>
        private class RootNode : PmtExportNode
        {
            public RootNode()
            {
                _parentReference = string.Empty;
                _displayName = "Root";
                _value = "Root";
                _iconPath = string.Empty;
            }
        }

        /// <summary>
        /// A missing attribute stays null and is read again on each access.
        /// </summary>
        public string ParentReference => _parentReference 
                                         ?? (_parentReference = (string)_pmtExportNodeElement.Attribute("To"));

        public string DisplayName => _displayName
                                     ?? (_displayName = (string)_pmtExportNodeElement.Attribute("DisplayName"));

        public string Value => _value 
                               ?? (_value = _pmtExportNodeElement.Value);

        public string Icon => _iconPath
                               ?? (_iconPath = (string)_pmtExportNodeElement.Attribute("Icon"));

        public IList<PmtExportNode> Children { get; } = new List<PmtExportNode>();

        public IList<PmtExportParameter> Parameters { get; } = new List<PmtExportParameter>();
    }
}
