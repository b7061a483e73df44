/*
 * Selects one of nine diagnostic devices on the connected unit and reads back its diagnostic data.
 * GetData turns the view model's device number into a per-device command code and sends that
 * command. It then requests the data with a second command code. Both codes are looked up by name
 * against the connection's device id.
 */
using ConnectionClassLibrary;
using System.Windows;
using AlneZo;
using ZipLib;
using Microsoft.Win32.SafeHandles;
using System.Printing;
using GalaSoft.MvvmLight.Messaging;


namespace DiagnosisScripts
{
    public class LogBookFunction
    {
        /// <summary>
        /// viewModel is dynamic, so the device-number property is bound at run time, and a view
        /// model without that property throws when the first comparison runs.
        /// </summary>
        public static byte[] GetData(dynamic viewModel, ConnectClass connectClass)
        {
            // Device numbers 1 to 9 map to FL_DIAGDEVICE0 to FL_DIAGDEVICE8, one below the number,
            // so 3 sends FL_DIAGDEVICE2. Each command carries a zero byte argument in the
            // connection's current send mode.
            if (viewModel.IDP_Encoder_Position_Device_Number == 1)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE0", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 2)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE1", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 3)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE2", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            } 
            if (viewModel.IDP_Encoder_Position_Device_Number == 4)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE3", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            }
            if (viewModel.IDP_Encoder_Position_Device_Number == 5)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE4", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            } 
            if (viewModel.IDP_Encoder_Position_Device_Number == 6)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE5", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            } 
            if (viewModel.IDP_Encoder_Position_Device_Number == 7)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE6", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            } 
            if (viewModel.IDP_Encoder_Position_Device_Number == 8)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE7", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            } 
            if (viewModel.IDP_Encoder_Position_Device_Number == 9)
            {
                connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE8", connectClass.DeviceId), (byte)0, connectClass.CurrentSendMode);
            }

            // This read runs even when the device number is outside 1 to 9, in which case no
            // selection command is sent first. The 504-byte request is passed with the FL_PASS1_PT
            // code.
            return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", connectClass.DeviceId), 504);//0x1f8
        }

    }
}
