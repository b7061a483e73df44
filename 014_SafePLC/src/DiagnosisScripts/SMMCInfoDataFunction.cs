/*
 * Reads FL_DIAG_SMMC diagnosis bytes through GetDiagData with the number 60 and returns that array
 * unchanged.
 */
using System;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
    public class SMMCInfoDataFunction
    {
        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {
            return (connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_DIAG_SMMC", connectClass.DeviceId), 60));
        }
    }
}
