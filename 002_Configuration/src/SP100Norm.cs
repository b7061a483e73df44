/*
 * Checks and scales configuration parameters for one of two axes, each with up to two encoders.
 * CHK_input picks a check by function code. Each check writes the allowed min, max and default
 * into a Range_typ and, for an in-range input, an integer normalized value, returning 1 if
 * accepted and 0 otherwise. Position and speed checks first rebuild normalization data
 * (power-of-ten factors, shift values, norm values, minimum values) from resolution, measuring
 * length, maximum speed and cycle time, and write it back into the axis record, so io_pTyp changes
 * even when the input is rejected. Callers set ActAxis, ActAcc, Mvmt, ActDevice and Zykluszeit
 * first.
 */
using System;

namespace Configuration
{
    /// <summary>
    /// Holds per-call context in public properties and per-axis limit arrays rather than being tied
    /// to one axis, so the properties must be set for the target axis before each CHK_input or norm
    /// call.
    /// </summary>
    public class SP100Norm
    {
        /// <summary>
        /// Seed for the second entry of dPVMin in MakePosNormData, so that entry holds a definite
        /// value when the encoder loop runs only once for a single-encoder axis.
        /// </summary>
        public const double NotInitializedBigNegativeNumber = -9.255963134931783E+61;
        // Externe Variablen
        public double Zykluszeit { get; set; }
        /// <summary>
        /// Index of the axis being configured; it selects io_pTyp.Axis[ActAxis] and the slot in the
        /// limit arrays. Those arrays have two entries, so any value other than 0 or 1 throws
        /// IndexOutOfRangeException in A_GrenzwertBerechnung.
        /// </summary>
        public int ActAxis { get; set; }
        /// <summary>
        /// Read in different roles: GEBER_Aufl uses it as the encoder index (1 selects encoder B),
        /// ZSC_LimitSpeed and MSC_AccMax branch on it, and the AccDiffMax checks multiply by it.
        /// </summary>
        public short ActAcc { get; set; }
        /// <summary>
        /// Movement type; getK_n_factor treats the numeric value 0 separately, and it is passed to
        /// the AxisCfg default getters for measuring length, maximum speed and switch-off
        /// threshold.
        /// </summary>
        public AxisCfg.MVMTTYP Mvmt { get; set; }
        /// <summary>
        /// Device type passed to AxisCfg.GetDefaultMesslaenge whenever a default measuring length
        /// is chosen.
        /// </summary>
        public AxisCfg.DVCTYP ActDevice { get; set; }

        // SICHERES Z-MASS 
        public const int Z_sm = 2000; // sicheres Z-Mass fuer Geschwindigkeit

        public const int A_S = 4; // Sicherheitsabstand

        /// <summary>
        /// One norm record per encoder, created and cleared by the constructor. NormSpeed fills it
        /// through MakeSpeedNormData and reads slot 0's V_min; MakePosNormData has a parameter with
        /// the same name that hides this field.
        /// </summary>
        public SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] io_normInfo = new SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[2];

        /// <summary>
        /// Shared axis configuration. getActCntEnc, getMeasureDistance and most checks call
        /// SetConfiguration on it, while MakePosNormData queries IsPosProcessingEnabled without
        /// setting it, so that answer depends on the configuration applied last.
        /// </summary>
        private AxisCfg _axisCfg = new AxisCfg();
        /// <summary>
        /// Shared encoder configuration, set to the selected encoder's type in GEBER_Aufl and to
        /// encoder A's type in GEBER_Offset before defaults are read from it.
        /// </summary>
        private EncCfg _encCfg = new EncCfg();

        /// <summary>
        /// MaxSpeed times FaktorSpeed per axis, filled by A_GrenzwertBerechnung; speed checks
        /// divide it by the speed factor to get their upper bound. Being Int16, it holds 3000 times
        /// 10 as 30000, but 4000 times 10 would wrap to -25536.
        /// </summary>
        private Int16[] vmax_ueberwachung = new Int16[2];
        /// <summary>
        /// Messlaenge times FaktorPos per axis; position checks divide it, or a half or fifth of
        /// it, by FaktorPos for their upper bound. Example: length 500 and factor 1000 give 500000.
        /// </summary>
        private Int32[] pos_ueberwachung = new Int32[2];
        private Int16[] accmax_ueberwachung = new Int16[2];
        /// <summary>
        /// A fifth of the measuring length per axis, by integer division: 5000 gives 1000, 7 gives
        /// 1.
        /// </summary>
        private Int32[] pos_toleranz = new Int32[2];

        /// <summary>
        /// Gives each of the two encoder slots a fresh, cleared record before any norm method
        /// writes into them.
        /// </summary>
        public SP100Norm()
        {
            for (int c = 0; c < io_normInfo.Length; ++c)
            {
                io_normInfo[c] = new SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ();
                io_normInfo[c].Clear();
            }
        }        

