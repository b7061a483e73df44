/*
 * Base for library tree nodes that pair a structure object (tree position and kind) with a
 * definition (identity, version, content). Id and Version come from the definition, and Type comes
 * from the structure. A null structure gives None. Children stay null until SetChildren assigns
 * them. The generic subclass adds a typed view of the same definition object for derived nodes.
 */
using System.Collections.Generic;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibraryProvider.Model.Structure;

namespace SafePLC.LibraryProvider.LibraryObjects
{
    internal abstract class LibraryObject : ILibraryObject
    {
        protected LibraryObject(ILibraryStructureObject structureObject, ILibraryDefinition definitionObject)
        {
            StructureObject = structureObject;
            DefinitionObject = definitionObject;
        }

        /// <summary>
        /// Placeholder node: all its identity values are null and it has no children.
        /// </summary>
        private class EmptyLibraryObject : ILibraryObject
        {
            public string Id => null;

            public string Version => null;

            public LibraryStructureObjectType Type => LibraryStructureObjectType.None;

            public string DisplayName { get; set; }

            /// <summary>
            /// A new empty list is made on every read, so anything added to it is lost.
            /// </summary>
            public IList<ILibraryObject> Children => new List<ILibraryObject>();
        }

        static LibraryObject()
        {
            Empty = new EmptyLibraryObject();
        }

        public static ILibraryObject Empty { get; }

        public ILibraryStructureObject StructureObject { get; }

        public ILibraryDefinition DefinitionObject { get; }

        /// <summary>
        /// Children is null until this is called, so readers must not assume a list exists.
        /// </summary>
        public void SetChildren(IList<ILibraryObject> children) => Children = children;

        /// <summary>
        /// For a folder these read from the empty definition and give empty strings.
        /// </summary>
        public string Id => DefinitionObject.Id;

        public string Version => DefinitionObject.Version;

        /// <summary>
        /// EncoderCombination passes no structure object, so its Type falls back to None here.
        /// </summary>
        public LibraryStructureObjectType Type => StructureObject?.Type ?? LibraryStructureObjectType.None;

        public abstract void Remove();

        public abstract string DisplayName { get; set; }

        public IList<ILibraryObject> Children { get; private set; }
    }

    internal abstract class LibraryObject<TDefinition> : LibraryObject
        where TDefinition : ILibraryDefinition
    {
        protected LibraryObject(ILibraryStructureObject structureObject, TDefinition definition)
            : base(structureObject, definition)
        {
            Definition = definition;
        }

        /// <summary>
        /// Same instance as DefinitionObject, typed so subclasses can reach definition-specific
        /// members without casting.
        /// </summary>
        protected TDefinition Definition { get; }
    }
}
