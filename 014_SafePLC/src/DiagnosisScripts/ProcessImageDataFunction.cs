/*
 * Reads process-data diagnosis with the FL_PROZESSDATA command, choosing the second GetDiagData
 * argument from the device type.
 */
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
	public class ProcessImageDataFunction
	{
		public static byte[] GetData(object viewModel, ConnectClass connectClass)
		{
			// SupposedDeviceType is tested first, in the order Compact, Modular, SCP, Modular200.
			// The first match returns, so the later checks never run for it.
			if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId))
            {
                return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 220);
            }
			if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
            {
                return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 820);
            }
            if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", connectClass.DeviceId))
            {
                // For SCP, Get_AWL_Data runs before the read, and the second argument comes from
                // Device_MAX_PROZESSDIAG2.Length rather than a fixed number.
                connectClass.Get_AWL_Data();
                return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), DynEnums.ValueOf("Device_MAX_PROZESSDIAG2.Length", connectClass.DeviceId));
            }
            if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", connectClass.DeviceId))
            {
                connectClass.Get_AWL_Data();
                return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), DynEnums.ValueOf("Device_MAX_PROZESSDIAG2.Length", connectClass.DeviceId));
            }
			// This is reached only when SupposedDeviceType matched none of the four types. A
			// connected Modular device still selects 820, for example when the supposed type is
			// unmatched but a Modular device is connected.
			if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
            {
                return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 820);
            }
            // Every other case falls back to 220, the same value used for Compact.
            return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId), 220);
				
        }
	}
}
