/*
 * Resolves diagnostic operand names into single-bit states read from a controller's process image,
 * for two image layouts. For the compact image, GetValue_Compact maps a mnemonic and a 1-based
 * number to a byte field in the input (PAE) or output (PAA) section plus a bit position, and hands
 * both to GetBitValue. For the modular image, GetValue_Modular200 turns the name into a numeric
 * code with GetOperandCode. It then scans the instruction list in ConnectClass.AWL_SCP for a
 * matching entry and reads the bit from the image serialized by StructureToByteArray, using the
 * position stored at the same index of ConnectClass.AWL_Trans_SCP. Both lookups return -1 when
 * nothing matches. SegmentIndex separately yields fixed start offsets per component for three name
 * groups.
 */
namespace Diagnosis
{
    using System;
    using System.Windows.Forms;

    public partial class DiagnosisControl : UserControl, IDisposable
    {
        /// <summary>
        /// VarValue is a 1-based operand number, so most cases subtract 1 to get a 0-based bit
        /// position. A few fixed-bit cases ignore VarValue entirely. The result is whatever
        /// GetBitValue returns, or -1 for an unknown name or for a VarValue outside every sub-range
        /// of the split cases.
        /// </summary>
        private short GetValue_Compact(string VarName, short VarValue, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_Compact_Typ_EX PI)
        {
            // Starting at -1 matters for the range-checked cases: for example, "E0" with VarValue
            // 17 passes neither test and leaves -1 in place.
            short bit = -1;
            // Only the array-backed cases (MX and SMMC0 to SMMC3) use idx, to pick which byte of
            // the array holds the bit.
            int idx = 0;

            // Names are matched exactly and case-sensitively here, unlike SegmentIndex, which
            // upper-cases its input first.
            switch (VarName)
            {
                // PDM and PAO read fixed bits 0 and 1 of DriveSF whatever VarValue is.
                case "PDM":
                    bit = GetBitValue(PI.PAE.DriveSF, 0);
                    break;
                case "PAO":
                    bit = GetBitValue(PI.PAE.DriveSF, 1);
                    break;
                case "EMU":
                    // Example: EMU with VarValue 1 reads bit 0 of DriveEMU and VarValue 8 reads
                    // bit 7.
                    bit = GetBitValue(PI.PAE.DriveEMU, VarValue - 1);
                    break;
                case "EMU_EN":
                    bit = GetBitValue(PI.PAA.DriveEMU_EN, VarValue - 1);
                    break;
                case "SCA":
                // Each pair of names in one case group reads exactly the same bit, so SCA 3 and
                // PSC 3 give the same result.
                case "PSC":
                    bit = GetBitValue(PI.PAE.DrivePSC, VarValue - 1);
                    break;
                case "SCA_EN":
                case "PSC_EN":
                    bit = GetBitValue(PI.PAA.DrivePSC_EN, VarValue - 1);
                    break;
                case "SSX":
                case "ESS":
                    bit = GetBitValue(PI.PAE.DriveESS, VarValue - 1);
                    break;
                case "SSX_EN":
                case "ESS_EN":
                    bit = GetBitValue(PI.PAA.DriveESS_EN, VarValue - 1);
                    break;
                case "ECS":
                    // ECS occupies the upper half of the input DriveBASE byte starting at bit 4,
                    // so VarValue 2 gives bit 5. The same byte is read at fixed bit 3 for ALRESET,
                    // bit 6 for ACS and bit 7 for ICS further down, so ECS 3 and 4 land on the ACS
                    // and ICS positions.
                    bit = GetBitValue(PI.PAE.DriveBASE, 4 + (VarValue - 1));
                    break;
                case "ECS_EN":
                    // Same layout as ECS, but read from the output-side DriveBASE byte.
                    bit = GetBitValue(PI.PAA.DriveBASE, 4 + (VarValue - 1));
                    break;
                case "SOS":
                case "ZSC":
                    bit = GetBitValue(PI.PAE.DriveZSC, VarValue - 1);
                    break;
                case "SOS_EN":
                case "ZSC_EN":
                    bit = GetBitValue(PI.PAA.DriveZSC_EN, VarValue - 1);
                    break;
                case "SLP":
                case "OLC":
                    bit = GetBitValue(PI.PAE.DriveOLC, VarValue - 1);
                    break;
                case "SLP_EN":
                case "OLC_EN":
                    bit = GetBitValue(PI.PAA.DriveOLC_EN, VarValue - 1);
                    break;
                case "SEL":
                case "ELC":
                    bit = GetBitValue(PI.PAE.DriveELC, VarValue - 1);
                    break;
                case "SEL_EN":
                case "ELC_EN":
                    bit = GetBitValue(PI.PAA.DriveELC_EN, VarValue - 1);
                    break;
                case "SLS":
                case "MSC":
                    bit = GetBitValue(PI.PAE.DriveMSC, VarValue - 1);
                    break;
                case "SLS_EN":
                case "MSC_EN":
                    bit = GetBitValue(PI.PAA.DriveMSC_EN, VarValue - 1);
                    break;
                case "SDI":
                case "DMC":
                    bit = GetBitValue(PI.PAE.DriveDMC, VarValue - 1);
                    break;
                case "SDI_EN":
                case "DMC_EN":
                    bit = GetBitValue(PI.PAA.DriveDMC_EN, VarValue - 1);
                    break;
                case "SAC":
                case "AMC":
                    bit = GetBitValue(PI.PAE.DriveAMC, VarValue - 1);
                    break;
                case "SAC_EN":
                case "AMC_EN":
                    bit = GetBitValue(PI.PAA.DriveAMC_EN, VarValue - 1);
                    break;
                case "SLI":
                case "JSS":
                    bit = GetBitValue(PI.PAE.DriveJSS, VarValue - 1);
                    break;
                case "SLI_EN":
                case "JSS_EN":
                    bit = GetBitValue(PI.PAA.DriveJSS_EN, VarValue - 1);
                    break;
                case "SMF":
                    bit = GetBitValue(PI.PAE.DriveSMF, VarValue - 1);
                    break;
                case "SMF_EN":
                    bit = GetBitValue(PI.PAA.DriveSMF_EN, VarValue - 1);
                    break;
                case "DO":
                // DO, AD0 and AH0 count from bit 0 of DO8, while AK0 and K count from bit 4 of the
                // same byte.
                case "AD0":
                case "AH0":
                    bit = GetBitValue(PI.PAA.DO8, VarValue - 1);
                    break;
                case "AK0":
                case "K":
                    // Example: K with VarValue 1 reads bit 4 of DO8 and VarValue 4 reads bit 7.
                    bit = GetBitValue(PI.PAA.DO8, 4 + (VarValue - 1));
                    break;
                case "A0":
                case "O":
                    // HW_Output is shared by several names: A0/O start at bit 0, A1 at bit 2, A2
                    // at bit 4, and EAA2 numbers 9 to 10 use bits 6 and 7.
                    bit = GetBitValue(PI.PAA.HW_Output, VarValue - 1);
                    break;
                case "E0":
                case "E":
                    // Inputs 1 to 8 come from DI8 and 9 to 16 from DI16, renumbered from bit 0.
                    // Example: VarValue 11 reads DI16 bit 2.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.DI8, VarValue - 1);
                    }
                    else if (VarValue <= 0x10)
                    {
                        bit = GetBitValue(PI.PAE.DI16, (VarValue - 8) - 1);
                    }
                    break;
                case "E1":
                    // Inputs 1 to 8 come from DI24. Numbers 9 to 12 use the lower four bits of
                    // DI32, so 9 reads bit 0.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.DI24, VarValue - 1);
                    }
                    else if (VarValue <= 12)
                    {
                        bit = GetBitValue(PI.PAE.DI32, (VarValue - 8) - 1);
                    }
                    break;
                case "E2":
                    // E2 numbers 9 to 12 use the upper four bits of DI32 through the +4 offset, so
                    // 9 reads bit 4. This complements E1, which uses the lower four.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.EA2_In8, VarValue - 1);
                    }
                    else if (VarValue <= 12)
                    {
                        bit = GetBitValue(PI.PAE.DI32, ((VarValue - 8) - 1) + 4);
                    }
                    break;
                case "M":
                    bit = GetBitValue(PI.PAA.PLCMerker, VarValue - 1);
                    break;
                case "IE":
                    // IE 1 to 8 read PLCTimer16, which is also the byte PLCT 9 to 16 reads, so IE
                    // 1 and PLCT 9 address the same bit. IE 9 to 16 read Reserve1.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.PLCTimer16, VarValue - 1);
                    }
                    else if (VarValue <= 0x10)
                    {
                        bit = GetBitValue(PI.PAE.Reserve1, (VarValue - 8) - 1);
                    }
                    break;
                case "ICS":
                    // ICS and ACS, and their _EN forms, read fixed bits 7 and 6 of DriveBASE
                    // whatever VarValue is.
                    bit = GetBitValue(PI.PAE.DriveBASE, 7);
                    break;
                case "ICS_EN":
                    bit = GetBitValue(PI.PAA.DriveBASE, 7);
                    break;
                case "ACS":
                    bit = GetBitValue(PI.PAE.DriveBASE, 6);
                    break;
                case "ACS_EN":
                    bit = GetBitValue(PI.PAA.DriveBASE, 6);
                    break;
                case "MET":
                    bit = GetBitValue(PI.PAE.StartelementTimer, VarValue - 1);
                    break;
                case "MEZ":
                    bit = GetBitValue(PI.PAE.AusgangZweihandTimer, VarValue - 1);
                    break;
                case "MES":
                    bit = GetBitValue(PI.PAE.Startelement, VarValue - 1);
                    break;
                case "MEA":
                    bit = GetBitValue(PI.PAE.Anlauftest, VarValue - 1);
                    break;
                case "MX":
                    // PLCMXMerker is a byte array, so the number is split into a byte index and a
                    // bit within that byte. Example: VarValue 10 gives idx (10-1)/8 = 1 and bit 10
                    // - 8 - 1 = 1.
                    idx = (VarValue - 1) / 8;
                    bit = GetBitValue(PI.PAA.PLCMXMerker[idx], VarValue - (idx * 8) - 1);
                    break;
                case "META_EN":
                    // Enable bits for the A and B timers are interleaved in EnableEingangTimer. A
                    // uses the even bits (VarValue 1 gives bit 0, 2 gives bit 2) and B, below, the
                    // odd bits (1 gives bit 1).
                    bit = GetBitValue(PI.PAA.EnableEingangTimer, (VarValue * 2) - 2);
                    break;
                case "METB_EN":
                    bit = GetBitValue(PI.PAA.EnableEingangTimer, (VarValue * 2) - 1);
                    break;
                case "PLCT":
                    // PLCT spans three bytes of eight timers: 1 to 8 in PLCTimer, 9 to 16 in
                    // PLCTimer16, 17 to 24 in PLCTimer24. Example: 20 reads PLCTimer24 bit 3.
                    // Above 24 the result stays -1.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.PLCTimer, VarValue - 1);
                    }
                    else if (VarValue <= 0x10)
                    {
                        bit = GetBitValue(PI.PAE.PLCTimer16, (VarValue - 8) - 1);
                    }
                    else if (VarValue <= 0x18)
                    {
                        bit = GetBitValue(PI.PAE.PLCTimer24, (VarValue - 0x10) - 1);
                    }
                    break;
                case "PLCT_EN":
                    // Same three-way split as PLCT, read from the enable bytes in the output
                    // section.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAA.PLCTimer_EN, VarValue - 1);
                    }
                    else if (VarValue <= 0x10)
                    {
                        bit = GetBitValue(PI.PAA.PLCTimer16_EN, (VarValue - 8) - 1);
                    }
                    else if (VarValue <= 0x18)
                    {
                        bit = GetBitValue(PI.PAA.PLCTimer24_EN, (VarValue - 0x10) - 1);
                    }
                    break;
                case "MEZ_EN":
                    bit = GetBitValue(PI.PAA.EnableEingangZweihandTimer, VarValue - 1);
                    break;
                case "MES_EN":
                    bit = GetBitValue(PI.PAA.EnableStartelement, VarValue - 1);
                    break;
                case "MEAA_EN":
                    bit = GetBitValue(PI.PAA.EnableAnlauftest, VarValue - 1);
                    break;
                case "ALRESET":
                    // ALRESET reads fixed bit 3 of the input DriveBASE byte, just below the ECS
                    // range.
                    bit = GetBitValue(PI.PAE.DriveBASE, 3);
                    break;
                case "A1":
                    // A1 with VarValue 1 reads HW_Output bit 2. A2 with VarValue 1 reads bit 4.
                    bit = GetBitValue(PI.PAA.HW_Output, (VarValue - 1) + 2);
                    break;
                case "A2":
                    bit = GetBitValue(PI.PAA.HW_Output, (VarValue - 1) + 4);
                    break;
                case "EAE1":
                    // EAE1 1 to 8 come from EA_IN8. Numbers 9 and 10 take bits 0 and 1 of EA_IN16.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAE.EA_IN8, VarValue - 1);
                    }
                    else if (VarValue <= 10)
                    {
                        bit = GetBitValue(PI.PAE.EA_IN16, (VarValue - 8) - 1);
                    }
                    break;
                case "EAE2":
                    // EAE2 continues in EA_IN16 where EAE1 stops: 1 reads bit 2 and 6 reads bit 7.
                    // Numbers 7 to 10 move to DriveTTS bits 0 to 3, so 7 reads bit 0.
                    if (VarValue <= 6)
                    {
                        bit = GetBitValue(PI.PAE.EA_IN16, ((VarValue - 1) + 2));
                    }
                    else if (VarValue <= 10)
                    {
                        bit = GetBitValue(PI.PAE.DriveTTS, ((VarValue - 1) - 6));
                    }
                    break;
                case "EAA1":
                    // EAA1 numbers 9 and 10 map to DO8 bits 6 and 7, since (9-1)-2 = 6.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAA.EAA1_8, VarValue - 1);
                    }
                    else if (VarValue <= 10)
                    {
                        bit = GetBitValue(PI.PAA.DO8, ((VarValue - 1) - 2));
                    }
                    break;
                case "EAA2":
                    // EAA2 numbers 9 and 10 map to HW_Output bits 6 and 7, since ((9-1)-8)+6 = 6.
                    if (VarValue <= 8)
                    {
                        bit = GetBitValue(PI.PAA.EAA2_8, VarValue - 1);
                    }
                    else if (VarValue <= 10)
                    {
                        bit = GetBitValue(PI.PAA.HW_Output, (((VarValue - 1) - 8) + 6));
                    }
                    break;
                case "SMMC0":
                    // Each SMMC group owns two consecutive bytes of EAE_SMMC: SMMC0 bytes 0 and 1,
                    // SMMC1 bytes 2 and 3, and so on. Numbers 1 to 8 use the first byte and 9 to
                    // 16 the second. Example: SMMC2 with VarValue 12 gives idx 1, byte 5, bit 3.
                    idx = (VarValue - 1) / 8;
                    bit = GetBitValue(PI.PAE.EAE_SMMC[idx], VarValue - (idx * 8) - 1);
                    break;
                case "SMMC1":
                    idx = (VarValue - 1) / 8;
                    bit = GetBitValue(PI.PAE.EAE_SMMC[idx + 2], VarValue - (idx * 8) - 1);
                    break;
                case "SMMC2":
                    idx = (VarValue - 1) / 8;
                    bit = GetBitValue(PI.PAE.EAE_SMMC[idx + 4], VarValue - (idx * 8) - 1);
                    break;
                case "SMMC3":
                    idx = (VarValue - 1) / 8;
                    bit = GetBitValue(PI.PAE.EAE_SMMC[idx + 6], VarValue - (idx * 8) - 1);
                    break;
                case "SMMC_EN":
                    // All SMMC enable bits are read from the single EAA_SMMC byte.
                    bit = GetBitValue(PI.PAA.EAA_SMMC, VarValue - 1);
                    break;
                default:
                    // Unknown names end here with the same -1 that the range-checked cases leave.
                    bit = -1;
                    break;
            }
            return bit;
        }

        /// <summary>
        /// Returns a fixed start offset for component 0 to 8 within one of three name groups. The
        /// input group E/EAE steps by 8 and then by 3 (0, 8, 11 … 29). The output group A/AD/AK/EAA
        /// steps by 8 and then by 4 (0, 8, 12 … 36). The F group gives 172 for component 0 and 89
        /// to 110 in steps of 3 for components 1 to 8. Any other name or component falls through to
        /// 0, which matches component 0 of the first two groups.
        /// </summary>
        private int SegmentIndex(int Component, string Name)
        {
            // Upper-casing lets lower-case names such as "eae" match the upper-case case labels.
            string str = Name.ToUpper();
            if (str != null)
            {
                switch (str)
                {
                    case "E":
                    case "EAE":
                        switch (Component)
                        {
                            case 0:
                                return 0;

                            case 1:
                                return 8;

                            case 2:
                                return 11;

                            case 3:
                                return 14;

                            case 4:
                                return 0x11;

                            case 5:
                                return 20;

                            case 6:
                                return 0x17;

                            case 7:
                                return 0x1a;

                            case 8:
                                return 0x1d;
                        }
                        break;

                    case "A":
                    case "AD":
                    case "AK":
                    case "EAA":
                        switch (Component)
                        {
                            case 0:
                                return 0;

                            case 1:
                                return 8;

                            case 2:
                                return 12;

                            case 3:
                                return 0x10;

                            case 4:
                                return 20;

                            case 5:
                                return 0x18;

                            case 6:
                                return 0x1c;

                            case 7:
                                return 0x20;

                            case 8:
                                return 0x24;
                        }
                        break;

                    case "FE":
                    case "FI":
                    case "FB":
                        switch (Component)
                        {
                            case 0:
                                return 0xac;

                            case 1:
                                return 0x59;

                            case 2:
                                return 0x5c;

                            case 3:
                                return 0x5f;

                            case 4:
                                return 0x62;

                            case 5:
                                return 0x65;

                            case 6:
                                return 0x68;

                            case 7:
                                return 0x6b;

                            case 8:
                                return 110;
                        }
                        break;
                }
            }
            return 0;
        }

        /// <summary>
        /// Translates an operand name into the byte code that GetValue_Modular200 compares with
        /// each instruction's BitAdr. Matching is exact and case-sensitive. Codes run consecutively
        /// from 1 to 0x58 (88), and every name appears once, so the order of the checks does not
        /// change any result.
        /// </summary>
        private byte GetOperandCode(string varName)
        {
            if (varName == "DriveSAC")
            {
                return 1;
            }
            if (varName == "DriveSDI")
            {
                return 2;
            }
            if (varName == "DriveSLI")
            {
                return 3;
            }
            if (varName == "DriveSEL")
            {
                return 4;
            }
            if (varName == "DriveSSX")
            {
                return 5;
            }
            if (varName == "DriveBase")
            {
                return 6;
            }
            if (varName == "DriveSLP")
            {
                return 7;
            }
            if (varName == "DriveSLS")
            {
                return 8;
            }
            if (varName == "DriveSCA")
            {
                return 9;
            }
            if (varName == "DriveEOS")
            {
                return 10;
            }
            if (varName == "DriveSOS")
            {
                return 11;
            }
            if (varName == "DriveECS")
            {
                return 12;
            }
            if (varName == "DriveACS")
            {
                return 13;
            }
            if (varName == "DriveICS")
            {
                return 14;
            }
            if (varName == "DriveDEM")
            {
                return 15;
            }
            if (varName == "DriveEDM")
            {
                return 0x10;
            }
            if (varName == "DriveESA")
            {
                return 0x11;
            }
            if (varName == "DriveSBT")
            {
                return 0x12;
            }
            if (varName == "PLCTimer")
            {
                return 0x13;
            }
            if (varName == "ETimer")
            {
                return 20;
            }
            if (varName == "Starttest")
            {
                return 0x15;
            }
            if (varName == "Twohand")
            {
                return 0x16;
            }
            if (varName == "Masterswitch")
            {
                return 0x17;
            }
            if (varName == "Edge")
            {
                return 0x18;
            }
            if (varName == "Restart")
            {
                return 0x19;
            }
            // Plain "SDI" gets its own code (26), distinct from "DriveSDI" (2).
            if (varName == "SDI")
            {
                return 0x1a;
            }
            if (varName == "EAddress")
            {
                return 0x1b;
            }
            if (varName == "FE")
            {
                return 0x1c;
            }
            if (varName == "SCO_Status")
            {
                return 0x1d;
            }
            if (varName == "DriveSZMc")
            {
                return 30;
            }
            if (varName == "DriveSLSc")
            {
                return 0x1f;
            }
            if (varName == "DriveSCUc")
            {
                return 0x20;
            }
            if (varName == "DriveSOM")
            {
                return 0x21;
            }
            // Enable variants begin here at 0x22. DriveSAC_EN is DriveSAC's code plus 33, and from
            // PLCTimer_EN on the offset to the base name is 32.
            if (varName == "DriveSAC_EN")
            {
                return 0x22;
            }
            if (varName == "DriveSDI_EN")
            {
                return 0x23;
            }
            if (varName == "DriveSLI_EN")
            {
                return 0x24;
            }
            if (varName == "DriveSEL_EN")
            {
                return 0x25;
            }
            if (varName == "DriveSSX_EN")
            {
                return 0x26;
            }
            if (varName == "DriveBase_EN")
            {
                return 0x27;
            }
            if (varName == "DriveSLP_EN")
            {
                return 40;
            }
            if (varName == "DriveSLS_EN")
            {
                return 0x29;
            }
            if (varName == "DriveSCA_EN")
            {
                return 0x2a;
            }
            if (varName == "DriveEOS_EN")
            {
                return 0x2b;
            }
            if (varName == "DriveSOS_EN")
            {
                return 0x2c;
            }
            if (varName == "DriveECS_EN")
            {
                return 0x2d;
            }
            if (varName == "DriveACS_EN")
            {
                return 0x2e;
            }
            if (varName == "DriveICS_EN")
            {
                return 0x2f;
            }
            if (varName == "DriveDEM_EN")
            {
                return 0x30;
            }
            if (varName == "DriveEDM_EN")
            {
                return 0x31;
            }
            if (varName == "DriveESA_EN")
            {
                return 0x32;
            }
            if (varName == "PLCTimer_EN")
            {
                return 0x33;
            }
            if (varName == "ETimer_EN")
            {
                return 0x34;
            }
            if (varName == "Starttest_EN")
            {
                return 0x35;
            }
            if (varName == "Twohand_EN")
            {
                return 0x36;
            }
            if (varName == "Masterswitch_EN")
            {
                return 0x37;
            }
            if (varName == "Edge_EN")
            {
                return 0x38;
            }
            if (varName == "Restart_EN")
            {
                return 0x39;
            }
            if (varName == "DO")
            {
                return 0x3a;
            }
            if (varName == "SDO")
            {
                return 0x3b;
            }
            if (varName == "SRO")
            {
                return 60;
            }
            if (varName == "DOut")
            {
                return 0x3d;
            }
            if (varName == "S_Hi")
            {
                return 0x3e;
            }
            if (varName == "S_Lo")
            {
                return 0x3f;
            }
            if (varName == "AAddress")
            {
                return 0x40;
            }
            if (varName == "MX")
            {
                return 0x41;
            }
            if (varName == "SCO_cmd")
            {
                return 0x42;
            }
            if (varName == "DriveSZMc_EN")
            {
                return 0x43;
            }
            if (varName == "DriveSLSc_EN")
            {
                return 0x44;
            }
            if (varName == "DriveSCUc_EN")
            {
                return 0x45;
            }
            if (varName == "DriveSOM_EN")
            {
                return 70;
            }
            if (varName == "EAE")
            {
                return 0x47;
            }
            if (varName == "EAA")
            {
                return 0x48;
            }
            if (varName == "FA")
            {
                return 0x49;
            }
            if (varName == "CBool")
            {
                return 0x4a;
            }
            if (varName == "CFlipFlop")
            {
                return 0x4b;
            }
            if (varName == "CFlipFlop_EN")
            {
                return 0x4c;
            }
            if (varName == "DriveFDB")
            {
                return 0x4d;
            }
            if (varName == "DriveFDB_EN")
            {
                return 0x4e;
            }
            if (varName == "DriveSRX")
            {
                return 0x4f;
            }
            if (varName == "DriveSRX_EN")
            {
                return 80;
            }
            if (varName == "DriveSRS")
            {
                return 0x51;
            }
            if (varName == "DriveSRS_EN")
            {
                return 0x52;
            }
            if (varName == "DriveSRTc")
            {
                return 0x53;
            }
            if (varName == "DriveSRTc_EN")
            {
                return 0x54;
            }
            if (varName == "DriveSLA")
            {
                return 0x55;
            }
            if (varName == "DriveSLA_EN")
            {
                return 0x56;
            }
            if (varName == "FBus_In")
            {
                return 0x57;
            }
            if (varName == "FBus_Out")
            {
                return 0x58;
            }
            // An unrecognised name yields 0, and GetValue_Modular200 then searches for entries
            // whose BitAdr is 0.
            return 0;
        }

        /// <summary>
        /// Marshals obj into an unmanaged block of Marshal.SizeOf bytes, copies the block into a
        /// managed array and returns the bytes from index onward. Example: a 100-byte structure
        /// with index 18 yields an 82-byte array whose first element is byte 18. Any exception is
        /// swallowed and null is returned.
        /// </summary>
        public byte[] StructureToByteArray(object obj, int index = 0)
        {
            try
            {
                // Marshal.SizeOf throws for objects that have no marshalable layout, and the catch
                // below turns that into null.
                int size = System.Runtime.InteropServices.Marshal.SizeOf(obj);
                // If index is larger than size, the negative length throws OverflowException here,
                // which also ends in null.
                byte[] o = new byte[size - index];
                byte[] buffer = new byte[size];
                IntPtr source = System.Runtime.InteropServices.Marshal.AllocHGlobal(size);
                // fDeleteOld is false because the block was just allocated and holds no earlier
                // structure to release.
                System.Runtime.InteropServices.Marshal.StructureToPtr(obj, source, false);
                System.Runtime.InteropServices.Marshal.Copy(source, buffer, 0, size);
                // Only the tail starting at index is copied, so index 0 returns the whole image.
                Buffer.BlockCopy(buffer, index, o, 0, size - index);
                System.Runtime.InteropServices.Marshal.FreeHGlobal(source);
                return o;
            }
            catch { return null; }
        }

        /// <summary>
        /// VarValue is the operand number, Component is the PseudoAdr the instruction must carry,
        /// and VarValue2, when not -1, supplies the low byte of a two-part ByteAdr. The loop visits
        /// all Plc_len entries without breaking, so if several entries match, the last one decides
        /// the result. -1 means no entry matched.
        /// </summary>
        private short GetValue_Modular200(string VarName, short VarValue, short VarValue2, short Component, ConnectionClassLibrary.ConnectionConfig.ProzessabbildA_SCP_Typ PI)
        {
            short pValue = -1;
            // PLCT and PLCT_EN are renamed to PLCTimer and PLCTimer_EN so that GetOperandCode
            // recognises them. All other names pass through unchanged.
            byte kindSym = GetOperandCode(VarName == "PLCT" ? "PLCTimer" : (VarName == "PLCT_EN" ? "PLCTimer_EN" : VarName));

            for (int i = 0; i < ConnectClass.AWL_SCP.Plc_len; i++)
            {
                if (ConnectClass.AWL_SCP.Awl[i].BitAdr == kindSym)
                {
                    // matched is reset for each entry, so a match only ever reflects the current
                    // instruction.
                    bool matched = false;
                    
                    // For timers, PseudoAdr is compared against the timer number in VarValue
                    // rather than against Component.
                    if (ConnectClass.AWL_SCP.Awl[i].PseudoAdr == VarValue)
                    {
                        if (VarName == "PLCT_EN" || VarName == "PLCT")
                        {
                            matched = true;
                        }
                    }
                    // For every other name, PseudoAdr must equal Component, and then ByteAdr is
                    // tested in a name-specific way.
                    if (ConnectClass.AWL_SCP.Awl[i].PseudoAdr == Component)
                    {
                        if (VarName == "MX")
                        {
                            // MX numbers are 1-based while the low byte of ByteAdr is 0-based, so
                            // MX 1 matches low byte 0.
                            if ((ConnectClass.AWL_SCP.Awl[i].ByteAdr & 0xff) == (VarValue - 1))
                            {
                                matched = true;
                            }
                        }
                        else if (VarName == "CBool")
                        {
                            // CBool compares the low byte directly with VarValue, without the
                            // MX-style minus one.
                            if ((ConnectClass.AWL_SCP.Awl[i].ByteAdr & 0xff) == VarValue)
                            {
                                matched = true;
                            }
                        }
                        else if (VarValue2 != -1)
                        {
                            // The full 16-bit ByteAdr must equal VarValue in the high byte and
                            // VarValue2 in the low byte. Example: VarValue 2 with VarValue2 5
                            // requires 0x0205 (517).
                            if (ConnectClass.AWL_SCP.Awl[i].ByteAdr == ((VarValue << 8) + VarValue2))
                            {
                                matched = true;
                            }
                        }
                        else if ((ConnectClass.AWL_SCP.Awl[i].ByteAdr & 0xff) == VarValue)
                        {
                            matched = true;
                        }
                    }
                    if (matched)
                    {
                        // The bit position comes from AWL_Trans_SCP at the same index i as the
                        // match in AWL_SCP, so both lists must stay index-aligned. ByteAdr is
                        // shifted by 0x12 (18) into the serialized image: ByteAdr 4 reads byte 22.
                        // The image is serialized again for each match, and a null from
                        // StructureToByteArray makes this indexing throw.
                        byte imageByte =StructureToByteArray(PI,0)[ConnectClass.AWL_Trans_SCP.Awl[i].ByteAdr + 0x12];
                        // BitAdr is taken as a bit number: BitAdr 3 gives mask 2^3 = 8.
                        byte bitMask = (byte)Math.Pow(2.0, (double)ConnectClass.AWL_Trans_SCP.Awl[i].BitAdr);
                        // The result is 1 when the masked bit is set and 0 when it is clear.
                        if ((imageByte & bitMask) == bitMask)
                        {
                            pValue = 1;
                        }
                        else
                        {
                            pValue = 0;
                        }
                    }
                }
            }
            return pValue;
        }
    }
}
