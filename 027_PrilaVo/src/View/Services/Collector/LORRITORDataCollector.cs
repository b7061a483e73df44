/*
 * Gathers the slave devices, the modules and one library slave device chosen for import, and keeps
 * an import status in step with them. Every include, remove, set or clear recomputes the status,
 * and each assignment to the status raises ImportingDataStatusChanged, even when the value has not
 * changed. The same list instances, not copies, are passed to PrilaVoingDataCollector in the
 * constructor. GetImportingData picks the slave-device mode when the status is
 * DeviceImportingDataComplete and the profile mode otherwise, then hands the work to that
 * collector.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Import.Settings;
using PrilaVo.View.Services.Collector.Interfaces;

namespace PrilaVo.View.Services.Collector;

internal class LORRITORDataCollector : IESIDataCollector
{
    private readonly IList<IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>> _devices;
    private readonly IList<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>> _modules;
    private readonly PrilaVoingDataCollector _dataCollector;

    private ILibrarySlaveDeviceInfo _slaveDeviceInfo;
    private ImportingDataStatuses _importingDataStatus;

    /// <summary>
    /// Starts with an empty handler so Invoke can be called without a null check.
    /// </summary>
    public event Action ImportingDataStatusChanged = () => { };

    public LORRITORDataCollector()
    {
        _devices = new List<IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings>>();
        _modules = new List<IDataCollectorEntry<IESIModule, IESIModuleImportSettings>>();
        _dataCollector = new PrilaVoingDataCollector(_devices, _modules);
    }

    public void IncludeDeviceToImport(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry)
    {
        _devices.Add(deviceEntry);
        UpdateImportingDataStatus();
    }

    public void RemoveDeviceFromImport(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry)
    {
        // Remove drops only the first entry equal to the argument; if none matches, the list is
        // unchanged but the status is still recomputed.
        _devices.Remove(deviceEntry);
        UpdateImportingDataStatus();
    }

    public void IncludeModuleToImport(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry)
    {
        _modules.Add(moduleEntry);
        UpdateImportingDataStatus();
    }

    public void RemoveModuleFromImport(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry)
    {
        _modules.Remove(moduleEntry);
        UpdateImportingDataStatus();
    }

    public void IncludeSlaveDeviceToImport(ILibrarySlaveDeviceInfo slaveDevice)
    {
        // Replaces any earlier slave device; passing null clears it, which can turn a profile
        // import back into Incomplete.
        _slaveDeviceInfo = slaveDevice;
        UpdateImportingDataStatus();
    }

    public ImportingDataStatuses ImportingDataStatus
    {
        get => _importingDataStatus;
        // The setter is public, so a status set from outside stays only until the next include,
        // remove or clear recomputes it.
        set
        {
            _importingDataStatus = value;
            ImportingDataStatusChanged.Invoke();
        }
    }

    public IPrilaVoData GetImportingData()
    {
        // Any status other than DeviceImportingDataComplete, including Incomplete, selects PROFILE
        // mode.
        var importMode = ImportingDataStatus == ImportingDataStatuses.DeviceImportingDataComplete
            ? PrilaVoMode.SLAVE_DEVICE
            : PrilaVoMode.PROFILE;
        return _dataCollector.GetImportingData(importMode, _slaveDeviceInfo);
    }

    public void ClearImportingData()
    {
        _devices.Clear();
        _modules.Clear();

        _slaveDeviceInfo = null;

        UpdateImportingDataStatus();
    }

    private void UpdateImportingDataStatus()
    {
        var hasDevices = _devices.Any();
        var hasModules = _modules.Any();
        var hasSlaveDeviceInfo = _slaveDeviceInfo is not null;

        // Devices win: one device with modules and slave info still gives
        // DeviceImportingDataComplete. Modules count only together with slave device info, so
        // modules alone, or slave info alone, give Incomplete.
        ImportingDataStatus =
            hasDevices ? ImportingDataStatuses.DeviceImportingDataComplete :
            (hasSlaveDeviceInfo && hasModules )? ImportingDataStatuses.ProfileImportingDataComplete :
            ImportingDataStatuses.Incomplete;
    }
}
