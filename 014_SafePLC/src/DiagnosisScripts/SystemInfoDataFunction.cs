/*
 * Reads FL_SYSTEM_INFO diagnosis bytes through GetDiagData with the number 48 and returns that
 * array unchanged.
 */
using System;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
    public class SystemInfoDataFunction
    {
        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {

            return (connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO", connectClass.DeviceId), 48));
        }
    }
}
