/*
 * Reads an element definition's icon, revision and "moduleIdent" values from its XML element on
 * each call. A missing attribute gives null, and nothing is cached, so edits to the element show
 * at once. Identity, name and removal come from the base definition.
 */
using System.Xml.Linq;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal class LibraryLogicalElementDefinition : LibraryDefinition, ILibraryLogicalElementDefinition
    {
        private static class Const
        {
            public const string LibraryIconAttribute = "LibraryIcon";
            public const string ModuleIndentAttribute = "moduleIdent";
            public const string ECatRevisionAttribute = "eCatRevision";
        }

        public LibraryLogicalElementDefinition(DefinitionProvider definitionProvider, XElement logicalElement)
            : base(definitionProvider, logicalElement)
        {
        }

        public string ECatRevision => (string)Element.Attribute(Const.ECatRevisionAttribute);

        public string LibraryIcon => (string)Element.Attribute(Const.LibraryIconAttribute);

        public string ModuleIndent => (string)Element.Attribute(Const.ModuleIndentAttribute);
    }
}
