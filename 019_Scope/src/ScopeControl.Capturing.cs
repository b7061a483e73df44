/*
 * Part of a Windows Forms scope control that starts a capture, switches the interface language,
 * tracks the selected axis and access ID, and closes the device connection. The LanguageID setter
 * translates each caption and fills the schema combo box slot by slot, choosing the list from the
 * connected device type and, for Modular200, from the device sub-ID. The CurrentAxis setter stores
 * a 1-based axis number and sends it to the shared ConnectClass, either as a flattened device/axis
 * index from CurrentRelativeAxisSCP or as the raw axis ID. ShowAxisCase rebuilds the axis list and
 * reselects the stored axis. CloseConnection clears ConnectClass, so HasConnection is false
 * afterwards.
 */
using System.Windows.Forms;
using System;
using Mitov.PlotLab;
using Mitov.SignalLab;
using ConnectionClassLibrary;
using AlneZo;

namespace Scope
{
    public partial class ScopeControl : System.Windows.Forms.UserControl, IDisposable
    {
        /// <summary>
        /// Capture is started the same way as a click on the start/stop button; when it stops, the
        /// recording is saved to recordingPath.
        /// </summary>
        public void StartCapturing(string recordingPath)
        {
            // The path is stored before the click handler runs, so anything that reads
            // RecordingPath during or after this capture sees the new value.
            RecordingPath = recordingPath;
            // Null is passed for both sender and event args, so SSbutton_Click must not
            // dereference either of them when it is called from here.
            SSbutton_Click(null, null);
        }

        /// <summary>
        /// Holds the path given to StartCapturing; nothing shown here clears it, so it keeps its
        /// value after the capture.
        /// </summary>
        private string RecordingPath;

