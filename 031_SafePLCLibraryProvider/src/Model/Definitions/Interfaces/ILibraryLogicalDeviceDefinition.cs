/*
 * Device definition contract: attributes, allowed child log types and the encoder combination
 * definitions, plus the log type flags.
 */
using System.Collections.Generic;

namespace SafePLC.LibraryProvider.Model.Definitions.Interfaces
{
    internal interface ILibraryLogicalDeviceDefinition : ILibraryDefinition
    {
        string ECatVendorId { get; }

        string ECatProductCode { get; }

        string ECatRevision { get; }

        string LibraryIcon { get; }

        LibraryLogType AllowedChildrenLogTypes { get; }

        ICollection<ILibraryLogicalElementDefinition> EncoderCombinationDefinitions { get; }
    }

    /// <summary>
    /// Each value is a separate bit, so values can be combined, e.g. InputPeripheral |
    /// OutputPeripheral is 0x6.
    /// </summary>
    [System.Flags]
    public enum LibraryLogType
    {
        None = 0,
        Peripheral = 0x1,
        InputPeripheral = 0x2,
        OutputPeripheral = 0x4,
        EncoderPeripheral = 0x8,
        EncoderCombination = 0x10,
        SDBusGroupPeripheral = 0x20,
        ProfileBlock = 0x40,
        LogicalResource = 0x80
    }
}
