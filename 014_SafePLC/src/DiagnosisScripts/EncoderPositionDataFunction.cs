/*
 * Selects a diagnostic device on the connection by its number, then reads scope data for an
 * encoder speed channel chosen from the connected device type and the axis number, returning those
 * bytes. The selection command is sent before the read, so the read follows it. A device number
 * outside 1 to 9 sends no selection command, but the read still happens.
 */
using ConnectionClassLibrary;
using AlneZo;

namespace DiagnosisScripts
{
    public class EncoderPositionDataFunction
    {
        /// <summary>
        /// viewModel is dynamic, so its properties are looked up only at runtime, and a missing one
        /// fails only when this method runs.
        /// </summary>
        public static byte[] GetData(dynamic viewModel, ConnectClass connectClass)
        {
            // Device numbers map one below their command name, so for example 3 sends
            // FL_DIAGDEVICE2 and 9 sends FL_DIAGDEVICE8.
            if (viewModel.IDP_Encoder_Position_Device_Number == 1)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 2)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 3)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 4)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 5)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 6)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 7)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 8)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 9)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", connectClass.DeviceId), 0x00, connectClass.CurrentSendMode);
            }

            // The axis 2 channel is used only when the device type is Compact and the axis is 2;
            // any other case, such as a non-Compact device with axis 2, uses the axis 1 channel.
            int identifier = connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId) && viewModel.IDP_Encoder_Position_Axis_Number == 2 ? DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE2", connectClass.DeviceId) : DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE1", connectClass.DeviceId);
            // The result of GetScopeData is returned as is.
            return connectClass.GetScopeData(identifier);
        }
    }
}
