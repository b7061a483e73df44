using ConnectionClassLibrary;
using SMXDeviceInterface;
using AlneZo;

namespace DiagnosisScripts
{
    /// <summary>
    /// Visibility Function for PMT Info
    /// </summary>
    public class PmtInfoVisibilityFunction
    {
        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is visible; otherwise, <c>false</c>.
        /// </value>
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            // Shown only for a compact or modular device, and only when IsSupportVersion returns 1
            // for that device type's minimum PMT info version. Any other device type gives false.
            if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId)
            && dataDoc.IsSupportVersion(Config.MinPMTInfoVersion_Compact) == 1)
            {
                return true;
            }
            else if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId)
            && dataDoc.IsSupportVersion(Config.MinPMTInfoVersion_Modular) == 1)
            {
                return true;
            }

            return false;
        }
    }
}
