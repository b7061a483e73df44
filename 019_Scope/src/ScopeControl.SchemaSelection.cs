/*
 * Fills the schema combo box with the scope schemas that the connected device's type and sub-ID
 * support, and handles the user's choices in the ID and schema combo boxes. Those handlers write
 * shared control state: CurrentAxis, CurrentAccessID and, through its setter, CurrentSchema. The
 * access-ID choice is also passed on to ConnectClass. Smaller helpers find or insert rows in the
 * cursor grid, track per-channel minimum and maximum of LiveValues, load per-axis position and
 * speed factors, and build a float from four bytes whose 16-bit halves are swapped.
 * InitSchemaComboBox must run before a schema can be picked, because the schema handler casts
 * every item to SchemaComboboxItem.
 */
using System;
using System.Text;
using System.Windows.Forms;
using ConnectionClassLibrary;
using AlneZo;
using System.IO.Ports;
using System.Timers;
using System.Drawing.Imaging;

namespace Scope
{
    public partial class ScopeControl : UserControl
    {
        /// <summary>
        /// Rebuilds the schema list from scratch for the current Device_Type, Devicesubid and
        /// isEmulatorMode. Device types are tested in order, and the first match fills the list and
        /// ends the method. Each item pairs a ScopeType with a label translated for CLanguageID.
        /// The handler reads only the ScopeType, so one label can stand for different schemas on
        /// different devices; "Encoder Data", for example, maps to eEncoder, dcs_Encoder_data,
        /// eEncoderDSMD or eEncoderSCP. If no device type matches, the list is left empty.
        /// bAnalogFunctions only has an effect on Modular devices and on non-emulator Compact
        /// devices.
        /// </summary>
        public void InitSchemaComboBox(bool bAnalogFunctions)
        {
            // Clearing first lets a repeated call, for example after a device change, replace the
            // list instead of adding a second copy of each entry.
            SchemacomboBox.Items.Clear();

            // modulares Erweiterungsmodul
            if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                // Items appear in the order they are added here, so reordering these lines changes
                // the order of the drop-down list and the index of each item.
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS1, FastTranslate.Translate("Data SSX1 Block", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS2, FastTranslate.Translate("Data SSX2 Block", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eELC2, FastTranslate.Translate("SEL (Time Based)", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eMsc1Filter, FastTranslate.Translate("SLS Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.ePsc1Filter, FastTranslate.Translate("SCA Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID)));

                // With analog functions on, the Modular list holds 9 entries instead of 8.
                if (bAnalogFunctions)
                {
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eAnalog, FastTranslate.Translate("Analog", CLanguageID)));
                }
                // Returning here keeps the later device-type checks from adding their entries as
                // well.
                return;
            }

