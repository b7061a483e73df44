/*
 * Computes the range, default, unit and validation result for a set of safety-function parameters,
 * using one string-keyed dictionary as both input and output. Most parameters come as a pair. A
 * ...Variables method enters the keys it reads with null values. A calculation method reads them
 * through GetValue, asks the range routine for min, max and default under a function code, and
 * writes Minimum, Maximum, DefaultValue, Unit, Enable, ValueValidation and ValidationResult. DCS
 * variants read axis keys under LogicalParent.Children[IDCH_Axis_1] instead of MyAxis and pass
 * true to the range routine. Normalize and Denormalize methods convert between stored integers and
 * displayed values, handing data to each other through the shared scratch key "Input". The
 * adaptation functions round-trip a user entry through them and report the snapped result in
 * Description.
 */
using System;
using System.Collections.Generic;

using static SMXDeviceInterface_Conf.Config;
using ReadRange;

#pragma warning disable 219

namespace Configuration
{
    public static partial class RangeCalculator
    {
        #region ZSC_LimitPos
        /// <summary>
        /// Passes the ZSC limit-position code and a false flag to the shared position helper and
        /// returns that helper's result unchanged; this method reads and writes nothing in the
        /// dictionary itself.
        /// </summary>
        public static object ZSC_LimitPos(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, (int)FunctionCode.FC_ZSC_LimitPos, false);
        }
        #endregion

