using System;
using System.Runtime.InteropServices;

namespace SMXDeviceInterface_Conf
{
    public static class Config
    {
        /// <summary>
        /// Valid range and default of a parameter, as the range check returns it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        public struct Range_typ
        {
            public double min;
            public double max;
            public double def;
        }
    }

    public static class SmxDefines
    {
        /// <summary>
        /// Normalisation of position (P_) and speed (V_) values of one encoder: factor, limits,
        /// norm value and shift, and the cycle time they were computed for.
        /// </summary>
        public class SMXNormInfo_typ
        {
            public int P_factor;
            public double P_max;
            public double P_min;
            public int P_norm;
            public double P_minUsed;
            public int V_factor;
            public double V_max;
            public double V_min;
            public int V_norm;
            public double V_minUsed;
            public short ShiftvalPos;
            public short ShiftvalSpeed;
            public double Zykluszeit;

            public void Clear()
            {
                P_factor = 0; P_max = 0; P_min = 0; P_norm = 0; P_minUsed = 0;
                V_factor = 0; V_max = 0; V_min = 0; V_norm = 0; V_minUsed = 0;
                ShiftvalPos = 0; ShiftvalSpeed = 0; Zykluszeit = 0;
            }
        }
    }
}
