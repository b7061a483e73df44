using ConnectionClassLibrary;
using SMXDeviceInterface;

namespace DiagnosisScripts
{
    /// <summary>
    /// Visibility Function for SDDC Info
    /// </summary>
    public class SDDCInfoVisibilityFunction
    {
        /// <summary>
        /// Gets a value indicating whether [show SDDC Information].
        /// </summary>
        /// <value>
        ///   <c>true</c> if [show SDDC Information]; otherwise, <c>false</c>.
        /// </value>
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            // Controlled by a global configuration switch. Neither the document nor the connection
            // affects the result.
            return SMXDeviceInterface.Config.SDDCInfoActivate;
        }
    }
}
