using System.Collections.Generic;
using System.Windows.Media;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Model;

namespace SafePLC.LORRITOR.Import.Result
{
    /// <summary>
    /// New slave devices, or new profiles for a device already in the library.
    /// </summary>
    public enum PrilaVoMode
    {
        SLAVE_DEVICE,
        PROFILE
    }

    /// <summary>
    /// Everything the library writes for one import.
    /// </summary>
    public interface IPrilaVoData
    {
        PrilaVoMode Mode { get; }
        IPrilaVoTargetSlaveDevice TargetSlaveDevice { get; }
        IEnumerable<IPrilaVoSlaveDevice> SlaveDevices { get; }
        IEnumerable<IPrilaVoModule> Modules { get; }
    }

    public interface IPrilaVoTargetSlaveDevice
    {
        string Id { get; }
    }

    public interface IPrilaVoSlaveDevice
    {
        string Name { get; }
        string ProductCode { get; }
        string RevisionNo { get; }
        string VendorId { get; }
        string VendorName { get; }
        string PreviewPath { get; }
        string GroupName { get; }
        ImageSource Icon { get; }
        string DefaultModuleIdent { get; }
        IEnumerable<IPrilaVoModule> Modules { get; }
        IEnumerable<IESISlaveDeviceSlot> Slots { get; }
    }

    public interface IPrilaVoModule
    {
        string Name { get; }
        string Crc32 { get; }
        string Revision { get; }
        string ModuleIdent { get; }
        string Speed { get; }
        string Position { get; }
        bool CalculateSpeedByPosition { get; }
        IPrilaVoModuleProfile Profile { get; }
        EtherCATInfoDescriptionsModule SourceModule { get; }
        ILorritorProcessData ProcessDataInputs { get; }
        ILorritorProcessData ProcessDataOutputs { get; }
    }

    public interface IPrilaVoModuleProfile
    {
        IEnumerable<IPrilaVoModuleProfileObject> Objects { get; }
        IEnumerable<IPrilaVoModuleProfileDataType> DataTypes { get; }
    }

    public interface IPrilaVoModuleProfileObject
    {
        string Index { get; }
        string Name { get; }
        string Type { get; }
        int BitSize { get; }
        ObjectType SourceObject { get; }
    }

    public interface IPrilaVoModuleProfileDataType
    {
        string Name { get; }
        int BitSize { get; }
        string BaseType { get; }
        IEnumerable<object> Items { get; }
    }

    /// <summary>
    /// The safe process data of one direction: its entries with bit sizes and bit positions, the
    /// length in bytes and the length of the digital part in bytes.
    /// </summary>
    public interface ILorritorProcessData
    {
        List<IESIProcessDataEntry> ProcessDataEntries { get; }
        int Length { get; }
        int LengthDigital { get; }
    }

    public interface IESIProcessDataEntry
    {
        string Name { get; }
        string DataType { get; }
        int Size { get; }
        int Position { get; }
    }
}
