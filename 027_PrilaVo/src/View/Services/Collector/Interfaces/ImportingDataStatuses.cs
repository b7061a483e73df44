/*
 * Lists four import data states, with None as the default zero value.
 */
namespace PrilaVo.View.Services.Collector.Interfaces
{
	public enum ImportingDataStatuses
	{
		None,
		DeviceImportingDataComplete,
		ProfileImportingDataComplete,
		Incomplete,
	}
}