        /// <summary>
        /// Reading returns the stored language; setting it translates every caption and rewrites
        /// the schema list for the current device.
        /// </summary>
        public int LanguageID
        {
            get { return CLanguageID; }
            set
            {
                CLanguageID = value;
                // The control's own title uses ScopeXMLHeader as its translation key, not a
                // literal string.
                this.Text = FastTranslate.Translate(ScopeXMLHeader, CLanguageID);

                Schemlabel.Text = FastTranslate.Translate("Scheme", CLanguageID);
                Savebutton.Text = FastTranslate.Translate("Save", CLanguageID);
                Loadbutton.Text = FastTranslate.Translate("Load", CLanguageID);
                Importbutton.Text = FastTranslate.Translate("Import", CLanguageID);
                Exportbutton.Text = FastTranslate.Translate("Export", CLanguageID);

                // Only the first branch whose device type matches runs. If none matches, the
                // schema items are left unchanged. Each assignment to Items[i] replaces an entry
                // that must already exist, because the ComboBox item collection throws
                // ArgumentOutOfRangeException for an index at or past Count. The combo box must
                // therefore hold enough items before this runs, for example at least 13 for
                // Compact, or 15 with analog functions.
                if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    //This edition of the control is specified for responsible for drawing oscilloscope in Compact firm-ware
                    //And displaying corresponding schema scales comboBox options
                    SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID));
                    SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID));
                    SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eESS1, FastTranslate.Translate("Data SSX1 Block", CLanguageID));
                    SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eESS2, FastTranslate.Translate("Data SSX2 Block", CLanguageID));
                    SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eESS3, FastTranslate.Translate("Data SSX3 Block", CLanguageID));
                    SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eESS4, FastTranslate.Translate("Data SSX4 Block", CLanguageID));
                    SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eELC2, FastTranslate.Translate("SEL (Time Based)", CLanguageID));
                    SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eELC3, FastTranslate.Translate("SEL (Stop Position Peak)", CLanguageID));

                    // The captions SLS Filter and SCA Filter are paired with eMsc1Filter and
                    // ePsc1Filter, so the text shown and the enum name differ for these two slots.
                    SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eMsc1Filter, FastTranslate.Translate("SLS Filter", CLanguageID));
                    SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.ePsc1Filter, FastTranslate.Translate("SCA Filter", CLanguageID));

                    SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSensorPass, FastTranslate.Translate("Sensor Pass", CLanguageID));
                    SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID));

                    SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eSLA, FastTranslate.Translate("SLA", CLanguageID));

                    //if analog functions enabled
                    if (AnalogFunctions)
                    {
                        // Slots 13 and 14 are written only when analog functions are on; otherwise
                        // they keep whatever entry they held before.
                        SchemacomboBox.Items[13] = new SchemaComboboxItem(ScopeType.eAnalogFilter, FastTranslate.Translate("Analog Filter", CLanguageID));
                        SchemacomboBox.Items[14] = new SchemaComboboxItem(ScopeType.eAnalogAdder, FastTranslate.Translate("Analog Adder", CLanguageID));

                    }
                    

                }
                else if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                {
                    //This edition of the control is specified for responsible for drawing oscilloscope in DCS firm-ware
                    //And displaying corresponding schema scales comboBox options
                    SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.dcs_Encoder_data, FastTranslate.Translate("Encoder Data", CLanguageID));
                    // In the DCS list, slot 1 holds ESS1 data and Speed Encoder moves to slot 2,
                    // the reverse of the Compact and Modular order.
                    SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.dcs_ESS1_data, FastTranslate.Translate("ESS1 Data", CLanguageID));
                    SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.dcs_Speed_Encoder, FastTranslate.Translate("Speed Encoder", CLanguageID));
                    SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.dcs_ELC1_data, FastTranslate.Translate("ELC1 data", CLanguageID));
                    SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.dcs_ELC2_data, FastTranslate.Translate("ELC2 data", CLanguageID));
                    SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.dcs_MSC1_data, FastTranslate.Translate("MSC1 data", CLanguageID));
                    SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.dcs_MSC2_data, FastTranslate.Translate("MSC2 data", CLanguageID));
                    SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.dcs_MSC3_data, FastTranslate.Translate("MSC3 data", CLanguageID));
                    SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.dcs_MSC4_data, FastTranslate.Translate("MSC4 data", CLanguageID));
                    SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.dcs_SLA1_data, FastTranslate.Translate("SLA1 data", CLanguageID));
                    SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.dcs_SLA2_data, FastTranslate.Translate("SLA2 data", CLanguageID));
                    SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.dcs_SLA3_data, FastTranslate.Translate("SLA3 data", CLanguageID));
                    SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.dcs_SLA4_data, FastTranslate.Translate("SLA4 data", CLanguageID));
                }
                else if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    //This edition of the control is specified for responsible for drawing oscilloscope in Modular firm-ware
                    //And displaying corresponding schema scales comboBox options
                    SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID));
                    SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID));
                    SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eESS1, FastTranslate.Translate("Data SSX1 Block", CLanguageID));
                    SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eESS2, FastTranslate.Translate("Data SSX2 Block", CLanguageID));
                    // The Modular list fills only slots 0 to 7 and has just one SEL entry, the
                    // time-based one, unlike Compact.
                    SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eELC2, FastTranslate.Translate("SEL (Time Based)", CLanguageID));

                    SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eMsc1Filter, FastTranslate.Translate("SLS Filter", CLanguageID));
                    SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.ePsc1Filter, FastTranslate.Translate("SCA Filter", CLanguageID));

                    SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID));


                    //if analog functions enabled
                    if (AnalogFunctions)
                    {
                        // Modular puts a single eAnalog entry in slot 8, where Compact uses a
                        // filter/adder pair in slots 13 and 14.
                        SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eAnalog, FastTranslate.Translate("Analog", CLanguageID));
                    }
                    

                }
                //If device type is SMX200 - alter comboBox with the relevant measuring schemas
                else if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                {
                    //This edition of the control is specified for responsible for drawing oscilloscope in Modular firm-ware
                    //And displaying corresponding schema scales comboBox options
                    SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoderSCP, FastTranslate.Translate("Encoder Data", CLanguageID));
                    // Slots 0 to 13 form the base list for every Modular200 sub-ID. The sub-ID
                    // blocks below overwrite parts of it, and all their checks use exact,
                    // case-sensitive string equality.
                    SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSpeedEncoderSCP, FastTranslate.Translate("Speed Encoder", CLanguageID));
                    SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eEncoderPositionPass1SCP, FastTranslate.Translate("Position Pass1", CLanguageID));
                    SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eEncoderSpeedPass1SCP, FastTranslate.Translate("Speed Pass1", CLanguageID));
                    SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eSDI_SCP, FastTranslate.Translate("SDI", CLanguageID));
                    SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eSLI_SCP, FastTranslate.Translate("SLI", CLanguageID));
                    SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eSEL_SCP, FastTranslate.Translate("SEL", CLanguageID));
                    SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eSSX_SCP, FastTranslate.Translate("SSX", CLanguageID));
                    SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eSLP_SCP, FastTranslate.Translate("SLP", CLanguageID));
                    SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.eSLS_SCP, FastTranslate.Translate("SLS", CLanguageID));
                    SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSCA_SCP, FastTranslate.Translate("SCA", CLanguageID));
                    SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eSCA_Position, FastTranslate.Translate("SCA Position", CLanguageID));
                    SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eSOS_SCP, FastTranslate.Translate("SOS", CLanguageID));
                    SchemacomboBox.Items[13] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));

                    if ((Devicesubid == "ID_Dev_SMX200") || (Devicesubid == "ID_Dev_SCU_2") || (Devicesubid == "ID_Dev_SCU-1-EC")
                    || (Devicesubid == "ID_Dev_SMX200_S") || (Devicesubid == "ID_Dev_SMX200_S_SARC") || (Devicesubid == "ID_Dev_SCU-1-EC_S") || (Devicesubid == "ID_Dev_SCU-1-EC_S_SARC"))
                    {
                        // For this first group of sub-IDs, slots 14 to 16 are filled on top of the
                        // untouched base list in slots 0 to 13.
                        SchemacomboBox.Items[14] = new SchemaComboboxItem(ScopeType.eSCU_MPM1, FastTranslate.Translate("MPM1", CLanguageID));
                        SchemacomboBox.Items[15] = new SchemaComboboxItem(ScopeType.eSCU_MPM2, FastTranslate.Translate("MPM2", CLanguageID));
                        SchemacomboBox.Items[16] = new SchemaComboboxItem(ScopeType.eSWM, FastTranslate.Translate("SWM", CLanguageID));
                    }
                    if ((Devicesubid == "ID_Dev_LTI") || (Devicesubid == "ID_Dev_SDC_HDSL_1A") || (Devicesubid == "ID_Dev_SDC_HDSL_2A")
                     || (Devicesubid == "ID_Dev_SDC_HDSL_3A") || (Devicesubid == "ID_Dev_SDC_Resolver_HDSL_1A") || (Devicesubid == "ID_Dev_SDC_Resolver_HDSL_2A") || (Devicesubid == "ID_Dev_SDC_Resolver_HDSL_3A") || (Devicesubid == "ID_Dev_SDC_Resolver_1A") || (Devicesubid == "ID_Dev_SDC_Resolver_2A") || (Devicesubid == "ID_Dev_SDC_Resolver_3A") || (Devicesubid == "ID_Dev_SDC_1A") || (Devicesubid == "ID_Dev_SDC_2A") || (Devicesubid == "ID_Dev_SDC_SinCos_1A") || (Devicesubid == "ID_Dev_SDC_SinCos_2A") || (Devicesubid == "ID_Dev_SDC_SinCos_3A") || (Devicesubid == "ID_Dev_SDC_RHDSL_1A") || (Devicesubid == "ID_Dev_SDC_RHDSL_2A") || (Devicesubid == "ID_Dev_SDC_RHDSL_3A"))
                    {
                        // This group moves SSX into slot 6, so the base SEL entry is dropped. For
                        // example, for ID_Dev_LTI slot 5 stays SLI, slot 6 becomes SSX instead of
                        // SEL, and slot 13 becomes SBT instead of SLA. Slots 14 and above are not
                        // written here.
                        SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eSSX_SCP, FastTranslate.Translate("SSX", CLanguageID));
                        SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eSLP_SCP, FastTranslate.Translate("SLP", CLanguageID));
                        SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eSLS_SCP, FastTranslate.Translate("SLS", CLanguageID));
                        SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.eSCA_SCP, FastTranslate.Translate("SCA", CLanguageID));
                        SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSCA_Position, FastTranslate.Translate("SCA Position", CLanguageID));
                        SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eSOS_SCP, FastTranslate.Translate("SOS", CLanguageID));
                        SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));
                        SchemacomboBox.Items[13] = new SchemaComboboxItem(ScopeType.eSBT, FastTranslate.Translate("SBT", CLanguageID));
                    }
                    // This block rewrites slots 0 to 18 and runs after the earlier subid checks,
                    // so for these subids its entries take the place of the generic SCP list.
                    if ((Devicesubid == "ID_Dev_MDSMD_1Axis") || (Devicesubid == "ID_Dev_SDM") || (Devicesubid == "ID_Dev_MDSMD")
                      || (Devicesubid == "ID_Dev_SAFEX_C15") || (Devicesubid == "ID_Dev_SAFEX_C12"))
                    {
                        SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID));
                        SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSpeedEncoderSCP, FastTranslate.Translate("Speed Encoder", CLanguageID));
                        SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eEncoderPositionPass1SCP, FastTranslate.Translate("Position Pass1", CLanguageID));
                        SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eEncoderSpeedPass1SCP, FastTranslate.Translate("Speed Pass1", CLanguageID));
                        SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID));
                        SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID));
                        SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID));
                        SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID));
                        SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID));
                        // Slot 18 is written between slots 8 and 9. The order of these assignments
                        // does not change the result, but the combo box needs at least 19 items
                        // for this sub-ID group.
                        SchemacomboBox.Items[18] = new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID));
                        SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.eSLP_DSMD, FastTranslate.Translate("SLP", CLanguageID));
                        SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID));
                        SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eSCA_DSMD, FastTranslate.Translate("SCA", CLanguageID));
                        SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eSCA_Position_DSMD, FastTranslate.Translate("SCA Position", CLanguageID));
                        SchemacomboBox.Items[13] = new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID));
                        SchemacomboBox.Items[14] = new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID));
                        SchemacomboBox.Items[15] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));
                        SchemacomboBox.Items[16] = new SchemaComboboxItem(ScopeType.eEVCPosition, FastTranslate.Translate("EVC Position", CLanguageID));
                        SchemacomboBox.Items[17] = new SchemaComboboxItem(ScopeType.eEVCSpeed, FastTranslate.Translate("EVC Speed", CLanguageID));
                    }

                    // The SDUX sub-IDs get the same list as the previous block without the two EVC
                    // entries, and SAR goes to slot 16 instead of 18. Slots 17 and 18 are not
                    // written here.
                    if ((Devicesubid == "ID_Dev_SDUX") || (Devicesubid == "ID_Dev_SDUX_1-1"))
                    {
                        SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID));
                        SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSpeedEncoderSCP, FastTranslate.Translate("Speed Encoder", CLanguageID));
                        SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eEncoderPositionPass1SCP, FastTranslate.Translate("Position Pass1", CLanguageID));
                        SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eEncoderSpeedPass1SCP, FastTranslate.Translate("Speed Pass1", CLanguageID));
                        SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID));
                        SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID));
                        SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID));
                        SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID));
                        SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID));
                        SchemacomboBox.Items[16] = new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID));
                        SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.eSLP_DSMD, FastTranslate.Translate("SLP", CLanguageID));
                        SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID));
                        SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eSCA_DSMD, FastTranslate.Translate("SCA", CLanguageID));
                        SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eSCA_Position_DSMD, FastTranslate.Translate("SCA Position", CLanguageID));
                        SchemacomboBox.Items[13] = new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID));
                        SchemacomboBox.Items[14] = new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID));
                        SchemacomboBox.Items[15] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));
                    }

                    if (Devicesubid == "ID_Dev_DSMD")
                    {
                        // The DSMD list is shorter and fills slots 0 to 12 only. Slot 13 keeps the
                        // base list's SLA entry, so SLA appears in both slot 10 and slot 13.
                        SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID));
                        SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID));
                        SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID));
                        SchemacomboBox.Items[3] = new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID));
                        SchemacomboBox.Items[4] = new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID));
                        SchemacomboBox.Items[5] = new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID));
                        SchemacomboBox.Items[6] = new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID));
                        SchemacomboBox.Items[7] = new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID));
                        SchemacomboBox.Items[8] = new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID));
                        SchemacomboBox.Items[9] = new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID));
                        SchemacomboBox.Items[10] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));
                        SchemacomboBox.Items[11] = new SchemaComboboxItem(ScopeType.eEVCPosition, FastTranslate.Translate("EVC Position", CLanguageID));
                        SchemacomboBox.Items[12] = new SchemaComboboxItem(ScopeType.eEVCSpeed, FastTranslate.Translate("EVC Speed", CLanguageID));
                    }
                       
                }
                //If device type is Encoderbox - alter comboBox with the relevant measuring schemas
                else if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
                {
                    //This edition of the control is specified for responsible for drawing oscilloscope in Encoderbox firm-ware
                    //And displaying corresponding schema scales comboBox options
                    SchemacomboBox.Items[0] = new SchemaComboboxItem(ScopeType.eEncoderPass1_EncoderBox, FastTranslate.Translate("Encoder Pass1", CLanguageID));
                    SchemacomboBox.Items[1] = new SchemaComboboxItem(ScopeType.eEncoderPass2_EncoderBox, FastTranslate.Translate("Encoder Pass2", CLanguageID));
                    SchemacomboBox.Items[2] = new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID));

                }

                // The axes are cast to DisplayAxis to reach their labels, and the cast throws if
                // MitovScope uses another axis type. The " (ms)" unit is appended after
                // translation, so it is never translated.
                var XLabel = ((Mitov.PlotLab.DisplayAxis)MitovScope.XAxis).AxisLabel;
                XLabel.Text = FastTranslate.Translate("Time", CLanguageID) + " (ms)";
                var YLabel = ((Mitov.PlotLab.DisplayAxis)MitovScope.YAxis).AxisLabel;
                YLabel.Text = FastTranslate.Translate("Value", CLanguageID);

                // The button's current caption is used as the translation key, so the key follows
                // whatever caption the start/stop state has set.
                SSbutton.Text = FastTranslate.Translate(SSbutton.Text, CLanguageID);
                Resetbutton.Text = FastTranslate.Translate("Reset", CLanguageID);

                // The Trigger column may be absent. Indexing Columns by name returns null in that
                // case, and the check avoids a NullReferenceException.
                if (OutputsdataGridView.Columns["Trigger"] != null)
                {
                    OutputsdataGridView.Columns["Trigger"].HeaderText = FastTranslate.Translate("Hold on change", CLanguageID);
                }
            }
        }

        public int CurrentActuallAxis
        {
            // Converts the stored 1-based axis ID to a 0-based index; axis 1 gives 0. The result
            // is an int, so a stored value of 0 gives -1 instead of wrapping.
            get { return CurrentAxisIDValue - 1; }
        }
        
        public byte CurrentAxis
        {
            set
            {
                // The value is a byte, so only 0 is rejected here, and axis IDs stay 1-based.
                if (value < 1)
                    return;
                    CurrentAxisIDValue = value;
                    // The status timer is switched off while the new access ID is sent and then
                    // back on, which also restarts its interval.
                    Statustimer.Enabled = false;
                    // Without braces, the else-if binds to the inner if, so both device branches
                    // run only when ConnectClass is not null. SCP and Modular200 send the
                    // flattened index from CurrentRelativeAxisSCP. Modular is checked against
                    // ConnectClass.ConnectedDeviceType instead of Device_Type and sends the raw
                    // axis ID. Any other device type sends nothing.
                    if (ConnectClass != null)
                        if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
                            ConnectClass.SetAccessIDSCP(CurrentRelativeAxisSCP);
                        else if( ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                            ConnectClass.SetAccessID(CurrentAxisIDValue); 
                    Statustimer.Enabled = true;
                    
                    // Subscribers receive the 0-based axis index, the same value as
                    // CurrentActuallAxis, not the 1-based ID that was set.
                    if(OnAxisChange != null)
                        OnAxisChange((byte)(CurrentAxisIDValue - 1));
            }
            get
            {
                return CurrentAxisIDValue;
            }
        }

        /// <summary>
        /// Flattens the selected device and axis into one byte index, using MaxAxis per device in
        /// axis mode and MaxRobotAxis in robot mode. For example, in axis mode with MaxAxis 12,
        /// device 2 and axis 3 give 2*12+3 = 27. The byte cast wraps results above 255, and any
        /// other ID case returns 0. The setter does nothing.
        /// </summary>
        public byte CurrentRelativeAxisSCP
        {
            set { ; }
            get
            {
                byte RelativeDeviceAxis0 = 0;
                if (CurrentIDCase == ScopeControl.IDCase.Axis)
                    RelativeDeviceAxis0 = (byte)(CurrentDeviceIDValue * MaxAxis + CurrentAxisIDValue);
                if (CurrentIDCase == ScopeControl.IDCase.Robot)
                    RelativeDeviceAxis0 = (byte)(CurrentDeviceIDValue * MaxRobotAxis + CurrentAxisIDValue);
                return RelativeDeviceAxis0;
            }
        }
        
        public byte CurrentAccessID
        {
            set
            {
                
                // Zero is ignored, matching CurrentAxis, so a stored access ID is always at least
                // 1.
                if (value < 1)
                    return;
                    CurrentAccessIDValue = value;
                    
                    // The event passes the current schema and the 0-based axis, not the new access
                    // ID, so handlers must read CurrentAccessID themselves.
                    if(OnAccessIDChange != null)
                        OnAccessIDChange(CurrentSchema, (byte)(CurrentAxisIDValue - 1));
            }
            get
            {
                return CurrentAccessIDValue;
            }
        }
        public bool HasConnection
        {
            get
            {
                // Reports only whether a connection object is held; it does not check the state of
                // the device.
                return ConnectClass != null;
            }

        }
        public void CloseConnection()
        {
            // Capturing stops and Hold is set before the connection is touched, so these flags
            // change even if the idle request below throws.
            Capturing = false;
            Hold = true;
            try
            {
                // An idle request is sent only when the device is not already idle. With no
                // connection this line throws a NullReferenceException, which still propagates
                // after the finally block runs, so callers should check HasConnection first.
                if (!ConnectClass.IsIdle)
                    ConnectClass.TryIdle();
            }
            finally { ConnectClass = null; }
        }
        /// <summary>
        /// Switches the ID selector to axis mode and rebuilds its list from MaxAxis, then selects
        /// an axis again.
        /// </summary>
        void ShowAxisCase()
        {
            IDlabel.Visible = IDcomboBox.Visible = true;
            IDlabel.Text = FastTranslate.Translate("Axis", CLanguageID);

            Devicelabel.Text = FastTranslate.Translate("Device", CLanguageID);

            // From here on, CurrentRelativeAxisSCP multiplies by MaxAxis rather than MaxRobotAxis.
            CurrentIDCase = IDCase.Axis;
                // The list is cleared first so that repeated calls do not add duplicates; clearing
                // also drops the current selection.
                IDcomboBox.Items.Clear();
            // The first 12 entries are plain numbers and later ones are numbered again from 1 as
            // virtual axes. For example, MaxAxis 14 gives "1" to "12", then "Virtual Axis 1" and
            // "Virtual Axis 2". The virtual-axis text is not translated.
            for (int i = 1; i <= MaxAxis; i++) 
            {
                if (i <= 12)
                    IDcomboBox.Items.Add(i.ToString());
                else
                    IDcomboBox.Items.Add("Virtual Axis " + (i-12).ToString());
            }

            // This reselects the stored 1-based axis by its 0-based index; for example, axis 5 in
            // a 16-item list selects index 4. If the list is too short, index 0 is selected, and
            // an empty list is left with no selection. Setting SelectedIndex raises the combo
            // box's SelectedIndexChanged event.
            if (IDcomboBox.Items.Count > CurrentAxis - 1) //Return last selected axis after Axis/Robot index change
                IDcomboBox.SelectedIndex = CurrentAxis - 1;
            else if (IDcomboBox.Items.Count > 0)
                IDcomboBox.SelectedIndex = 0;

        }
    }
}
