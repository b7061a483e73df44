/*
 * Sends the FL_HIDDEN_FIRMWARE_PARAMS command and returns the reply packet's data. It returns null
 * when the connected device is a Compact, when the command is already queued, or when the command
 * does not end in Success.
 */
using System;
using ConnectionClassLibrary;
using AlneZo;

namespace DiagnosisScripts
{
    public class FirmwareInfoDataFunction
    {
        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {

            if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId))
            {
                return null;
            }

            // Skipping while the same command is still queued keeps repeated calls from stacking
            // duplicate requests.
            if (connectClass.IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", connectClass.DeviceId)))
                return null;

            ConnectionConfig.Command command = connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS", connectClass.DeviceId), 0x06, 0);

            if (command.State == DynEnums.ValueOf("Command_State.Success", connectClass.DeviceId))
            {
                return command.RecievePacket.Data;
            }
            else
                return null;
        }

    }
}
