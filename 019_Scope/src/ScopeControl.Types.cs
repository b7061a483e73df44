/*
 * Supplies the nested types and shared static fields that the rest of ScopeControl uses. The
 * ScopeType enum lists the selectable schemas, and SchemaComboboxItem pairs one of them with a
 * display name so it can be put in a combo box. The delegates define the signatures of the
 * control's change events; ScopeForm subscribes to OnAxisChange and OnAccessIDChange with them.
 * IDCase and TKrsFrameType give named integer codes.
 */
using System;
using System.Windows.Forms;
using System.Drawing;
using Mitov.PlotLab;
using Mitov.SignalLab;

using AlneZo;

namespace Scope
{
    public partial class ScopeControl : System.Windows.Forms.UserControl, IDisposable
    {
        /// <summary>
        /// These three fields are static, so every ScopeControl instance in the process shares one
        /// copy; they start as an empty string, false and black.
        /// </summary>
        private static string Devicesubid = "";
        private static bool Extendedpi = false;
        private static Color CurrentCursorColor = Color.Black;

        /// <summary>
        /// A combo box calls ToString for the display text, so the list shows Name while Schema
        /// carries the value behind it.
        /// </summary>
        public class SchemaComboboxItem
        {
            public ScopeType Schema;
            public string Name;
            public SchemaComboboxItem(ScopeType scopeType, string scopeName)
            {
                Schema = scopeType;
                Name = scopeName;

            }
            public override string ToString()
            {
                // Calling ToString on Name throws a NullReferenceException if the item was built
                // with a null name.
                return Name.ToString();
            }
        }

        /// <summary>
        /// Only the numbers count, not the order of declaration: eELC3 is listed after eELC2 but
        /// holds 57, and eSWM takes 58, so all values from 0 to 71 stay unique.
        /// </summary>
        public enum ScopeType
        {
            eEncoder = 0,
            eSpeedEncoder = 1,
            eESS1 = 2,
            eESS2 = 3,
            eESS3 = 4,
            eESS4 = 5,
            eELC2 = 6,
            eELC3 = 57,
            eMsc1Filter = 7,
            ePsc1Filter = 8,
            eSensorPass = 9,
            eEncoderPosition = 10,
            eAnalogFilter = 11,
            eAnalogAdder = 12,
            eAnalog = 13,
            eEncoderSCP = 14,
            eSpeedEncoderSCP = 15,
            eSDI_SCP = 16,
            eSLI_SCP = 17,
            eSEL_SCP = 18,
            eSSX_SCP = 19,
            eSLP_SCP = 20,
            eSLS_SCP = 21,
            eSCA_SCP = 22,
            eSCA_Position = 23,
            eSOS_SCP = 24,
            eRobotAxis = 25,
            eTcpPosition = 26,
            eTcpOrientation = 27,
            eGuard = 28,
            eSLSc = 29,
            eSZMc = 30,
            eSOMc = 31,
            eSCUc = 32,
            eSLA = 33,
            eEncoderPass1_EncoderBox = 34,
            eEncoderPass2_EncoderBox = 35,
            eSLA_EncoderBox = 36,
            eEncoderPositionPass1SCP = 37,
            eEncoderSpeedPass1SCP = 38,
            eEVCPosition = 39,
            eEVCSpeed = 40,
            eSOS_Pos = 41,
            eSOS_Speed = 42,
            eSDI_Pos = 43,
            eSDI_Speed = 44,
            eSCU_MPM1 = 45,
            eSCU_MPM2 = 46,
            eSBT = 47,
            eSLI_DSMD = 48,
            eSEL_DSMD = 49,
            eSSX_DSMD = 50,
            eSLP_DSMD = 51,
            eSLS_DSMD = 52,
            eSCA_DSMD = 53,
            eSCA_Position_DSMD = 54,
            eEncoderDSMD = 55,
            eSAR_DSMD = 56,
            eSWM = 58,
            dcs_Encoder_data = 59,
            dcs_ESS1_data = 60,
            dcs_Speed_Encoder = 61,
            dcs_ELC1_data = 62,
            dcs_ELC2_data = 63,
            dcs_MSC1_data = 64,
            dcs_MSC2_data = 65,
            dcs_MSC3_data = 66,
            dcs_MSC4_data = 67,
            dcs_SLA1_data = 68,
            dcs_SLA2_data = 69,
            dcs_SLA3_data = 70,
            dcs_SLA4_data = 71,
        }
        /// <summary>
        /// Only the value 0 is marked invalid; the other two codes are given here without
        /// explanation.
        /// </summary>
        private enum TKrsFrameType
        {
            eKrsFrameTypeInvalid = 0x00,
            eKrsFrameEuler = 0x0f,
            eKrsFrameCardan = 0x33
        };

        public delegate void AxisEventHandler(byte AxisNo);
        public delegate void DeviceEventHandler(byte DeviceNo);
        /// <summary>
        /// The handler receives the schema together with the access ID, so one subscriber can tell
        /// which function the ID belongs to.
        /// </summary>
        public delegate void AccessIDEventHandler(ScopeType Function, byte AccessID);

        /// <summary>
        /// The values are given explicitly, so 0 to 3 stay fixed even if the members are reordered.
        /// </summary>
        public enum IDCase : int { None = 0, Axis = 1, AccessID = 2, Robot = 3 }
    }
}
