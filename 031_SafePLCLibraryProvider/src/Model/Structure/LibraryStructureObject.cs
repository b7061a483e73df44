/*
 * Base for library structure wrappers around an XML element, with defaults of no id, no display
 * name and no children. Remove detaches the element from its document and then has the provider
 * write the whole structure document back, so the removal is persisted.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibraryProvider.Model.Structure
{
    internal abstract class LibraryStructureObject : ILibraryStructureObject
    {
        protected LibraryStructureObject(LibraryStructureProvider provider, XElement element)
        {
            Element = element;
            StructureProvider = provider;
        }

        protected XElement Element { get; }
        protected LibraryStructureProvider StructureProvider { get; }

        public virtual string Id => null;
        public virtual string DisplayName => null;
        /// <summary>
        /// False when the Import attribute is missing.
        /// </summary>
        public bool IsImported => (bool?)Element.Attribute("Import") == true;
        public virtual LibraryStructureObjectType Type => LibraryStructureObjectType.None;
        public virtual IEnumerable<ILibraryStructureObject> Children => Enumerable.Empty<ILibraryStructureObject>();

        public void Remove()
        {
            Element.Remove();
            StructureProvider.UpdateStructure();
        }
    }
}
