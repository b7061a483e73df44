/*
 * Wraps a Folder XML element of the library structure and exposes its display attributes. It also
 * exposes, lazily, its nested Folder and Item elements as child wrappers that share the same
 * structure provider. Children lists sub-folders before items. A shared Empty instance, with no
 * element or provider, stands in when no folder exists and reports no children.
 */
using System;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;

namespace SafePLC.LibraryProvider.Model.Structure
{
    internal class LibraryStructureFolder : LibraryStructureObject
    {
        /// <summary>
        /// These hold deferred queries, not lists, so each enumeration builds fresh wrapper objects
        /// over the element's current children.
        /// </summary>
        private IEnumerable<LibraryStructureFolder> _folders;
        private IEnumerable<LibraryStructureItem> _items;

        static LibraryStructureFolder()
        {
            Empty = new LibraryStructureEmptyFolder();
        }

        public LibraryStructureFolder(LibraryStructureProvider structureProvider, XElement folderElement)
            : base(structureProvider, folderElement)
        {
        }

        public static LibraryStructureFolder Empty { get; }

        public override LibraryStructureObjectType Type => LibraryStructureObjectType.Folder;
        public override IEnumerable<ILibraryStructureObject> Children => Folders.Concat<ILibraryStructureObject>(Items);

        public override string DisplayName => (string)Element.Attribute("DisplayName");
        /// <summary>
        /// This is false both when the attribute is absent and when it is false.
        /// </summary>
        public bool IsExpandedByDefault => (bool?)Element.Attribute("IsExpanded") == true;
        public string IconName => (string)Element.Attribute("Icon");

        public IEnumerable<LibraryStructureFolder> Folders => _folders ?? (_folders = GetStructureFolders());
        public IEnumerable<LibraryStructureItem> Items => _items ?? (_items = GetStructureItems());

        private IEnumerable<LibraryStructureFolder> GetStructureFolders()
        {
            return Element.Elements("Folder")
                          .Select(x => new LibraryStructureFolder(StructureProvider, x));
        }

        private IEnumerable<LibraryStructureItem> GetStructureItems()
        {
            return Element.Elements("Item")
                          .Select(x => new LibraryStructureItem(StructureProvider, x));
        }

        private class LibraryStructureEmptyFolder : LibraryStructureFolder
        {
            public LibraryStructureEmptyFolder()
                : base(null, null)
            {
                // Presetting both fields keeps Folders, Items and Children from reading the null
                // element.
                _folders = Enumerable.Empty<LibraryStructureFolder>();
                _items = Enumerable.Empty<LibraryStructureItem>();
            }
        }
    }
}
