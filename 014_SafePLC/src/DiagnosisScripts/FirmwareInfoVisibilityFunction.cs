using ConnectionClassLibrary;
using SMXDeviceInterface;

namespace DiagnosisScripts
{
    /// <summary>
    /// Visibility Function for Firmware Info
    /// </summary>
    public class FirmwareInfoVisibilityFunction
    {
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            // Driven only by the static debug flag, independent of document and device.
            return ConnectClass.DebugMode;
        }

    }
}
