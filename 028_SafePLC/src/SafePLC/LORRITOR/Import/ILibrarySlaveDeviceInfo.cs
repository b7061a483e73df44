using System.Collections.Generic;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;

namespace SafePLC.LORRITOR.Import
{
    /// <summary>
    /// A slave device of the library that imported profiles can be added to.
    /// </summary>
    public interface ILibrarySlaveDeviceInfo
    {
        string Id { get; }
        string DisplayName { get; }
        string ECatVendorId { get; }
        string ECatProductCode { get; }
        IEnumerable<ILibrarySlaveDeviceProfileInfo> ProfilesInfo { get; }
        LibraryLogType AllowedChildrenLogTypes { get; }
    }

    public interface ILibrarySlaveDeviceProfileInfo
    {
        string Id { get; }
        string ModuleIndent { get; }
    }

    /// <summary>
    /// Supplies the slave devices of the current library to the import.
    /// </summary>
    public interface IESILibraryDataProvider
    {
        IEnumerable<ILibrarySlaveDeviceInfo> GetSlaveDevices();
    }

    /// <summary>
    /// Pairs a model chosen for import with the user's settings for it.
    /// </summary>
    public interface IDataCollectorEntry<TModel, TSettings>
    {
        TModel Model { get; }
        TSettings Settings { get; }
    }
}
