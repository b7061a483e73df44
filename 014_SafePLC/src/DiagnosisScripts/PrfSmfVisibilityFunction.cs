/*
 * Shows PRF/SMF versions only when IsSupportVersion(Config.MinPRFSMFVersion) returns exactly 1;
 * any other result hides them.
 */
using ConnectionClassLibrary;
using SMXDeviceInterface;

namespace DiagnosisScripts
{
    /// <summary>
    /// Visibility Function for PRF/SMF Versions
    /// </summary>
    public class PrfSmfVisibilityFunction
    {
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            return dataDoc.IsSupportVersion(Config.MinPRFSMFVersion) == 1;
        }

    }
}
