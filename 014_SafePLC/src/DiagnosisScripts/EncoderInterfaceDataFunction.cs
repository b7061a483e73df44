/*
 * Reads encoder diagnosis data for one chosen device. GetData first sends a select command for the
 * device number held in the view model, then requests the encoder diagnosis block through the same
 * connection and returns the bytes. Both command codes are looked up by name for the connection's
 * current device id.
 */
using ConnectionClassLibrary;
using AlneZo;

namespace DiagnosisScripts
{
    public class EncoderInterfaceDataFunction
    {
        /// <summary>
        /// The view model is dynamic, so IDP_Encoder_Position_Device_Number is resolved only at
        /// runtime, and each comparison below reads it again.
        /// </summary>
        public static byte[] GetData(dynamic viewModel, ConnectClass connectClass)
        {
            // The one-based device number maps to a zero-based command name: 1 selects
            // FL_DIAGDEVICE0 and 9 selects FL_DIAGDEVICE8. The checks are independent, so at most
            // one of them matches.
            if (viewModel.IDP_Encoder_Position_Device_Number == 1)
            {
                // The command code is resolved by name against connectClass.DeviceId and sent with
                // argument 0 in the connection's current send mode.
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 2)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 3)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 4)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 5)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 6)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 7)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 8)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 9)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", connectClass.DeviceId), 0, connectClass.CurrentSendMode);
            }

            // This request runs in every case; for a number outside 1 to 9, such as 0 or 10, no
            // select command is sent before it. The byte array from GetDiagData is returned
            // directly.
            return connectClass.GetDiagData(
                DynEnums.ValueOf("Command_Code.FL_PASS1_PICENCODER", connectClass.DeviceId), 60);
        }
    }
}
