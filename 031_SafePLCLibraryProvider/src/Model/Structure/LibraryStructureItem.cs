/*
 * Wraps an Item element of the library structure. Its Id is the element's text, read on first
 * access and then kept even if the element later changes.
 */
using System.Xml.Linq;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibraryProvider.Model.Structure
{
    internal class LibraryStructureItem : LibraryStructureObject
    {
        private string _id;

        public LibraryStructureItem(LibraryStructureProvider structureProvider, XElement itemElement)
            : base(structureProvider, itemElement)
        {
        }

        public override string Id => _id ?? (_id = Element.Value);
        public override LibraryStructureObjectType Type => LibraryStructureObjectType.Item;
    }
}
