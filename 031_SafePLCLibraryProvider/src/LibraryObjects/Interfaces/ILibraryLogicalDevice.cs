/*
 * Public view of a logical device: its attributes, the log types its children may have, and its
 * encoder combinations, where removing an item also removes its model.
 */
using System.Collections.Generic;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LibraryProvider.LibraryObjects.Interfaces
{
    public interface ILibraryLogicalDevice : ILibraryObject
    {
        string ECatVendorId { get; }

        string ECatProductCode { get; }

        string ECatRevision { get; }

        bool IsDefault { get; }

        LibraryLogType AllowedChildrenLogTypes { get; }

        IList<IEncoderCombination> EncoderCombinations { get; }
    }
}