            //isEmulatorMode wird nur vom Emulatorboard auf true gesetzt
            if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                // The emulator case gets only the three encoder schemas. bAnalogFunctions is
                // ignored here, so no analog entries are added.
                if (isEmulatorMode)
                {
                    // The enum values match those of the non-emulator branch, so switching modes
                    // keeps the same schema identity for these three entries.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID)));

                }
                else
                {
                    // A real Compact device gets 13 schemas, or 15 with analog functions. Unlike
                    // the Modular list, this one includes SSX3, SSX4, the second SEL variant,
                    // Sensor Pass and SLA.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS1, FastTranslate.Translate("Data SSX1 Block", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS2, FastTranslate.Translate("Data SSX2 Block", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS3, FastTranslate.Translate("Data SSX3 Block", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS4, FastTranslate.Translate("Data SSX4 Block", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eELC2, FastTranslate.Translate("SEL (Time Based)", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eELC3, FastTranslate.Translate("SEL (Stop Position Peak)", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eMsc1Filter, FastTranslate.Translate("SLS Filter", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.ePsc1Filter, FastTranslate.Translate("SCA Filter", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSensorPass, FastTranslate.Translate("Sensor Pass", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA, FastTranslate.Translate("SLA", CLanguageID)));


                    // Compact devices get the two analog variants eAnalogFilter and eAnalogAdder.
                    // Modular devices get the single eAnalog.
                    if (bAnalogFunctions)
                    {
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eAnalogFilter, FastTranslate.Translate("Analog Filter", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eAnalogAdder, FastTranslate.Translate("Analog Adder", CLanguageID)));
                    }
                }

                // Ends the method for every Compact device, whichever of the two branches ran.
                return;
            }

            // DCS devices use their own dcs_* schema values, so the handler sees schemas that
            // differ from the Modular or Compact ones even where a label is the same.
            if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
            {
                // DCS always gets the same 13 entries, with no analog or sub-ID variation.
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_Encoder_data, FastTranslate.Translate("Encoder Data", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_ESS1_data, FastTranslate.Translate("ESS1 Data", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_Speed_Encoder, FastTranslate.Translate("Speed Encoder", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_ELC1_data, FastTranslate.Translate("ELC1 Data", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_ELC2_data, FastTranslate.Translate("ELC2 Data", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_MSC1_data, FastTranslate.Translate("MSC1 Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_MSC2_data, FastTranslate.Translate("MSC2 Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_MSC3_data, FastTranslate.Translate("MSC3 Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_MSC4_data, FastTranslate.Translate("MSC4 Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_SLA1_data, FastTranslate.Translate("SLA1", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_SLA2_data, FastTranslate.Translate("SLA2", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_SLA3_data, FastTranslate.Translate("SLA3", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.dcs_SLA4_data, FastTranslate.Translate("SLA4", CLanguageID)));
				// Without this return, control would fall through to the Modular200/SCP check.
				// That check would not match a DCS device, but the return keeps each branch
				// self-contained.
				return;
            }

			// anderes modulares Erweiterungsmodul oder SCP			
			if (Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) || Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
            {
                // These three SCP schemas come first for every Modular200 or SCP device, before
                // any of the sub-ID groups below.
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSpeedEncoderSCP, FastTranslate.Translate("Speed Encoder", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderPositionPass1SCP, FastTranslate.Translate("Position Pass1", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderSpeedPass1SCP, FastTranslate.Translate("Speed Pass1", CLanguageID)));

                // Sub-IDs are compared by exact, case-sensitive string equality. A sub-ID that
                // matches none of the named groups falls to the final else and gets the generic
                // SCP list.
                if (Devicesubid == "ID_Dev_MDSMD_1Axis" || Devicesubid == "ID_Dev_MDSMD" || Devicesubid == "ID_Dev_SDM" || Devicesubid == "ID_Dev_SAFEX_C15" || Devicesubid == "ID_Dev_SAFEX_C12")
                {
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLP_DSMD, FastTranslate.Translate("SLP", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_DSMD, FastTranslate.Translate("SCA", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_Position_DSMD, FastTranslate.Translate("SCA Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                    // The two EVC schemas are added here and in the DSMD group, but not in the
                    // SDUX group.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEVCPosition, FastTranslate.Translate("EVC Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEVCSpeed, FastTranslate.Translate("EVC Speed", CLanguageID)));
                }
                else if (Devicesubid == "ID_Dev_SDUX" || Devicesubid == "ID_Dev_SDUX_1-1")
                {
                    // This group is the first group without the two EVC entries, giving 3 + 14 =
                    // 17 items in total.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLP_DSMD, FastTranslate.Translate("SLP", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_DSMD, FastTranslate.Translate("SCA", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_Position_DSMD, FastTranslate.Translate("SCA Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                }
                else if (Devicesubid == "ID_Dev_DSMD")
                {
                    // The DSMD group leaves out SLP, SCA and SCA Position but keeps the EVC pair,
                    // giving 3 + 13 = 16 items.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderDSMD, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Pos, FastTranslate.Translate("SDI Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_Speed, FastTranslate.Translate("SDI Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLI_DSMD, FastTranslate.Translate("SLI", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSEL_DSMD, FastTranslate.Translate("SEL", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_DSMD, FastTranslate.Translate("SSX", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSAR_DSMD, FastTranslate.Translate("SAR", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_DSMD, FastTranslate.Translate("SLS", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Pos, FastTranslate.Translate("SOS Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_Speed, FastTranslate.Translate("SOS Speed", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                    // These two entries come after SLA, so in this group they are the last items
                    // in the list.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEVCPosition, FastTranslate.Translate("EVC Position", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEVCSpeed, FastTranslate.Translate("EVC Speed", CLanguageID)));
                }
                else
                {
                    // For the remaining sub-IDs, Encoder, SDI and SLI use the *_SCP values instead
                    // of the *_DSMD ones. The SCA Position entries below use eSCA_Position rather
                    // than eSCA_Position_DSMD.
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderSCP, FastTranslate.Translate("Encoder Data", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSDI_SCP, FastTranslate.Translate("SDI", CLanguageID)));
                    SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLI_SCP, FastTranslate.Translate("SLI", CLanguageID)));

                    // This sub-ID group gets the full SCP set plus MPM1, MPM2 and SWM, giving 3 +
                    // 3 + 11 = 17 items.
                    if (Devicesubid == "ID_Dev_SMX200" || Devicesubid == "ID_Dev_SCU_2" || Devicesubid == "ID_Dev_SCU-1-EC" || Devicesubid == "ID_Dev_SMX200_S" || Devicesubid == "ID_Dev_SMX200_S_SARC" || Devicesubid == "ID_Dev_SCU-1-EC_S" || Devicesubid == "ID_Dev_SCU-1-EC_S_SARC")
                    {
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSEL_SCP, FastTranslate.Translate("SEL", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_SCP, FastTranslate.Translate("SSX", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLP_SCP, FastTranslate.Translate("SLP", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_SCP, FastTranslate.Translate("SLS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_SCP, FastTranslate.Translate("SCA", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_Position, FastTranslate.Translate("SCA Position", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_SCP, FastTranslate.Translate("SOS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                        // The three entries added after SLA appear only for the sub-IDs tested
                        // just above.
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCU_MPM1, FastTranslate.Translate("MPM1", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCU_MPM2, FastTranslate.Translate("MPM2", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSWM, FastTranslate.Translate("SWM", CLanguageID)));
                    }
                    else if (Devicesubid == "ID_Dev_LTI" || Devicesubid == "ID_Dev_SDC_HDSL_1A" || Devicesubid == "ID_Dev_SDC_HDSL_2A" || Devicesubid == "ID_Dev_SDC_HDSL_3A" ||
                     Devicesubid == "ID_Dev_SDC_Resolver_HDSL_1A" || Devicesubid == "ID_Dev_SDC_Resolver_HDSL_2A" || Devicesubid == "ID_Dev_SDC_Resolver_HDSL_3A" ||
                     Devicesubid == "ID_Dev_SDC_Resolver_1A" || Devicesubid == "ID_Dev_SDC_Resolver_2A" || Devicesubid == "ID_Dev_SDC_Resolver_3A" ||
                     Devicesubid == "ID_Dev_SDC_1A" || Devicesubid == "ID_Dev_SDC_2A" ||
                     Devicesubid == "ID_Dev_SDC_SinCos_1A" || Devicesubid == "ID_Dev_SDC_SinCos_2A" || Devicesubid == "ID_Dev_SDC_SinCos_3A" ||
                     Devicesubid == "ID_Dev_SDC_RHDSL_1A" || Devicesubid == "ID_Dev_SDC_RHDSL_2A" || Devicesubid == "ID_Dev_SDC_RHDSL_3A")
                    {
                        // This group has no SEL entry; it starts at SSX. The full list is 3 + 3 +
                        // 8 = 14 items.
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_SCP, FastTranslate.Translate("SSX", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLP_SCP, FastTranslate.Translate("SLP", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_SCP, FastTranslate.Translate("SLS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_SCP, FastTranslate.Translate("SCA", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_Position, FastTranslate.Translate("SCA Position", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_SCP, FastTranslate.Translate("SOS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                        // SBT is offered only to the sub-IDs listed in this condition.
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSBT, FastTranslate.Translate("SBT", CLanguageID)));
                    }
                    else
                    {
                        // This is the default for any other Modular200/SCP sub-ID: the SCP set
                        // without the extra MPM, SWM or SBT entries, giving 14 items. The method
                        // then reaches its end without an explicit return.
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSEL_SCP, FastTranslate.Translate("SEL", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSSX_SCP, FastTranslate.Translate("SSX", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLP_SCP, FastTranslate.Translate("SLP", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLS_SCP, FastTranslate.Translate("SLS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_SCP, FastTranslate.Translate("SCA", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSCA_Position, FastTranslate.Translate("SCA Position", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSOS_SCP, FastTranslate.Translate("SOS", CLanguageID)));
                        SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA_EncoderBox, FastTranslate.Translate("SLA", CLanguageID)));

                    }
                }
            }
        }

        /// <summary>
        /// Turns the zero-based combo index into a one-based ID: index 0 becomes ID 1 and index 3
        /// becomes ID 4. CurrentIDCase decides which state the ID goes to. The Axis and Robot cases
        /// both write CurrentAxis. With no selection, SelectedIndex is -1, so the stored value is
        /// 0.
        /// </summary>
        private void IDcomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            switch (CurrentIDCase)
            {
                case IDCase.Axis:
                    // The cast to byte truncates the value. An index of 255 would give 256, which
                    // the default unchecked context turns into 0.
                    CurrentAxis = (byte)(IDcomboBox.SelectedIndex + 1);
                    break;
                case IDCase.AccessID:
                    // CurrentAccessID is stored before the device call, so the value sent is the
                    // same as the one the control keeps.
                    CurrentAccessID = (byte)(IDcomboBox.SelectedIndex + 1);
                    // The guard schema uses the variant that also takes CurrentDevice. Every other
                    // schema sends the access ID alone.
                    if (CurrentSchema == ScopeType.eGuard)
                    {
                        ConnectClass.SetAccessIDGuard(CurrentAccessID, CurrentDevice);
                    }
                    else
                    {
                        ConnectClass.SetAccessID(CurrentAccessID);
                    }
                    break;
                case IDCase.Robot:
                    CurrentAxis = (byte)(IDcomboBox.SelectedIndex + 1);
                    break;
                default:
                    break;
            }
        }

        

        /// <summary>
        /// Every item must be a SchemaComboboxItem, which holds for the items added by
        /// InitSchemaComboBox. Any other item type would make this cast throw. The CurrentSchema
        /// setter selects the item of the schema it applies itself, before it has built that
        /// schema's channels; that selection is no new choice.
        /// </summary>
        private void SchemacomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // The assignment runs only when the chosen schema differs from the active one. Picking
            // the already active entry therefore does not call the CurrentSchema setter.
            if (((SchemaComboboxItem)SchemacomboBox.SelectedItem).Schema != CurrentSchema)
                CurrentSchema = ((SchemaComboboxItem)SchemacomboBox.SelectedItem).Schema;
        }

        /// <summary>
        /// Finds the cursor-grid row whose first cell matches Name, ignoring case through ToUpper
        /// on both sides. The first match in row order wins. Every row's first cell must hold a
        /// value, because ToString is called on it. With the default Add of -1 this is a lookup
        /// only, and a miss returns -1.
        /// </summary>
        int CursordataGridViewRowIndex(string Name, int Add = -1)
        {
            foreach (DataGridViewRow s in CursordataGridView.Rows)
                if (s.Cells[0].Value.ToString().ToUpper().Equals(Name.ToUpper()))
                    return s.Index;

            // When Add is given and the grid has at least one column, a missing name gets a new
            // row at position Add. Add must lie between 0 and the current row count, or Insert
            // throws. For example, with 3 rows, "X" absent and Add 1, a blank row is inserted at
            // index 1. Its first cell is set to "X", 1 is returned, and the former rows 1 and 2
            // become rows 2 and 3.
            if (Add != -1 && CursordataGridView.Columns.Count > 0)
            {
                CursordataGridView.Rows.Insert(Add, 1);
                // The name is stored as given, not upper-cased, so later lookups still match it in
                // any case.
                CursordataGridView.Rows[Add].Cells[0].Value = Name;
                return Add;
            }
            // This is reached when the name is missing and either Add is -1 or the grid has no
            // columns yet.
            return -1;
        }

        /// <summary>
        /// Updates MinValues and MaxValues element by element from LiveValues. Both arrays must be
        /// at least as long as LiveValues. The reset test reads the field TimePoint, not the
        /// timepoint argument.
        /// </summary>
        void GetMinMax(long timepoint)
        {
            for (int x = 0; x < LiveValues.Length; x++)
            {
                // While TimePoint is 0, both bounds are overwritten with the current value. This
                // starts a fresh range, so values from an earlier run are not carried over.
                // Afterwards, a live value of 7 against a stored minimum of 9 replaces the
                // minimum, while 12 against 9 leaves it as it is.
                if (MinValues[x] > LiveValues[x] || TimePoint == 0)
                    MinValues[x] = LiveValues[x];

                if (MaxValues[x] < LiveValues[x] || TimePoint == 0)
                    MaxValues[x] = LiveValues[x];
            }
        }

        /// <summary>
        /// Loads PFactor, VFactor and Einheit for a one-based SCP axis number from the
        /// SCP_PosFactor, SCP_SpeedFactor and SCP_Einheit arrays.
        /// </summary>
        void FillSCPFaktor(int CurrentRelativeAxisSCP)
        {
            // These defaults are reset on every call, so an axis number outside 1 to 12 never
            // keeps the factors of a previous axis.
            PFactor = VFactor = 1;
            Einheit = 5;
            // Axis numbers 1 to 12 are accepted, so each of the three arrays needs at least 12
            // entries. Axis 3, for example, reads index 2.
            if (CurrentRelativeAxisSCP >= 1 && CurrentRelativeAxisSCP <= 12)
            {
                PFactor = SCP_PosFactor[CurrentRelativeAxisSCP - 1];
                VFactor = SCP_SpeedFactor[CurrentRelativeAxisSCP - 1];
                Einheit = SCP_Einheit[CurrentRelativeAxisSCP - 1];
            }
        }

        /// <summary>
        /// Builds a float from the first four bytes of b after swapping their 16-bit halves. Any
        /// bytes after the fourth are ignored.
        /// </summary>
        float Reversefloat(byte[] b)
        {
            // An input shorter than four bytes, including an empty array, gives 0 instead of
            // throwing. A null array would still throw when Length is read.
            if (b.Length >= 4)
                return BitConverter.ToSingle(new byte[] { b[2], b[3], b[0], b[1] }, 0);
            return 0;
        }


    }
}
