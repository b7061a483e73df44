global using FastTranslate = ConnectionClassLibrary.FastTranslate;
using System.Reflection;

namespace Diagnosis
{
    /// <summary>
    /// Version query for hosts that list the loaded assemblies.
    /// </summary>
    public static class DiagnosisClass
    {
        public static string GetVersion()
        {
            return Assembly.GetExecutingAssembly().GetName().Version.ToString();
        }
    }

    /// <summary>
    /// FSoE frame commands as reported in FBusCell_SCP_Typ.FSoESA (the FSoE command codes).
    /// </summary>
    enum FSoE_CTL
    {
        DATA = 0x08,
        RESET = 0x2A,
        DATA_without_SafeData = 0x36,
        SESSION = 0x4E,
        PARAMETER = 0x52,
        CONNECTION = 0x64
    }

    static class SafetyMasterMC
    {
        /// <summary>
        /// States of one SMMC peer (T_SMMC_DIAG_PEER.bStatus, SMMC_DIAG_PEER_STATUS).
        /// </summary>
        public enum SMMC_STATUS
        {
            OFF = 0,
            WAITTELEGRAM,
            UID,
            PREPROCESS,
            PROCESS
        }
    }
}
