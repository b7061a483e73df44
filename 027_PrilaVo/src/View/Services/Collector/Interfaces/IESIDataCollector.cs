/*
 * Defines the contract for gathering device, module and slave device entries chosen for import and
 * handing them over as one import data object. Callers can read ImportingDataStatus, listen to a
 * parameterless change event, fetch the collected data with GetImportingData and empty it with
 * ClearImportingData.
 */
using SafePLC.LORRITOR.Import;
using SafePLC.LORRITOR.Import.Model;
using SafePLC.LORRITOR.Import.Result;
using SafePLC.LORRITOR.Import.Settings;


namespace PrilaVo.View.Services.Collector.Interfaces
{
	public interface IESIDataCollector
	{
		event System.Action ImportingDataStatusChanged;

		void IncludeDeviceToImport(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry);
		void RemoveDeviceFromImport(IDataCollectorEntry<IESISlaveDevice, IESISlaveDeviceImportSettings> deviceEntry);

		void IncludeModuleToImport(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry);
		void RemoveModuleFromImport(IDataCollectorEntry<IESIModule, IESIModuleImportSettings> moduleEntry);

		void IncludeSlaveDeviceToImport(ILibrarySlaveDeviceInfo slaveDevice);

		ImportingDataStatuses ImportingDataStatus { get; }

		IPrilaVoData GetImportingData();
		void ClearImportingData();
	}
}
