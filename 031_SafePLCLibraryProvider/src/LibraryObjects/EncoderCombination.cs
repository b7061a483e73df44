/*
 * Wraps one encoder combination definition held in a logical device's combination collection and
 * exposes its name and attributes as a library object. It has no structure object, so its Type is
 * always None. The display name is read from and written to the definition, and a write is saved
 * through the definition provider. Remove first takes the definition out of the shared parent
 * collection, and only then may delete the definition's storage.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.LibraryObjects
{
    internal class EncoderCombination : LibraryObject<ILibraryLogicalElementDefinition>, IEncoderCombination
    {
        private readonly ICollection<ILibraryLogicalElementDefinition> _definitionParentCollection;

        public EncoderCombination(ILibraryLogicalElementDefinition definition, 
            ICollection<ILibraryLogicalElementDefinition> definitionParentCollection) 
            : base(null, definition)
        {
            // This is the collection the owning device's definition exposes, so Remove changes
            // what the device sees.
            _definitionParentCollection = definitionParentCollection;
        }

        public override string DisplayName
        {
            get => Definition.DisplayName;
            set => Definition.DisplayName = value;
        }

        public string ModuleIndent => Definition.ModuleIndent;

        public string ECatRevision => Definition.ECatRevision;

        /// <summary>
        /// If no entry with the same Id is found in the parent collection, nothing is removed and
        /// the definition's files are kept.
        /// </summary>
        public override void Remove()
        {
            var encoderCombinationDefinitionId = DefinitionObject.Id;
            var encoderCombinationDefinition = _definitionParentCollection.FirstOrDefault(x => x.Id == encoderCombinationDefinitionId);
            if (encoderCombinationDefinition == null)
                return;

            _definitionParentCollection.Remove(encoderCombinationDefinition);

            // The definition's files are deleted only when no parent reference is left in the
            // removed entry's ParentReferences.
            if (!encoderCombinationDefinition.ParentReferences.Any())
                Definition.Remove();
        }
    }
}
