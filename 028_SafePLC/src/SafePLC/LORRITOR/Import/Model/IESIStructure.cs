using System.Collections.Generic;
using System.Windows.Media;
using SafePLC.LORRITOR.Model;

namespace SafePLC.LORRITOR.Import.Model
{
    /// <summary>
    /// The devices of one description file, as offered for import.
    /// </summary>
    public interface IESIStructure
    {
        string VendorId { get; }
        string VendorName { get; }
        IEnumerable<IESISlaveDevice> SlaveDevices { get; }
    }

    /// <summary>
    /// One device offered for import, with its slots and the modules they can hold.
    /// </summary>
    public interface IESISlaveDevice
    {
        string Id { get; }
        string Name { get; }
        string ProductCode { get; }
        string RevisionNo { get; }
        string VendorId { get; }
        string VendorName { get; }
        string GroupName { get; }
        ImageSource Icon { get; }
        IESIModuleProfile Profile { get; }
        IEnumerable<IESISlaveDeviceSlot> Slots { get; }
    }

    public interface IESISlaveDeviceSlot
    {
        string Name { get; }
        IEnumerable<IESIModule> Modules { get; }
        IEnumerable<IESISlotTypeModuleIdent> ModuleIdents { get; }
    }

    public interface IESISlotTypeModuleIdent
    {
        string Default { get; }
        string Value { get; }
    }

    public interface IESIModule
    {
        string Name { get; }
        string ModuleIdent { get; }
        string Crc32 { get; }
        IESIModuleProfile Profile { get; }
        IEnumerable<IESIAnalogOutputGroup> AnalogOutputGroups { get; }
        IESISlaveDevice ParentDevice { get; }
        /// <summary>
        /// The deserialized module, for data not exposed through this interface.
        /// </summary>
        EtherCATInfoDescriptionsModule SourceModule { get; }
    }

    public interface IESIAnalogOutputGroup
    {
        AnalogOutputGroupType GroupType { get; }
        IEnumerable<IESIAnalogOutput> AnalogOutputs { get; }
    }

    public interface IESIAnalogOutput
    {
        string Name { get; }
    }

    public interface IESIModuleProfile
    {
        IEnumerable<IESIModuleProfileObject> Objects { get; }
        IEnumerable<IESIModuleProfileDataType> DataTypes { get; }
    }

    public interface IESIModuleProfileObject
    {
        string Index { get; }
        string Name { get; }
        string Type { get; }
        int BitSize { get; }
        /// <summary>
        /// The deserialized object, for data not exposed through this interface.
        /// </summary>
        ObjectType SourceObject { get; }
    }

    public interface IESIModuleProfileDataType
    {
        string Name { get; }
        int BitSize { get; }
        string BaseType { get; }
        object[] Items { get; }
    }

    /// <summary>
    /// Which channel a group of analog outputs of a module feeds.
    /// </summary>
    public enum AnalogOutputGroupType
    {
        /// <summary>
        /// Underlying values 0 and 1 follow declaration order.
        /// </summary>
        Position,
        Speed
    }

    /// <summary>
    /// Kind of a process data block (Typ of FSoE_Typ.P_Des.PAE_Def/PAA_Def).
    /// </summary>
    public enum DataTypes : byte
    {
        /// <summary>
        /// Stored in a byte with values 0 to 3 in declaration order; reordering members changes
        /// their values.
        /// </summary>
        Funktional,
        Positon,
        Speed,
        CalculatedSpeed
    }
}
