/*
 * Builds a tree of export nodes and parameters from an XML element whose TreeView/Code child lists
 * AddNode and AddParameter entries. It also hands out the raw XML, or its Normalization child, as
 * text. Each node and parameter names its parent through a To attribute, which must equal the text
 * of another node or "Root" for the synthetic root. The tree is built on the first GetRoot call
 * and cached, so later XML edits are not reflected in it.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SafePLC.LibraryProvider.Model.Descriptors.PmtExport
{
    /// <summary>
    /// This class handles the export of a logical element
    /// </summary>
    public class PmtExportDescriptor
    {
        private readonly XElement _pmtExportElement;

        private PmtExportNode _root;

        /// <summary>
        /// Initializes a new instance of the <see cref="PmtExportDescriptor"/>
        /// </summary>
        /// <param name="pmtExportElement">Xml element containing pmt export information</param>
        public PmtExportDescriptor(XElement pmtExportElement)
        {
            _pmtExportElement = pmtExportElement;
        }

        /// <summary>
        /// Gets the root pmt export node
        /// <see cref="PmtExportNode"/>
        /// </summary>
        /// <returns>Root description node</returns>
        public PmtExportNode GetRoot()
        {
            if (_root != null)
            {
                return _root;
            }
            _root = PmtExportNode.CreateRoot();
            var codeElement = _pmtExportElement.Element(Const.TreeViewElement)
                                               ?.Element(Const.CodeElement);
            if (codeElement == null)
            {
                // Without a Code element the root is cached and returned with no children.
                return _root;
            }
            // The list fixes one object per AddNode element, so the objects linked here are the
            // same ones reachable from the root. The root joins the list so that top-level nodes
            // can find it.
            var nodes = GetNodes(codeElement).Concat(new[] { _root }).ToList();
            var parameters = GetParameters(codeElement);
            foreach (var node in nodes)
            {
                // The first node whose text equals the To value wins, and a node or parameter
                // without a match is left out of the tree.
                var parent = nodes.FirstOrDefault(x => x.Value == node.ParentReference);
                parent?.Children.Add(node);
            }
            foreach (var parameter in parameters)
            {
                var parent = nodes.FirstOrDefault(x => x.Value == parameter.ParentReference);
                parent?.Parameters.Add(parameter);
            }
            return _root;

        }

        public string GetPmtExportDescriptor()
        {
            // Returns null when the descriptor was built without an element.
            return _pmtExportElement?.ToString();
        }

        public string GetPmtNormalization()
        {
            return _pmtExportElement?.Element(Const.NormalizationElement)?.ToString();
        }

        private static IEnumerable<PmtExportNode> GetNodes(XContainer codeElement)
        {
            return codeElement.Elements(Const.NodeElement)
                              .Select(x => new PmtExportNode(x));
        }

        private static IEnumerable<PmtExportParameter> GetParameters(XContainer codeElement)
        {
            return codeElement.Elements(Const.ParameterElement)
                              .Select(x => new PmtExportParameter(x));
        }

        private static class Const
        {
            public const string TreeViewElement = "TreeView";
            public const string CodeElement = "Code";
            public const string NodeElement = "AddNode";
            public const string ParameterElement = "AddParameter";
            public const string NormalizationElement = "Normalization";
        }
    }
}
