/*
 * Computes the allowed range and validation verdict for axis configuration entries, reading from
 * and writing back to one shared string-keyed dictionary. Each entry comes as a pair: a
 * "Variables" method and an evaluator. The "Variables" method takes the key set from
 * RangeCheckerWrapper, drops keys the evaluator writes itself, and adds further keys with null or
 * empty placeholders. The evaluator reads "Value" and writes trial configuration keys into the
 * dictionary. It then calls RangeCheckerWrapper.CallDllsp100NormDllFunction, removes the trial
 * keys again, and publishes "Minimum", "Maximum", "DefaultValue", "ValueValidation" and
 * "ValidationResult". The DCS variants address the same settings through
 * "LogicalParent.Children[...]" paths and pass extra wrapper arguments; the MINAS variant also
 * derives its own lower bound from both encoders.
 */
using System;
using System.Collections.Generic;
using static SMXDeviceInterface_Conf.Config;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        /// <summary>
        /// Builds on the wrapper's key set, then takes out the eight keys that
        /// AxisMaximalSpeedComplexFunction sets and removes on its own, so they are not listed
        /// twice.
        /// </summary>
        public static void AxisMaximalSpeedComplexFunctionVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            if(variables.ContainsKey("MyAxis.IDP_Cfg_FactorSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_FactorSpeed");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_MaximalSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_MaximalSpeed");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            if(variables.ContainsKey("MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"))
                variables.Remove("MyAxis.MyEncoder1.IDP_Cfg_NormSpeed");
            if(variables.ContainsKey("MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"))
                variables.Remove("MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed");
            if(variables.ContainsKey("MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"))
                variables.Remove("MyAxis.MyEncoder2.IDP_Cfg_NormSpeed");
            if(variables.ContainsKey("MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"))
                variables.Remove("MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed");
            // Adds two more keys with placeholder values, an empty string and null, alongside the
            // wrapper's keys.
            variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = "";
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Validates a maximal speed. It returns "" whenever it completes, and reports its actual
        /// outcome only through the keys it writes into variables.
        /// </summary>
        public static object AxisMaximalSpeedComplexFunction(IDictionary<string, object> variables)
        {
            int classId = 0;
            // Only whether GetValue succeeds matters here; the class id itself is never used
            // afterwards.
            if (!GetValue("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref classId))
            {
                // Fallback range 0..1 with default 1 and a failed validation, written when encoder
                // 1's class id cannot be read.
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            // 2000 is the starting value; GetValue's result is not checked, so whatever it leaves
            // in value is used from here on.
            int value = 2000;
            GetValue("Value", variables, ref value);

                    // Writes a trial configuration before the wrapper call: zero factor, norms and
                    // shifts, fixed thresholds of 10 and 100, and the speed capped at 32000. For
                    // example, a value of 45000 stores 32000 under IDP_Cfg_MaximalSpeed, while the
                    // uncapped 45000 is still passed as the wrapper argument.
                    variables["MyAxis.IDP_Cfg_FactorSpeed"] = 0;
                    if(value > 32000)
                        variables["MyAxis.IDP_Cfg_MaximalSpeed"] = 32000;
                    else
                        variables["MyAxis.IDP_Cfg_MaximalSpeed"] = value;
                    variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = 10;
                    variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = 100;
                    variables["MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"] = 0;
                    variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"] = 0;
                    variables["MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"] = 0;
                    variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"] = 0;
                    var rangeTyp2 = new Range_typ();
                    int factorSpeed2 = 0;
                    // Mode argument 1; the wrapper fills rangeTyp2 and factorSpeed2 by reference
                    // and returns the status that decides acceptance.
                    var check2 = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 1, value, ref rangeTyp2, ref factorSpeed2);
                    // The published maximum is fixed at 32000 whatever the wrapper computed.
                    rangeTyp2.max = 32000;
                    // Removes the trial keys again. These removals sit outside any finally block,
                    // so they run only when the wrapper call returns normally.
                    if(variables.ContainsKey("MyAxis.IDP_Cfg_FactorSpeed"))
                        variables.Remove("MyAxis.IDP_Cfg_FactorSpeed");
                    if(variables.ContainsKey("MyAxis.IDP_Cfg_MaximalSpeed"))
                        variables.Remove("MyAxis.IDP_Cfg_MaximalSpeed");
                    if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                        variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
                    if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                        variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
                    if(variables.ContainsKey("MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"))
                        variables.Remove("MyAxis.MyEncoder1.IDP_Cfg_NormSpeed");
                    if(variables.ContainsKey("MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"))
                        variables.Remove("MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed");
                    if(variables.ContainsKey("MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"))
                        variables.Remove("MyAxis.MyEncoder2.IDP_Cfg_NormSpeed");
                    if(variables.ContainsKey("MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"))
                        variables.Remove("MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed");
                    // The int casts truncate toward zero, so a computed minimum of 0.9 is
                    // published as 0.
                    variables["Minimum"] = (int)rangeTyp2.min;
                    variables["Maximum"] = (int)rangeTyp2.max;
                    variables["DefaultValue"] = (int)rangeTyp2.def;
                    // Acceptance rests on check2 alone; value is not compared against min or max
                    // here.
                    if (check2 == 0)
                    {
                        variables["ValueValidation"] = false;
                        // The message receives the truncated bounds, matching the published
                        // Minimum and Maximum.
                        variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), ((int)rangeTyp2.min).ToString(), ((int)rangeTyp2.max).ToString());
                    }
                    else
                    {
                        variables["ValueValidation"] = true;
                        variables["ValidationResult"] = "";
                    }
                    return "";
        }
        /// <summary>
        /// Counterpart of AxisMaximalSpeedComplexFunctionVariables for the LogicalParent.Children
        /// key layout. It starts from the wrapper's DCS key set.
        /// </summary>
        public static void AxisMaximalSpeedComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed");
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_AUFL_MAX"] = "";
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same steps as AxisMaximalSpeedComplexFunction, but on LogicalParent.Children keys and
        /// with extra arguments in the wrapper call.
        /// </summary>
        public static object AxisMaximalSpeedComplexFunctionDCS(IDictionary<string, object> variables)
        {
            int classId = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            int value = 2000;
            GetValue("Value", variables, ref value);

                    variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = 0;
                    if (value > 32000)
                        variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"] = 32000;
                    else
                        variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"] = value;
                    variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"] = 10;
                    variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"] = 100;
                    variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed"] = 0;
                    variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed"] = 0;
                    variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed"] = 0;
                    variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed"] = 0;
                    var rangeTyp2 = new Range_typ();
                    int factorSpeed2 = 0;
                    // The trailing arguments 1 and true are the only difference in the call from
                    // the non-DCS variant.
                    var check2 = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 1, value, ref rangeTyp2, ref factorSpeed2, 1, true);
                    rangeTyp2.max = 32000;
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
                        variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed");
                    if(variables.ContainsKey("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed"))
                        variables.Remove("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed");
                    variables["Minimum"] = (int)rangeTyp2.min;
                    variables["Maximum"] = (int)rangeTyp2.max;
                    variables["DefaultValue"] = (int)rangeTyp2.def;
                    if (check2 == 0)
                    {
                        variables["ValueValidation"] = false;
                        variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), ((int)rangeTyp2.min).ToString(), ((int)rangeTyp2.max).ToString());
                    }
                    else
                    {
                        variables["ValueValidation"] = true;
                        variables["ValidationResult"] = "";
                    }
                    return "";
        }
        /// <summary>
        /// Besides the wrapper keys, adds IDP_ExtendedMesslaenge and IDP_Thresholds_Visible, the
        /// latter being read by AxisCutoffThresholdPosComplexFunction. Drops the two cutoff keys
        /// that the evaluator writes and removes itself.
        /// </summary>
        public static void AxisCutoffThresholdPosComplexFunctionVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            variables["MyAxis.IDP_Thresholds_Visible"] = null;
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
        }
        /// <summary>
        /// Validates a cutoff position threshold. The bounds come from the wrapper in mode 3, with
        /// the maximum further capped by IDP_Cfg_FactorPos.
        /// </summary>
        public static object AxisCutoffThresholdPosComplexFunction(IDictionary<string, object> variables)
        {
            int classId = 0;
            if (!GetValue("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            // Kept as a double, so fractional thresholds reach the wrapper and the range
            // comparisons unchanged.
            double value = 10;
            GetValue("Value", variables, ref value);


            // The stored trial entry is an int: 12.7 becomes 12 and anything above 32000 becomes
            // 32000, while value itself stays 12.7.
            if (value > 32000)
                variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = 32000;
            else
                variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = (int)value;
            variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = 100;
            var rangeTyp = new Range_typ();
            int cutoffThresholdSpeed = 0;
            int check;
            try
            {
                // Only DivideByZeroException is handled; any other exception from the wrapper
                // propagates to the caller.
                check = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 3, value, ref rangeTyp, ref cutoffThresholdSpeed);
            }
            catch(DivideByZeroException)
            {
                // Fallback range 0..1, written when the wrapper divides by zero.
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
                return "";
            }
            finally
            {
                // The finally block runs on every exit, including the catch's return and
                // exceptions that propagate, so the trial keys never stay in the dictionary.
                if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                    variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
                if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                    variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            }

            int factor = 0;
            // Returns null without writing Minimum, Maximum or validation keys if the factor
            // cannot be read.
            if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref factor))
                return null;
            // Caps the maximum at 32000/factor, e.g. factor 10 gives 3200, which replaces a
            // wrapper maximum of 5000. With factor 0, the double division yields positive
            // infinity, so no cap applies.
            if (((32000d/factor)) < rangeTyp.max)
                rangeTyp.max = ((32000d/factor)); // Max value in kernel driver 32000
            // Unlike the maximal speed evaluator, the bounds are published without int truncation.
            variables["Minimum"] = rangeTyp.min;
            variables["Maximum"] = rangeTyp.max;
            variables["DefaultValue"] = rangeTyp.def;
            bool visible = true;
            // Defaults to visible, so a missing flag keeps normal validation.
            GetValue("MyAxis.IDP_Thresholds_Visible", variables, ref visible);
            // Fails if the wrapper reported 0 or value is below the minimum. Otherwise it fails if
            // the wrapper's speed output exceeds 32000 or value exceeds the capped maximum. For
            // example, with factor 10 (max 3200), a value of 4000 fails on the second test.
            if (check == 0 || value < rangeTyp.min)
            {
                // When the thresholds are not visible, an out-of-range value is still reported as
                // valid with an empty message.
                if(visible)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                }
                else
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }
            else if (cutoffThresholdSpeed > 32000 || value > rangeTyp.max)
            {
                if(visible)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                }
                else
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }
            else
            {
                // All range tests passed.
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            return "";
        }
        /// <summary>
        /// DCS counterpart that adds no visibility key, since
        /// AxisCutoffThresholdPosComplexFunctionDCS never reads one.
        /// </summary>
        public static void AxisCutoffThresholdPosComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
        }
        /// <summary>
        /// Same flow as AxisCutoffThresholdPosComplexFunction on LogicalParent.Children keys,
        /// without the visibility override.
        /// </summary>
        public static object AxisCutoffThresholdPosComplexFunctionDCS(IDictionary<string, object> variables)
        {
            int classId = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            double value = 10;
            GetValue("Value", variables, ref value);


            if (value > 32000)
                variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"] = 32000;
            else
                variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"] = (int)value;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"] = 100;
            var rangeTyp = new Range_typ();
            int cutoffThresholdSpeed = 0;
            int check;
            try
            {
                // The trailing arguments 1 and true select the same wrapper behaviour as in the
                // DCS maximal speed call.
                check = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 3, value, ref rangeTyp, ref cutoffThresholdSpeed, 1, true);
            }
            catch(DivideByZeroException)
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
                return "";
            }
            finally
            {
                if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
                    variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
                if(variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
                    variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
            }

            int factor = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos", variables, ref factor))
                return null;
            if (((32000d / factor)) < rangeTyp.max)
                rangeTyp.max = ((32000d / factor)); // Max value in kernel driver 32000
            variables["Minimum"] = rangeTyp.min;
            variables["Maximum"] = rangeTyp.max;
            variables["DefaultValue"] = rangeTyp.def;
            // With no visibility flag here, every out-of-range value is reported as invalid.
            if (check == 0 || value < rangeTyp.min)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
            }
            else if (cutoffThresholdSpeed > 32000 || value > rangeTyp.max)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
            }
            else
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            return "";
        }
        /// <summary>
        /// Adds Description and both encoders' IDP_ImpulsMultiplier, all of which
        /// AxisCutoffThresholdPosComplexFunctionMINAS reads or writes.
        /// </summary>
        public static void AxisCutoffThresholdPosComplexFunctionMINASVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["Description"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            variables["MyAxis.MyEncoder1.IDP_ImpulsMultiplier"] = null;
            variables["MyAxis.MyEncoder2.IDP_ImpulsMultiplier"] = null;
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
        }
        /// <summary>
        /// Variant that replaces the wrapper's minimum with one derived from how far the two
        /// encoders' scaled section lengths diverge.
        /// </summary>
        public static object AxisCutoffThresholdPosComplexFunctionMINAS(IDictionary<string, object> variables)
        {
            int classId = 0;
            if (!GetValue("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            double value = 10;
            GetValue("Value", variables, ref value);


            if (value > 32000)
                variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = 32000;
            else
                variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = (int)value;
            variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = 100;
            var rangeTyp = new Range_typ();
            int cutoffThresholdSpeed = 0;
            try
            {
                // The wrapper's status is discarded here; only its range and cutoffThresholdSpeed
                // outputs are used.
                RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 3, value, ref rangeTyp, ref cutoffThresholdSpeed);
            }
            catch(DivideByZeroException)
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
                return "";
            }
            finally
            {
                if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                    variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
                if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                    variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            }

            int factor = 0;
            if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref factor))
                return null;
            // Same 32000/factor cap as the other cutoff evaluators; for example, factor 8 limits
            // the maximum to 4000.
            if (((32000d/factor)) < rangeTyp.max)
                rangeTyp.max = ((32000d/factor)); // Max value in kernel driver 32000

            double diff1;
            double diff2;

            // Every one of the ten encoder and axis settings read below is required; if any one
            // cannot be read, the method returns null before publishing any range.
            int resolution = 0;
            if(!GetValue("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref resolution))
                return null;
            int shiftPos = 0;
            if(!GetValue("MyAxis.MyEncoder1.IDP_Cfg_ShiftPos", variables, ref shiftPos))
                return null;
            int normPos = 0;
            if(!GetValue("MyAxis.MyEncoder1.IDP_Cfg_NormPos", variables, ref normPos))
                return null;
            int impulsMultiplier = 0;
            if(!GetValue("MyAxis.MyEncoder1.IDP_ImpulsMultiplier", variables, ref impulsMultiplier))
                return null;
            int resolution2 = 0;
            if(!GetValue("MyAxis.MyEncoder2.IDP_Cfg_Resolution", variables, ref resolution2))
                return null;
            int shiftPos2 = 0;
            if(!GetValue("MyAxis.MyEncoder2.IDP_Cfg_ShiftPos", variables, ref shiftPos2))
                return null;
            int normPos2 = 0;
            if(!GetValue("MyAxis.MyEncoder2.IDP_Cfg_NormPos", variables, ref normPos2))
                return null;
            int impulsMultiplier2 = 0;
            if(!GetValue("MyAxis.MyEncoder2.IDP_ImpulsMultiplier", variables, ref impulsMultiplier2))
                return null;
            int unit = 0;
            if(!GetValue("MyAxis.IDP_Cfg_Unit", variables, ref unit))
                return null;
            int sectionLength = 0;
            if(!GetValue("MyAxis.IDP_Cfg_SectionLength", variables, ref sectionLength))
                return null;

            // fUnitFactors
            double unitFactors = 0x01;
            // Maps the unit code to a scale: 1 gives 1/1000, 3 gives 1/360, and 2, 4, 5 or any
            // unlisted code leave the factor at 1.
            switch(unit)
            {
                case 1:	/* Mikrometer */
                    unitFactors = 1.0 / 1000;
                    break;	
                case 2:	/* Millimeter */
                    unitFactors = 1;
                    break;	
                // Computed through float, so the factor is about 0.0027777778 at float precision
                // rather than the exact double value.
                case 3:
                    unitFactors = (float)(1.0/360.0);
                    break;	
                case 4:	/* Degree     */
                    unitFactors = 1f;
                    break;	
                case 5:	/* 10 Milimeter */
                    unitFactors = 1;
                    break;	
            }

           // Encoder 1's scaled section length minus the section length. For example, section
           // 1000, resolution 4, multiplier 4, shift 0, unit 2, normPos 16 and factor 1 give
           // 1000*4*4*1*1/16 - 1000 = 0.
           diff1 = (sectionLength) * (resolution) * (impulsMultiplier) * Math.Pow(2.0, (double)shiftPos) * unitFactors / (normPos * factor) - (sectionLength);
           // Same for encoder 2; with resolution 5 and otherwise the same numbers, 1000*5*4/16 -
           // 1000 = 250.
           diff2 = (sectionLength) * (resolution2) * (impulsMultiplier2) * Math.Pow(2.0, (double) shiftPos2) * unitFactors / (normPos2 * factor) - (sectionLength);

            // The gap between the two encoders becomes the minimum, rounded to 3 decimals: |0 -
            // 250| = 250 in the example.
            rangeTyp.min = Math.Round(Math.Abs(diff1-diff2), 3);

            // The minimum is raised to at least 1/factor, computed in float. Factor 4 gives 0.25,
            // and factor 3 gives 0.333 after rounding.
            if ((rangeTyp.min) < (float)((1.0f / (factor))))
                rangeTyp.min = Math.Round((float)((1.0f /(factor))),3);

            // Published before validation, but may be nulled below when the range is empty.
            variables["Minimum"] = rangeTyp.min;
            variables["Maximum"] = rangeTyp.max;
            variables["DefaultValue"] = rangeTyp.def;
            // Only the derived minimum and the capped maximum are checked; there is no wrapper
            // status in this variant.
            if (value < rangeTyp.min)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRangeMINAS(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                // Description is set only in this below-minimum branch and keeps its message even
                // if the empty-range case below reports the value as valid.
                variables["Description"] = GetLocalizedValueIsOutOfRangeMINAS(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                // An empty range, where the maximum is below the minimum, is treated as
                // unconstrained: validation passes and both bounds are published as null.
                if(rangeTyp.max < rangeTyp.min)
                {   
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                    variables["Minimum"] = null;
                    variables["Maximum"] = null;
                }
            }
            else if (cutoffThresholdSpeed > 32000 || value > rangeTyp.max)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRangeMINAS(variables, value.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                // Same empty-range override for the above-maximum case.
                if(rangeTyp.max < rangeTyp.min)
                {   
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                    variables["Minimum"] = null;
                    variables["Maximum"] = null;
                }
            }
            else
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            return "";
        }

        /// <summary>
        /// Mirrors AxisCutoffThresholdPosComplexFunctionVariables: adds IDP_ExtendedMesslaenge and
        /// IDP_Thresholds_Visible as null placeholders and drops both cutoff threshold keys from
        /// the wrapper's set.
        /// </summary>
        public static void AxisCutoffThresholdSpeedComplexFunctionVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
            variables["MyAxis.IDP_Thresholds_Visible"] = null;
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            if(variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
        }
    }
}