        #region ZSC_LimitPosDCS
        /// <summary>
        /// Key list for ZSC_LimitPosDCS, taken entirely from the DCS form of the shared position
        /// helper.
        /// </summary>
        public static void ZSC_LimitPosDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }

        /// <summary>
        /// Same as ZSC_LimitPos, but through the DCS form of the position helper, with the same
        /// function code and false flag.
        /// </summary>
        public static object ZSC_LimitPosDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, (int)FunctionCode.FC_ZSC_LimitPos, false);
        }
        #endregion

        #region ZSC_Acc
        /// <summary>
        /// The key list comes entirely from the shared acceleration helper, so a key added there is
        /// registered for this parameter as well.
        /// </summary>
        public static void ZSC_AccVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionVariables(variables);
        }

        /// <summary>
        /// Returns the shared acceleration helper's result for the ZSC acceleration code; unlike
        /// the position and speed helpers, this helper takes no extra boolean flag.
        /// </summary>
        public static object ZSC_Acc(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunction(variables, (int)FunctionCode.FC_ZSC_Acc);
        }
        #endregion

        #region ZSC_AccDCS
        /// <summary>
        /// DCS key list, delegated to the DCS form of the shared acceleration helper.
        /// </summary>
        public static void ZSC_AccDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(variables);
        }

        /// <summary>
        /// DCS counterpart of ZSC_Acc; it reuses the same FC_ZSC_Acc code.
        /// </summary>
        public static object ZSC_AccDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunctionDCS(variables, (int)FunctionCode.FC_ZSC_Acc);
        }
        #endregion        

        #region ESS_Latenztime
        /// <summary>
        /// Key list for ESS_Latenztime: the keys of the non-DCS range routine plus the axis's
        /// IDP_ExtendedMesslaenge entry, each entered with a null value.
        /// </summary>
        public static void ESS_LatenztimeVariables(IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// Reads an optional Value and asks the range routine for min, max and default under
        /// FC_ESS_Latency_Time for the extension card. If the routine reported an Error, it writes
        /// a disabled placeholder; otherwise it writes the routine's range with unit IDS_ms and
        /// validates the value against it. It returns an empty string on both paths, so callers get
        /// their results only through the dictionary.
        /// </summary>
        public static object ESS_Latenztime(IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;
            
            #region read
            // Value is optional. When GetValue reports failure, isInputDouble stays false and the
            // range default is validated below instead, so a parameter without an entry still gets
            // a validation result.
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region denormalization

            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            // The routine fills range (min, max, def) through ref and can leave an Error entry in
            // the dictionary. The inputDouble passed here is 0 when Value was missing. The final
            // false matches the MyAxis keys registered by ESS_LatenztimeVariables.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_Latency_Time, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, false);

            string function_Error = null;
            // Only a non-empty Error text switches to the fallback branch; an absent, null or
            // empty Error continues on the success path.
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    // The placeholder range is 0 to 1 with default 0 and no unit, so the disabled
                    // field still carries consistent numbers.
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    // The localized "Axis is not connected." text is shown whatever text the
                    // routine put into Error.
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    // Error is emptied once it has been turned into the validation message.
                    variables["Error"] = "";

                    return "";
                }
            }

            // Success path: the field is enabled, and min, max and default from the routine are
            // written without any conversion for this parameter.
            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["DefaultValue"] = range.def;
            variables["Unit"] = "IDS_ms";

            // A missing Value falls back to range.def, so the default itself is range-checked.
            if (!isInputDouble)
            {
                inputDouble = range.def;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                // The check is inclusive at both ends. With min 1 and max 100, inputs 1 and 100
                // pass, while 100.5 fails and gets the localized out-of-range text built from
                // value, min and max.
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion

            return "";
        }
        #endregion

        #region ESS_LatenztimeDCS
        /// <summary>
        /// DCS key list: the DCS range-routine keys plus IDP_ExtendedMesslaenge read through the
        /// LogicalParent.Children[IDCH_Axis_1] path.
        /// </summary>
        public static void ESS_LatenztimeDCSVariables(IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// Mirrors ESS_Latenztime step for step. The only difference is the true final argument to
        /// the range routine, which goes with the DCS key path, so keep both methods in step when
        /// changing either one.
        /// </summary>
        public static object ESS_LatenztimeDCS(IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;

            #region read
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region denormalization

            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            // Same function code and input device as the non-DCS variant; only the last argument
            // differs.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_Latency_Time, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, true);

            string function_Error = null;
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    variables["Error"] = "";

                    return "";
                }
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["DefaultValue"] = range.def;
            variables["Unit"] = "IDS_ms";

            if (!isInputDouble)
            {
                inputDouble = range.def;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion

            return "";
        }
        #endregion

        #region ESS_SpeedTolerance
        /// <summary>
        /// The key list comes entirely from the shared speed helper.
        /// </summary>
        public static void ESS_SpeedToleranceVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);
        }

        /// <summary>
        /// Returns the shared speed helper's result for the ESS speed-tolerance code, with the flag
        /// fixed to false.
        /// </summary>
        public static object ESS_SpeedTolerance(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonSpeedComplexFunction(variables, (int)FunctionCode.FC_ESS_Speed_Tolerance, false);
        }
        #endregion

        #region ESS_SpeedToleranceDCS
        /// <summary>
        /// DCS key list from the DCS form of the speed helper.
        /// </summary>
        public static void ESS_SpeedToleranceDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionDCSVariables(variables);
        }

        /// <summary>
        /// DCS counterpart of ESS_SpeedTolerance, with the same code and false flag.
        /// </summary>
        public static object ESS_SpeedToleranceDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonSpeedComplexFunctionDCS(variables, (int)FunctionCode.FC_ESS_Speed_Tolerance, false);
        }
        #endregion

        #region ESS_AccMax
        /// <summary>
        /// Key list for ESS_AccMax: the range routine's keys, the keys of
        /// DenormalizeESSAccMaxValue, the acceleration unit and the extended measuring key.
        /// IDP_SSX_Cycle_Time is entered twice, and the second null assignment simply overwrites
        /// the first.
        /// </summary>
        public static void ESS_AccMaxVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizeESSAccMaxValueVariables(variables);
            variables["MyAxis.IDP_Acceleration_Unit"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// Unlike the latency parameter, the range default is converted through
        /// DenormalizeESSAccMaxValue before it is written as DefaultValue and used for validation.
        /// Min and max are written unconverted. The unit comes from the axis's acceleration-unit
        /// entry when GetValue succeeds for it, otherwise it is IDS_rpm_s.
        /// </summary>
        public static object ESS_AccMax(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;

            #region read
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            // Same call shape as the latency parameter, but with the FC_ESS_AccMax code; the error
            // fallback below is identical.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_AccMax, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, false);

            string function_Error = null;
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    variables["Error"] = "";

                    return "";
                }
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            // Input is the scratch key that the denormalize step reads. Writing range.def here is
            // how the default is handed over, and it overwrites whatever Input held before.
            variables["Input"] = range.def;
            // Returns null when Input or the speed factor cannot be read. Example: def 80, factor
            // speed 10 and cycle time 0.008 give 80 / 10 / 10 / 0.008 = 100.
            object normDefault = DenormalizeESSAccMaxValue(variables);
            // If no double comes back, the method returns early. Enable, Minimum and Maximum are
            // already updated at that point, but DefaultValue, Unit and the validation entries
            // keep their earlier values.
            if (normDefault is double)
                variables["DefaultValue"] = (double) normDefault;
            else
                return "";
            string unitName = null;
            // Unit falls back to IDS_rpm_s only when GetValue reports failure for the unit key; a
            // string it does return is written as is.
            if (GetValue<string>("MyAxis.IDP_Acceleration_Unit", variables, ref unitName))
            {
                variables["Unit"] = unitName;
            }
            else{
                variables["Unit"] = "IDS_rpm_s";
            }

            if (!isInputDouble)
            {
                // With no Value, the denormalized default (100 in the example above) is validated,
                // not the raw range.def.
                inputDouble = (double)normDefault;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion

            return "";
        }
        #endregion

        #region ESS_AccMaxDCS
        /// <summary>
        /// DCS key list: the same entries as ESS_AccMaxVariables, with the axis keys read through
        /// LogicalParent.Children[IDCH_Axis_1]. IDP_SSX_Cycle_Time stays unprefixed.
        /// </summary>
        public static void ESS_AccMaxDCSVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizeESSAccMaxValueDCSVariables(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Acceleration_Unit"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// Mirrors ESS_AccMax, but uses the DCS range routine (true flag),
        /// DenormalizeESSAccMaxValueDCS and the DCS acceleration-unit key.
        /// </summary>
        public static object ESS_AccMaxDCS(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;

            #region read
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_AccMax, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, true);

            string function_Error = null;
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    variables["Error"] = "";

                    return "";
                }
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;
            // Reads the speed factor from the DCS axis path; Input and the arithmetic are the same
            // as in the non-DCS conversion.
            object normDefault = DenormalizeESSAccMaxValueDCS(variables);
            if (normDefault is double)
                variables["DefaultValue"] = (double)normDefault;
            else
                return "";
            string unitName = null;
            if (GetValue<string>("LogicalParent.Children[IDCH_Axis_1].IDP_Acceleration_Unit", variables, ref unitName))
            {
                variables["Unit"] = unitName;
            }
            else{
                variables["Unit"] = "IDS_rpm_s";
            }
            

            if (!isInputDouble)
            {
                inputDouble = (double)normDefault;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion

            return "";
        }
        #endregion

        #region DenormalizeESSAccMaxValue
        /// <summary>
        /// Entries read by DenormalizeESSAccMaxValue. ESS_AccMaxVariables and
        /// ESS_AccDiffMaxVariables include them in their own lists.
        /// </summary>
        public static void DenormalizeESSAccMaxValueVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
        }

        /// <summary>
        /// Converts a stored acceleration value to the displayed one by dividing by the axis speed
        /// factor, by 10 and by the cycle time. Input and the factor are required; if either cannot
        /// be read, the result is null. Example: Input 80, factor 10 and cycle 0.008 give 8, then
        /// 0.8, then 100.
        /// </summary>
        public static object DenormalizeESSAccMaxValue(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double normValue = 0x0;
            int factorSpeed = 0x0;
            double cycleTime = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref normValue))
                return null;
            if (!GetValue<int>("MyAxis.IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;
            // A missing cycle time falls back to 0.008. A cycle time read as 0 is used as is, and
            // the double division below then yields infinity, or NaN when the numerator is also 0.
            if (!GetValue<double>("IDP_SSX_Cycle_Time", variables, ref cycleTime))
                cycleTime = 0.008f;
            // cycle time als Option
            #endregion

            #endregion

            if (factorSpeed == 0)
                factorSpeed = 1;

            // A factor of 0 has just been replaced by 1, so this division cannot divide by that
            // factor's zero. All arithmetic is in double, with the int factor promoted, so nothing
            // is truncated here.
            return ((normValue / factorSpeed) / 10.0) / cycleTime;
        }
        #endregion

        #region DenormalizeESSAccMaxValueDCS
        public static void DenormalizeESSAccMaxValueDCSVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
        }

        /// <summary>
        /// DCS variant: it reads the factor from the LogicalParent.Children[IDCH_Axis_1] path,
        /// while the Input and cycle-time keys and the formula stay the same.
        /// </summary>
        public static object DenormalizeESSAccMaxValueDCS(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double normValue = 0x0;
            int factorSpeed = 0x0;
            double cycleTime = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref normValue))
                return null;
            if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;
            if (!GetValue<double>("IDP_SSX_Cycle_Time", variables, ref cycleTime))
                cycleTime = 0.008f;
            // cycle time als Option
            #endregion

            #endregion

            if (factorSpeed == 0)
                factorSpeed = 1;

            return ((normValue / factorSpeed) / 10.0) / cycleTime;
        }
        #endregion

        #region NormalizeESSAccMaxValue
        /// <summary>
        /// Entries read by NormalizeESSAccMaxValue; they are the same three keys the
        /// denormalization reads.
        /// </summary>
        public static void NormalizeESSAccMaxValueVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
        }

        /// <summary>
        /// The inverse of DenormalizeESSAccMaxValue: value × 10 × factor × cycle time, cast to int
        /// (which truncates toward zero), then raised to at least 1. Example: 100 × 10 × 10 × 0.008
        /// = 80. A factor of 0 is not replaced by 1 here, so the product is 0 and the clamp turns
        /// it into 1.
        /// </summary>
        public static object NormalizeESSAccMaxValue(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double denormValue = 0x0;
            int factorSpeed = 0x0;
            double cycleTime = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref denormValue))
                return null;
            if (!GetValue<int>("MyAxis.IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;
            if (!GetValue<double>("IDP_SSX_Cycle_Time", variables, ref cycleTime))
                cycleTime = 0.008f;
            // cycle time als Option
            #endregion

            #endregion

            int value = (int)(denormValue * 10 * factorSpeed * cycleTime);

            // The clamp stores any product below 1, including zero and negative entries, as 1. For
            // example, 0.5 with factor 10 and cycle 0.008 gives 0.4, which truncates to 0 and is
            // stored as 1.
            if (value < 1)
                value = 1;

            return value;
        }
        #endregion

        #region NormalizeESSAccMaxValueDCS
        public static void NormalizeESSAccMaxValueDCSVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = null;
            variables["IDP_SSX_Cycle_Time"] = null;
        }

        /// <summary>
        /// DCS variant that reads the factor through the LogicalParent.Children[IDCH_Axis_1] path;
        /// the truncation and the clamp at 1 are the same.
        /// </summary>
        public static object NormalizeESSAccMaxValueDCS(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double denormValue = 0x0;
            int factorSpeed = 0x0;
            double cycleTime = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref denormValue))
                return null;
            if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;
            if (!GetValue<double>("IDP_SSX_Cycle_Time", variables, ref cycleTime))
                cycleTime = 0.008f;
            // cycle time als Option
            #endregion

            #endregion

            int value = (int)(denormValue * 10 * factorSpeed * cycleTime);

            if (value < 1)
                value = 1;

            return value;
        }
        #endregion

        #region NormalizationESSAccMaxAdaptationFunction
        /// <summary>
        /// Registers Value, Description, Unit and the keys of both conversions. Both conversions
        /// use Input, MyAxis.IDP_Cfg_FactorSpeed and IDP_SSX_Cycle_Time, so the second call only
        /// re-enters them.
        /// </summary>
        public static void NormalizationESSAccMaxAdaptationFunctionVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            NormalizeESSAccMaxValueVariables(variables);
            DenormalizeESSAccMaxValueVariables(variables);
        }

        /// <summary>
        /// Snaps a user entry to a value the stored integer can express: it normalizes (truncating
        /// and clamping at 1), denormalizes the result, and writes a localized "value was adapted"
        /// text to Description. Example with factor 10 and cycle 0.008: entry 123 gives 98.4,
        /// truncated to 98, which denormalizes to 122.5. If either conversion fails, the entry is
        /// returned unchanged and Description is not written. The result is null only when Value is
        /// missing.
        /// </summary>
        public static object NormalizationESSAccMaxAdaptationFunction(System.Collections.Generic.IDictionary<string, object> variables)
        {
            double value = 0;
            if (!GetValue<double>("Value", variables, ref value))
                return null;

            string unitName = "";
            // The outcome of this read is not checked; unitName is used only in the description
            // text.
            GetValue<string>("Unit", variables, ref unitName);

            // Input is the shared scratch key of both conversions, so this method overwrites it
            // twice: first with the entry, then with the normalized result.
            variables["Input"] = value;

            object normValue = NormalizeESSAccMaxValue(variables);
            if (normValue == null || !(normValue is int))
                return value;

            // The int result is boxed again as a double because DenormalizeESSAccMaxValue reads
            // Input with GetValue<double>.
            variables["Input"] = (double)(int)normValue;

            object denormValue = DenormalizeESSAccMaxValue(variables);
            if (denormValue == null || !(denormValue is double))
                return value;

            // Description is written whenever both conversions succeed, without comparing the
            // adapted value to the entry.
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, value, denormValue, unitName);

            return denormValue;
        }
        #endregion

        #region ESS_AccDiffMax
        /// <summary>
        /// Key list for ESS_AccDiffMax: the range routine's keys, the acc-max denormalization
        /// entries, and the axis's acceleration-unit and extended measuring keys.
        /// </summary>
        public static void ESS_AccDiffMaxVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizeESSAccMaxValueVariables(variables);
            variables["MyAxis.IDP_Acceleration_Unit"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// The range default is multiplied by 8 and shown in IDS_ms, the same scale
        /// DenormalizeESSAccDiffMaxValue uses. Min and max are written without that factor, and the
        /// value is compared against them directly. The error fallback matches the other ESS
        /// parameters.
        /// </summary>
        public static object ESS_AccDiffMax(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;

            #region read
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_AccDiffMax, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, false);

            string function_Error = null;
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    variables["Error"] = "";

                    return "";
                }
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            // Example: range.def 5 gives a default of 40, which is also the value validated when
            // Value is missing.
            double ms = range.def * 8;
            variables["DefaultValue"] = ms;
            variables["Unit"] = "IDS_ms";

            if (!isInputDouble)
            {
                inputDouble = (double)ms;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion

            return "";
        }
        #endregion

        #region ESS_AccDiffMaxDCS
        /// <summary>
        /// DCS key list: the DCS range-routine keys, the DCS acc-max denormalization keys, and the
        /// axis keys through the LogicalParent.Children[IDCH_Axis_1] path.
        /// </summary>
        public static void ESS_AccDiffMaxDCSVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region read
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizeESSAccMaxValueDCSVariables(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Acceleration_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
            #endregion
        }

        /// <summary>
        /// Mirrors ESS_AccDiffMax, with the true flag to the range routine and the same ×8 default.
        /// </summary>
        public static object ESS_AccDiffMaxDCS(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double inputDouble = 0x0;
            bool isInputDouble = false;

            #region read
            if (GetValue<double>("Value", variables, ref inputDouble))
                isInputDouble = true;
            #endregion
            #endregion

            #region write
            Range_typ range = new Range_typ();
            int mesWert = 0;
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, (int)FunctionCode.FC_ESS_AccDiffMax, inputDouble, ref range, ref mesWert, InputDevice.DEV_EXTENSION_CARD, true);

            string function_Error = null;
            if (GetValue<string>("Error", variables, ref function_Error))
            {
                if (!String.IsNullOrEmpty(function_Error))
                {
                    variables["Minimum"] = 0.0;
                    variables["Maximum"] = 1.0;
                    variables["DefaultValue"] = 0.0;
                    variables["Unit"] = "";

                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");

                    variables["Enable"] = false;
                    variables["Error"] = "";

                    return "";
                }
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            // The same ×8 scaling as the non-DCS variant: def 5 becomes 40.
            double ms = range.def * 8;
            variables["DefaultValue"] = ms;
            variables["Unit"] = "IDS_ms";

            if (!isInputDouble)
            {
                inputDouble = (double)ms;
            }

            // check range
            if (inputDouble >= range.min && inputDouble <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, inputDouble.ToString(), range.min.ToString(), range.max.ToString());
            }
            #endregion
            return "";
        }
        #endregion

        #region NormalizeESSAccDiffMaxValue
        /// <summary>
        /// Input is the only key NormalizeESSAccDiffMaxValue reads.
        /// </summary>
        public static void NormalizeESSAccDiffMaxValueVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
        }

        /// <summary>
        /// Converts a value to the stored integer by dividing by 8 and truncating toward zero: 20
        /// becomes 2.5 and then 2, 7 becomes 0, and -12 becomes -1. There is no lower clamp, unlike
        /// the acc-max normalization.
        /// </summary>
        public static object NormalizeESSAccDiffMaxValue(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double denormValue = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref denormValue))
                return null;
            #endregion

            #endregion

            return (int)(denormValue / 8);
        }
        #endregion

        #region NormalizeESSAccDiffMaxValueDCS
        public static void NormalizeESSAccDiffMaxValueDCSVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
        }

        /// <summary>
        /// Reads only Input, so its key list is the single entry registered by
        /// NormalizeESSAccDiffMaxValueDCSVariables.
        /// </summary>
        public static object NormalizeESSAccDiffMaxValueDCS(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double denormValue = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref denormValue))
                return null;
            #endregion

            #endregion

            // This DCS variant uses the same 8 ms steps as the adaptation functions and
            // DenormalizeESSAccDiffMaxValue, so a value normalized here reads back through them.
            return (int)(denormValue / 8);
        }
        #endregion

        #region NormalizeESSAccDiffMax4msValue
        /// <summary>
        /// Divides by 4 and truncates toward zero, so 10 becomes 2 and 3 becomes 0. Like the 8
        /// variant, it reads only Input.
        /// </summary>
        public static object NormalizeESSAccDiffMax4msValue(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            double denormValue = 0x0;

            #region read
            if (!GetValue<double>("Input", variables, ref denormValue))
                return null;
            #endregion

            #endregion

            return (int)(denormValue / 4);
        }
        #endregion

        #region DenormalizeESSAccDiffMaxValue
        public static void DenormalizeESSAccDiffMaxValueVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Input"] = null;
        }

        /// <summary>
        /// The inverse of the 8 normalization: the stored integer times 8.0, returned as a double,
        /// so 2 gives 16. Input must be readable as int, otherwise the result is null.
        /// </summary>
        public static object DenormalizeESSAccDiffMaxValue(System.Collections.Generic.IDictionary<string, object> variables)
        {
            #region get value
            int normValue = 0x0;

            #region read
            if (!GetValue<int>("Input", variables, ref normValue))
                return null;
            #endregion

            #endregion

            return normValue * 8.0;
        }
        #endregion

        #region NormalizationESSAccDiffMaxAdaptationFunction
        /// <summary>
        /// Registers Value, Description and Unit, plus Input through the normalization key list.
        /// </summary>
        public static void NormalizationESSAccDiffMaxAdaptationFunctionVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            NormalizeESSAccDiffMaxValueVariables(variables);
        }

        /// <summary>
        /// Rounds an entry down, toward zero, to a multiple of 8. It normalizes and then multiplies
        /// back inline instead of calling DenormalizeESSAccDiffMaxValue. Example: 20 gives 2 and
        /// then 16, and Description reports the change from 20 to 16. The entry is returned as is
        /// if normalization fails, and null is returned when Value is missing.
        /// </summary>
        public static object NormalizationESSAccDiffMaxAdaptationFunction(System.Collections.Generic.IDictionary<string, object> variables)
        {
            double value = 0;
            if (!GetValue<double>("Value", variables, ref value))
                return null;

            string unitName = "";
            GetValue<string>("Unit", variables, ref unitName);

            variables["Input"] = value;

            object normValue = NormalizeESSAccDiffMaxValue(variables);
            if (normValue == null || !(normValue is int))
                return value;

            // Multiplying here directly leaves Input holding the original entry after the method
            // returns.
            double denormValue = (int)normValue * 8.0;
            
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, value, denormValue, unitName);
           
            return denormValue;
        }
        #endregion

        #region NormalizationESSAccDiffMax4msAdaptationFunction
        /// <summary>
        /// Reuses the 8 normalization's key list, which is just Input, the same key the 4
        /// normalization reads.
        /// </summary>
        public static void NormalizationESSAccDiffMax4msAdaptationFunctionVariables(System.Collections.Generic.IDictionary<string, object> variables)
        {
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            NormalizeESSAccDiffMaxValueVariables(variables);
        }

        /// <summary>
        /// Same flow as the 8 adaptation, but snapping to multiples of 4: 10 and 11 both give 2 and
        /// then 8, and 3 gives 0.
        /// </summary>
        public static object NormalizationESSAccDiffMax4msAdaptationFunction(System.Collections.Generic.IDictionary<string, object> variables)
        {
            double value = 0;
            if (!GetValue<double>("Value", variables, ref value))
                return null;

            string unitName = "";
            GetValue<string>("Unit", variables, ref unitName);

            variables["Input"] = value;

            object normValue = NormalizeESSAccDiffMax4msValue(variables);
            if (normValue == null || !(normValue is int))
                return value;

            double denormValue = (int)normValue * 4.0;

            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, value, denormValue, unitName);

            return denormValue;
        }
        #endregion
        #region PSC_Speed
        /// <summary>
        /// Key list for PSC_Speed: the speed helper's keys, the DEM limit speed and its unit, and
        /// the axis single-turn flag that PSC_Speed reads first.
        /// </summary>
        public static void PSC_SpeedVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);

            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
            variables["MyAxis.IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// Reads the single-turn flag and returns null, with no range calculation, when it cannot
        /// be read. Otherwise it passes the flag to the shared speed helper, runs the DEM limit
        /// check and returns the helper's result.
        /// </summary>
        public static object PSC_Speed(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("MyAxis.IDP_SingleTurn", variables, ref singleTurn))
                return null;

            object result = SafetyFunctionCommonSpeedComplexFunction(variables, (int)FunctionCode.FC_PSC_Speed, singleTurn);

            // The DEM check runs after the helper, so it works on the entries the helper has just
            // left in the dictionary.
            CheckSpeedWith_DEM_Limit_Speed(variables);

            return result;
        }
        #endregion

        #region PSC_SpeedDCS
        /// <summary>
        /// DCS key list: the single-turn flag comes through the LogicalParent.Children[IDCH_Axis_1]
        /// path, while the DEM keys stay unprefixed.
        /// </summary>
        public static void PSC_SpeedDCSVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonSpeedComplexFunctionDCSVariables(variables);

            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// DCS counterpart of PSC_Speed, with the same order: flag, helper, then DEM check.
        /// </summary>
        public static object PSC_SpeedDCS(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn", variables, ref singleTurn))
                return null;

            object result = SafetyFunctionCommonSpeedComplexFunctionDCS(variables, (int)FunctionCode.FC_PSC_Speed, singleTurn);

            CheckSpeedWith_DEM_Limit_Speed(variables);

            return result;
        }
        #endregion

        #region PSC_Speed_SSR_Upper_Speed_Threshold
        /// <summary>
        /// Same keys as PSC_Speed without the single-turn flag, plus IDP_Lower_Speed_Threshold for
        /// the ordering check.
        /// </summary>
        public static void PSC_Speed_SSR_Upper_Speed_ThresholdVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);

            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
            variables["IDP_Lower_Speed_Threshold"] = null;
        }

        /// <summary>
        /// Runs the speed helper with the flag fixed to false, then the DEM check, and then
        /// requires the value to be strictly above the lower threshold. Value is preferred and
        /// DefaultValue is the fallback. If neither can be read, or the threshold is missing, the
        /// entries are left as the helper and the DEM check wrote them.
        /// </summary>
        public static object PSC_Speed_SSR_Upper_Speed_Threshold(IDictionary<string, object> variables)
        {
            object result = SafetyFunctionCommonSpeedComplexFunction(variables, (int)FunctionCode.FC_PSC_Speed, false);

            CheckSpeedWith_DEM_Limit_Speed(variables);

            double value = 0;
            if (!GetValue<double>("Value", variables, ref value))
                if (!GetValue<double>("DefaultValue", variables, ref value))
                    return result;

            double lowerSpeedThreshold = 0;
            if (!GetValue<double>("IDP_Lower_Speed_Threshold", variables, ref lowerSpeedThreshold))
                return result;

            // A threshold equal to the value also fails: with a lower threshold of 50, 50 fails
            // and 50.1 passes. This overwrites any earlier ValidationResult; a passing check never
            // clears a failure set before it.
            if (lowerSpeedThreshold >= value)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Value must be greater than Lower Speed Threshold.");
            }

            return result;
        }
        #endregion

        #region PSC_AccMax
        public static void PSC_AccMaxVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionVariables(variables);
        }

        public static object PSC_AccMax(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunction(variables, (int)FunctionCode.FC_PSC_Acc);
        }
        #endregion

        #region PSC_AccMaxDCS
        public static void PSC_AccMaxDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(variables);
        }

        public static object PSC_AccMaxDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunctionDCS(variables, (int)FunctionCode.FC_PSC_Acc);
        }
        #endregion

        #region PSC_Minposval
        /// <summary>
        /// The position helper's keys plus the axis single-turn flag.
        /// </summary>
        public static void PSC_MinposvalVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
            variables["MyAxis.IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// Returns null before any range calculation when the single-turn flag cannot be read;
        /// otherwise the flag goes to the position helper.
        /// </summary>
        public static object PSC_Minposval(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("MyAxis.IDP_SingleTurn", variables, ref singleTurn))
                return null;

            return SafetyFunctionCommonPositionComplexFunction(variables, (int)FunctionCode.FC_PSC_Minposval, singleTurn);
        }
        #endregion

        #region PSC_MinposvalDCS
        /// <summary>
        /// DCS key list, with the single-turn flag read through the
        /// LogicalParent.Children[IDCH_Axis_1] path.
        /// </summary>
        public static void PSC_MinposvalDCSVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// DCS counterpart of PSC_Minposval, with the same null-on-missing-flag rule.
        /// </summary>
        public static object PSC_MinposvalDCS(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn", variables, ref singleTurn))
                return null;

            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, (int)FunctionCode.FC_PSC_Minposval, singleTurn);
        }
        #endregion

        #region PSC_Maxposval_SCA
        /// <summary>
        /// The position helper's keys, the lower limit X1 used in the ordering check, and the
        /// single-turn flag.
        /// </summary>
        public static void PSC_Maxposval_SCAVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
            variables["IDP_Lower_Limit_position_X1"] = null;
            variables["MyAxis.IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// Runs the shared position helper and discards its return value, then reads the
        /// ValueValidation it left. The extra ordering check runs only when that validation passed
        /// and the axis is not single-turn: the value must not be below lower limit X1, and
        /// equality passes. With X1 at 100, 99 fails and 100 passes. The method returns null if any
        /// needed entry is unreadable, otherwise an empty string.
        /// </summary>
        public static object PSC_Maxposval_SCA(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("MyAxis.IDP_SingleTurn", variables, ref singleTurn))
                return null;

            SafetyFunctionCommonPositionComplexFunction(variables, (int)FunctionCode.FC_PSC_Maxposval, singleTurn);

            bool result = false;
            if (!GetValue<bool>("ValueValidation", variables, ref result))
                return null;

            if (result && !singleTurn)
            {
                double lowerLimit = 0;
                if (!GetValue<double>("IDP_Lower_Limit_position_X1", variables, ref lowerLimit))
                    return null;

                double value = 0;
                bool isValue = false;
                // Value takes precedence; DefaultValue is used only when Value cannot be read as a
                // double.
                if (GetValue<double>("Value", variables, ref value))
                    isValue = true;

                if(!isValue)
                    if (!GetValue<double>("DefaultValue", variables, ref value))
                        return null;

                if (value < lowerLimit)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedUpperlimitPositionX2(variables, value.ToString(), lowerLimit.ToString());
                }
            }

            return "";
        }
        #endregion

        #region PSC_Maxposval_SCADCS
        /// <summary>
        /// DCS key list: IDP_Lower_Limit_position_X1 stays unprefixed, and the single-turn flag
        /// comes through the LogicalParent.Children[IDCH_Axis_1] path.
        /// </summary>
        public static void PSC_Maxposval_SCADCSVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
            variables["IDP_Lower_Limit_position_X1"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn"] = null;
        }

        /// <summary>
        /// Mirrors PSC_Maxposval_SCA through the DCS position helper, with the same ordering check,
        /// the same null returns and an empty string at the end.
        /// </summary>
        public static object PSC_Maxposval_SCADCS(IDictionary<string, object> variables)
        {
            bool singleTurn = false;
            if (!GetValue<bool>("LogicalParent.Children[IDCH_Axis_1].IDP_SingleTurn", variables, ref singleTurn))
                return null;
            
            SafetyFunctionCommonPositionComplexFunctionDCS(variables, (int)FunctionCode.FC_PSC_Maxposval, singleTurn);

            bool result = false;
            if (!GetValue<bool>("ValueValidation", variables, ref result))
                return null;

            if (result && !singleTurn)
            {
                double lowerLimit = 0;
                if (!GetValue<double>("IDP_Lower_Limit_position_X1", variables, ref lowerLimit))
                    return null;

                double value = 0;
                bool isValue = false;
                if (GetValue<double>("Value", variables, ref value))
                    isValue = true;

                if (!isValue)
                    if (!GetValue<double>("DefaultValue", variables, ref value))
                        return null;

                if (value < lowerLimit)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedUpperlimitPositionX2(variables, value.ToString(), lowerLimit.ToString());
                }
            }

            return "";
        }
        #endregion

        #region PSC_Overspeed
        /// <summary>
        /// Registers only the shared position helper's keys.
        /// </summary>
        public static void PSC_OverspeedVariables(IDictionary<string, object> variables)
        {
            // get variables
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        #endregion
    }
}
