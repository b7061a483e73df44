using ConnectionClassLibrary;
using SMXDeviceInterface;
using static AlneZo.DynEnums;

namespace DiagnosisScripts
{
    /// <summary>
    /// Visibility function for the Encoder Tabs.
    /// </summary>
    public class EncoderTabsVisibilityFunction
    {
        /// <summary>
        /// gets if the diagnosis tabs with encoder infos are visible 
        /// </summary>
        /// <param name="dataDoc"></param>
        /// <param name="connectClass"></param>
        /// <returns></returns>
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            // Inverted flag: the encoder tabs stay visible unless the startup parameter sets
            // DisableDiagnosisEncoders.
            return !dataDoc.MyParentClass.StartupParameter.DisableDiagnosisEncoders;
        }
    }
}