        /// <summary>
        /// Dispatches a parameter check by function code i_fkt and returns its result: 1 when
        /// accepted, 0 when rejected, and 0 for any code without a case. The selected check fills
        /// o_rangeTyp and o_normVal; some checks write o_normVal even on rejection. faktorT reaches
        /// only code 33 and i_AUFL_MAX only code 4, while ExtendedMesslaenge goes to the
        /// position-based checks.
        /// </summary>
        public int CHK_input(int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp,
                     Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal,
                     double i_AUFL_MAX, bool ExtendedMesslaenge, double faktorT = 0.00800000037997961)
        {
            // The limit arrays are rebuilt from the axis record as passed in, before the selected
            // check rewrites FaktorPos, FaktorSpeed or Messlaenge, so upper bounds derive from the
            // factors present at entry.
            int retVal = 0;
            // Grenzwerte für die Parametrierung sichern
            A_GrenzwertBerechnung(ref io_pTyp);

            switch (i_fkt)
            {
                // Code 0 ignores i_val and the range, only harmonizes encoder and axis data, and
                // always reports success.
                case 0:                
                    copyEncoderDataToNC(ref io_pTyp);
                    retVal = 1;
                    break;

                case 1:
                    retVal = GEBER_Speed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 2:
                    retVal = GEBER_Messl(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge); 
                    break;

                case 3:
                    retVal = GEBER_AbschSchw(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 8:
                    retVal = GEBER_AbschSchwSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 4:
                    retVal = GEBER_Aufl(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, i_AUFL_MAX, ExtendedMesslaenge);
                    break;

                case 5:
                    retVal = GEBER_Offset(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 6:
                    retVal = GEBER_AnalSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 7:
                    retVal = GEBER_MesslIS(ref io_pTyp, ref o_rangeTyp, ref o_normVal);
                    break;

                // Codes 11 and 13 share EMU_Anzugszeit and codes 12 and 14 share EMU_Abfallzeit,
                // so each pair gets identical ranges and results.
                case 11:
                    retVal = EMU_Anzugszeit(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 12:
                    retVal = EMU_Abfallzeit(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 13:
                    retVal = EMU_Anzugszeit(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 14:
                    retVal = EMU_Abfallzeit(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 21:
                    retVal = PSC_Speed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 22:
                    retVal = PSC_MinPosVal(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 23:
                    retVal = PSC_MaxPosVal(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 24:
                    retVal = PSC_AccMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                // Codes 25 and 73 both run XSC_OverSpeed.
                case 25:
                    retVal = XSC_OverSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 31:
                    retVal = ESS_Latenztime(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 32:
                    retVal = ESS_SpeedTol(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 33:
                    retVal = ESS_AccMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, faktorT);
                    break;

                case 34:
                    retVal = ESS_AccDiffMax(ref io_pTyp, i_val,  ref o_rangeTyp, ref o_normVal);
                    break;

                case 41:
                    retVal = ELC_PosMin(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 42:
                    retVal = ELC_PosMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 43:
                    retVal = ELC_Latenztime(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 44:
                    retVal = ELC_SpeedMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 45:
                    retVal = ELC_AccMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 46:
                    retVal = ELC_AccDiffMax(ref io_pTyp, i_val,  ref o_rangeTyp, ref o_normVal);
                    break;

                case 51:
                    retVal = OLC_Pos(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 52:
                    retVal = OLC_Latenztime(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 53:
                    retVal = OLC_SpeedMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 54:
                    retVal = OLC_AccMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 55:
                    retVal = OLC_AccDiffMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                // Case labels need not be in numeric order; listing 62 before 61 does not change
                // dispatch.
                case 62:
                    retVal = ZSC_LimitPos(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 61:
                    retVal = ZSC_LimitSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 63:
                    retVal = ZSC_Acc(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 71:
                    retVal = MSC_SpeedMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 72:
                    retVal = MSC_AccMax(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 73:
                    retVal = XSC_OverSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 81:
                    retVal = DMC_LimitPos(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 82:
                    retVal = DMC_LimitSpeed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 83:
                    retVal = PRF_Pos(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 84:
                    retVal = PRF_Speed(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 91:
                    retVal = AMC_LimitMin(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 92:
                    retVal = AMC_LimitMax(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 93:
                    retVal = AMC_LimitHyst(i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                case 101:
                    retVal = JSS_StepMeasure(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 102:
                    retVal = JSS_Limit(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, ExtendedMesslaenge);
                    break;

                case 111:
                    retVal = PDM_MutingTime(ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal);
                    break;

                // Unlisted codes, such as 9, 10 or the gaps between groups, leave both outputs
                // untouched and return 0.
                default:
                    break;
            }
            return (retVal);
        }// CHK_input()
        #region Grenzwertberechnungen

        /// <summary>
        /// Derives the per-axis upper bounds from the axis record: position from Messlaenge times
        /// FaktorPos, speed from MaxSpeed times FaktorSpeed, plus a fixed acceleration bound of
        /// 0x4000 and a fifth of Messlaenge. CHK_input runs it on every call before any check.
        /// </summary>
        private void A_GrenzwertBerechnung(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp)
        {
            pos_ueberwachung[ActAxis] = io_pTyp.Axis[ActAxis].Messlaenge;
            // Int32 multiplication in a default unchecked context, so a product beyond Int32
            // wraps.
            pos_ueberwachung[ActAxis] *= io_pTyp.Axis[ActAxis].FaktorPos;

            vmax_ueberwachung[ActAxis] = io_pTyp.Axis[ActAxis].MaxSpeed;
            // FaktorSpeed is cast to short and the compound assignment stores the product back as
            // Int16, so only products up to 32767 keep their value.
            vmax_ueberwachung[ActAxis] *= (short)io_pTyp.Axis[ActAxis].FaktorSpeed;

            accmax_ueberwachung[ActAxis] = (0x4000);
            pos_toleranz[ActAxis] = io_pTyp.Axis[ActAxis].Messlaenge / 5;
        }

        /// <summary>
        /// Sets Messlaenge to a default chosen by Einheit and then lets calcMeasureDistance raise
        /// it if needed. Unit 1 takes the axis configuration's default for ActDevice and Mvmt, unit
        /// 2 uses 50, unit 3 uses 5000, units 4 and 5 use 500, and any other unit keeps the stored
        /// length. It also reconfigures _axisCfg to the axis' AxisCfgId.
        /// </summary>
        public void getMeasureDistance(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp)
        {
            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            switch (io_pTyp.Axis[ActAxis].Einheit)
            {
                case 1:
                    io_pTyp.Axis[ActAxis].Messlaenge = _axisCfg.GetDefaultMesslaenge(ActDevice, Mvmt);
                    break;

                case 2:
                    io_pTyp.Axis[ActAxis].Messlaenge = 50;
                    break;
                case 3:
                    io_pTyp.Axis[ActAxis].Messlaenge = 5000;
                    break;
                case 4:
                case 5:
                    io_pTyp.Axis[ActAxis].Messlaenge = 500;
                    break;

            }//switch
            calcMeasureDistance(ref io_pTyp);
        }

        /// <summary>
        /// Raises the measuring length when four times encoder A's resolution times the length lies
        /// below three quarters of the next power of two. Example: resolution 1000 and length 300
        /// give 1,200,000; the next power of two is 2,097,152, and three quarters of it is
        /// 1,572,864, so the length becomes 1,572,864 / 4000 = 393 after truncation. Length 500
        /// gives 2,000,000, which is above the threshold, so it stays 500.
        /// </summary>
        public void calcMeasureDistance(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp)
        {
            Int32 AufloesungA, pos_AB_Faktor, messlaenge, messlaenge1, i, j, pos_AB_Faktor1;
            double faktor, PVMin, PosMinSchwelle;

            AufloesungA = io_pTyp.Axis[ActAxis].Geber[0].Aufloesung;

            // BIT_CHECK takes a mask, so this tests the bit with value 2. With unit 1 the length
            // is then divided by 1000 before the product, and a raised length is multiplied back
            // by 1000.
            if (BIT_CHECK(io_pTyp.Axis[ActAxis].Modes, 2)
               && (io_pTyp.Axis[ActAxis].Einheit == 1))
            {
                pos_AB_Faktor1 = 1000;
            }
            else
            {
                pos_AB_Faktor1 = 1;
            }

            // Integer division, so with divisor 1000 a length of 2500 counts as 2.
            pos_AB_Faktor = io_pTyp.Axis[ActAxis].Messlaenge / pos_AB_Faktor1;
            messlaenge = io_pTyp.Axis[ActAxis].Messlaenge;
            messlaenge1 = (4 * AufloesungA); //PVMinSchwelle
            PVMin = (double)messlaenge1 * pos_AB_Faktor;
            // i is one more than the integer part of log2(PVMin), so j = 2^i is the power of two
            // strictly above PVMin. For 1,200,000, log2 is about 20.19, so i is 21 and j is
            // 2,097,152.
            i = (1 + (Int32)(Math.Log(PVMin) / Math.Log(2.0)));
            j = (int)Math.Pow(2, i);
            PosMinSchwelle = 0.75 * j;
            /*	Falls PVMin gerundet wird, muss das Messlaenge geändert werden */
            if (PVMin < PosMinSchwelle)
                messlaenge = (Int32)((PosMinSchwelle / messlaenge1) * pos_AB_Faktor1);
            
            // Without a raise, the stored length is written back unchanged.
            io_pTyp.Axis[ActAxis].Messlaenge = messlaenge;
        }//calcMeasureDistance()

        /// <summary>
        /// Returns true when number shares any set bit with bitMask. The argument is a mask, not a
        /// bit index, so 4 tests the third bit.
        /// </summary>
        static public bool BIT_CHECK(Int32 number, Int32 bitMask)
        {
            return (number & bitMask) != 0;
        }

        /// <summary>
        /// Clears every bit of bitMask in number.
        /// </summary>
        static public void BIT_RESET(ref Int32 number, Int32 bitMask)
        {
            number &= ~bitMask;
        }

        /// <summary>
        /// ~ promotes an Int16 to int, so the inverted mask is cast back before the compound AND.
        /// </summary>
        static public void BIT_RESET(ref Int16 number, Int16 bitMask)
        {
            number &= (Int16)~bitMask;
        }

        /// <summary>
        /// The AND runs in int and is narrowed back to UInt16.
        /// </summary>
        static public void BIT_RESET(ref UInt16 number, UInt16 bitMask)
        {
            number = (UInt16)(number & ~bitMask);
        }
        #endregion

        // Geber-Parameter rechnen - Normierung usw.
        #region PosNorm
        public bool MakePosNormData(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, 
                             ref SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] io_normInfo, ref double o_x_10, bool ExtendedMesslaenge)
        {
            // Rebuilds position normalization for every configured encoder of the current axis and
            // writes FaktorPos, Normierung_Pos and Shiftval_pos back into io_pTyp.Axis[ActAxis].
            // The power-of-ten factor l_max leaves room for the measuring length within 2^20, or
            // 2^24 when extended. For each encoder it takes a shift from getShiftval and a norm
            // from getVP_norm, then fills io_normInfo. Afterwards both slots' minimum values are
            // raised via getX_l_max and getPVMin, and o_x_10 gets the decimal exponent of the slot
            // with the larger minimum. It returns true in every path.
            Int32 retVal = 1;
            Int32 P_norm, P_norm2, encCnt;
            double x_10, l_max;
            double l_max_file;
            double PVMin;

            smx_cfg.AXIS_TYP ePeriphery = new smx_cfg.AXIS_TYP();
            ePeriphery.Initialize();
            Int32[] iShiftval = { 0, 0 };
            double P_min;
            double[] dPVMin = new double[2];
            dPVMin[1] = SP100Norm.NotInitializedBigNegativeNumber;

            ePeriphery.Clear();
            ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);
            
            // When position processing is off, the measuring length is reset to its unit default
            // before norms are computed. The record is then reloaded so that the new length is
            // used.
            if (!_axisCfg.IsPosProcessingEnabled())
            {
                getMeasureDistance(ref io_pTyp);
                ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);
            }

            // Bit span for l_max: 20 normally, 24 with the extended measuring length.
            int _messlaengeSpan = 20;
            if (ExtendedMesslaenge)
            {
                _messlaengeSpan = 24;
            }

            // l_max is the largest power of ten not above 2^span / Messlaenge. Example: 1,048,576
            // / 500 = 2097 gives 1000; with span 24, 16,777,216 / 500 = 33554 gives 10000.
            l_max = (Math.Pow(2, _messlaengeSpan) / ePeriphery.Messlaenge);
            l_max = Math.Pow(10, Math.Floor(Math.Log10(l_max)));
            l_max_file = l_max;

            // Runs once per encoder reported by getActCntEnc, which returns 0, 1 or 2. The bound
            // is re-read on every pass, and each read reconfigures _axisCfg.
            for (encCnt = 0; encCnt < getActCntEnc(ePeriphery.AxisCfgId); encCnt++)
            {
                getK_n_factor(ref ePeriphery);
                double incrementalFactor = getIncrFactor(ref ePeriphery, encCnt);
                
                // With posFlag 1, getX_10_factor overwrites l_max_file with resolution /
                // Aufloesung (also divided by k_n for unit 3). The loop later stores that step as
                // P_min.
                x_10 = getX_10_factor(ref ePeriphery, l_max, 1, ref l_max_file, encCnt);
                // The shift is computed first because getVP_norm scales by 2^shift.
                iShiftval[encCnt] = (Int32)getShiftval(ref ePeriphery, l_max, 1, encCnt);
                P_norm = (Int32)getVP_norm(ref ePeriphery, l_max, iShiftval[encCnt], 1, encCnt);

                if (P_norm == 0)
                {
                    P_norm2 = 0;
                }
                else
                {
                    // The cast happens before the division, so this is an integer quotient that
                    // works out to about l_max / k_n. Example: Aufloesung 4096, multiplier 1,
                    // shift 10 and l_max 1000 give P_norm 4194 and P_norm2 = 4,194,304 / 4194 =
                    // 1000.
                    P_norm2 = (Int32)(ePeriphery.Geber[encCnt].Aufloesung * incrementalFactor * Math.Pow(2, iShiftval[encCnt])) / P_norm;
                }

                // ist eine Messlänge nicht erlaubt wird auf nächstgrößere Messlänge erhöht
                // da bei Überprüfung der Messlänge und Abschaltschwelle oft nach unten gerundet wird.
                if ((ePeriphery.Modes & 4) != 0)
                    if (P_norm2 >= ePeriphery.Messlaenge) P_norm++;

                // P_min receives the step that the first getX_10_factor call wrote into
                // l_max_file, not the decimal exponent.
                io_normInfo[encCnt].P_min = l_max_file;

                io_normInfo[encCnt].P_max = ePeriphery.Messlaenge;
                io_normInfo[encCnt].ShiftvalPos = (Int16)iShiftval[encCnt];
                io_normInfo[encCnt].P_norm = P_norm;
                io_normInfo[encCnt].P_factor = (Int32)(l_max);
                io_normInfo[encCnt].Zykluszeit = Zykluszeit;

                // Recomputed with the same inputs. l_max_file is overwritten with the same step,
                // and the exponent goes to dPVMin for the final choice.
                x_10 = getX_10_factor(ref ePeriphery, l_max, 1, ref l_max_file, encCnt);              
                dPVMin[encCnt] = x_10;

                ePeriphery.Geber[encCnt].Normierung_Pos = P_norm;
                ePeriphery.Geber[encCnt].Shiftval_pos = (Int16)iShiftval[encCnt];
                // Every encoder pass writes the same l_max, so the axis factor does not depend on
                // the encoder count.
                ePeriphery.FaktorPos = (Int32)l_max;
            }

            // The larger of the two slots' P_min becomes the common floor for both encoders.
            if (io_normInfo[0].P_min > io_normInfo[1].P_min) 
                P_min = io_normInfo[0].P_min;
            else 
                P_min = io_normInfo[1].P_min;
            

            // P_minUsed is the larger of 1 / P_factor and the common floor. Example: P_factor 1000
            // and floor 0.244 give 0.244.
            io_normInfo[0].P_minUsed = getX_l_max(io_normInfo[0].P_factor, P_min);
            io_normInfo[1].P_minUsed = getX_l_max(io_normInfo[1].P_factor, P_min);
            // Each slot's P_min is replaced by the first of 1.25, 2.5, 5 or 10 times its decimal
            // step that getPVMin accepts. For exponent -1 the candidates are 0.125, 0.25, 0.5 and
            // 1.
            io_normInfo[0].P_min = getPVMin(Math.Pow(10, dPVMin[0]), io_normInfo[0].P_minUsed, l_max);
            io_normInfo[1].P_min = getPVMin(Math.Pow(10, dPVMin[1]), io_normInfo[1].P_minUsed, l_max);

            // o_x_10 follows the slot with the larger final P_min; on a tie, slot 1 wins.
            if (io_normInfo[0].P_min > io_normInfo[1].P_min)
                o_x_10 = dPVMin[0];
            else
                o_x_10 = dPVMin[1];
            // The recomputed factors and norms reach the caller's record only here.
            io_pTyp.Axis[ActAxis].Set(ref ePeriphery);

            return (retVal != 0);
        }//MakePosNormData()

        /// <summary>
        /// Returns 0 when the configuration id cannot be set, 1 when encoder type B is the zero
        /// enum value, and 2 otherwise. As a side effect, _axisCfg now holds this configuration.
        /// </summary>
        public int getActCntEnc(int ActAxisCfgId)
        {
            int retVal = 0;
            if (_axisCfg.SetConfiguration((short)ActAxisCfgId))
            {
                if ((int)_axisCfg.GetEncoderTypB() == 0)
                    retVal = 1;
                else
                    retVal = 2;
            }
            return (retVal);
        }//getActCntEnc()

        /// <summary>
        /// Unit conversion factor for the current axis. With Mvmt 0, unit 1 gives 0.001 and every
        /// other unit gives 1. With any other Mvmt, unit 3 gives 1/360 and every other unit gives
        /// 1. It feeds getShiftval, getVP_norm and getX_10_factor.
        /// </summary>
        public double getK_n_factor(ref smx_cfg.AXIS_TYP i_AxisRec)
        {
            double k_n;

            if ((Int32)Mvmt == 0)
            {
                if (i_AxisRec.Einheit == 1)
                {
                    k_n = (0.001);
                }//if
                else
                {
                    k_n = (1.0);
                }
            }
            else if (i_AxisRec.Einheit == 3)
            {
                k_n = 360.0;
                k_n = 1.0 / k_n;
            }
            else
            {
                k_n = (1.0);
            }
            return (k_n);
        }//getK_n_factor()

        /// <summary>
        /// Uses a local AxisCfg, so the shared _axisCfg keeps its state. Index 0 returns the A
        /// multiplier, 1 the B multiplier, and any other index 0.0.
        /// </summary>
        public double getIncrFactor(ref smx_cfg.AXIS_TYP AxisRec, Int32 EncIdx)
        {
            double incrFactor = 0.0;
            AxisCfg oAxisCfg = new AxisCfg();
            
            oAxisCfg.SetConfiguration(AxisRec.AxisCfgId);
            if (EncIdx == 0)
            {
                incrFactor = oAxisCfg.GetImpulsMultiplierA();
            }
            if (EncIdx == 1)
            {
                incrFactor = oAxisCfg.GetImpulsMultiplierB();
            }
            return (incrFactor);
        }//getIncrFactor()

        /// <summary>
        /// Returns the decimal exponent of the coarser of two steps: the encoder step (posFlag 1)
        /// or the caller's io_PVMin (posFlag 0), compared with 1 / ab_factor. Example: unit 1,
        /// Aufloesung 4096 and ab_factor 1000 give 1000/4096 = 0.244 against 0.001, so the result
        /// is floor(log10 0.244) = -1. io_PVMin is set to the step that was compared.
        /// </summary>
        public double getX_10_factor(ref smx_cfg.AXIS_TYP AxisRec, double ab_factor,
                                     Int32 posFlag, ref double io_PVMin, Int32 encIdx)
        {
           
            double n;
            Double X_10, P_VMin, X01, P_V01;
            double k_n = getK_n_factor(ref AxisRec);
            double incrFactor = getIncrFactor(ref AxisRec, encIdx);
            double resolution,incrementalFactor,kNFactor, messlaenge, maximalGeschwindigkeit;

            // Unit 1 scales the encoder step by 1000; kNFactor is 1.0 in both branches.
            if (AxisRec.Einheit == 1)
            {
                resolution = 1000.0;
                kNFactor = 1.0;
            }
            else
            {
                resolution = 1.0;
                kNFactor = 1.0;
            }

            if (posFlag != 0)
            {
                // For unit 3 the step is also divided by k_n, so with k_n 1/360 it becomes 360 /
                // Aufloesung.
                if (AxisRec.Einheit == 3)
                {
                    P_VMin = resolution / (AxisRec.Geber[encIdx].Aufloesung * k_n);
                    P_V01 = kNFactor / ab_factor;
                }
                else
                {
                    P_VMin = resolution / AxisRec.Geber[encIdx].Aufloesung;
                    P_V01 = kNFactor / ab_factor;
                };
                if (P_VMin > P_V01)
                {
                    n = P_VMin;
                }//if
                else
                {
                    n = P_V01;
                }//else
                io_PVMin = P_VMin;
            }//if
            else
            {
                        // On the speed path, the caller's value is compared as it is and handed
                        // back unchanged.
                        X01 = kNFactor * io_PVMin;
                        P_V01 = kNFactor / ab_factor;
                        if (X01 > P_V01)
                        {
                            n = X01;
                        }//if
                        else
                        {
                            n = P_V01;
                        }//else
                        io_PVMin = X01;
            }//else
            return (Math.Floor(Math.Log10(n)));
        }//getX_10_factor()

        /// <summary>
        /// Finds the largest n for which 2^n times the encoder's increments over the full range
        /// stays within 2^30 or 2^31, capped at 26 for position and 24 for speed. The position
        /// range is Aufloesung times Messlaenge; the speed range is Aufloesung times twice MaxSpeed
        /// times Zykluszeit; both also include incrFactor and k_n. Example: Aufloesung 4096, length
        /// 500 and other factors 1 give 2^31 / 2,048,000, about 1048.6, whose log2 is about 10.03,
        /// so n is 10.
        /// </summary>
        public double getShiftval(ref smx_cfg.AXIS_TYP AxisRec, double ab_factor, Int32 posFlag, Int32 encIdx)
        {
            double n, w;
            double KnAufl;
            Int32 longbits,bits;
            Int32 Shiftval;
            double k_n = getK_n_factor(ref AxisRec);
            double incrFactor = getIncrFactor(ref AxisRec, encIdx);
            double Schluepfung, messlaenge, maximalGeschwindigkeit;
            double MaxSpeed,K_N_ABFaktor;


            // An ab_factor of at most 1 is truncated to an integer, so exactly 1 gives 1; any
            // larger factor also uses 1.
            if (ab_factor <= 1.0)
                    K_N_ABFaktor = (int)ab_factor;
                else
                    K_N_ABFaktor = 1.0;

            if (posFlag != 0)
            {
                messlaenge = AxisRec.Messlaenge;
                KnAufl = (1.0 / (AxisRec.Geber[encIdx].Aufloesung * messlaenge * incrFactor * k_n * K_N_ABFaktor));
            }
            else
            {

                    Schluepfung = Zykluszeit;
                    maximalGeschwindigkeit = AxisRec.MaxSpeed;
                    // Unit 5 speeds are divided by 60 before use.
                    if (AxisRec.Einheit == 5)
                        MaxSpeed = (maximalGeschwindigkeit / 60);
                    else
                        MaxSpeed = maximalGeschwindigkeit;
                KnAufl = (1.0 / (AxisRec.Geber[encIdx].Aufloesung * 2 * MaxSpeed * Schluepfung * incrFactor * k_n * K_N_ABFaktor));
            }

            // With the mode bit of value 4 set, one bit less headroom is allowed.
            if ((AxisRec.Modes & 4) != 0)
                longbits = 30;
            else
                longbits = 31;

            // floor(log10(x) / log10(2)) is floor(log2 x), the number of bits still free above the
            // range.
            n = (Int32)Math.Floor(Math.Log10(Math.Pow(2, longbits) * KnAufl) / Math.Log10(2));

            // beide Geber liefern bis zu 16384 inkr. pro Umdrehung und weil 2 Zyklen reservistiert sind
            // werden mind. 2^15=32768 inkr. gebraucht. 1000/32768=30.5176 um. PVMIN=30 auf sicherer Seite
            // PVMin muss für die Überwachungen mind 30 sein.
            if (posFlag != 0)
            {
                if (n > 26) n = 26;
            }
            else
            {
                // Der PVMin darf für die Geschwindigkeit 24 nicht überschreiten
                if (n > 24) n = 24;
            }
            return (n);
        }//getShiftval()

        /// <summary>
        /// Counts per unit after shifting: round(2^norVP * time * Aufloesung * incrFactor * k_n /
        /// ab_factor), where time is 1 for position and Zykluszeit for speed. Example: shift 10,
        /// Aufloesung 4096, factors 1 and ab_factor 1000 give 4194.3, rounded to 4194.
        /// </summary>
        public double getVP_norm(ref smx_cfg.AXIS_TYP AxisRec, double ab_factor,
                          double norVP, Int32 posFlag, Int32 encIdx)
        {
            double k_n = getK_n_factor(ref AxisRec);
            double incrFactor = getIncrFactor(ref AxisRec, encIdx);
            double messlaenge, maximalGeschwindigkeit, Schluepfung, MaxSpeed;

            if (posFlag != 0)
            {
                Schluepfung = 1.0;
            }
            else
            {
                Schluepfung = Zykluszeit;
                maximalGeschwindigkeit = AxisRec.MaxSpeed;
                // For unit 5 speeds the divisor is multiplied by 60, matching the division by 60
                // in getShiftval.
                if (AxisRec.Einheit == 5)
                    ab_factor = ab_factor * 60; 
            }

            return ((int)ROUND((Math.Pow(2.0, norVP) * (Schluepfung * AxisRec.Geber[encIdx].Aufloesung *
                               incrFactor * k_n)) / ab_factor, 0, 1));
        }//getVP_norm()

        /// <summary>
        /// Rounds eNumber's magnitude to a power of ten and then restores the sign. A positive
        /// iDigits rounds to multiples of 10^iDigits, a negative one to that many decimal places:
        /// ROUND(1234.5, 2, 1) gives 1200 and ROUND(0.2441, -2, 1) gives 0.24. A nonzero roundMode
        /// rounds half up, while 0 takes the ceiling of the magnitude, so ROUND(1201, 3, 0) gives
        /// 2000.
        /// </summary>
        public double ROUND(double eNumber, Int32 iDigits, Int32 roundMode)
        { //Rounding-Function

            double dExp = 0.0;
            Boolean bNeg = false;



            // Int32.MinValue is mapped to 0 first because Math.Abs of it would throw
            // OverflowException.
            if (iDigits == Int32.MinValue)
                iDigits = 0;

            if (iDigits < 0)
                iDigits = Math.Abs(iDigits);
            else
                iDigits = iDigits * -1;

            bNeg = ((eNumber < 0) ? true : false);

            dExp = Math.Abs(eNumber);

            double pow = Math.Pow(10, iDigits);

            // Rounding works on the magnitude, so the ceiling mode moves negative values away from
            // zero once the sign is restored.
            if (roundMode != 0)
                eNumber = (Math.Floor(dExp * pow + 0.5) / pow);
            else
                eNumber = (Math.Ceiling((dExp * pow)) / pow);

            if (bNeg == true)
                eNumber = eNumber * (-1);

            return (eNumber);
        }//ROUND()

        /// <summary>
        /// Returns the larger of 1 / i_x and i_X2_l_max. An i_x of 0 is read as 1, so the first
        /// term becomes 1.
        /// </summary>
        public double getX_l_max(double i_x, double i_X2_l_max)
        {
            double x_l_max, x2_l_max;
            double x1_l_max;

            if (i_x == 0.0)
            {
                i_x = 1;
            }
            x1_l_max = 1.0 / (i_x);
            x2_l_max = i_X2_l_max;

            if (x1_l_max > x2_l_max)
            {
                x_l_max = x1_l_max;
            }//if
            else
            {
                x_l_max = x2_l_max;
            }//else
            return (x_l_max);
        }//getX_l_max()

        /// <summary>
        /// Tries thresholds of 1.25, 2.5, 5 and 10 times i_PVMin in order and keeps the first one
        /// calcPVMin accepts; if none is accepted, i_PVMin itself is returned. Example with i_PVMin
        /// 0.1, used value 0.244 and factor 1000: 0.125 is rejected because 0.244 is not below it,
        /// and 0.25 is accepted, so the result is 0.25.
        /// </summary>
        public double getPVMin(double i_PVMin, double i_PVMinUsed, double i_abFaktor)
        {
            double min = i_PVMin;
            Double solltoleranz1, solltoleranz2, solltoleranz3, solltoleranz4;
            Boolean pvminFound = false;

            solltoleranz1 = i_PVMin * 10 / 8.0;
            solltoleranz2 = i_PVMin * 10 / 4.0;
            solltoleranz3 = i_PVMin * 10 / 2.0;
            solltoleranz4 = i_PVMin * 10 / 1.0;

            pvminFound = calcPVMin(solltoleranz1, i_PVMinUsed, i_abFaktor, ref min);
            if (pvminFound == false)
            {
                pvminFound = calcPVMin(solltoleranz2, i_PVMinUsed, i_abFaktor, ref min);
            }
            if (pvminFound == false)
            {
                pvminFound = calcPVMin(solltoleranz3, i_PVMinUsed, i_abFaktor, ref min);
            }
            if (pvminFound == false)
            {
                pvminFound = calcPVMin(solltoleranz4, i_PVMinUsed, i_abFaktor, ref min);
            }

            return (min);
        }//getPVMin()

        /// <summary>
        /// Compares threshold and used value on a grid of 1 / i_abFaktor. When they fall in
        /// different grid cells, the threshold is taken only if the used value lies below it. When
        /// they share a cell, the result is one cell higher: threshold 0.2449 and used value 0.2441
        /// with factor 1000 both fall in cell 244 and give 0.245.
        /// </summary>
        public Boolean calcPVMin(double i_schwelle, double i_PVMinUsed, double i_abFaktor, ref double o_PVMin)
        {
            Boolean pvminFound = false;
            int islint, ityp512; 
            Double shue_pvmin;

            islint = ((int)(i_schwelle * i_abFaktor));
            ityp512 = ((int)(i_PVMinUsed * i_abFaktor));
            // When both values share a cell, the loop ends on its second pass, once the counter
            // has passed the used value's cell.
            if (islint == ityp512)
            {
                do
                {
                    if (ityp512 < islint)
                    {
                        shue_pvmin = islint;
                        o_PVMin = shue_pvmin / i_abFaktor;
                        pvminFound = true;
                    }//if
                    islint++;
                }//do
                while (!pvminFound);
            }//if
            else
            {
                if (i_PVMinUsed < i_schwelle)
                {
                    o_PVMin = i_schwelle;
                    pvminFound = true;
                }//if
            }
            return (pvminFound);
        }//calcPVMin

        /// <summary>
        /// Returns a new two-slot array with each slot cleared, so callers get norm data
        /// independent of the io_normInfo field.
        /// </summary>
        public static SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] getNewSMXNormInfo()
        {
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] sMXNormInfo = new SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[2];
            for (int c = 0; c < sMXNormInfo.Length; c++)
            {
                sMXNormInfo[c] = new SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ();
                sMXNormInfo[c].Clear();
            }
            return sMXNormInfo;
        }

        #endregion
        
        #region NormPos
        //normieren einer Position
        public Int32 NormPos(double i_posValue, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, ref double o_x_10, ref double o_PVMin, bool ExtendedMesslaenge)
        {
            // Rounds a position to the current decimal step and scales it by FaktorPos. It first
            // rebuilds the position norms, which also rewrites the axis record, then takes the
            // exponent from getX_10_factor with FaktorPos as divisor. Inputs above Messlaenge are
            // clamped to it. Example outside units 1 and 3: FaktorPos 1000 and step 1/4096 give
            // exponent -3, so 256.25 is kept and returned as 256250. o_PVMin ends as slot 0's
            // P_min.
            double positionFactor, posValue;

            smx_cfg.AXIS_TYP ePeriphery = new smx_cfg.AXIS_TYP();
            ePeriphery.Initialize();

            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] posNormInfo = getNewSMXNormInfo();
            MakePosNormData(ref io_pTyp, ref posNormInfo, ref o_x_10, ExtendedMesslaenge);
            ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);

            // getX_10_factor also writes the encoder step into o_PVMin, which is replaced at the
            // end.
            positionFactor = getX_10_factor(ref ePeriphery, ePeriphery.FaktorPos, 1, ref o_PVMin, 0);
            posValue = i_posValue;
            if (posValue > ePeriphery.Messlaenge)
            {
                    // ROUND with a negative exponent keeps that many decimals; with 0 or a
                    // positive exponent it rounds to ones, tens and so on.
                    posValue = ROUND(ePeriphery.Messlaenge, (Int32)positionFactor, 1);
                    posValue *= ePeriphery.FaktorPos;
            }//if
            else
            {
                    posValue = ROUND(posValue, (Int32)positionFactor, 1);
                    posValue *= ePeriphery.FaktorPos;
            }//else
            o_PVMin = posNormInfo[0].P_min;

            return ((Int32)posValue);

        }//NormPos()

        /// <summary>
        /// Harmonizes the encoder slots of the current axis and, unless axis 0's flag bit of value
        /// 1 is set, mirrors the axis onto the other one. If only one encoder type is configured,
        /// its data goes to the other slot, which keeps its own General_flags. If neither type is
        /// configured, slot 0 gets the eNC encoder defaults and slot 1 takes the same. With both
        /// types set, no encoder data moves.
        /// </summary>
        private void copyEncoderDataToNC(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp)
        {
                AxisCfg axisCfg = new AxisCfg();
                EncCfg encCfg = new EncCfg();
                EncCfg.ENCTYP encTypA, encTypB;
                bool fEncTypAEqual0 = false;
                bool fEncTypBEqual0 = false;
                bool fEncTypABEqual0 = false;
                Int32 tmp;

                axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
                encTypA = axisCfg.GetEncoderTypA();
                encTypB = axisCfg.GetEncoderTypB();

                // The three flags are mutually exclusive, so at most one encoder branch below
                // runs.
                if (((int)encTypA != 0) && ((int)encTypB == 0))
                    fEncTypBEqual0 = true;
                else if (((int)encTypB != 0) && ((int)encTypA == 0))
                    fEncTypAEqual0 = true;
                else if (((int)encTypB == 0) && ((int)encTypA == 0))
                    fEncTypABEqual0 = true;

                if (fEncTypBEqual0)
                {
                    tmp = io_pTyp.Axis[ActAxis].Geber[1].General_flags;
                    io_pTyp.Axis[ActAxis].Geber[1].Set(ref io_pTyp.Axis[ActAxis].Geber[0]);
                    // The target slot's General_flags are saved before Set and restored
                    // afterwards, so the flags stay with the slot.
                    io_pTyp.Axis[ActAxis].Geber[1].General_flags = (Int16)tmp;
                }//if

                if (fEncTypAEqual0)
                {
                    tmp = io_pTyp.Axis[ActAxis].Geber[0].General_flags;
                    io_pTyp.Axis[ActAxis].Geber[0].Set(ref io_pTyp.Axis[ActAxis].Geber[1]);
                    io_pTyp.Axis[ActAxis].Geber[0].General_flags = (Int16)tmp;
                }//if

                if (fEncTypABEqual0)
                {
                    encCfg.SetEncoder(EncCfg.ENCTYP.eNC);

                    io_pTyp.Axis[ActAxis].Geber[0].General_flags = 0;
                    io_pTyp.Axis[ActAxis].Geber[0].Modes = encCfg.GetDefaultModes();
                    io_pTyp.Axis[ActAxis].Geber[0].ExtModes = encCfg.GetDefaultExtModes();
                    io_pTyp.Axis[ActAxis].Geber[0].Offset = encCfg.GetDefaultOffset();
                    io_pTyp.Axis[ActAxis].Geber[0].DataLength = (Int16)encCfg.GetDefaultClockFrequency();
                    io_pTyp.Axis[ActAxis].Geber[0].Aufloesung = encCfg.GetDefaultResolution();
                    io_pTyp.Axis[ActAxis].Geber[0].FilterTime = (Int16)encCfg.GetDefaultFilterTime(1);
                    io_pTyp.Axis[ActAxis].Geber[0].Normierung_Pos = encCfg.GetNormierung_Pos();
                    io_pTyp.Axis[ActAxis].Geber[0].Normierung_Speed = encCfg.GetNormierung_Speed();
                    io_pTyp.Axis[ActAxis].Geber[0].Shiftval_pos = encCfg.GetShiftval_pos();
                    io_pTyp.Axis[ActAxis].Geber[0].Shiftval_speed = encCfg.GetShiftval_speed();
                    io_pTyp.Axis[ActAxis].Geber[1].Set(ref io_pTyp.Axis[ActAxis].Geber[0]);
                }//if

                // Both branches test the General_flags of axis 0, whichever axis is active.
                if (ActAxis == 0)
                {
                    if (!BIT_CHECK(io_pTyp.Axis[ActAxis].General_flags, 1))
                    {
                        /* alle Daten auf Achse 2 übernehmen - bis zum FlagSlot machen */
                        io_pTyp.Axis[1].Geber[1].Set(ref io_pTyp.Axis[ActAxis].Geber[0]);/*gleiche Geber copy*/
                        BIT_RESET(ref io_pTyp.Axis[1].Geber[1].General_flags, (Int16)1);//mustn't be copy
                        io_pTyp.Axis[1].Set(ref io_pTyp.Axis[ActAxis]);/* full copy */
                        // The mirrored axis gets AxisCfgId 0, and its flag bit and mode bit of
                        // value 1 are cleared after the copy, as is the copied encoder's flag bit.
                        io_pTyp.Axis[1].AxisCfgId = 0;/*gleiche Config copy*/
                        BIT_RESET(ref io_pTyp.Axis[1].General_flags, (ushort)1);//mustn't be copy
                        BIT_RESET(ref io_pTyp.Axis[1].Modes, (Int16)1);//mustn't be copy
                    }
                }
                else
                {
                    if (!BIT_CHECK(io_pTyp.Axis[0].General_flags, 1))
                    {
                        /* alle Daten auf Achse 1 übernehmen - bis zum FlagSlot machen */
                        io_pTyp.Axis[0].Geber[0].Set(ref io_pTyp.Axis[ActAxis].Geber[0]);/*gleiche Geber copy*/					
                        BIT_RESET(ref io_pTyp.Axis[0].Geber[0].General_flags, (Int16)1);//mustn't be copy
                        io_pTyp.Axis[0].Set(ref io_pTyp.Axis[ActAxis]);
                        io_pTyp.Axis[0].AxisCfgId = 0;/*gleiche Config copy*/
                        BIT_RESET(ref io_pTyp.Axis[0].General_flags, (ushort)1);//mustn't be copy
                        BIT_RESET(ref io_pTyp.Axis[0].Modes, (Int16)1);//mustn't be copy
                    }
                }
        }//copyEncoderDataToNC()
        #endregion

        #region protected SP100Norm_GEBER[]
        //Geber ueberpruefen
        public Int32 GEBER_Speed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            // Accepts a maximum speed from 1 up to the stored MaxSpeed. getSpeedRange first
            // rebuilds the speed norms and sets max to MaxSpeed, then min is forced back to 1. The
            // accepted value is truncated to int.
            int retVal = 0;

            getSpeedRange(ref io_pTyp, ref o_rangeTyp, 0);
            o_rangeTyp.min = 1;
            if (i_val >= o_rangeTyp.min && i_val <= o_rangeTyp.max)
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            return (retVal);
        }//GEBER_Speed()



        /// <summary>
        /// Fills the range for a speed parameter. Max is MaxSpeed, or 16000 when i_accFlag is
        /// nonzero, and min is encoder 0's V_min after MakeSpeedNormData, which also rewrites the
        /// axis record. The default comes from the axis configuration's default maximum speed for
        /// Mvmt.
        /// </summary>
        public void getSpeedRange(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, Int32 i_accFlag)
        {
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] normInfoSpeed = getNewSMXNormInfo();
            double dispose2 = 0;

            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            o_rangeTyp.min = 1;
            o_rangeTyp.max = 32000;
            o_rangeTyp.def = _axisCfg.GetDefaultMaxSpeed(Mvmt);
            MakeSpeedNormData(ref io_pTyp, ref normInfoSpeed, ref dispose2);//PVMin wird nur für Min benötigt, Max wird konstant

            /* bei Berschleunigung nur Range zwischen min.POSpeed und 16000*/
            if (i_accFlag != 0)
            {
                o_rangeTyp.max = 16000;
                o_rangeTyp.min = normInfoSpeed[0].V_min;
            }
            else
            {
                o_rangeTyp.max = io_pTyp.Axis[ActAxis].MaxSpeed;
                o_rangeTyp.min = normInfoSpeed[0].V_min;
            }
        }



        /// <summary>
        /// Rebuilds speed normalization for the current axis in the same way as MakePosNormData. It
        /// takes a power-of-ten factor from twice MaxSpeed, then computes a shift, a norm value and
        /// a minimum speed V_min per encoder, and finally adjusts the minimums via getX_l_max and
        /// getPVMin. FaktorSpeed, Normierung_Speed and Shiftval_speed are written back to
        /// io_pTyp.Axis[ActAxis]. It returns 1 in every path.
        /// </summary>
        public Int32 MakeSpeedNormData(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp,
                                        ref SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] io_normInfo, ref double o_x_10)
        {
            Int32 retVal = 1;
            Int32 V_norm, V_norm2, encCnt;
            Int32 shiftval, vpMin, PosHyst;
            double PVMin, x_10, PVOHL, PVUHL, VMax_WG_MDynplus, V_min, V_min2;
            double V_factor, l_max;
            double x;
            double[] dtmp = new double[2];
            
            smx_cfg.AXIS_TYP ePeriphery = new smx_cfg.AXIS_TYP();
            ePeriphery.Initialize();

            ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);
            double VMax = (double)ePeriphery.MaxSpeed;//Definition fuer die Beschleunigung verwendet

            VMax_WG_MDynplus = (double)(2 * VMax);

            /* Normierungsberechnung - Geschwindigkeitsueberwachungen*/
            /* Normierungsberechnung - Ermittlung des Gebers A-B 	*/
            x = 32 * Math.Pow(10, 3) / VMax_WG_MDynplus;
            // l_max is the largest power of ten not above 32000 / (2 * MaxSpeed). Example:
            // MaxSpeed 3000 gives 5.33 and l_max 1, while MaxSpeed 100 gives 160 and l_max 100.
            // Above 16000 the result would drop below 1, so it is held at 1.
            l_max = Math.Pow(10, Math.Floor(Math.Log10(x)));
            if ((ePeriphery.MaxSpeed > 16000) && (l_max < 1)) l_max = 1;

            int actCntEnc = getActCntEnc(ePeriphery.AxisCfgId);

            // Encoder 1 is also processed when the configuration reports one encoder but slot 1
            // already has a resolution.
            if (actCntEnc == 1 && ePeriphery.Geber[1].Aufloesung > 0)
                actCntEnc = 2; /* 2 Geber für Auflösung schreiben falls ein Geber eine Aufloesung hat*/

            for (encCnt = 0; encCnt < actCntEnc; encCnt++)
            {
                double k_n = getK_n_factor(ref ePeriphery);
                double incrFactor = getIncrFactor(ref ePeriphery, encCnt);                
                shiftval = (int)getShiftval(ref ePeriphery, l_max, 0, encCnt);	//geberminimalaufloesung für log2
                V_norm = (int)getVP_norm(ref ePeriphery, l_max, shiftval, 0, encCnt);	//faktor inkr auf pv_max*4095 log2
                // V_min is one decade above the exponent of 4 * 2^shift / (V_norm * Z_sm * l_max).
                // Example: shift 15, V_norm 268435 and l_max 1 give about 0.000244, exponent -4,
                // and V_min 0.001.
                x = Math.Pow(2, shiftval) * 4 / (V_norm * Z_sm * l_max);
                x = Math.Floor(Math.Log10(x));
                V_min = Math.Pow(10, x + 1);
                io_normInfo[encCnt].V_min = V_min;
                // V_max is 1.5 times MaxSpeed, truncated to ushort.
                io_normInfo[encCnt].V_max = (ushort)(ePeriphery.MaxSpeed * 1.5);
                io_normInfo[encCnt].ShiftvalSpeed = (Int16)shiftval;
                io_normInfo[encCnt].V_norm = V_norm;
                io_normInfo[encCnt].V_factor = (Int32)l_max;
                io_normInfo[encCnt].Zykluszeit = Zykluszeit;

                V_min = io_normInfo[encCnt].V_min;
                // posFlag 0 compares V_min with 1 / l_max and returns the exponent of the larger.
                x_10 = getX_10_factor(ref ePeriphery, l_max, 0, ref V_min, encCnt);
                dtmp[encCnt] = x_10;

                ePeriphery.Geber[encCnt].Normierung_Speed = V_norm;
                ePeriphery.Geber[encCnt].Shiftval_speed = (Int16)shiftval;
                ePeriphery.FaktorSpeed = (Int32)l_max;
            }

            // Single-encoder axes always take slot 0, whatever slot 1 holds.
            if ((io_normInfo[0].V_min > io_normInfo[1].V_min) || (getActCntEnc(ePeriphery.AxisCfgId) == 1))
                V_min = io_normInfo[0].V_min;
            else
                V_min = io_normInfo[1].V_min;

            io_normInfo[0].V_minUsed = getX_l_max(io_normInfo[0].V_factor, V_min);
            io_normInfo[1].V_minUsed = getX_l_max(io_normInfo[1].V_factor, V_min);

            io_normInfo[0].V_min = getPVMin(Math.Pow(10, dtmp[0]), io_normInfo[0].V_minUsed, l_max);
            io_normInfo[1].V_min = getPVMin(Math.Pow(10, dtmp[1]), io_normInfo[1].V_minUsed, l_max);


            if (io_normInfo[0].V_min > io_normInfo[1].V_min || getActCntEnc(ePeriphery.AxisCfgId) == 1)
                o_x_10 = dtmp[0];
            else
                o_x_10 = dtmp[1];

            /* Geber-Daten zurückschreiben */
            io_pTyp.Axis[ActAxis].Set(ref ePeriphery);

            return (retVal);
        }//MakeSpeedNormData()

        /// <summary>
        /// Proposes a measuring length starting from the unit default. After resetting the length
        /// and rebuilding position norms, it maps the length to counts c and finds T_Wert, the
        /// smallest 2^k - 1 above c. If T_Wert / c exceeds 1.8, the proposal is T_Wert / 1.8
        /// converted back to units and rounded up per Einheit; otherwise it is the default length.
        /// Example: c 520 gives T_Wert 1023, ratio 1.97, and 568.3 counts. When c is not positive,
        /// o_normVal is returned unchanged.
        /// </summary>
        public int calcPosRange(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, ref Int32 o_normVal, Double i_val, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            int T_Wert = int.MaxValue;
            float tol = 0, tol_Messlaenge;
            double alfa_D, alfa_neu, alfa_neu1, alfa_neu2;
            int abweichung, i;
            double abweichung_TW, v_abw, messlaenge =1.8;
            double a;
            int b, c;
            double X_10 = 0;

            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] neuwertTypePos = getNewSMXNormInfo();

            getMeasureDistance(ref io_pTyp);
            MakePosNormData(ref io_pTyp, ref neuwertTypePos, ref X_10, ExtendedMesslaenge);

            a = io_pTyp.Axis[ActAxis].Messlaenge * io_pTyp.Axis[ActAxis].FaktorPos * io_pTyp.Axis[ActAxis].Geber[0].Normierung_Pos;
            // The scaled length is cut to int before shifting right by the position shift.
            b = (int)(a) >> io_pTyp.Axis[ActAxis].Geber[0].Shiftval_pos;
            c = b;
            alfa_D = 0;
            i = 0;
            v_abw = 0;
            tol_Messlaenge = 0;
            abweichung = 0;

            if ((c > 0) && (c < T_Wert))
            {


                // Halving 2^k - 1 by integer division gives 2^(k-1) - 1, so the loop walks down
                // these values until one is at most c and then steps back up. Example: c 1000
                // stops at 511 and yields 1023.
                do
                {
                    T_Wert = (T_Wert / 2);
                    if (T_Wert <= c)
                    {
                        T_Wert = T_Wert * 2;
                        T_Wert++;
                        tol = 1;
                    }//if
                }
                while (tol == 0);

                alfa_D = (double)T_Wert / (double)c;
                tol = 0;
                abweichung_TW = 0.0;
                alfa_neu1 = 0.0;
                // The local named messlaenge holds the fixed ratio 1.8, not a length.
                if (alfa_D > messlaenge)
                {
                    alfa_neu1 = T_Wert / (double)messlaenge;
                    // Counts are turned back into units by undoing the shift, the norm and
                    // FaktorPos.
                    alfa_neu = alfa_neu1 * Math.Pow(2, io_pTyp.Axis[ActAxis].Geber[0].Shiftval_pos) / io_pTyp.Axis[ActAxis].Geber[0].Normierung_Pos / io_pTyp.Axis[ActAxis].FaktorPos;
                    // Unit 1 rounds up to whole thousands, unit 3 to tens, and units 2, 4 and 5 to
                    // whole numbers; any other unit leaves o_normVal as it was.
                    switch(io_pTyp.Axis[ActAxis].Einheit)
                    {
                        case 1:
                            o_normVal = (int)(ROUND(alfa_neu, 3, 0));
                            break;
                        case 2:
                            o_normVal = (int)(ROUND(alfa_neu, 0, 0));
                            break;
                        case 3:
                            o_normVal = (int)(ROUND(alfa_neu, 1, 0));
                            break;
                        case 4:
                        case 5:
                            o_normVal = (int)(ROUND(alfa_neu, 0, 0));
                            break;
                    }
                }
                else
                {
                    // At or below the ratio, the unit default after calcMeasureDistance's
                    // adjustment is proposed.
                    getMeasureDistance(ref io_pTyp);
                    o_normVal = io_pTyp.Axis[ActAxis].Messlaenge;
                }//else            
            }//if
            return o_normVal;
        }//calcPosRange()

        /// <summary>
        /// Fills the range for a measuring length, by default 1 to 512 * 2048 with the configured
        /// default length. Position norms are rebuilt, and only with i_geberFlag 0 is the range
        /// narrowed to encoder 0's P_min and P_max.
        /// </summary>
        public void getPosRange(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, Int32 i_geberFlag, bool ExtendedMesslaenge)
        {
            double VMax_WG;
            double X_10 = 0;

            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] pos = getNewSMXNormInfo();

            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);

            o_rangeTyp.min = 1;
            o_rangeTyp.max = 512 * 2048;
            o_rangeTyp.def = _axisCfg.GetDefaultMesslaenge(ActDevice, Mvmt);

            MakePosNormData(ref io_pTyp, ref pos, ref X_10, ExtendedMesslaenge);
            VMax_WG = getK_n_factor(ref io_pTyp.Axis[ActAxis]);

            if (i_geberFlag == 0)
            {
                o_rangeTyp.max = pos[0].P_max;
                o_rangeTyp.min = pos[0].P_min;
            }
        }//getPosRange()

        /// <summary>
        /// Checks a measuring length. Without the mode bit of value 1, the input is ignored:
        /// calcPosRange writes a proposed length to o_normVal and the call succeeds. With the bit
        /// set, the input is accepted between 1 and 1,048,576, because getPosRange is called with
        /// i_geberFlag 1 and keeps that range.
        /// </summary>
        public Int32 GEBER_Messl(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;

            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            o_rangeTyp.min = 1;
            o_rangeTyp.max = 512 * 2048;
            o_rangeTyp.def = _axisCfg.GetDefaultMesslaenge(ActDevice, Mvmt);

            if (!BIT_CHECK(io_pTyp.Axis[ActAxis].Modes, 1))
            {
                calcPosRange(ref io_pTyp, ref o_normVal, i_val, ExtendedMesslaenge);
                retVal = 1;
            }
            else
            {
                getPosRange(ref io_pTyp, ref o_rangeTyp, 1, ExtendedMesslaenge);
                if (i_val >= o_rangeTyp.min && i_val <= o_rangeTyp.max)
                {
                    o_normVal = (int)(i_val);
                    retVal = 1;
                }// if
            }// else 
            return (retVal);
        }//GEBER_Messl()

        /// <summary>
        /// Checks the position switch-off threshold. The upper bound is the measuring length when
        /// the mode bit of value 1 is set and 1.5 times MaxSpeed otherwise; the lower bound is
        /// 10^x_10 from NormPos. o_normVal always receives the scaled value from NormPos, and that
        /// scaled value, not the input, is tested against the lower bound. The result starts at 1,
        /// and any failed test sets it to 0.
        /// </summary>
        public Int32 GEBER_AbschSchw(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, 
                                     ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 1;
            double x_10 = 0;
            double Xl_PVMin = 0;
            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);

            o_rangeTyp.def = _axisCfg.GetDefaultAbschaltschwelle_Pos(Mvmt, ExtendedMesslaenge);
            
            if (BIT_CHECK(io_pTyp.Axis[ActAxis].Modes, 1))
            {
                if (i_val > io_pTyp.Axis[ActAxis].Messlaenge) 
                    retVal = 0;
                o_rangeTyp.max = io_pTyp.Axis[ActAxis].Messlaenge;
            }//if
            else
            {
                if (i_val > io_pTyp.Axis[ActAxis].MaxSpeed * 1.5) 
                    retVal = 0;
                o_rangeTyp.max = io_pTyp.Axis[ActAxis].MaxSpeed * 1.5;
            }//else                                
            o_normVal = NormPos(i_val, ref io_pTyp, ref x_10, ref Xl_PVMin, ExtendedMesslaenge);
            o_rangeTyp.min = Math.Pow(10, x_10);
            
            if (o_normVal < Math.Pow(10, x_10)) retVal = 0;
            return (retVal);
        }//GEBER_AbschSchw()

        /// <summary>
        /// Checks a speed switch-off threshold against 1.5 times MaxSpeed, with the reported
        /// maximum capped at 32000. The lower bound is twice the larger V_min of the two encoder
        /// slots. o_normVal always receives NormSpeed's scaled value, which is also what the lower
        /// bound is tested against.
        /// </summary>
        public Int32 GEBER_AbschSchwSpeed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, 
                                          ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 1;
            double X_10 = 0, PVMin = 0, min =0, PVMin2 = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] speed = getNewSMXNormInfo();

            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            o_rangeTyp.def = _axisCfg.GetDefaultAbschaltschwelle_Pos(Mvmt, ExtendedMesslaenge);
            if (i_val > io_pTyp.Axis[ActAxis].MaxSpeed * 1.5) retVal = 0;
            if ((io_pTyp.Axis[ActAxis].MaxSpeed * 1.5) > 32000)
                o_rangeTyp.max = 32000;
            else
                o_rangeTyp.max = io_pTyp.Axis[ActAxis].MaxSpeed * 1.5;
            o_normVal = NormSpeed(i_val, ref io_pTyp, ref X_10, ref PVMin);
            MakeSpeedNormData(ref io_pTyp, ref speed, ref PVMin2);
            if (speed[0].V_min > speed[1].V_min) min = speed[0].V_min;
            else min = speed[1].V_min;
            o_rangeTyp.min = 2 * min;
            if (o_normVal < (2 * min)) retVal = 0;
            return (retVal);
        }//GEBER_AbschSchwSpeed()

        /// <summary>
        /// Rounds a speed one decade finer than the step from getX_10_factor and scales it by
        /// FaktorSpeed. It rebuilds speed norms into the io_normInfo field, clearing slot 1 first
        /// on two-encoder axes, and clamps inputs above 1.5 times MaxSpeed. With o_PVMin 0 the step
        /// is 1 / FaktorSpeed: factor 1 keeps one decimal, so 12.25 becomes 12.3 and returns 12,
        /// while factor 100 keeps three and returns 1225. o_PVMin ends as slot 0's V_min.
        /// </summary>
        public Int32 NormSpeed(Double i_speedValue, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, ref double o_x_10, ref double o_PVMin)
        {
            double speedFactor, speedValue;
            Int32 encCnt = 0;

            smx_cfg.AXIS_TYP ePeriphery = new smx_cfg.AXIS_TYP();
            ePeriphery.Initialize();

            getNewSMXNormInfo();

            for (encCnt = 1; encCnt < getActCntEnc(io_pTyp.Axis[ActAxis].AxisCfgId); encCnt++)
            {
                io_normInfo[encCnt].Clear();
            }

            MakeSpeedNormData(ref io_pTyp, ref io_normInfo, ref o_x_10);
            ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);


            speedFactor = getX_10_factor(ref ePeriphery, ePeriphery.FaktorSpeed, 0, ref o_PVMin, 0);
            speedValue = i_speedValue;
            if (speedValue > ePeriphery.MaxSpeed * 1.5)
            {
                speedValue = ROUND(ePeriphery.MaxSpeed * 1.5, (Int32)speedFactor - 1, 1);
                speedValue *= ePeriphery.FaktorSpeed;
            }//if
            else
            {
                speedValue = ROUND(speedValue, (Int32)speedFactor - 1, 1);
                speedValue *= ePeriphery.FaktorSpeed;
            }//else
            Int32 ret = (int)speedValue;
            o_PVMin = io_normInfo[0].V_min;

            return ret;
        }//NormSpeed()

        /// <summary>
        /// Checks the resolution of the encoder chosen by ActAcc: B when ActAcc is 1, otherwise A.
        /// Resolvers accept 1 to 6144 and are stored times 256, so 1.5 becomes 384; other types
        /// accept 1 to i_AUFL_MAX and are truncated. On success the value is stored first, because
        /// both norm rebuilds read it, and copyEncoderDataToNC runs last on the updated record.
        /// </summary>
        public int GEBER_Aufl(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                              ref Int32 o_normVal, double i_AUFL_MAX, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            EncCfg.ENCTYP encTypA;
            double X_10 = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] auflInfo = getNewSMXNormInfo();

            /* Aufloesung (>=1) der jeweiligen Geber überpruefen */
            _axisCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (ActAcc == 1)
                encTypA = _axisCfg.GetEncoderTypB();
            else
                encTypA = _axisCfg.GetEncoderTypA();
            _encCfg.SetEncoder(encTypA);
            if (encTypA == EncCfg.ENCTYP.eResolver)
            {
                o_rangeTyp.min = 1.0;
                o_rangeTyp.max = 6144.0;
                o_rangeTyp.def = 1;
            }
            else
            {
                o_rangeTyp.min = 1;
                o_rangeTyp.max = i_AUFL_MAX;
                o_rangeTyp.def = _encCfg.GetDefaultResolution();
            }//else
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                if (encTypA == EncCfg.ENCTYP.eResolver)
                    o_normVal = (int)(i_val * 256.0);
                else
                    o_normVal = (int)(i_val);
                retVal = 1;
            }//if

            /* falls alle Parameter ok, wird neue Normierung ausgerechnet und Geberdaten aktualisiert */
            if (retVal != 0)
            {
                io_pTyp.Axis[ActAxis].Geber[(int)ActAcc].Aufloesung = o_normVal;
                MakePosNormData(ref io_pTyp, ref auflInfo, ref X_10, ExtendedMesslaenge);
                MakeSpeedNormData(ref io_pTyp, ref auflInfo, ref X_10);
                copyEncoderDataToNC(ref io_pTyp);
            }

            return (retVal);
        }//GEBER_Aufl()

        /// <summary>
        /// Accepts an offset within plus or minus 268435455, truncated to int. The default is the
        /// offset preset for encoder A's type, whatever ActAcc is.
        /// </summary>
        public Int32 GEBER_Offset(ref smx_cfg.SMXConfigPeripherie_TYP i_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                  ref Int32 o_normVal)
        {
            int retVal = 0;
            _axisCfg.SetConfiguration(i_pTyp.Axis[ActAxis].AxisCfgId);
            _encCfg.SetEncoder(_axisCfg.GetEncoderTypA());

            o_rangeTyp.min = -268435455.0;
            o_rangeTyp.max = 268435455.0;
            o_rangeTyp.def = _encCfg.GetDefaultOffset();

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            return (retVal);
        }//GEBER_Offset()

        /// <summary>
        /// Returns 0 and leaves the outputs as they were, so code 6 is reported as rejected.
        /// </summary>
        public int GEBER_AnalSpeed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                   ref Int32 o_normVal)
        {
            return (0);
        }//GEBER_AnalSpeed()

        /// <summary>
        /// Returns 0 and leaves the outputs as they were, so code 7 is reported as rejected.
        /// </summary>
        public int GEBER_MesslIS(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                 ref Int32 o_normVal)
        {
            return (0);
        }//GEBER_MesslIS()
        #endregion
        
        #region EMU
        /// <summary>
        /// Accepts a time from one cycle (Zykluszeit * 1000) up to 3000 and rounds it down to whole
        /// cycles. Example: Zykluszeit 0.004 makes the step 4, so 30 becomes 28. The default is one
        /// cycle.
        /// </summary>
        public Int32 EMU_Anzugszeit(double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = Zykluszeit * 1000;
            o_rangeTyp.max = 3000;
            o_rangeTyp.def = o_rangeTyp.min;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(calcTime(i_val, 0));
                retVal = 1;
            }
            return (retVal);
        }//EMU_Anzugszeit()

        /// <summary>
        /// With PDMFlag set it divides by 100. Otherwise it floors to a multiple of Zykluszeit *
        /// 1000, so a value below one step becomes 0.
        /// </summary>
        public double calcTime(Double i_Time, Int32 PDMFlag)
        {
            Double retVal;

            if (PDMFlag != 0)
            {
                retVal = (i_Time / 100.0);
            }
            else
            {
                retVal = Math.Floor(i_Time / (Zykluszeit * 1000)) * (Zykluszeit * 1000);
            }
            return (retVal);
        }//calcTime()

        /// <summary>
        /// Uses the same range and cycle rounding as EMU_Anzugszeit.
        /// </summary>
        public Int32 EMU_Abfallzeit(double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = Zykluszeit * 1000;
            o_rangeTyp.max = 3000;
            o_rangeTyp.def = o_rangeTyp.min;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(calcTime(i_val, 0));
                retVal = 1;
            }
            return (retVal);
        }//EMU_Abfallzeit()
        #endregion

