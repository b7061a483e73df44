/*
 * Tree node for a structure folder with no definition of its own, so its Id and Version come from
 * the empty definition and read as empty strings.
 */
using System;
using SafePLC.LibraryProvider.Model.Definitions;
using SafePLC.LibraryProvider.Model.Structure;

namespace SafePLC.LibraryProvider.LibraryObjects
{
    internal class LibraryFolder : LibraryObject
    {
        public LibraryFolder(ILibraryStructureObject structureObject) 
            : base(structureObject, LibraryDefinition.Empty)
        {
        }

        public override void Remove()
        {
            throw new NotImplementedException();
        }

        public override string DisplayName
        {
            // The name shown comes from the structure object, not from a definition.
            get => StructureObject.DisplayName;
            set { }
        }
    }
}
