using System.Collections.Generic;
using SafePLC.LORRITOR.Import.Model;

namespace SafePLC.LORRITOR.Import.Settings
{
    /// <summary>
    /// The user's choices for one device of the import.
    /// </summary>
    public interface IESISlaveDeviceImportSettings
    {
        string CustomName { get; }
        string PreviewPath { get; }
        /// <summary>
        /// One entry per module of the device, pairing the module with the user's settings for it.
        /// </summary>
        IEnumerable<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> ModuleEntries { get; }
    }

    public interface IESIModuleImportSettings
    {
        bool IsSelected { get; }
        /// <summary>
        /// One entry per analog output group of the module, pairing the group with the user's
        /// choice for it.
        /// </summary>
        IEnumerable<IDataCollectorEntry<IESIAnalogOutputGroup, IESIAnalogOutputGroupImportSettings>> GroupEntries { get; }
    }

    public interface IESIAnalogOutputGroupImportSettings
    {
        IESIAnalogOutput SelectedAnalogOutput { get; }
        bool CalculateSpeedByPosition { get; }
    }
}
