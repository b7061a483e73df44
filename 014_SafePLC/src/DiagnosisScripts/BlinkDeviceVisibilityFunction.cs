/*
 * Decides visibility from the static Config.BlinkDeviceActivate flag alone; neither argument is
 * consulted.
 */
using ConnectionClassLibrary;
using SMXDeviceInterface;
using AlneZo;
using static AlneZo.DynEnums;

namespace DiagnosisScripts
{
    public class BlinkDeviceVisibilityFunction
    {
        public static bool GetVisibility(DataClass dataDoc, ConnectClass connectClass)
        {
            return SMXDeviceInterface.Config.BlinkDeviceActivate;
        }
    }
}
