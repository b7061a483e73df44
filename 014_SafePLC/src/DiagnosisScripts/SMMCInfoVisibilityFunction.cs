using ConnectionClassLibrary;
using SMXDeviceInterface;

namespace DiagnosisScripts
{
    /// <summary>
    /// visibility function for the SMMCInfo
    /// </summary>
    public class SMMCInfoVisibilityFunction
    {
        /// <summary>
        /// always shows the smmc info
        /// </summary>
        /// <param name="dataDoc"></param>
        /// <param name="connectClass"></param>
        /// <returns></returns>
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            // Unconditional: the SMMC info is offered for every document and connection, even when
            // either argument is null.
            return true;
        }
    }
}
