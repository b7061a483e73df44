/*
 * Turns dotted symbolic addresses into bit states read from process-image objects and writes them,
 * along with system-information fields, into the diagnosis control's grids and text boxes. Each
 * ShowFunctionBlock_* method walks FBIndexes and asks the matching GetAdressState_* method for a
 * value. It writes that value into the row's FP_ValueColumn cell and passes x.FB to every listener
 * in m_listeners. GetAdressState_* splits the address at its dots and turns the parts into
 * numbers; for the modular image, GetValue_Modular then picks a byte array, byte and bit from the
 * variable name. The Hide* methods reset grids to blank or "-" placeholders, and ShowSystemInfo_*
 * fill fixed grid rows whose layout differs per device type.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Windows.Forms;
using ConnectionClassLibrary;
using System.Text.RegularExpressions;

namespace Diagnosis
{
    public partial class DiagnosisControl : System.Windows.Forms.UserControl
    {
        /// <summary>
        /// Maps a variable name and 1-based VarValue to one bit of the modular process image: PAE
        /// arrays for the input-side names, PAA arrays for the output-side and _EN names. Returns
        /// -1 for an unknown name, or a fixed 1 for the XDVC_* and BASE names without reading PI.
        /// The 1-based number becomes the 0-based Offset, and most cases then split it into byte
        /// Offset / 8 and bit Offset % 8.
        /// </summary>
        private short GetValue_Modular(string VarName, short VarValue, short Component, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Modular_Typ PI)
        {
            short ret = -1;
            // VarValue is 1-based, so VarValue 1 is bit 0 of the first byte. The EOR_EN, SCO_CMD,
            // SCO_STS and META_EN/METB_EN cases use VarValue directly instead of Offset.
            Int32 Offset = VarValue - 1;
            Int32 Segment;

            switch (VarName)
            {
                case("E"):
                    // SegmentIndex gives the first DI byte for this component, and higher inputs
                    // spill into following bytes: VarValue 10 gives Offset 9, so byte base+1, bit
                    // 1.
                    Segment = SegmentIndex(Component, VarName) + (Offset / 8);
                    ret = GetBitValue(PI.PAE.DI[Segment], Offset % 8);
                    break;
                case ("EAE"):
                    // Starts one byte past the component's base.
                    Segment = SegmentIndex(Component, VarName) + 1;
                    if (Component == 0)
                    {
                        // For component 0 the bits start one further byte on and run linearly:
                        // VarValue 10 gives Offset 9, so byte base+3, bit 1.
                        Segment = Segment + 1 + (Offset / 8);
                    }
                    else
                    {
                        // For other components, the first four inputs sit in the upper half of
                        // byte base+1 and the next six in the low bits of the following byte. For
                        // example, VarValue 3 gives Offset 2, which becomes bit 6; VarValue 7
                        // gives Offset 6, which becomes byte base+2, bit 2.
                        if (Offset < 4)
                        {
                            Offset = Offset + 4;
                        }
                        else if (Offset < 10)
                        {
                            Segment++;
                            Offset = Offset - 4;
                        }
                    }
                    ret = GetBitValue(PI.PAE.DI[Segment], Offset % 8);
                    break;
                case ("A"):
                    Segment = SegmentIndex(Component, VarName);
                    // The output layout depends on whether the component is 0. Non-zero components
                    // use bits 4..7 of the base DO byte for Offset 0..3 and bits 0..5 of the next
                    // byte for Offset 4..9. Offset 106 and up is shifted down by 106 and then
                    // split by the final % 8.
                    if(Component != 0)
                    {
                        if (Offset < 4)
                        {
                            Offset = Offset + 4;
                        }
                        else if (Offset < 10)
                        {
                            Segment++;
                            Offset = Offset - 4;
                        }
                        else if(Offset<200)
                        {
                            // For example, VarValue 107 gives Offset 106, which becomes 0, so bit
                            // 0 of the base segment.
                            Offset = Offset - 106;
                        }
                    }
                    else 
                    {
                        // Component 0 has only two outputs in the base byte, at bits 6 and 7.
                        // Offset 2..9 moves to the next byte at bits 0..7; VarValue 5 gives Offset
                        // 4, so byte base+1, bit 2. Offset 104 and up is shifted down by 104.
                        if (Offset < 2)
                        {
                            Offset = Offset + 6;
                        }
                        else if (Offset < 10)
                        {
                            Segment++;
                            Offset = Offset - 2;
                        }
                        else if (Offset < 200)
                        {
                            Offset = Offset - 104;
                        }
                    }
                    // The final % 8 keeps the bit position within one byte, whichever branch
                    // adjusted Offset.
                    ret = GetBitValue(PI.PAA.DO[Segment], Offset % 8);
                    break;
                case ("AK"):
                    Segment = SegmentIndex(Component, VarName);
                    // Offset 0 and 1 become bits 4 and 5 of the base byte. Higher offsets move to
                    // the next byte starting at bit 0, so Offset 3 becomes bit 1. No % 8 is
                    // applied, so the value passed on is the adjusted Offset itself.
                    if (Offset>1)
                    {
                        Offset = Offset - 2;
                        Segment++;
                    }
                    else
                    {
                        Offset = Offset + 4;                        
                    }
                    ret = GetBitValue(PI.PAA.DO[Segment], Offset);
                    break;
                case ("EAA"):
                    Segment = SegmentIndex(Component, VarName);
                    // Component 0 starts two bytes past the base and runs linearly. Other
                    // components follow the same 6/7-then-next-byte split as the A case for
                    // component 0.
                    if (Component == 0)
                    {
                        Segment = Segment + 2 + (Offset / 8);
                    }
                    else
                    {
                        if (Offset < 2)
                        {
                            Offset = Offset + 6;
                        }
                        else if (Offset < 10)
                        {
                            Segment++;
                            Offset = Offset - 2;
                        }
                    }
                    ret = GetBitValue(PI.PAA.DO[Segment], Offset % 8);
                    break;
                case ("AD"):
                    // Uses the raw Offset as the bit number with no byte split, so any spill past
                    // bit 7 is left to GetBitValue.
                    ret = GetBitValue(PI.PAA.DO[SegmentIndex(Component, VarName)], Offset);
                    break;
                case ("FE"):
                case ("FI"):
                case ("FB"):
                    // Calls the GetBitValue overload that takes the whole PAE and a flat bit
                    // number, built from byte index × 8 + Offset. For example, SegmentIndex 3 and
                    // Offset 2 give bit 26.
                    ret = GetBitValue(PI.PAE, (SegmentIndex(Component, VarName) * 8) + Offset);
                    break;
                case ("MX"):
                    // Offset - Byte * 8 equals Offset % 8 for non-negative offsets: Offset 13
                    // gives byte 1, bit 5.
                    Int32 Byte = Offset / 8;
                    ret = GetBitValue(PI.PAA.PLCMXMerker[Byte], (Offset - (Byte * 8)));
                    break;
                case ("MST_IN_A"):
                    // Each byte holds two entries of four bits each. The entry number Offset / 2
                    // picks the byte, and 4 * (Offset % 2) picks the low or high nibble. The A/B/C
                    // and RA/N/RC/STATUS names add 0..3 within that nibble; for example, MST_N
                    // with VarValue 4 gives Offset 3, so byte 1, bit 5.
                    ret = GetBitValue(PI.PAA.Meisterschalter_Enable[Offset / 2], (4 * (Offset % 2)));
                    break;
                case ("MST_IN_B"):
                    ret = GetBitValue(PI.PAA.Meisterschalter_Enable[Offset / 2], (4 * (Offset % 2)) + 1);
                    break;
                case ("MST_IN_C"):
                    ret = GetBitValue(PI.PAA.Meisterschalter_Enable[Offset / 2], (4 * (Offset % 2)) + 2);
                    break;
                case ("MST_RA"):
                    ret = GetBitValue(PI.PAE.Meisterschalter_Eingang[Offset / 2], (4 * (Offset % 2)));
                    break;
                case ("MST_N"):
                    ret = GetBitValue(PI.PAE.Meisterschalter_Eingang[Offset / 2], (4 * (Offset % 2)) + 1);
                    break;
                case ("MST_RC"):
                    ret = GetBitValue(PI.PAE.Meisterschalter_Eingang[Offset / 2], (4 * (Offset % 2)) + 2);
                    break;
                case ("MST_STATUS"):
                    ret = GetBitValue(PI.PAE.Meisterschalter_Eingang[Offset / 2], (4 * (Offset % 2)) + 3);
                    break;
                case ("EOR_EN"):
                    // Each component owns 32 bits of SCO_cmd_status, counted from component 1, and
                    // this name sits 4 bits past the command bit for the same VarValue. For
                    // example, Component 2 and VarValue 3 give 32 + 3 + 4 = 39, so byte 4, bit 7.
                    Int32 eor_en_Index = (((Component - 1) * 32) + VarValue) + 4;
                    ret = GetBitValue(PI.PAA.SCO_cmd_status[eor_en_Index / 8], eor_en_Index % 8);
                    break;
                case ("XDVC_IN"):
                case ("XDVC_OUT"):
                case ("XDVC_STATUS"):
                case ("XDVC_ERROR"):
                case ("XDVC_ALARM"):
                    // These names report a constant 1 instead of reading the image.
                    ret = 1;
                    break;
                // Each pair of names reads the same status array; the matching _EN names read the
                // corresponding enable array in PAA.
                case ("SAC"):
                case ("AMC"):
                    ret = GetBitValue(PI.PAE.DriveAMC[Offset / 8], Offset % 8);
                    break;
                case ("SAC_EN"):
                case ("AMC_EN"):
                    ret = GetBitValue(PI.PAA.DriveAMC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SDI"):
                case ("DMC"):
                    ret = GetBitValue(PI.PAE.DriveDMC[Offset / 8], Offset % 8);
                    break;
                case ("SDI_EN"):
                case ("DMC_EN"):
                    ret = GetBitValue(PI.PAA.DriveDMC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SLI"):
                case ("JSS"):
                    ret = GetBitValue(PI.PAE.DriveJSS[Offset / 8], Offset % 8);
                    break;
                case ("SLI_EN"):
                case ("JSS_EN"):
                    ret = GetBitValue(PI.PAA.DriveJSS_EN[Offset / 8], Offset % 8);
                    break;
                case ("SEL"):
                case ("ELC"):
                    ret = GetBitValue(PI.PAE.DriveELC[Offset / 8], Offset % 8);
                    break;
                case ("SEL_EN"):
                case ("ELC_EN"):
                    ret = GetBitValue(PI.PAA.DriveELC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SSX"):
                case ("ESS"):
                    ret = GetBitValue(PI.PAE.DriveESS[Offset / 8], Offset % 8);
                    break;
                case ("SSX_EN"):
                case ("ESS_EN"):
                    ret = GetBitValue(PI.PAA.DriveESS_EN[Offset / 8], Offset % 8);
                    break;
                case ("SLP"):
                case ("OLC"):
                    ret = GetBitValue(PI.PAE.DriveOLC[Offset / 8], Offset % 8);
                    break;
                case ("SLP_EN"):
                case ("OLC_EN"):
                    ret = GetBitValue(PI.PAA.DriveOLC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SLS"):
                case ("MSC"):
                    ret = GetBitValue(PI.PAE.DriveMSC[Offset / 8], Offset % 8);
                    break;
                case ("SLS_EN"):
                case ("MSC_EN"):
                    ret = GetBitValue(PI.PAA.DriveMSC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SCA"):
                case ("PSC"):
                    ret = GetBitValue(PI.PAE.DrivePSC[Offset / 8], Offset % 8);
                    break;
                case ("SCA_EN"):
                case ("PSC_EN"):
                    ret = GetBitValue(PI.PAA.DrivePSC_EN[Offset / 8], Offset % 8);
                    break;
                case ("SOS"):
                case ("ZSC"):
                    ret = GetBitValue(PI.PAE.DriveZSC[Offset / 8], Offset % 8);
                    break;
                case ("SOS_EN"):
                case ("ZSC_EN"):
                    ret = GetBitValue(PI.PAA.DriveZSC_EN[Offset / 8], Offset % 8);
                    break;
                case ("PDM"):
                    ret = GetBitValue(PI.PAE.DrivePDM[Offset / 8], Offset % 8);
                    break;
                case ("PDM_EN"):
                    ret = GetBitValue(PI.PAA.DrivePDM_EN[Offset / 8], Offset % 8);
                    break;
                case ("DEM"):
                    ret = GetBitValue(PI.PAE.DriveDEM[Offset / 8], Offset % 8);
                    break;
                case ("DEM_EN"):
                    ret = GetBitValue(PI.PAA.DriveDEM_EN[Offset / 8], Offset % 8);
                    break;
                case ("ECS"):
                    ret = GetBitValue(PI.PAE.DriveECS[Offset / 8], Offset % 8);
                    break;
                case ("ECS_EN"):
                    ret = GetBitValue(PI.PAA.DriveECS_EN[Offset / 8], Offset % 8);
                    break;
                case ("ACS"):
                    ret = GetBitValue(PI.PAE.DriveACS[Offset / 8], Offset % 8);
                    break;
                case ("ACS_EN"):
                    ret = GetBitValue(PI.PAA.DriveACS_EN[Offset / 8], Offset % 8);
                    break;
                case ("ICS"):
                    ret = GetBitValue(PI.PAE.DriveICS[Offset / 8], Offset % 8);
                    break;
                case ("ICS_EN"):
                    ret = GetBitValue(PI.PAA.DriveICS_EN[Offset / 8], Offset % 8);
                    break;
                case ("SCO_CMD"):
                    // Uses the same 32-bits-per-component layout as EOR_EN but without the +4. For
                    // example, Component 1 and VarValue 10 give bit 10, so byte 1, bit 2.
                    Int32 SCO_CMD = ((Component - 1) * 32) + VarValue;
                    ret = GetBitValue(PI.PAA.SCO_cmd_status[SCO_CMD / 8], SCO_CMD % 8);
                    break;
                case ("SCO_STS"):
                    // Reads PAE.SCO_status at the same bit position that SCO_CMD uses in
                    // PAA.SCO_cmd_status.
                    Int32 SCO_STS = ((Component - 1) * 32) + VarValue;
                    ret = GetBitValue(PI.PAE.SCO_status[SCO_STS / 8], SCO_STS % 8);
                    break;
                case ("EMU"):
                case ("EMU0"):
                    ret = GetBitValue(PI.PAE.DriveEMU[Offset / 8], Offset % 8);
                    break;
                case ("EMU_EN"):
                    ret = GetBitValue(PI.PAA.DriveEMU_EN[Offset / 8], Offset % 8);
                    break;
                case ("PLCT"):
                    ret = GetBitValue(PI.PAE.PLCTimer[Offset / 8], Offset % 8);
                    break;
                case ("PLCT_EN"):
                    ret = GetBitValue(PI.PAA.PLCTimer_EN[Offset / 8], Offset % 8);
                    break;
                case ("MET"):
                    ret = GetBitValue(PI.PAE.StartelementTimer[Offset / 8], Offset % 8);
                    break;
                case ("MEZ"):
                    ret = GetBitValue(PI.PAE.AusgangZweihandTimer[Offset / 8], Offset % 8);
                    break;
                case ("MEA"):
                    ret = GetBitValue(PI.PAE.Anlauftest[Offset / 8], Offset % 8);
                    break;
                case ("META_EN"):
                    // The A and B enables interleave in one array. VarValue n maps to bit 2n-1 for
                    // META_EN and 2n for METB_EN, so VarValue 1 gives bits 1 and 2 and VarValue 4
                    // gives bits 7 and 8, which is byte 1, bit 0.
                    Int32 ET_Offset = (VarValue * 2) - 1;
                    ret = GetBitValue(PI.PAA.EnableEingangTimer[ET_Offset / 8], ET_Offset % 8);
                    break;
                case ("METB_EN"):
                    Int32 ET_Offset1 = (VarValue * 2);                    
                    ret = GetBitValue(PI.PAA.EnableEingangTimer[ET_Offset1 / 8], ET_Offset1 % 8);
                    break;
                case ("MEZ_EN"):
                    ret = GetBitValue(PI.PAA.EnableEingangZweihandTimer[Offset / 8], Offset % 8);
                    break;
                case ("MEAA_EN"):
                    ret = GetBitValue(PI.PAA.EnableAnlauftest[Offset / 8], Offset % 8);
                    break;
                case ("BASE"):
                    ret = 1;
                    break;
                case ("SMMC0"):
                    // SMMC0 to SMMC3 each take two bytes of EAE_SMMC, starting at byte 0, 2, 4 and
                    // 6.
                    ret = GetBitValue(PI.PAE.EAE_SMMC[Offset / 8], Offset % 8);
                    break;
                case ("SMMC1"):
                    ret = GetBitValue(PI.PAE.EAE_SMMC[(Offset / 8) + 2], Offset % 8);
                    break;
                case ("SMMC2"):
                    ret = GetBitValue(PI.PAE.EAE_SMMC[(Offset / 8) + 4], Offset % 8);
                    break;
                case ("SMMC3"):
                    ret = GetBitValue(PI.PAE.EAE_SMMC[(Offset / 8) + 6], Offset % 8);
                    break;
                case ("SMMC_EN"):
                    // Like the FE/FI/FB case, this passes the whole array and a flat bit number.
                    ret = GetBitValue(PI.PAA.EAA_SMMC, Offset);
                    break;
                default:
                    // -1 is the "no value" marker that ShowFunctionBlock_* turn into an empty
                    // cell.
                    ret = -1;
                    break;
            }
            return ret;
        }

        /// <summary>
        /// Parses a compact-image address of the form Name.Number and returns GetValue_Compact's
        /// result. It returns -1 when the image or either of its PAE/PAA parts is null, when the
        /// address is empty or has no dot, or when the second part is not a number.
        /// </summary>
        private short GetAdressState_Compact(string SymbolAddress, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ PI)
        {
            short ret = -1;

            if (PI == null)
                return ret;

            if (PI.PAE == null)
                return ret;

            if (PI.PAA == null)
                return ret;

            // The length is checked before trimming, so a whitespace-only address passes here but
            // fails the dot check below.
            if (SymbolAddress.Length == 0)
                return ret;

            string symbol = SymbolAddress.Trim();

            if (!symbol.Contains('.'))
                return ret;

            // Only the first two dot-separated parts are used, and any further parts are ignored.
            string VarName = symbol.Split('.')[0];
            string VarValue = symbol.Split('.')[1];
            short VarValue_digit = 0;

            // The six tokens from 0_P to 2_M map to 1..6 in that order, so "X.1_M" passes 4. Any
            // other text must parse as a short.
            switch (VarValue)
            {
                case ("0_P"):
                    VarValue_digit = 1;
                    break;
                case ("0_M"):
                    VarValue_digit = 2;
                    break;
                case ("1_P"):
                    VarValue_digit = 3;
                    break;
                case ("1_M"):
                    VarValue_digit = 4;
                    break;
                case ("2_P"):
                    VarValue_digit = 5;
                    break;
                case ("2_M"):
                    VarValue_digit = 6;
                    break;
                default:
                    if (!short.TryParse(VarValue, out VarValue_digit))
                        return ret;
                    break;
            }

            return GetValue_Compact(VarName, VarValue_digit, PI);
        }

        /// <summary>
        /// Performs the same parsing and the same -1 cases as the overload above, but for the _EX
        /// compact image type.
        /// </summary>
        private short GetAdressState_Compact(string SymbolAddress, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ_EX PI)
        {
            short ret = -1;

            if (PI == null)
                return ret;

            if (PI.PAE == null)
                return ret;

            if (PI.PAA == null)
                return ret;

            if (SymbolAddress.Length == 0)
                return ret;

            string symbol = SymbolAddress.Trim();

            if (!symbol.Contains('.'))
                return ret;

            string VarName = symbol.Split('.')[0];
            string VarValue = symbol.Split('.')[1];
            short VarValue_digit = 0;

            switch (VarValue)
            {
                case ("0_P"):
                    VarValue_digit = 1;
                    break;
                case ("0_M"):
                    VarValue_digit = 2;
                    break;
                case ("1_P"):
                    VarValue_digit = 3;
                    break;
                case ("1_M"):
                    VarValue_digit = 4;
                    break;
                case ("2_P"):
                    VarValue_digit = 5;
                    break;
                case ("2_M"):
                    VarValue_digit = 6;
                    break;
                default:
                    if (!short.TryParse(VarValue, out VarValue_digit))
                        return ret;
                    break;
            }

            return GetValue_Compact(VarName, VarValue_digit, PI);
        }

        /// <summary>
        /// Parses a modular address such as "E2.5". The regex splits the first part into its
        /// leading letters (VarName "E") and the digits after them (Component 2). The second part
        /// becomes VarValue 5 and goes to GetValue_Modular.
        /// </summary>
        private short GetAdressState_Modular(string SymbolAddress, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Modular_Typ PI)
        {
            short ret = -1;

            if (PI == null)
                return ret;

            if (PI.PAE == null)
                return ret;

            if (PI.PAA == null)
                return ret;

            if (SymbolAddress.Length == 0)
                return ret;

            string symbol = SymbolAddress.Trim();

            if (!symbol.Contains('.'))
                return ret;

            string ComponentString = symbol.Split('.')[1];
            Regex digitsOnly = new Regex(@"(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
            Match compMatch = digitsOnly.Match(symbol.Split('.')[0]);
            string VarName = compMatch.Groups["Alpha"].Value;
            short Component = 0;
            // The TryParse result is ignored: missing or unparseable digits leave Component at 0,
            // so "E.5" is read as component 0.
            short.TryParse(compMatch.Groups["Numeric"].Value, out Component);
            short VarValue = 0;

            // Uses the same 0_P..2_M to 1..6 mapping as the compact parser; other text must parse
            // as a short or the method returns -1.
            switch (ComponentString)
            {
                case ("0_P"):
                    VarValue = 1;
                    break;
                case ("0_M"):
                    VarValue = 2;
                    break;
                case ("1_P"):
                    VarValue = 3;
                    break;
                case ("1_M"):
                    VarValue = 4;
                    break;
                case ("2_P"):
                    VarValue = 5;
                    break;
                case ("2_M"):
                    VarValue = 6;
                    break;
                default:
                    if (!short.TryParse(ComponentString, out VarValue))
                        return ret;
                    break;
            }

            return GetValue_Modular(VarName, VarValue, Component, PI);
        }

        /// <summary>
        /// Parses a Modular200 address with an optional third part.
        /// "Name&lt;digits&gt;.Node[.Index]" passes VarName, Node, Index and Component to
        /// GetValue_Modular200, and the null, empty and no-dot cases return -1 as in the other
        /// parsers.
        /// </summary>
        private short GetAdressState_Modular200(string SymbolAddress, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_SCP_Typ PI)
        {
            short ret = -1;

            if (PI == null)
                return ret;

            if (PI.PAE == null)
                return ret;

            if (PI.PAA == null)
                return ret;

            if (SymbolAddress.Length == 0)
                return ret;

            string symbol = SymbolAddress.Trim();

            if (!symbol.Contains('.'))
                return ret;

            string ComponentString = symbol.Split('.')[1];
            Regex digitsOnly = new Regex(@"(?<Alpha>[a-zA-Z]*)(?<Numeric>[0-9]*)");
            Match compMatch = digitsOnly.Match(symbol.Split('.')[0]);
            string VarName = compMatch.Groups["Alpha"].Value;
            short Component = 0;
            short.TryParse(compMatch.Groups["Numeric"].Value, out Component);
            short Node = 0;
            short Index = -1;

            // Index stays -1 when there is no third part. A failed TryParse sets it to 0, so the
            // branch resets it to -1 to keep a single "no index" value.
            if ((symbol.Split('.').Length > 2) && (!short.TryParse(symbol.Split('.')[2], out Index)))
            {
                Index = -1;
            }
            switch (ComponentString)
            {
                case ("0_P"):
                    Node = 1;
                    break;
                case ("0_M"):
                    Node = 2;
                    break;
                case ("1_P"):
                    Node = 3;
                    break;
                case ("1_M"):
                    Node = 4;
                    break;
                case ("2_P"):
                    Node = 5;
                    break;
                case ("2_M"):
                    Node = 6;
                    break;
                default:
                    if (!short.TryParse(ComponentString, out Node))
                        return ret;
                    break;
            }


            return GetValue_Modular200(VarName, Node, Index, Component, PI);
        }

        /// <summary>
        /// ##########################   Shows FB Values   #################################
        /// </summary>
        /// <param name="PI"></param>
        public void ShowFunctionBlock_Compact(ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ PI)
        {
            // Updates every entry in FBIndexes, recomputing the value only for entries not marked
            // for removal. Marked entries keep their last Value, but their cell is still rewritten
            // and listeners are still notified. A -1 result shows as an empty cell.
            foreach (FunctionBlockIndex x in FBIndexes)
            {
                if (!x.MarkedForRemove)
                {
                    x.FB.Value = GetAdressState_Compact(x.FB.SymbolAddress, PI);
                }

                if (x.FB.Value == -1)
                {
                    x.row.Cells["FP_ValueColumn"].Value = "";
                }
                else
                {
                    x.row.Cells["FP_ValueColumn"].Value = x.FB.Value.ToString();
                }

                // Every listener is notified once per entry, in m_listeners order, after that
                // entry's cell has been updated.
                foreach (FunctionBlockEvent listener in m_listeners)
                {
                    listener.OnValueReceive(x.FB);
                }
            }
        }

        public void ShowFunctionBlock_Compact(ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ_EX PI)
        {
            // Works like the compact overload above, reading from the _EX image type.
            foreach (FunctionBlockIndex x in FBIndexes)
            {
                if (!x.MarkedForRemove)
                {
                    x.FB.Value = GetAdressState_Compact(x.FB.SymbolAddress, PI);
                }

                if (x.FB.Value == -1)
                {
                    x.row.Cells["FP_ValueColumn"].Value = "";
                }
                else
                {
                    x.row.Cells["FP_ValueColumn"].Value = x.FB.Value.ToString();
                }

                foreach (FunctionBlockEvent listener in m_listeners)
                {
                    listener.OnValueReceive(x.FB);
                }
            }
        }

        public void ShowFunctionBlock_Modular(ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Modular_Typ PI)
        {
            // Uses the same update loop, with addresses parsed by GetAdressState_Modular.
            foreach (FunctionBlockIndex x in FBIndexes)
            {
                if (!x.MarkedForRemove)
                {
                    x.FB.Value = GetAdressState_Modular(x.FB.SymbolAddress, PI);
                }

                if (x.FB.Value == -1)
                {
                    x.row.Cells["FP_ValueColumn"].Value = "";
                }
                else
                {
                    x.row.Cells["FP_ValueColumn"].Value = x.FB.Value.ToString();
                }

                foreach (FunctionBlockEvent listener in m_listeners)
                {
                    listener.OnValueReceive(x.FB);
                }
            }
        }

        public void ShowFunctionBlock_Modular200(ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_SCP_Typ PI)
        {
            // Uses the same update loop, with addresses parsed by GetAdressState_Modular200.
            foreach (FunctionBlockIndex x in FBIndexes)
            {
                if (!x.MarkedForRemove)
                {
                    x.FB.Value = GetAdressState_Modular200(x.FB.SymbolAddress, PI);
                }

                if (x.FB.Value == -1)
                {
                    x.row.Cells["FP_ValueColumn"].Value = "";
                }
                else
                {
                    x.row.Cells["FP_ValueColumn"].Value = x.FB.Value.ToString();
                }

                foreach (FunctionBlockEvent listener in m_listeners)
                {
                    listener.OnValueReceive(x.FB);
                }
            }
        }

        public void HideFunctionBlock()
        {
            // Sets every entry to -1 regardless of MarkedForRemove, blanks its cell and notifies
            // listeners so they see the reset too.
            foreach (FunctionBlockIndex x in FBIndexes)
            {
                x.FB.Value = -1;
                x.row.Cells["FP_ValueColumn"].Value = "";

                foreach (FunctionBlockEvent listener in m_listeners)
                {
                    listener.OnValueReceive(x.FB);
                }
            }
        }

        /// <summary>
        /// ############################     SDDC Info      ########################
        /// </summary>
        public void HideSDDCInfo()
        {
            // Clears the three status text boxes and puts "-" into columns 1 to 3 of each device
            // row. Column 0 is left untouched.
            SDDC_BusStatustextBox.Text = "";
            SDDC_DevNrErrortextBox.Text = "";
            SDDC_ErrorNumbertextBox.Text = "";

            foreach (DataGridViewRow x in SDDC_DevicedataGridView.Rows)
            {
                x.Cells[1].Value = "-";
                x.Cells[2].Value = "-";
                x.Cells[3].Value = "-";
            }
        }

        /// <summary>
        /// #########################################################################
        /// ############################     SMMC Info      ########################
        /// </summary>
        public void HideSMMCInfo()
        {
            // Clears the text box and sets columns 1 to 6 of each device row to "-", leaving
            // column 0 as it is.
            SMMC_ProvidertextBox.Text = "";

            foreach (DataGridViewRow x in SMMC_DevicedataGridView.Rows)
            {
                x.Cells[1].Value = "-";
                x.Cells[2].Value = "-";
                x.Cells[3].Value = "-";
                x.Cells[4].Value = "-";
                x.Cells[5].Value = "-";
                x.Cells[6].Value = "-";
            }
        }

        /// <summary>
        /// ############################  Blink Device  ##########################
        /// </summary>
        public void HideBlinkDevice()
        {
            // Disables both buttons. Nothing here enables them again.
            BlinkDeviceOnbutton.Enabled = false;
            BlinkDeviceOffbutton.Enabled = false;
        }

        /// <summary>
        /// ############################     FBus Info      ########################
        /// </summary>
        public void HideFBus()
        {
            // Sets columns 1 to 4 of every row to "-".
            foreach (DataGridViewRow x in FBusdataGridView.Rows)
            {
                x.Cells[1].Value = "-";
                x.Cells[2].Value = "-";
                x.Cells[3].Value = "-";
                x.Cells[4].Value = "-";
            }
        }

        /// <summary>
        /// ############################     FSoE-EncoderBox Info      ########################
        /// </summary>
        public void HideFSoE_EncoderBox()
        {
            // Only column 1 is reset; the same pattern follows in the other single-value grids
            // below.
            foreach (DataGridViewRow x in FSoEdataGridView.Rows)
            {
                x.Cells[1].Value = "-";                
            }
        }

        /// <summary>
        /// ############################     EncoderBox diagnosestrings Info      ########################
        /// </summary>
        public void HideDiag_EncoderBox()
        {
            foreach (DataGridViewRow x in EncoderBoxDiagnosedataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// ############################     AnalogEncoderBox  Info      ########################
        /// </summary>
        public void HideAnalog_EncoderBox()
        {
            foreach (DataGridViewRow x in AnalogEBoxdataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// ############################     Performance Trace Info      ########################
        /// </summary>
        public void HidePerformanceTrace()
        {
            foreach (DataGridViewRow x in PerformanceTracedataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// ############################     FC-SCU  Info      ########################
        /// </summary>
        public void HideFC_SCU()
        {
            foreach (DataGridViewRow x in FC_SCUdataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// ###########################    LogBook Info    ############################
        /// </summary>
        public void HideLogBook()
        {
            foreach (DataGridViewRow x in LogBookdataGridView.Rows)
            {
                // Unlike the other grids, column 0 is rewritten too, with the 1-based row number,
                // so the first row shows 1.
                x.Cells[0].Value = x.Index + 1;
                x.Cells[1].Value = "-";
                x.Cells[2].Value = "-";
                x.Cells[3].Value = "-";
                x.Cells[4].Value = "-";
            }
        }

        /// <summary>
        /// ############################     Firmware Info      ########################
        /// </summary>
        public void HideFirmwareInfo()
        {
            foreach (DataGridViewRow x in FirmwareInfodataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        /// <summary>
        /// ############################     System Info      ########################
        /// </summary>
        public void HideSystemInfo()
        {
            foreach (DataGridViewRow x in SystemInfodataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }


        /// <summary>
        /// ###########################    Prf/Smf-CRC Info    ############################
        /// </summary>
        public void HidePrfSmfCRCInfo()
        {
            foreach (DataGridViewRow x in PrfSmfdataGridView.Rows)
            {
                x.Cells[1].Value = "-";
            }
        }

        public void ShowSystemInfo_Compact(ConnectionClassLibrary.ConnectionConfig.SystemInfo_Compact_Typ SI)
        {
            if (SI == null)
                return;

            // The grid must already hold at least six rows, since the indexer throws for a missing
            // row. Row 0 gets the overall CRC, rows 1 and 2 the config and PLC CRCs, and row 3 the
            // upload count.
            SystemInfodataGridView.Rows[0].Cells[1].Value = SI.CRC_Gesammt.ToString();
            SystemInfodataGridView.Rows[1].Cells[1].Value = SI.CRC_Config.ToString();
            SystemInfodataGridView.Rows[2].Cells[1].Value = SI.CRC_PLC.ToString();
            SystemInfodataGridView.Rows[3].Cells[1].Value = SI.UploadCount.ToString();
            // When SerialNumberVisible is false, the serial row shows the translated "No Access"
            // text instead of the number.
            if (SerialNumberVisible == true)
            {
                SystemInfodataGridView.Rows[4].Cells[1].Value = SI.SeriellNbr.ToString();
            }
            else
            {
               SystemInfodataGridView.Rows[4].Cells[1].Value = FastTranslate.Translate("No Access",CLanguageID);
            }
            SystemInfodataGridView.Rows[5].Cells[1].Value = SI.Firm_V1.ToString()+"."+SI.Firm_V2.ToString()+"."+SI.Firm_V3.ToString()+"."+SI.Firm_V4.ToString();            
        }

        public void ShowSystemInfo_DCS(ConnectionClassLibrary.ConnectionConfig.SystemInfo_DCS_Typ SI)
        {
            if (SI == null)
                return;

            // Uses the same six-row layout and serial-number rule as ShowSystemInfo_Compact,
            // reading from the DCS info type.
            SystemInfodataGridView.Rows[0].Cells[1].Value = SI.CRC_Gesammt.ToString();
            SystemInfodataGridView.Rows[1].Cells[1].Value = SI.CRC_Config.ToString();
            SystemInfodataGridView.Rows[2].Cells[1].Value = SI.CRC_PLC.ToString();
            SystemInfodataGridView.Rows[3].Cells[1].Value = SI.UploadCount.ToString();
            if (SerialNumberVisible == true)
            {
                SystemInfodataGridView.Rows[4].Cells[1].Value = SI.SeriellNbr.ToString();
            }
            else
            {
                SystemInfodataGridView.Rows[4].Cells[1].Value = FastTranslate.Translate("No Access", CLanguageID);
            }
            SystemInfodataGridView.Rows[5].Cells[1].Value = SI.Firm_V1.ToString() + "." + SI.Firm_V2.ToString() + "." + SI.Firm_V3.ToString() + "." + SI.Firm_V4.ToString();
        }

        public void ShowPrfSmfCRCInfo()
        {
            // Shows the PrfCrc and SmfCrc fields held by the control; the grid needs at least two
            // rows.
            PrfSmfdataGridView.Rows[0].Cells[1].Value = PrfCrc.ToString();
            PrfSmfdataGridView.Rows[1].Cells[1].Value = SmfCrc.ToString();
        }

        public void ShowSystemInfo_Modular(ConnectionClassLibrary.ConnectionConfig.SystemInfo_Modular_Typ SI)
        {
            if (SI == null)
                return;

            // This layout has no overall CRC, so row 0 shows "-", and rows 1 and 2 read the
            // CRC_Config2/CRC_PLC2 fields.
            SystemInfodataGridView.Rows[0].Cells[1].Value = "-";
            SystemInfodataGridView.Rows[1].Cells[1].Value = SI.CRC_Config2.ToString();
            SystemInfodataGridView.Rows[2].Cells[1].Value = SI.CRC_PLC2.ToString();
            SystemInfodataGridView.Rows[3].Cells[1].Value = SI.UploadCount.ToString();
            if (SerialNumberVisible == true)
            {
                SystemInfodataGridView.Rows[4].Cells[1].Value = SI.SeriellNbr.ToString();
            }
            else
            {
                SystemInfodataGridView.Rows[4].Cells[1].Value = FastTranslate.Translate("No Access",CLanguageID);
            }
            SystemInfodataGridView.Rows[5].Cells[1].Value = SI.Firm_V1.ToString()+"."+SI.Firm_V2.ToString()+"."+SI.Firm_V3.ToString()+"."+SI.Firm_V4.ToString();            
        }

        public void ShowSystemInfo_SCP(ConnectionClassLibrary.ConnectionConfig.SystemInfo_SCP_Typ SI)
        {
            if (SI == null)
                return;

            // This layout uses nine rows, and the serial number moves to row 5.
            SystemInfodataGridView.Rows[0].Cells[1].Value = SI.Restlaufzeit.ToString();
            SystemInfodataGridView.Rows[1].Cells[1].Value = SI.Temperatur.ToString();
            SystemInfodataGridView.Rows[2].Cells[1].Value = SI.CRC_Config.ToString();
            SystemInfodataGridView.Rows[3].Cells[1].Value = SI.CRC_AWL.ToString();
            SystemInfodataGridView.Rows[4].Cells[1].Value = SI.UploadCount.ToString();
            if (SerialNumberVisible == true)
            {
                SystemInfodataGridView.Rows[5].Cells[1].Value = SI.SeriellNbr.ToString();
            }
            else
            {
                 SystemInfodataGridView.Rows[5].Cells[1].Value = FastTranslate.Translate("No Access",CLanguageID);
            }
            SystemInfodataGridView.Rows[6].Cells[1].Value = SI.Firm_V1.ToString()+"."+SI.Firm_V2.ToString()+"."+SI.Firm_V3.ToString()+"."+SI.Firm_V4.ToString()+((char)SI.Firm_V5).ToString();
            SystemInfodataGridView.Rows[7].Cells[1].Value = SI.Hardware_ver.ToString();
            SystemInfodataGridView.Rows[8].Cells[1].Value = SI.FPGA_ver.ToString();
        }

        public void ShowSystemInfo_EncoderBox(ConnectionClassLibrary.ConnectionConfig.SystemInfo_EncoderBox_Typ SI)
        {
            if (SI == null)
                return;

            // This layout uses only three rows: firmware in row 0, serial number in row 1 and CRC
            // in row 2. The serial row follows the same SerialNumberVisible rule as the other
            // layouts.
            SystemInfodataGridView.Rows[0].Cells[1].Value = SI.Firm_V1.ToString()+"."+SI.Firm_V2.ToString()+"."+SI.Firm_V3.ToString()+"."+SI.Firm_V4.ToString();
            SystemInfodataGridView.Rows[2].Cells[1].Value = SI.CRC.ToString();            
            if (SerialNumberVisible == true)
            {
                SystemInfodataGridView.Rows[1].Cells[1].Value = SI.SeriellNbr.ToString();
            }
            else
            {
                 SystemInfodataGridView.Rows[1].Cells[1].Value = FastTranslate.Translate("No Access",CLanguageID);
            }
        }
    }
}
