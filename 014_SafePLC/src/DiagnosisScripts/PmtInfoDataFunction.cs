/*
 * Fetches data through the connection's Download call with the DS_DNLDATABLOCK_CRC command code
 * and 0, and returns that byte array as is.
 */
using System;
using DiagnosisScripts;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
    public class PmtInfoDataFunction
    {
        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {

            return connectClass.Download(DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC", connectClass.DeviceId), 0);
        }
    }
}
