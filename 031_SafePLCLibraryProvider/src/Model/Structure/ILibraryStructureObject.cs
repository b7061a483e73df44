/*
 * Contract for a node in the library structure tree, giving its kind, import flag, children and
 * removal, plus the XML element and attribute names used for folders and items. A logical device
 * reads IsImported to decide whether it is a default device, and a folder takes its display name
 * from here.
 */
using System.Collections.Generic;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibraryProvider.Model.Structure
{
    internal interface ILibraryStructureObject
    {
        string Id { get; }

        string DisplayName { get; }

        /// <summary>
        /// LibraryLogicalDevice.IsDefault is the negation of this flag.
        /// </summary>
        bool IsImported { get; }

        LibraryStructureObjectType Type { get; }

        IEnumerable<ILibraryStructureObject> Children { get; }

        void Remove();
    }

    public static class StructureXmlNames
    {
        public const string FolderElement = "Folder";
        public const string FolderDisplayNameAttribute = "DisplayName";
        public const string FolderIconAttribute = "Icon";

        public const string ItemElement = "Item";
        public const string IsExpandedAttribute = "IsExpanded";
        public const string IsImportedAttribute = "Import";
    }
}
