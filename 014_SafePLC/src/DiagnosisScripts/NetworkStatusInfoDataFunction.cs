/*
 * Requests diagnosis data through GetDiagData with the FL_HIDDEN_FIRMWARE_PARAMS_ACK command code
 * and the number 60, and returns those bytes unchanged.
 */
using System;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
    public class NetworkStatusInfoDataFunction
    {

        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {

            return (connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_HIDDEN_FIRMWARE_PARAMS_ACK", connectClass.DeviceId), 60));
        }
    }
}
