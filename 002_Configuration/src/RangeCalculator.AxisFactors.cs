/*
 * Derives scaled configuration values for an axis from a dictionary of named parameters: position
 * and speed factors, cutoff thresholds placed on those factors' grids, default section lengths and
 * encoder shift positions, plus thin wrappers over shared position and speed functions. Methods
 * come in pairs: a ...Variables method lists keys for its partner by storing null under each, and
 * the partner reads values back through GetValue and stops at the first failed read, usually
 * returning null. The position chain runs from axis length to CalcFactorPos to NormalizePosition,
 * and the speed chain runs from CalcFactorSpeed to NormalizeSpeed. The DCS variants of the factor,
 * cutoff, length and shift methods differ only in key paths, the "2" variants take factors or
 * lengths from configured keys, and the MINAS variants skip clamping and rounding.
 */
using System;
using System.Collections.Generic;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        /// <summary>
        /// Delegates to the shared position function with the arguments 25 and false and passes its
        /// result through unchanged; what those two arguments select is decided inside
        /// SafetyFunctionCommonPositionComplexFunction.
        /// </summary>
        public static object PSC_Overspeed(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 25, false);
        }

        /// <summary>
        /// Adds no keys of its own: the key list for PSC_OverspeedDCS is exactly what the shared
        /// DCS position variables method writes.
        /// </summary>
        public static void PSC_OverspeedDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }

        /// <summary>
        /// DCS counterpart of PSC_Overspeed, with the same arguments 25 and false routed to the DCS
        /// form of the shared position function.
        /// </summary>
        public static object PSC_OverspeedDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, 25, false);
        }

        /// <summary>
        /// Starts from the shared speed key set and then adds the two IDP_DEM_Limit_Speed keys;
        /// PSC_DirSpeed later hands the same dictionary to CheckSpeedWith_DEM_Limit_Speed after the
        /// shared speed computation.
        /// </summary>
        public static void PSC_DirSpeedVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);

            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
            return;
        }

        /// <summary>
        /// Order matters here: the shared speed function (arguments 21 and false) runs first and
        /// its result is stored, then CheckSpeedWith_DEM_Limit_Speed runs on the same dictionary.
        /// The stored result is returned untouched, so nothing from the check feeds into the return
        /// value.
        /// </summary>
        public static object PSC_DirSpeed(IDictionary<string, object> variables)
        {
            object result = SafetyFunctionCommonSpeedComplexFunction(variables, 21, false);
            CheckSpeedWith_DEM_Limit_Speed(variables);
            return result;
        }

        /// <summary>
        /// Same key set as PSC_DirSpeedVariables, built on the DCS form of the shared speed
        /// variables instead.
        /// </summary>
        public static void PSC_DirSpeedDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionDCSVariables(variables);

            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
            return;
        }

        /// <summary>
        /// DCS counterpart of PSC_DirSpeed in the same order: the shared DCS speed function first,
        /// then the DEM limit check, then the earlier result is returned.
        /// </summary>
        public static object PSC_DirSpeedDCS(IDictionary<string, object> variables)
        {
            object result = SafetyFunctionCommonSpeedComplexFunctionDCS(variables, 21, false);
            CheckSpeedWith_DEM_Limit_Speed(variables);
            return result;
        }
        
        /// <summary>
        /// Lists the inputs read by GetAxisFactorPos, storing null under each key through the
        /// dictionary indexer, which adds missing keys and overwrites existing ones.
        /// </summary>
        public static void GetAxisFactorPosVariables(IDictionary<string, object> variables)
        {
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Position_Processing"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Derives the position factor from an axis length chosen by two flags. When both
        /// IDP_PositionProcessingEnabled and IDP_Position_Processing are true,
        /// IDP_Cfg_SectionLength is used as is. Otherwise IDP_Sect_Length_Default is converted
        /// through CalcMeasureDistance with the unit and the MyEncoder1 resolution. The length and
        /// IDP_ExtendedMesslaenge then go to CalcFactorPos.
        /// </summary>
        public static object GetAxisFactorPos(IDictionary<string, object> variables)
        {
            // Both flags and the unit are read before any branching, so a failed read of any of
            // the three returns null even on a path that would not need that value.
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            // A directly configured section length is used only when both flags are true; every
            // other combination falls back to converting the default length.
            if (IDP_PositionProcessingEnabled == true)
            {
                if (IDP_Position_Processing == true)
                {
                    if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                }
                else
                {
                    // In this branch the resolution is read before the default length, the reverse
                    // of the disabled branch; if either read fails, null is returned.
                    int IDP_Cfg_Resolution = 0;
                    if (!GetValue("MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
                    {
                        return null;
                    }
                    if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                    IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit, IDP_Cfg_Resolution);
                }
            }
            else
            {
                // With position processing disabled, the unit is read again into its own variable
                // and is the unit passed to CalcMeasureDistance on this path.
                if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                int IDP_Cfg_Unit1 = 0;
                if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit1))
                {
                    return null;
                }
                int IDP_Cfg_Resolution1 = 0;
                // Here a failed resolution read returns the integer 1, not null as in the enabled
                // branch, so the caller gets a number instead of a missing value on this path.
                if (!GetValue("MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution1))
                {
                    return 1;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution1);
            }
            // A failed read of IDP_ExtendedMesslaenge returns an empty string rather than null.
            // Callers of this method can therefore see null, a string, or an int (including the 1
            // above).
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }


            // The cast truncates CalcFactorPos's result to int, and that int is returned boxed as
            // object.
            return (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
        }

        /// <summary>
        /// Same key list as GetAxisFactorPosVariables, except the encoder resolution comes from the
        /// LogicalParent.Children[IDCH_Encoder_1] path.
        /// </summary>
        public static void GetAxisFactorPosDCSVariables(IDictionary<string, object> variables)
        {
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Position_Processing"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same three-way axis-length choice and the same fallbacks as GetAxisFactorPos, reading
        /// the resolution from the DCS path. The fallbacks are: null on most failed reads, 1 when
        /// the disabled branch lacks a resolution, and an empty string when the extended flag is
        /// missing.
        /// </summary>
        public static object GetAxisFactorPosDCS(IDictionary<string, object> variables)
        {
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            if (IDP_PositionProcessingEnabled == true)
            {
                if (IDP_Position_Processing == true)
                {
                    if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                }
                else
                {
                    int IDP_Cfg_Resolution = 0;
                    if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
                    {
                        return null;
                    }
                    if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                    IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit, IDP_Cfg_Resolution);
                }
            }
            else
            {
                if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                int IDP_Cfg_Unit1 = 0;
                if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit1))
                {
                    return null;
                }
                int IDP_Cfg_Resolution1 = 0;
                if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution1))
                {
                    return 1;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution1);
            }
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }


            return (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
        }

        public static void GetAxisFactorPos2Variables(IDictionary<string, object> variables)
        {
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["IDP_Position_Processing"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Takes the axis length straight from IDP_Cfg_SectionLength with no CalcMeasureDistance
        /// conversion and no branch on the flags. The flags and unit must still be readable,
        /// because each failed read returns null before the factor is computed.
        /// </summary>
        public static object GetAxisFactorPos2(IDictionary<string, object> variables)
        {
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
            {
                return null;
            }
            
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }


            return (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
        }

        /// <summary>
        /// Lists the two position limits, read through the MyAxis. prefix.
        /// </summary>
        public static void GetAxisFactorPosSCUVariables(IDictionary<string, object> variables)
        {
            variables["MyAxis.IDP_Negative_PosLim"] = null;
            variables["MyAxis.IDP_Positive_PosLim"] = null;
        }
        /// <summary>
        /// Computes a position factor from the span between two MyAxis limits rather than from a
        /// section length, without calling CalcFactorPos.
        /// </summary>
        public static object GetAxisFactorPosSCU(IDictionary<string, object> variables)
        {
            int IDP_Negative_PosLim = 0;
            if (!GetValue("MyAxis.IDP_Negative_PosLim", variables, ref IDP_Negative_PosLim))
            {
                return null;
            }
            int IDP_Positive_PosLim = 0;
            if (!GetValue("MyAxis.IDP_Positive_PosLim", variables, ref IDP_Positive_PosLim))
            {
                return null;
            }
                
            
            // Picks the largest power of ten whose product with twice the limit span stays within
            // 2^24. Example: limits -1000 and 1000 give a span of 2000, doubled to 4000; 16777216
            // / 4000 = 4194.3, log10 is 3.62, floor 3, so the factor is 1000. If the doubled span
            // exceeds 2^24, the power is 0.1 or smaller and the int cast gives 0. The two limits
            // must differ for the divisor to be nonzero.
            return (int)Math.Pow(10.0, Math.Floor(Math.Log10(Math.Pow(2.0, 24.0) / ((IDP_Positive_PosLim - IDP_Negative_PosLim) * 2))));
        }

        /// <summary>
        /// Only one key is listed, because the virtual axis fixes the lower bound of its span at
        /// zero.
        /// </summary>
        public static void GetAxisFactorPosVirtualVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Sect_Length"] = null;
        }
        public static object GetAxisFactorPosVirtual(IDictionary<string, object> variables)
        {
            int IDP_Negative_PosLim = 0;
            int IDP_Positive_PosLim = 0;
            if (!GetValue("IDP_Sect_Length", variables, ref IDP_Positive_PosLim))
            {
                return null;
            }

            // Uses the same power-of-ten rule with a 2^20 budget, with the negative limit fixed at
            // 0 and IDP_Sect_Length as the positive one. Example: a length of 500 gives 1048576 /
            // 1000 = 1048.6, floor of log10 is 3, factor 1000. A length of 600000 gives a ratio of
            // 0.87, floor -1, and the cast yields 0.
            return (int)Math.Pow(10.0, Math.Floor(Math.Log10(Math.Pow(2.0, 20.0) / ((IDP_Positive_PosLim - IDP_Negative_PosLim) * 2))));
        }


        public static void GetAxisFactorSpeedVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cfg_MaximalSpeed"] = null;
        }
        /// <summary>
        /// The speed factor depends only on IDP_Cfg_MaximalSpeed; the scaling itself happens in
        /// CalcFactorSpeed, and the result is truncated to int.
        /// </summary>
        public static object GetAxisFactorSpeed(IDictionary<string, object> variables)
        {
            int IDP_Cfg_MaximalSpeed = 0;
            if (!GetValue("IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed))
            {
                return null;
            }

            return (int)CalcFactorSpeed(IDP_Cfg_MaximalSpeed);
        }

        /// <summary>
        /// Brings a position cutoff onto the grid of factorPos. A cutoff above the measure distance
        /// is replaced by measureDistance before rounding. Either way the rounded value
        /// is scaled by factorPos and truncated to int.
        /// </summary>
        private static object NormalizePosition(int unit, int factorPos, int encoderResolution, double cutOff, int measureDistance)
        {
            // The rounding precision comes from unit, factor and encoder resolution through
            // GetX_10_factorPos and is used by both ROUND calls below.
            int x_10_factorPos = GetX_10_factorPos(unit, factorPos, encoderResolution);
            // The comparison uses the raw, unrounded cutoff, so any value strictly above
            // measureDistance is clamped even if rounding alone would have brought it to or below
            // the limit.
            if (cutOff > measureDistance)
            {
                cutOff = ROUND(measureDistance, x_10_factorPos, true);
            }
            else
            {
                cutOff = ROUND(cutOff, x_10_factorPos, true);
            }
            cutOff = cutOff * factorPos;
            return (int)cutOff;
        }

        /// <summary>
        /// Key list for GetAxisCutoffThresholdPos, including the .DefaultValue entry it returns
        /// when the resolution cannot be read.
        /// </summary>
        public static void GetAxisCutoffThresholdPosVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Incr.DefaultValue"] = null;
            variables["IDP_Cutoff_Threshold_Incr"] = null;
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
        }
        
        /// <summary>
        /// Turns the configured cutoff threshold into a scaled integer on the position factor grid.
        /// It derives the axis length, computes the factor from it, then lets NormalizePosition
        /// clamp the threshold to the axis length, round it and scale it.
        /// </summary>
        public static object GetAxisCutoffThresholdPos(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Incr_DefaultValue = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr.DefaultValue", variables, ref IDP_Cutoff_Threshold_Incr_DefaultValue))
            {
                return null;
            }
            double IDP_Cutoff_Threshold_Incr = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr", variables, ref IDP_Cutoff_Threshold_Incr))
            {
                return null;
            }
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Cfg_Resolution = 0;
            // A failed resolution read returns the default threshold truncated to int, unscaled
            // and unrounded; this is the only place the default value is used. Reads before this
            // point still return null on failure.
            if (!GetValue("MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
            {
                return (int)IDP_Cutoff_Threshold_Incr_DefaultValue;
            }
            int IDP_Axis_Length = 0;
            // Unlike GetAxisFactorPos, there is no IDP_Position_Processing check here. Enabled
            // processing always uses IDP_Cfg_SectionLength as is, and only the disabled path
            // converts the default length with the resolution already read.
            if (IDP_PositionProcessingEnabled == true)
            {
                if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
            }
            else
            {
                if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit, IDP_Cfg_Resolution);
            }
            
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            // The axis length serves twice: as the input to the factor here and as the clamp limit
            // inside NormalizePosition.
            int factorPos = (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);


            return NormalizePosition(IDP_Cfg_Unit, factorPos, IDP_Cfg_Resolution, IDP_Cutoff_Threshold_Incr, IDP_Axis_Length);
        }

        /// <summary>
        /// DCS key list: identical to GetAxisCutoffThresholdPosVariables except for the
        /// LogicalParent.Children[IDCH_Encoder_1] resolution path.
        /// </summary>
        public static void GetAxisCutoffThresholdPosDCSVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Incr.DefaultValue"] = null;
            variables["IDP_Cutoff_Threshold_Incr"] = null;
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same flow and fallbacks as GetAxisCutoffThresholdPos, including the unscaled default
        /// when the resolution read fails; only the resolution key path differs.
        /// </summary>
        public static object GetAxisCutoffThresholdPosDCS(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Incr_DefaultValue = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr.DefaultValue", variables, ref IDP_Cutoff_Threshold_Incr_DefaultValue))
            {
                return null;
            }
            double IDP_Cutoff_Threshold_Incr = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr", variables, ref IDP_Cutoff_Threshold_Incr))
            {
                return null;
            }
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Cfg_Resolution = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
            {
                return (int)IDP_Cutoff_Threshold_Incr_DefaultValue;
            }
            int IDP_Axis_Length = 0;
            if (IDP_PositionProcessingEnabled == true)
            {
                if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
            }
            else
            {
                if (!GetValue("IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit, IDP_Cfg_Resolution);
            }

            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            int factorPos = (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);


            return NormalizePosition(IDP_Cfg_Unit, factorPos, IDP_Cfg_Resolution, IDP_Cutoff_Threshold_Incr, IDP_Axis_Length);
        }

        /// <summary>
        /// Extends the cutoff key list with IDP_Cfg_FactorPos, which supplies the factor in
        /// GetAxisCutoffThresholdPos2.
        /// </summary>
        public static void GetAxisCutoffThresholdPos2Variables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Incr.DefaultValue"] = null;
            variables["IDP_Cutoff_Threshold_Incr"] = null;
            variables["IDP_PositionProcessingEnabled"] = null;
            variables["IDP_Cfg_Unit"] = null;
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
            variables["IDP_Sect_Length_Default"] = null;
            variables["IDP_ExtendedMesslaenge"] = null;
            variables["IDP_Cfg_FactorPos"] = null;
        }

        /// <summary>
        /// Variant in which the axis length is IDP_Cfg_SectionLength regardless of the enabled
        /// flag, and the factor passed to NormalizePosition is whatever the IDP_Cfg_FactorPos read
        /// leaves in factorPos. The default-threshold fallback on a failed resolution read and the
        /// empty-string fallback for the extended flag remain.
        /// </summary>
        public static object GetAxisCutoffThresholdPos2(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Incr_DefaultValue = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr.DefaultValue", variables, ref IDP_Cutoff_Threshold_Incr_DefaultValue))
            {
                return null;
            }
            double IDP_Cutoff_Threshold_Incr = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr", variables, ref IDP_Cutoff_Threshold_Incr))
            {
                return null;
            }
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            int IDP_Cfg_Unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return null;
            }
            int IDP_Cfg_Resolution = 0;
            if (!GetValue("MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
            {
                return (int)IDP_Cutoff_Threshold_Incr_DefaultValue;
            }
            int IDP_Axis_Length = 0;
            if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
            {
                return null;
            }
            
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            // factorPos is first set from CalcFactorPos and then passed by ref to the
            // IDP_Cfg_FactorPos read. If that read fails, null is returned, so NormalizePosition
            // receives whatever the successful read leaves in the variable.
            int factorPos = (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
            if (!GetValue("IDP_Cfg_FactorPos", variables, ref factorPos))
            {
                return null;
            }

            return NormalizePosition(IDP_Cfg_Unit, factorPos, IDP_Cfg_Resolution, IDP_Cutoff_Threshold_Incr, IDP_Axis_Length);
        }

        public static void GetAxisCutoffThresholdPosMINASVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Incr"] = null;
            variables["IDP_Cfg_SectionLength"] = null;
        }
        /// <summary>
        /// Simplified form with no clamping and no rounding. The extended-length flag is fixed at
        /// false, the factor comes from IDP_Cfg_SectionLength, and the threshold times the factor
        /// is truncated to int. Example: a threshold of 12.57 with a factor of 10 gives 125.7,
        /// which becomes 125.
        /// </summary>
        public static object GetAxisCutoffThresholdPosMINAS(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Incr = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Incr", variables, ref IDP_Cutoff_Threshold_Incr))
            {
                return null;
            }

            int IDP_Axis_Length = 0;
            if (!GetValue("IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
            {
                return null;
            }
            bool IDP_ExtendedMesslaenge = false;
            int factorPos = (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
            return (int)(IDP_Cutoff_Threshold_Incr * factorPos);
        }

        /// <summary>
        /// Clamps a speed cutoff to 1.5 times maxSpeed, rounds it one step below the precision
        /// given by GetX_10_factorSpeed, then scales by factorSpeed and truncates to int. Example:
        /// maxSpeed 3000 gives a limit of 4500, so a cutoff of 5000 is replaced by 4500 before
        /// rounding, while 4000 is rounded as given.
        /// </summary>
        public static object NormalizeSpeed(int factorSpeed, double cutOff, int maxSpeed)
        {
            int x_10_factorSpeed = GetX_10_factorSpeed(factorSpeed);
            // maxSpeed * 1.5 is evaluated in double, so the limit does not overflow int even for
            // large maximum speeds.
            if (cutOff > maxSpeed * 1.5)
            {
                cutOff = ROUND((maxSpeed * 1.5), x_10_factorSpeed - 1, true);
            }
            else
            {
                cutOff = ROUND(cutOff, x_10_factorSpeed - 1, true);
            }
            cutOff = cutOff * factorSpeed;
            return (int)cutOff;
        }

        public static void GetAxisCutoffThresholdSpeedVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Speed"] = null;
            variables["IDP_Cfg_MaximalSpeed"] = null;
        }

        /// <summary>
        /// Uses the same factor GetAxisFactorSpeed returns, (int)CalcFactorSpeed of
        /// IDP_Cfg_MaximalSpeed, and normalizes the threshold against that same maximum speed.
        /// </summary>
        public static object GetAxisCutoffThresholdSpeed(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Speed = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Speed", variables, ref IDP_Cutoff_Threshold_Speed))
            {
                return null;
            }
            int IDP_Cfg_MaximalSpeed = 0;
            if (!GetValue("IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed))
            {
                return null;
            }

            int factorSpeed = (int)CalcFactorSpeed(IDP_Cfg_MaximalSpeed);
            return NormalizeSpeed(factorSpeed, IDP_Cutoff_Threshold_Speed, IDP_Cfg_MaximalSpeed);
        }

        public static void GetAxisCutoffThresholdSpeed2Variables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Speed"] = null;
            variables["IDP_Cfg_MaximalSpeed"] = null;
            variables["IDP_Cfg_FactorSpeed"] = null;
        }
        /// <summary>
        /// Same as GetAxisCutoffThresholdSpeed except the factor is read from IDP_Cfg_FactorSpeed.
        /// A failed read returns null instead of falling back to CalcFactorSpeed.
        /// </summary>
        public static object GetAxisCutoffThresholdSpeed2(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Speed = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Speed", variables, ref IDP_Cutoff_Threshold_Speed))
            {
                return null;
            }
            int IDP_Cfg_MaximalSpeed = 0;
            if (!GetValue("IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed))
            {
                return null;
            }

            int factorSpeed = 0;
            if (!GetValue("IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
            {
                return null;
            }
            return NormalizeSpeed(factorSpeed, IDP_Cutoff_Threshold_Speed, IDP_Cfg_MaximalSpeed);
        }


        public static void GetAxisCutoffThresholdSpeedMINASVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cutoff_Threshold_Speed"] = null;
            variables["IDP_Cfg_MaximalSpeed"] = null;
        }
        /// <summary>
        /// No clamping or rounding here: the threshold is multiplied by the computed speed factor
        /// and truncated, so a cutoff above 1.5 times the maximum passes through unchanged.
        /// </summary>
        public static object GetAxisCutoffThresholdSpeedMINAS(IDictionary<string, object> variables)
        {
            double IDP_Cutoff_Threshold_Speed = 0;
            if (!GetValue("IDP_Cutoff_Threshold_Speed", variables, ref IDP_Cutoff_Threshold_Speed))
            {
                return null;
            }
            int IDP_Cfg_MaximalSpeed = 0;
            if (!GetValue("IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed))
            {
                return null;
            }
            
            int factorSpeed = (int)CalcFactorSpeed(IDP_Cfg_MaximalSpeed);
            return (int)(IDP_Cutoff_Threshold_Speed * factorSpeed);
        }

        /// <summary>
        /// Lists the unit, the MyEncoder1 resolution and the IDP_Another_Default flag, whose failed
        /// read GetSectLength tolerates.
        /// </summary>
        public static void GetSectLengthVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cfg_Unit"] = null;
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;

            variables["IDP_Another_Default"] = null;
        }

        public static object GetSectLength(IDictionary<string, object> variables)
        {
            // A failed read of IDP_Another_Default is not an error. The explicit reset makes it
            // count as false, whatever GetValue left in the variable.
            bool IDP_Another_Default = false;
            if (!GetValue("IDP_Another_Default", variables, ref IDP_Another_Default))
            {
                IDP_Another_Default = false;
            }
            int defaultSectLength = 0;
            int unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref unit))
            {
                return null; 
            }
            // Default length by unit code: below 3 it is 10000, raised to 15000 only for unit 1
            // with the flag set; at 3 and above it is 500. Examples: unit 1 with the flag gives
            // 15000, unit 2 with the flag 10000, unit 0 10000, unit 4 500. Negative codes fall
            // into the below-3 branch.
            if (unit < 3)
            {
                if (IDP_Another_Default && unit == 1)
                {
                    defaultSectLength = 15000;
                }
                else
                {
                    defaultSectLength = 10000;
                }
            }
            else
            {
                defaultSectLength = 500;
            }
            int tmp = 0;
            // The resolution is read after the unit-based choice; if that read fails, the choice
            // is discarded and null is returned.
            if (!GetValue("MyEncoder1.IDP_Cfg_Resolution", variables, ref tmp))
            {
                return null;
            }

            // Applies the same CalcMeasureDistance conversion that the factor and cutoff methods
            // apply to IDP_Sect_Length_Default.
            return CalcMeasureDistance(defaultSectLength, unit, tmp);
        }

        public static void GetSectLengthDCSVariables(IDictionary<string, object> variables)
        {
            variables["IDP_Cfg_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;

            variables["IDP_Another_Default"] = null;
        }

        /// <summary>
        /// Identical to GetSectLength, including treating a failed flag read as false; only the
        /// resolution key path differs.
        /// </summary>
        public static object GetSectLengthDCS(IDictionary<string, object> variables)
        {
            bool IDP_Another_Default = false;
            if (!GetValue("IDP_Another_Default", variables, ref IDP_Another_Default))
            {
                IDP_Another_Default = false;
            }
            int defaultSectLength = 0;
            int unit = 0;
            if (!GetValue("IDP_Cfg_Unit", variables, ref unit))
            {
                return null;
            }
            if (unit < 3)
            {
                if (IDP_Another_Default && unit == 1)
                {
                    defaultSectLength = 15000;
                }
                else
                {
                    defaultSectLength = 10000;
                }
            }
            else
            {
                defaultSectLength = 500;
            }
            int tmp = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref tmp))
            {
                return null;
            }

            return CalcMeasureDistance(defaultSectLength, unit, tmp);
        }

        /// <summary>
        /// Key list mixes MyAxis.-qualified axis parameters with the unqualified IDP_Cfg_Resolution
        /// and IDP_ImpulsMultiplier keys.
        /// </summary>
        public static void GetEncoderShiftPosVariables(IDictionary<string, object> variables)
        {
            variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
            variables["MyAxis.IDP_Position_Processing"] = null;
            variables["MyAxis.IDP_Cfg_Modes"] = null;
            variables["MyAxis.IDP_Cfg_Unit"] = null;
            variables["MyAxis.IDP_Cfg_SectionLength"] = null;
            variables["MyAxis.IDP_Sect_Length_Default"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Resolution"] = null;
            variables["IDP_ImpulsMultiplier"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Computes an encoder shift position. The axis length is chosen as in GetAxisFactorPos but
        /// from MyAxis.-qualified keys. CalcEncoderShiftPos then receives the unit, that length,
        /// the position factor, one mode bit and an effective resolution.
        /// </summary>
        public static object GetEncoderShiftPos(IDictionary<string, object> variables)
        {
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("MyAxis.IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit1 = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit1))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            if (IDP_PositionProcessingEnabled == true)
            {
                if (IDP_Position_Processing == true)
                {
                    if (!GetValue("MyAxis.IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                }
                else
                {
                    int IDP_Cfg_Resolution = 0;
                    if (!GetValue("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
                    {
                        return null;
                    }
                    if (!GetValue("MyAxis.IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                    IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution);
                }
            }
            else
            {
                // On the disabled path a failed resolution read returns null, not 1 as in
                // GetAxisFactorPos, and the unit read earlier is reused instead of being read
                // again.
                if (!GetValue("MyAxis.IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                int IDP_Cfg_Resolution1 = 0;
                if (!GetValue("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution1))
                {
                    return null;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution1);
            }
            int IDP_Cfg_Modes = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return null;
            }
            // This resolution is read from the unqualified key and is a separate value from the
            // MyAxis.MyEncoder1 resolution used for the axis length.
            int IDP_Cfg_Resolution2 = 0;
            if (!GetValue("IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution2))
            {
                return null;
            }
            int IDP_ImpulsMultiplier = 0;
            if (!GetValue("IDP_ImpulsMultiplier", variables, ref IDP_ImpulsMultiplier))
            {
                return null;
            }
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("MyAxis.IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            // Unlike the factor methods, the factor is not cast to int here and reaches
            // CalcEncoderShiftPos as a double.
            double IDP_FactorPos = CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
                                
            // (IDP_Cfg_Modes & 4) != 0 tests the bit of value 4: modes 5 (binary 101) gives true,
            // modes 3 (binary 011) gives false. The effective resolution is the resolution times
            // the multiplier in int arithmetic, e.g. 1024 times 4 is 4096.
            return CalcEncoderShiftPos(IDP_Cfg_Unit1, IDP_Axis_Length, IDP_FactorPos, (IDP_Cfg_Modes & 4) != 0, IDP_Cfg_Resolution2 * IDP_ImpulsMultiplier);
        }

        /// <summary>
        /// DCS key list: the axis parameters come from LogicalParent.Children[IDCH_Axis_1] and the
        /// axis-side resolution from LogicalParent.Children[IDCH_Encoder_1], while
        /// IDP_Cfg_Resolution and IDP_ImpulsMultiplier stay unqualified.
        /// </summary>
        public static void GetEncoderShiftPosDCSVariables(IDictionary<string, object> variables)
        {
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_PositionProcessingEnabled"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Position_Processing"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SectionLength"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Sect_Length_Default"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Resolution"] = null;
            variables["IDP_ImpulsMultiplier"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same length choice, fallbacks, mode-bit test and resolution product as
        /// GetEncoderShiftPos; only the key paths differ.
        /// </summary>
        public static object GetEncoderShiftPosDCS(IDictionary<string, object> variables)
        {
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit1 = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit1))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            if (IDP_PositionProcessingEnabled == true)
            {
                if (IDP_Position_Processing == true)
                {
                    if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                }
                else
                {
                    int IDP_Cfg_Resolution = 0;
                    if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution))
                    {
                        return null;
                    }
                    if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                    {
                        return null;
                    }
                    IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution);
                }
            }
            else
            {
                if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Sect_Length_Default", variables, ref IDP_Axis_Length))
                {
                    return null;
                }
                int IDP_Cfg_Resolution1 = 0;
                if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution1))
                {
                    return null;
                }
                IDP_Axis_Length = CalcMeasureDistance(IDP_Axis_Length, IDP_Cfg_Unit1, IDP_Cfg_Resolution1);
            }
            int IDP_Cfg_Modes = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return null;
            }
            int IDP_Cfg_Resolution2 = 0;
            if (!GetValue("IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution2))
            {
                return null;
            }
            int IDP_ImpulsMultiplier = 0;
            if (!GetValue("IDP_ImpulsMultiplier", variables, ref IDP_ImpulsMultiplier))
            {
                return null;
            }
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            double IDP_FactorPos = CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);

            return CalcEncoderShiftPos(IDP_Cfg_Unit1, IDP_Axis_Length, IDP_FactorPos, (IDP_Cfg_Modes & 4) != 0, IDP_Cfg_Resolution2 * IDP_ImpulsMultiplier);
        }

        /// <summary>
        /// Extends the MyAxis key list with MyAxis.IDP_Cfg_FactorPos, which supplies the factor in
        /// GetEncoderShiftPos2.
        /// </summary>
        public static void GetEncoderShiftPos2Variables(IDictionary<string, object> variables)
        {
            variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
            variables["MyAxis.IDP_Position_Processing"] = null;
            variables["MyAxis.IDP_Cfg_Modes"] = null;
            variables["MyAxis.IDP_Cfg_Unit"] = null;
            variables["MyAxis.IDP_Cfg_SectionLength"] = null;
            variables["MyAxis.IDP_Sect_Length_Default"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["IDP_Cfg_Resolution"] = null;
            variables["IDP_ImpulsMultiplier"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            variables["MyAxis.IDP_Cfg_FactorPos"] = null;
        }

        /// <summary>
        /// Variant in which the axis length is always MyAxis.IDP_Cfg_SectionLength with no
        /// conversion. The factor is computed as an int and then passed by ref to the
        /// MyAxis.IDP_Cfg_FactorPos read, and a failure of that read returns null.
        /// </summary>
        public static object GetEncoderShiftPos2(IDictionary<string, object> variables)
        {
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return null;
            }
            bool IDP_Position_Processing = false;
            if (!GetValue("MyAxis.IDP_Position_Processing", variables, ref IDP_Position_Processing))
            {
                return null;
            }
            int IDP_Cfg_Unit1 = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit1))
            {
                return null;
            }
            int IDP_Axis_Length = 0;
            if (!GetValue("MyAxis.IDP_Cfg_SectionLength", variables, ref IDP_Axis_Length))
            {
                return null;
            }
            
            int IDP_Cfg_Modes = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return null;
            }
            int IDP_Cfg_Resolution2 = 0;
            if (!GetValue("IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution2))
            {
                return null;
            }
            int IDP_ImpulsMultiplier = 0;
            if (!GetValue("IDP_ImpulsMultiplier", variables, ref IDP_ImpulsMultiplier))
            {
                return null;
            }
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue("MyAxis.IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }
            int IDP_FactorPos = (int)CalcFactorPos(IDP_Axis_Length, IDP_ExtendedMesslaenge);
            if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref IDP_FactorPos))
            {
                return null;
            }
            // Passes the same mode bit and resolution-times-multiplier product as
            // GetEncoderShiftPos, but with the int factor left by the IDP_Cfg_FactorPos read.
            return CalcEncoderShiftPos(IDP_Cfg_Unit1, IDP_Axis_Length, IDP_FactorPos, (IDP_Cfg_Modes & 4) != 0, IDP_Cfg_Resolution2 * IDP_ImpulsMultiplier);
        }
    }
}
