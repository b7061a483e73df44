/*
 * Presents a logical device to the library tree by joining its structure entry with its device
 * definition. Attributes are read from the definition. IsDefault is the opposite of the
 * structure's import flag. Encoder combinations are wrapped on first access and cached, and each
 * wrapper shares the definition's combination collection, so removing a wrapper edits that
 * collection.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibraryProvider.Model.Structure;

namespace SafePLC.LibraryProvider.LibraryObjects
{
    internal class LibraryLogicalDevice : LibraryObject<ILibraryLogicalDeviceDefinition>, ILibraryLogicalDevice
    {
        private LibraryObjectList<IEncoderCombination, EncoderCombination> _encoderCombinations;

        public LibraryLogicalDevice(ILibraryStructureObject structureObject, 
            ILibraryLogicalDeviceDefinition definition) : base(structureObject, definition)
        {
        }

        /// <summary>
        /// Order matters: clearing the list calls Remove on each combination wrapper, which
        /// detaches it from the definition's collection. The definition files and the structure
        /// entry are removed after that. Reading EncoderCombinations here builds the wrapper list
        /// first if it was never built.
        /// </summary>
        public override void Remove()
        {
            EncoderCombinations.Clear();
            Definition.Remove();
            StructureObject.Remove();
        }

        public override string DisplayName
        {
            get => Definition.DisplayName;
            set => Definition.DisplayName = value;
        }
            
        public string ECatVendorId => Definition.ECatVendorId;

        public string ECatProductCode => Definition.ECatProductCode;

        public string ECatRevision => Definition.ECatRevision;

        /// <summary>
        /// A device that the structure marks as imported is not a default device.
        /// </summary>
        public bool IsDefault => !StructureObject.IsImported;

        public LibraryLogType AllowedChildrenLogTypes => Definition.AllowedChildrenLogTypes;

        /// <summary>
        /// Built once and then reused, so later changes made straight to the definition collection
        /// are not seen by this list.
        /// </summary>
        public IList<IEncoderCombination> EncoderCombinations => 
            _encoderCombinations ?? (_encoderCombinations = GetEncoderCombinations());

        private LibraryObjectList<IEncoderCombination, EncoderCombination> GetEncoderCombinations()
        {
            // Every wrapper gets the same definition collection as its parent collection, which
            // lets EncoderCombination.Remove find and drop its own entry.
            return new LibraryObjectList<IEncoderCombination, EncoderCombination>(Definition
                .EncoderCombinationDefinitions
                .Select(x => new EncoderCombination(x, Definition.EncoderCombinationDefinitions))
                .ToList<IEncoderCombination>()
            );
        }
    }
}
