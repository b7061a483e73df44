using ConnectionClassLibrary;
using SMXDeviceInterface;
using AlneZo;
using static AlneZo.DynEnums;

namespace DiagnosisScripts
{
    /// <summary>
    /// Data function to get SDDC Info 
    /// </summary>
    public class SDDCInfoDataFunction
    {
        /// <summary>
        /// Gets the data
        /// </summary>
        /// <returns>Value of channel</returns>
        public static byte[] GetData(object viewModel, ConnectClass connectClass)
        {
            // The command code is looked up for the connected device's id rather than being a
            // fixed value.
            // get the diaginfo object and the byte array
            return connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_DIAG_SDDC", connectClass.DeviceId), 60);

        }

    }
}