        #region PSC
        /// <summary>
        /// Checks a speed limit between the larger encoder V_min and the axis speed bound divided
        /// by FaktorSpeed. NormSpeed runs first to rebuild the speed norms, so FaktorSpeed is read
        /// after it. The bound uses integer division: a bound of 30000 and factor 10 give 3000.
        /// Accepted values are scaled by the factor and truncated.
        /// </summary>
        public Int32 PSC_Speed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                               ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin=0, V_min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] psc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref psc, ref V_min);
            o_rangeTyp.min = getPVMinVal(ref psc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = vmax_ueberwachung[ActAxis] / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//PSC_Speed()

        /// <summary>
        /// Returns the larger of the two encoder slots' minimums (P_min for flag 1, V_min
        /// otherwise), or slot 0's value when the configuration reports one encoder. The loaded
        /// axis record is used only for its AxisCfgId, and getActCntEnc reconfigures _axisCfg.
        /// </summary>
        public double getPVMinVal(ref SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] i_normInfo, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Int32 i_PVFlag)
        {
            double PVMin = 0;
            smx_cfg.AXIS_TYP ePeriphery = new smx_cfg.AXIS_TYP();
            ePeriphery.Initialize();

            ePeriphery.Clear();
            ePeriphery.Set(ref io_pTyp.Axis[ActAxis]);

            if (i_PVFlag == 1)
            {
                if ((i_normInfo[0].P_min > i_normInfo[1].P_min) || (getActCntEnc(ePeriphery.AxisCfgId) == 1))
                    PVMin = i_normInfo[0].P_min;
                else
                    PVMin = i_normInfo[1].P_min;
            }
            else
            {
                if ((i_normInfo[0].V_min > i_normInfo[1].V_min) || (getActCntEnc(ePeriphery.AxisCfgId) == 1))
                    PVMin = i_normInfo[0].V_min;
                else
                    PVMin = i_normInfo[1].V_min;
            }
            return PVMin;
        }

        /// <summary>
        /// Checks a position limit. Min is the larger encoder P_min, max is the position bound
        /// divided by FaktorPos (integer division; a zero factor gives max 1), and the default is
        /// min times the factor. NormPos is called first so that FaktorPos is current.
        /// </summary>
        public Int32 PSC_MinPosVal(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, 
                                   ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] psc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref psc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref psc, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            if (Pos_Fakt != 0)
            {
                o_rangeTyp.max = pos_ueberwachung[ActAxis] / Pos_Fakt;
            }// if 
            else
            {
                o_rangeTyp.max = 1;
            }// else
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//PSC_MinPosVal()

        /// <summary>
        /// Same as PSC_MinPosVal, except that the default is one above the minimum, times the
        /// factor.
        /// </summary>
        public Int32 PSC_MaxPosVal(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val,
                                          ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] psc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref psc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref psc, ref io_pTyp, 1);
            o_rangeTyp.def = (o_rangeTyp.min + 1) * Pos_Fakt;
            if (Pos_Fakt != 0)
            {
                o_rangeTyp.max = pos_ueberwachung[ActAxis] / Pos_Fakt;
            }// if 
            else
            {
                o_rangeTyp.max = 1;
            }// else
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//PSC_MaxPosVal()

        /// <summary>
        /// Acceleration limit: the lower bound comes from the speed minimum, and the upper bound is
        /// 16384 divided by FaktorSpeed in integer arithmetic, e.g. 1638 for factor 10.
        /// </summary>
        public Int32 PSC_AccMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val,
                                       ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] psc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref psc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref psc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384 / V_factor;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//PSC_AccMax()


        /// <summary>
        /// Uses position norms: min is the larger P_min, max is 30000 divided by FaktorPos (integer
        /// division; 1 when the factor is 0), and accepted values are scaled by FaktorPos.
        /// </summary>
        public int XSC_OverSpeed(ref smx_cfg.SMXConfigPeripherie_TYP i_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            Int32 retVal = 0;
            double PVMin = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] psc = getNewSMXNormInfo();

            NormPos(i_val, ref i_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            MakePosNormData(ref i_pTyp, ref psc, ref PVMin, ExtendedMesslaenge);
            Pos_Fakt = i_pTyp.Axis[ActAxis].FaktorPos;


            /*	MinWert */
            o_rangeTyp.min = getPVMinVal(ref psc, ref i_pTyp, 1);
            /*	Default */
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            /*	MaxWert */
            if (Pos_Fakt != 0)
            {
                o_rangeTyp.max = (30000 / Pos_Fakt);
            }// if 
            else
            {
                o_rangeTyp.max = 1;
            }// else

            //	Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return retVal;
        }//XSC_OverSpeed()
        #endregion

        #region ESS
        /// <summary>
        /// Accepts a latency from one cycle up to 500, floored to whole cycles by calcTime.
        /// </summary>
        public Int32 ESS_Latenztime(double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                                    ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = Zykluszeit * 1000;
            o_rangeTyp.max = 500;
            o_rangeTyp.def = o_rangeTyp.min;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(calcTime(i_val, 0));
                retVal = 1;
            }
            return (retVal);
        }//ESS_Latenztime()

        /// <summary>
        /// Speed tolerance up to a quarter of the axis speed bound, divided by FaktorSpeed. Both
        /// divisions are integer, so a bound of 30000 and factor 10 give 7500 / 10 = 750.
        /// </summary>
        public Int32 ESS_SpeedTol(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, 
                                  double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                  ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] ess = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref ess, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref ess, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = vmax_ueberwachung[ActAxis] / 4 / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//ESS_SpeedTol()

        /// <summary>
        /// The check runs on the scaled value i_val * 10 * FaktorSpeed * faktorT, raised to at
        /// least 1 and accepted up to 16384; o_normVal gets it truncated. Because of the raise, an
        /// input of 0 or below is accepted as 1. Afterwards the range is rewritten in input units:
        /// min 0.1 and max 1638.4, each divided by the factor and faktorT, and the default works
        /// out to 1. Example: factor 1, faktorT 0.01 and input 50 give 5.
        /// </summary>
        public Int32 ESS_AccMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, 
                                     ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, double faktorT)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            double V_Schraenkung;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] ess = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref ess, ref V_Min);
            o_rangeTyp.min = 1;
            o_rangeTyp.def = o_rangeTyp.min;
            o_rangeTyp.max = 16384;

            V_Schraenkung = i_val * 10 * V_factor * faktorT;
            if (V_Schraenkung < 1)
            {
                V_Schraenkung = 1;
            }

            // Abfrage des Ueberwachungsbereichs     
            if ((V_Schraenkung >= o_rangeTyp.min) && (V_Schraenkung <= o_rangeTyp.max))
            {
                o_normVal = (int)(V_Schraenkung);
                retVal = 1;
            }
            o_rangeTyp.min = 0.1 / V_factor / faktorT;
            o_rangeTyp.def = o_rangeTyp.min * 10 * V_factor * faktorT;
            o_rangeTyp.max = 1638.4 / V_factor / faktorT;
            return (retVal);
        }//ESS_AccMax()

        /// <summary>
        /// Accepts 8 to 1250 and stores the value divided by 8, truncated, so 100 gives 12. On
        /// acceptance, this quotient replaces the raw value written just before.
        /// </summary>
        public Int32 ESS_AccDiffMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            Int32 retVal = 0;
            o_rangeTyp.def = 8;
            o_rangeTyp.min = 8;
            o_rangeTyp.max = 1250;

            // Abfrage des Ueberwachungsbereichs
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            if (retVal != 0)
            {
                o_normVal = (int)(i_val / 8d);
            }
            return (retVal);
        }
        #endregion
        #region ELC
        /// <summary>
        /// Position limit between the larger P_min and the position bound divided by FaktorPos,
        /// with the default at min times the factor. Accepted values are scaled and truncated.
        /// </summary>
        public Int32 ELC_PosMin(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                                ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] elc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref elc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref elc, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            o_rangeTyp.max = pos_ueberwachung[ActAxis] / Pos_Fakt;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//ELC_PosMin()

        /// <summary>
        /// Same as ELC_PosMin, with the default one step above the minimum.
        /// </summary>
        public Int32 ELC_PosMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                                ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] elc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref elc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal( ref elc, ref io_pTyp, 1);
            o_rangeTyp.def = (o_rangeTyp.min + 1) * Pos_Fakt;
            o_rangeTyp.max = pos_ueberwachung[ActAxis] / Pos_Fakt;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//ELC_PosMax()

        /// <summary>
        /// Accepts 0 to 500 and floors to whole cycles, so an input below one cycle is stored as 0.
        /// </summary>
        public Int32 ELC_Latenztime(double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 0;
            o_rangeTyp.max = 500;
            o_rangeTyp.def = o_rangeTyp.min;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(calcTime(i_val, 0));
                retVal = 1;
            }
            return (retVal);
        }//ELC_Latenztime()

        /// <summary>
        /// Speed limit from 1 up to the speed bound divided by FaktorSpeed. The minimum is fixed at
        /// 1, so no separate norm array is built.
        /// </summary>
        public Int32 ELC_SpeedMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0;

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            o_rangeTyp.min = 1;
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = vmax_ueberwachung[ActAxis] / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//ELC_SpeedMax()

        /// <summary>
        /// Acceleration limit using the same scheme as PSC_AccMax.
        /// </summary>
        public Int32 ELC_AccMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] elc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref elc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref elc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384 / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//ELC_AccMax()

        /// <summary>
        /// Converts a rate into a count. The stored value is ActAcc * 1000 / input, at least 1 and
        /// rounded up. The input must lie between ceil(ActAcc * 1000 / 32000) and 16384. Example:
        /// ActAcc 1 and input 8 give a minimum of 1 and a stored value of 125. A zero input is
        /// treated as 1, and the reported minimum is then set back to 1.
        /// </summary>
        public Int32 ELC_AccDiffMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                    ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double hilfGround, hilfGround2;
            double x_10 = 0, X1_PVMin = 0;
            Boolean g_minZero = false;

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            o_rangeTyp.min = 1;
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384;

            // Abfrage des Ueberwachungsbereichs
            if (0d == i_val)
            {
                i_val = 1;
                g_minZero = true;
            }

            if (0d != i_val)
            {
                hilfGround = ActAcc * 1000.0 / i_val;

                if (hilfGround < 1.0) hilfGround = 1.0;
                hilfGround = (int)(ROUND(hilfGround, 0, 0));
                hilfGround2 = (ActAcc * 1000.0 / 32000);
                o_rangeTyp.min = (int)(ROUND(hilfGround2, 0, 0));
                if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
                {
                    o_normVal = (int)(hilfGround);
                    retVal = 1;
                }
                // The default is raised to the computed minimum whenever it falls below it.
                if (o_rangeTyp.def < o_rangeTyp.min)
                    o_rangeTyp.def = o_rangeTyp.min;
                if (g_minZero) o_rangeTyp.min = 1;
            }
            return (retVal);
        }//ELC_AccDiffMax()
        #endregion
        #region OLC
        /// <summary>
        /// Position limit using the ELC_PosMin scheme.
        /// </summary>
        public Int32 OLC_Pos(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                             ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] olc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref olc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref olc, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            o_rangeTyp.max = pos_ueberwachung[ActAxis] / Pos_Fakt;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//OLC_Pos()

        /// <summary>
        /// Accepts 0 to 500 and floors to whole cycles.
        /// </summary>
        public Int32 OLC_Latenztime(double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 0;
            o_rangeTyp.max = 500;
            o_rangeTyp.def = o_rangeTyp.min;

            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(calcTime(i_val, 0));
                retVal = 1;
            }
            return (retVal);
        }//OLC_Latenztime()

        /// <summary>
        /// Uses the ELC_SpeedMax scheme, with a fixed minimum of 1.
        /// </summary>
        public Int32 OLC_SpeedMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0;

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            o_rangeTyp.min = 1;
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = vmax_ueberwachung[ActAxis] / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//OLC_SpeedMax()

        /// <summary>
        /// Acceleration limit using the PSC_AccMax scheme.
        /// </summary>
        public Int32 OLC_AccMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val,
                                ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] olc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref olc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref olc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384 / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//OLC_AccMax()

        /// <summary>
        /// Same conversion as ELC_AccDiffMax, but a zero input is not replaced: it returns 0 with
        /// min 1 and max 16384.
        /// </summary>
        public Int32 OLC_AccDiffMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                    ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double hilfGround, hilfGround2;
            double x_10 = 0, X1_PVMin = 0;

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            o_rangeTyp.min = 1;
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384;

            // Abfrage des Ueberwachungsbereichs
            if (0d != i_val)
            {
                hilfGround = ActAcc * 1000.0 / i_val;
                if (hilfGround < 1.0) hilfGround = 1.0;
                hilfGround = (int)(ROUND(hilfGround, 0, 0));
                hilfGround2 = (ActAcc * 1000.0 / 32000);
                o_rangeTyp.min = (int)(ROUND(hilfGround2, 0, 0));
                if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
                {
                    o_normVal = (int)(hilfGround);
                    retVal = 1;
                }
            }
            return (retVal);
        }//OLC_AccDiffMax
        #endregion

        #region ZSC
        /// <summary>
        /// The upper bound is a fifth of the position bound over FaktorPos, at most 32000 over the
        /// factor. Example: a bound of 500000 gives 100000, which is above 32000, so factor 1000
        /// yields a max of 32.
        /// </summary>
        public Int32 ZSC_LimitPos(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                                  ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] zsc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref zsc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref zsc, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            o_rangeTyp.max = pos_ueberwachung[ActAxis] / 5 / Pos_Fakt;
            if ((pos_ueberwachung[ActAxis] / 5) > 32000)
                o_rangeTyp.max = 32000 / Pos_Fakt;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//ZSC_LimitPos()

        /// <summary>
        /// Returns false and sets max to i_checkVal / i_faktor (integer division) when i_val times
        /// i_faktor exceeds i_checkVal. Otherwise it returns true and leaves the range alone.
        /// </summary>
        public bool CheckMaxVal(Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, Int32 i_faktor, Int32 i_checkVal)
        {
            if ((i_val * i_faktor) > i_checkVal)
            {
                o_rangeTyp.max = i_checkVal / i_faktor;
                return false;
            }
            return true;
        }
        /// <summary>
        /// Speed limit whose maximum depends on whether eZSC_POS is disabled. If it is, the maximum
        /// is half of Abschaltschwelle_Speed; otherwise it is a quarter of the axis speed bound.
        /// Either way it is divided by FaktorSpeed. The default is set only for ActAcc 0 or 1.
        /// </summary>
        public Int32 ZSC_LimitSpeed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                    ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            AxisCfg stCfg = new AxisCfg();
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] zsc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref zsc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref zsc, ref io_pTyp, 0);
            if (ActAcc == 1)
            {
                o_rangeTyp.def = o_rangeTyp.min * V_factor;
            }
            stCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (stCfg.IsDissabled(AxisCfg.SAFETYTYP.eZSC_POS))
            {
                o_rangeTyp.max = (io_pTyp.Axis[ActAxis].Abschaltschwelle_Speed) / 2 / V_factor;
            }// if
            else
            {
                o_rangeTyp.max = (vmax_ueberwachung[ActAxis] / 4) / V_factor;
            }// else
            // der ermittelte MinWert wird mit dem aus der Normierung beider Geber
            // verglichen und der größere als MinWert verwendet
            if (ActAcc == 0)
            {
                // Integer minimum from the encoder norm: 2^(shift+2) / V_norm + 1, taking the
                // larger over both encoders when slot 1 has a norm. Example: shift 15 and V_norm
                // 268435 give 131072 / 268435 = 0, plus 1, which is 1.
                int iFirstAxisMinCyclicExecuteInterval = (1 << (zsc[0].ShiftvalSpeed + 2)) / zsc[0].V_norm + 1;
                int iSecondAxisMinCyclicExecuteInterval = iFirstAxisMinCyclicExecuteInterval;
                if (zsc[1].V_norm != 0)
                {
                    int iSecondAxisMinCyclicExecuteInterval1 = (1 << (zsc[1].ShiftvalSpeed + 2)) / zsc[1].V_norm + 1;
                    iSecondAxisMinCyclicExecuteInterval = Math.Max(iFirstAxisMinCyclicExecuteInterval, iSecondAxisMinCyclicExecuteInterval1);
                }//if
                if (o_rangeTyp.min < iSecondAxisMinCyclicExecuteInterval)
                {
                    o_rangeTyp.min = iSecondAxisMinCyclicExecuteInterval;
                }//if
                o_rangeTyp.def = o_rangeTyp.min * V_factor;

                // If even the maximum is below that minimum, the call returns 0 at once without
                // touching o_normVal.
                if (o_rangeTyp.max < iSecondAxisMinCyclicExecuteInterval)
                {
                    return (retVal);
                }//if
            }//if

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//ZSC_LimitSpeed()

        /// <summary>
        /// Acceleration limit using the PSC_AccMax scheme.
        /// </summary>
        public Int32 ZSC_Acc(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                            ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] zsc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref zsc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref zsc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384 / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//ZSC_Acc()
        #endregion
        #region MSC
        /// <summary>
        /// The upper bound is the axis speed bound over FaktorSpeed, and the minimum is the larger
        /// encoder V_min.
        /// </summary>
        public Int32 MSC_SpeedMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                  ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] msc = getNewSMXNormInfo();

            // The speed check runs NormPos, not NormSpeed, so the speed factor is read after the
            // speed norm data is made.
            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);

            MakeSpeedNormData(ref io_pTyp, ref msc, ref V_Min);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;
            o_rangeTyp.min = getPVMinVal(ref msc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = vmax_ueberwachung[ActAxis] / V_factor;
         
            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//MSC_SpeedMax()

        /// <summary>
        /// ActAcc 2 selects the position factor and P_min; any other value selects the speed factor
        /// and V_min. The upper bound is 16384 over the chosen factor.
        /// </summary>
        public Int32 MSC_AccMax(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                                ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] msc = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            MakeSpeedNormData(ref io_pTyp, ref msc, ref V_Min);
            if (ActAcc == 2)
            {
                V_factor = io_pTyp.Axis[ActAxis].FaktorPos;
                o_rangeTyp.min = getPVMinVal(ref msc, ref io_pTyp, 1);
            }
            else
            {
                V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;
                o_rangeTyp.min = getPVMinVal(ref msc, ref io_pTyp, 0);
            }
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = 16384 / V_factor;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//MSC_AccMax()
        #endregion

        #region DMC
        /// <summary>
        /// Resets the measuring length to its unit default when position processing is off, then
        /// applies the ZSC_LimitPos bound: a fifth of the position bound, capped at 32000, over
        /// FaktorPos.
        /// </summary>
        public Int32 DMC_LimitPos(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                                  ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            AxisCfg stCfg = new AxisCfg();
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] dmc = getNewSMXNormInfo();

            stCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (!stCfg.IsPosProcessingEnabled())
            {
                getMeasureDistance(ref io_pTyp);
            }// if


            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref dmc, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = getPVMinVal(ref dmc, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;
            o_rangeTyp.max = pos_ueberwachung[ActAxis] / 5 / Pos_Fakt;
            if ((pos_ueberwachung[ActAxis] / 5) > 32000)
                o_rangeTyp.max = 32000 / Pos_Fakt;


            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//DMC_LimitPos()

        /// <summary>
        /// o_normVal is first set to NormSpeed's scaled value and is replaced by input times
        /// FaktorSpeed only on acceptance, so a rejected call leaves the scaled value there. The
        /// maximum depends on whether eDMC_POS is disabled, in the same way as ZSC_LimitSpeed.
        /// </summary>
        public Int32 DMC_LimitSpeed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                    ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            AxisCfg stCfg = new AxisCfg();
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] dmc = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref dmc, ref V_Min);
            o_rangeTyp.min = getPVMinVal(ref dmc, ref io_pTyp, 0);
            o_rangeTyp.def = o_rangeTyp.min * V_factor;

            o_normVal = NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);

            stCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (stCfg.IsDissabled(AxisCfg.SAFETYTYP.eDMC_POS))
            {
                o_rangeTyp.max = (io_pTyp.Axis[ActAxis].Abschaltschwelle_Speed) / 2 / V_factor;
            }// if
            else
            {
                o_rangeTyp.max = (vmax_ueberwachung[ActAxis] / 4) / V_factor;
            }// else

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//DMC_LimitSpeed()
        #endregion

        #region PRF
        /// <summary>
        /// Range 0 to half of Abschaltschwelle_Pos over FaktorPos, with the default at a quarter of
        /// it; no encoder minimum applies.
        /// </summary>
        public Int32 PRF_Pos(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, 
                             ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] prf = getNewSMXNormInfo();

            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            MakePosNormData(ref io_pTyp, ref prf, ref P_Min, ExtendedMesslaenge);
            o_rangeTyp.min = 0;
            o_rangeTyp.def = (io_pTyp.Axis[ActAxis].Abschaltschwelle_Pos / Pos_Fakt / 4);
            o_rangeTyp.max = (io_pTyp.Axis[ActAxis].Abschaltschwelle_Pos / Pos_Fakt / 2);

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//PRF_Pos()

        /// <summary>
        /// Range 0 to MaxSpeed with default 0; the stored value is input times FaktorSpeed.
        /// </summary>
        public Int32 PRF_Speed(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,
                               ref Int32 o_normVal)
        {
            int retVal = 0;
            Int32 V_factor;
            double x_10 = 0, X1_PVMin = 0, V_Min = 0;
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] prf = getNewSMXNormInfo();

            NormSpeed(i_val, ref io_pTyp, ref x_10, ref X1_PVMin);
            V_factor = io_pTyp.Axis[ActAxis].FaktorSpeed;

            MakeSpeedNormData(ref io_pTyp, ref prf, ref V_Min);
            o_rangeTyp.min = 0;
            o_rangeTyp.def = o_rangeTyp.min * V_factor;
            o_rangeTyp.max = io_pTyp.Axis[ActAxis].MaxSpeed;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * V_factor);
                retVal = 1;
            }
            return (retVal);
        }//PRF_Speed()
        #endregion

        #region AMC
        /// <summary>
        /// Fixed range 0 to 100 with default 0; accepted values are truncated.
        /// </summary>
        public Int32 AMC_LimitMin(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 0;
            o_rangeTyp.max = 100;
            o_rangeTyp.def = o_rangeTyp.min;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            return (retVal);
        }//AMC_LimitMin()

        /// <summary>
        /// Same fixed range and truncation as AMC_LimitMin.
        /// </summary>
        public Int32 AMC_LimitMax(Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 0;
            o_rangeTyp.max = 100;
            o_rangeTyp.def = o_rangeTyp.min;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            return (retVal);
        }//AMC_LimitMax()

        /// <summary>
        /// Fixed range 0 to 25 with default 0; accepted values are truncated.
        /// </summary>
        public Int32 AMC_LimitHyst(Double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 0;
            o_rangeTyp.max = 25;
            o_rangeTyp.def = o_rangeTyp.min;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val);
                retVal = 1;
            }
            return (retVal);
        }//AMC_LimitHyst()
        #endregion

        #region JSS
        /// <summary>
        /// Position norms are built before NormPos here. The upper bound is half of the position
        /// bound over FaktorPos.
        /// </summary>
        public Int32 JSS_StepMeasure(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val, 
                                     ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            AxisCfg stCfg = new AxisCfg();
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] jmp = getNewSMXNormInfo();

            stCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (!stCfg.IsPosProcessingEnabled())
            {
                getMeasureDistance(ref io_pTyp);
            }// if

            MakePosNormData(ref io_pTyp, ref jmp, ref P_Min, ExtendedMesslaenge);
            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            // The stricter minimum of the encoders in use is taken, as in the other position checks.
            o_rangeTyp.min = getPVMinVal(ref jmp, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;

            o_rangeTyp.max = (pos_ueberwachung[ActAxis] / 2) / Pos_Fakt;
            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//JSS_StepMeasure()

        /// <summary>
        /// Same bound as ZSC_LimitPos: a fifth of the position bound, capped at 32000, over
        /// FaktorPos, after the length reset used by DMC_LimitPos.
        /// </summary>
        public Int32 JSS_Limit(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, 
                               ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp,  ref Int32 o_normVal, bool ExtendedMesslaenge)
        {
            int retVal = 0;
            Int32 Pos_Fakt;
            double x_10 = 0, X1_PVMin = 0, P_Min = 0;
            AxisCfg stCfg = new AxisCfg();
            SMXDeviceInterface_Conf.SmxDefines.SMXNormInfo_typ[] jmp = getNewSMXNormInfo();

            stCfg.SetConfiguration(io_pTyp.Axis[ActAxis].AxisCfgId);
            if (!stCfg.IsPosProcessingEnabled())
            {
                getMeasureDistance(ref io_pTyp);
            }// if

            MakePosNormData(ref io_pTyp, ref jmp, ref P_Min, ExtendedMesslaenge);
            NormPos(i_val, ref io_pTyp, ref x_10, ref X1_PVMin, ExtendedMesslaenge);
            Pos_Fakt = io_pTyp.Axis[ActAxis].FaktorPos;

            o_rangeTyp.min = getPVMinVal(ref jmp, ref io_pTyp, 1);
            o_rangeTyp.def = o_rangeTyp.min * Pos_Fakt;

            o_rangeTyp.max = (pos_ueberwachung[ActAxis] / 5) / Pos_Fakt;
            if ((pos_ueberwachung[ActAxis] / 5) > 32000)
                o_rangeTyp.max = 32000 / Pos_Fakt;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                o_normVal = (int)(i_val * Pos_Fakt);
                retVal = 1;
            }
            return (retVal);
        }//JSS_Limit()
        #endregion

        #region PDM
        /// <summary>
        /// Accepts 100 to 25000 and stores the value divided by 100 as a byte. The range keeps the
        /// quotient at most 250, so it fits.
        /// </summary>
        public int PDM_MutingTime(ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, Double i_val,
                                  ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref Int32 o_normVal)
        {
            int retVal = 0;
            o_rangeTyp.min = 100;
            o_rangeTyp.max = 25000;// MAXIMALE_AUSBLENDDAUER_FAST;
            o_rangeTyp.def = 1;

            // Abfrage des Ueberwachungsbereichs     
            if ((i_val >= o_rangeTyp.min) && (i_val <= o_rangeTyp.max))
            {
                Double time = calcTime(i_val, 1);
                o_normVal = (byte)(time);
                retVal = 1;
            }
            return (retVal);
        }
        #endregion
    }
}
