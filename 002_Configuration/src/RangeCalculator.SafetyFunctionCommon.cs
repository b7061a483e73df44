/*
 * Works out the edit limits, default, unit and validity of single configuration values for encoder
 * offsets and safety functions, reading inputs from and writing results into one shared
 * string-keyed dictionary. A method ending in Variables prepares that dictionary: it passes it to
 * the wrapper's and converter's variable methods and adds the axis keys that its counterpart
 * reads, with null values. The counterpart reads Value and asks RangeCheckerWrapper for a range by
 * function code. It converts the range default into display units, then writes Minimum, Maximum,
 * DefaultValue, Unit, Enable, ValueValidation and ValidationResult. Methods ending in DCS do the
 * same work, but they read axis data through LogicalParent.Children[IDCH_Axis_1] paths and use the
 * DCS wrapper and converter calls. Every computing method returns an empty string, so its real
 * output is the set of dictionary entries it leaves behind.
 */
using System;
using System.Collections.Generic;
using SMXDeviceInterface_Conf;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        #region F01_ENCODER

        /// <summary>
        /// Bounds an encoder offset to a fixed symmetric range and takes its default from the
        /// encoder type configured for the axis. The axis configuration id is read from the sibling
        /// axis child. Without that id the method returns at once and writes no keys at all. When
        /// Value is absent, the encoder default takes its place in the range check.
        /// </summary>
        public static object EncoderOffsetComplexFunctionDCS(IDictionary<string, object> variables)
        {
            const string DefaultOffset_PropertyName = "Value";
            const string DefaultOffset_UpperRangeSpecificEncoder_PropertyName = "LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId";

            const int minValue = -268435455;
            const int maxValue = +268435455;

            bool isSetOldValue = false;
            int newMachineOffset = 0;
            // isSetOldValue records whether a stored offset was found. Later it decides whether
            // the encoder default stands in for it.
            if (GetValue<int>(DefaultOffset_PropertyName, variables, ref newMachineOffset))
            {
                isSetOldValue = true;
            }

            int axisConfigurationId = 0;
            // This lookup is the only early exit: if it fails, Minimum, Maximum, DefaultValue and
            // the validation keys are left exactly as they were.
            if (!GetValue<int>(DefaultOffset_UpperRangeSpecificEncoder_PropertyName, variables, ref axisConfigurationId))
            {
                return "";
            }

            AxisCfg cfgAxis = new AxisCfg();
            // The cast keeps only the low 16 bits of the id, so an id of 70000 would reach
            // SetConfiguration as 4464.
            cfgAxis.SetConfiguration((short)axisConfigurationId);
            EncCfg encCfg = new EncCfg();
            // The encoder type comes from the axis configuration, so changing the axis
            // configuration id changes which default offset is reported and validated.
            encCfg.SetEncoder(cfgAxis.GetEncoderTypA());

            int defaultOffset = encCfg.GetDefaultOffset();

            if (!isSetOldValue)
                newMachineOffset = defaultOffset;

            // The limits and the default are published before the check runs, whatever its
            // outcome.
            variables["Minimum"] = minValue;
            variables["Maximum"] = maxValue;
            variables["DefaultValue"] = defaultOffset;

            // Both bounds are inclusive. An offset of 268435455 passes, while 268435456 fails and
            // produces a localized message built from the offset and both limits as text.
            // ValueValidation and ValidationResult always change together: true with an empty
            // message, or false with that text.
            if (newMachineOffset >= minValue && newMachineOffset <= maxValue)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, newMachineOffset.ToString(), minValue.ToString(), maxValue.ToString());
            }


            return "";
        }

        public static void EncoderOffsetComplexFunctionForExportVariables(IDictionary<string, object> variables)
        {
        }

        /// <summary>
        /// Export counterpart of the encoder check. It follows the same steps, but with a narrower
        /// fixed range and a default of 0 that needs no axis or encoder lookup, so it has no early
        /// return.
        /// </summary>
        public static object EncoderOffsetComplexFunctionForExport(IDictionary<string, object> variables)
        {
            const string DefaultOffset_PropertyName = "Value";
            const int minValue = -16777215;
            const int maxValue = 16777215;

            bool isSetOldValue = false;
            int newMachineOffset = 0;
            if (GetValue<int>(DefaultOffset_PropertyName, variables, ref newMachineOffset))
            {
                isSetOldValue = true;
            }

            int defaultOffset = 0;

            // With no stored value, the checked offset is 0, which lies inside
            // -16777215..16777215. A missing Value therefore always validates as true here.
            if (!isSetOldValue)
                newMachineOffset = defaultOffset;

            variables["Minimum"] = minValue;
            variables["Maximum"] = maxValue;
            variables["DefaultValue"] = defaultOffset;

            // Inclusive check: 16777215 passes and 16777216 fails with the localized out-of-range
            // text.
            if (newMachineOffset >= minValue && newMachineOffset <= maxValue)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, newMachineOffset.ToString(), minValue.ToString(), maxValue.ToString());
            }


            return "";
        }

        #endregion F01_ENCODER



        #region common functions for safety functions

        /// <summary>
        /// Prepares the dictionary for SafetyFunctionCommonPositionComplexFunction. The wrapper's
        /// and the position denormalizer's variable methods receive the same dictionary first. Then
        /// the MyAxis unit key and the IDP_ExtendedMesslaenge key are added with null values; the
        /// unit key is the one the routine later reads for Unit.
        /// </summary>
        public static void SafetyFunctionCommonPositionComplexFunctionVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizePositionValueVariables(variables);

            variables["MyAxis.IDP_Position_Unit"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Shared position routine. It asks the wrapper for the range of function i_fkt, handles a
        /// disconnected axis, converts the range default into display units and checks the stored
        /// value against the range. useZeroForMinimum replaces the lower bound with 0 both in the
        /// published Minimum and in the check.
        /// </summary>
        public static object SafetyFunctionCommonPositionComplexFunction(IDictionary<string, object> variables, int i_fkt, bool useZeroForMinimum = false)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Position_Unit_PropertyName = "MyAxis.IDP_Position_Unit";

            // When Value is missing, value stays 0.0, and that 0.0 is what the wrapper receives.
            // isSetOldValue later lets the converted default replace it before the check.
            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // range is filled through ref; its min, max and def drive everything that follows.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            // A non-empty Error entry after the wrapper call switches to the fallback. The field
            // is disabled, the check is marked false with a localized message, and the method
            // returns before any conversion. Error is then reset to an empty string, so the same
            // dictionary no longer carries that error on a later run unless it is set again.
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !String.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;

            // The override is applied after the wrapper call but before Minimum is written, so the
            // published Minimum and the check below both use 0. For example, a range of -10..50
            // becomes 0..50, and a stored -5 then fails.
            if (useZeroForMinimum)
                range.min = 0;

            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            // Input is set to the range default right before DenormalizePositionValue, which
            // receives only the dictionary. The double it returns becomes DefaultValue, not
            // range.def itself.
            variables["Input"] = range.def;

            object denormalizedValue = DenormalizePositionValue(variables);

            // A null or non-double result ends the method here. By then Enable, Minimum, Maximum
            // and Input are already written, but DefaultValue, Unit and the validation keys keep
            // whatever they held before.
            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            // Unit falls back to IDS_rev only when the lookup fails; any value the lookup yields
            // is used as it is.
            if (!GetValue<string>(MyAxis_Position_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                variables["Unit"] = "IDS_rev";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            // Without a stored value, the converted default is the value checked, so an untouched
            // parameter is judged by its own default.
            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Inclusive check against the range, with the zero minimum if requested. With 0..50,
            // 50 passes and 50.5 fails with the localized text built from value, min and max.
            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// DCS twin of the position key setup. It uses the DCS wrapper and denormalizer variable
        /// methods and adds the unit and IDP_ExtendedMesslaenge keys under the
        /// LogicalParent.Children[IDCH_Axis_1] path instead of MyAxis.
        /// </summary>
        public static void SafetyFunctionCommonPositionComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizePositionValueDCSVariables(variables);

            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Position_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same steps as SafetyFunctionCommonPositionComplexFunction, but the unit is read from the
        /// sibling axis child and the DCS denormalizer converts the default.
        /// </summary>
        public static object SafetyFunctionCommonPositionComplexFunctionDCS(IDictionary<string, object> variables, int i_fkt, bool useZeroForMinimum = false)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Position_Unit_PropertyName = "LogicalParent.Children[IDCH_Axis_1].IDP_Position_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // The two trailing arguments are 1 and true. In the acceleration-difference routines,
            // the slot after i_fkt_output carries the normalized maximum acceleration instead, and
            // only the DCS routines pass true.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, 1, true);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            // Same disconnected-axis fallback as the plain routine, including the reset of Error
            // before returning.
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !String.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;

            // The zero-minimum override again sits before Minimum is published, so the published
            // limit and the check agree.
            if (useZeroForMinimum)
                range.min = 0;

            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            // DCS conversion of the range default that was just placed in Input.
            object denormalizedValue = DenormalizePositionValueDCS(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            // Unit lookup on the sibling axis path; IDS_rev is used only when it fails.
            if (!GetValue<string>(MyAxis_Position_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                variables["Unit"] = "IDS_rev";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Inclusive range check on the stored value, or on the converted default when none was
            // stored.
            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// Key setup for the 32000 position routine. It is identical to the plain position setup,
        /// so both routines find the same keys.
        /// </summary>
        public static void SafetyFunctionCommonPosition32000ComplexFunctionVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizePositionValueVariables(variables);

            variables["MyAxis.IDP_Position_Unit"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Position routine with an extra limit: besides the range check, the value is converted
        /// back to its normalized integer form and rejected if that exceeds 32000. It has no
        /// zero-minimum option, so range.min is published exactly as the wrapper returned it.
        /// </summary>
        public static object SafetyFunctionCommonPosition32000ComplexFunction(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Position_Unit_PropertyName = "MyAxis.IDP_Position_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !String.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;

            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            object denormalizedValue = DenormalizePositionValue(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Position_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                variables["Unit"] = "IDS_rev";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Input is overwritten with the value being checked, whether stored or default, so
            // NormalizePositionValue converts that value. After this, Input no longer holds
            // range.def.
            variables["Input"] = value;
            object normalizedValue = NormalizePositionValue(variables);

            // A missing or non-int normalized result ends the method before any validation key is
            // written, so ValueValidation and ValidationResult keep their earlier values.
            if (normalizedValue == null || !(normalizedValue is int))
                return "";
            // The 32000 limit is tested first and takes precedence over the range check. A value
            // inside range.min..range.max that normalizes to 32001 is still marked invalid, and
            // its message cites the range bounds. Only a result strictly above 32000 fails here,
            // so exactly 32000 goes on to the range check.
            if ((int)normalizedValue > 32000)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }
            else if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// DCS key setup for the 32000 routine; it matches the DCS position setup.
        /// </summary>
        public static void SafetyFunctionCommonPosition32000ComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizePositionValueDCSVariables(variables);

            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Position_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// DCS twin of the 32000 routine. It reads the unit from the sibling axis child and uses
        /// NormalizePositionValueDCS for the 32000 test.
        /// </summary>
        public static object SafetyFunctionCommonPosition32000ComplexFunctionDCS(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Position_Unit_PropertyName = "LogicalParent.Children[IDCH_Axis_1].IDP_Position_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // Same trailing arguments 1 and true as the other DCS position call.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, 1, true);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !String.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;

            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            object denormalizedValue = DenormalizePositionValueDCS(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Position_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                variables["Unit"] = "IDS_rev";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Input is overwritten with the checked value so the DCS normalizer converts it, not
            // the range default.
            variables["Input"] = value;
            object normalizedValue = NormalizePositionValueDCS(variables);

            if (normalizedValue == null || !(normalizedValue is int))
                return "";
            // As in the plain variant, a normalized result above 32000 fails even when the value
            // lies inside the range.
            if ((int)normalizedValue > 32000)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }
            else if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }


        /// <summary>
        /// Key setup for the speed routine. It uses the speed denormalizer's variable method and
        /// registers IDP_Speed_Unit instead of the position unit key.
        /// </summary>
        public static void SafetyFunctionCommonSpeedComplexFunctionVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizeSpeedValueVariables(variables);

            variables["MyAxis.IDP_Speed_Unit"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Shared speed routine. It follows the position flow with the speed converter, and the
        /// unit falls back to IDS_rpm when the axis speed unit cannot be read.
        /// </summary>
        public static object SafetyFunctionCommonSpeedComplexFunction(IDictionary<string, object> variables, int i_fkt, bool useZeroForMinimum = false)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Speed_Unit_PropertyName = "MyAxis.IDP_Speed_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // The wrapper receives 0.0 as value when no stored Value was found.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            // Here the zero-minimum override comes before Enable is set. The order has no effect,
            // since the override changes only range.min and Enable is a separate key. What matters
            // is that it still precedes the Minimum write.
            if (useZeroForMinimum)
                range.min = 0;

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            // Converts the range default placed in Input with the speed denormalizer.
            object denormalizedValue = DenormalizeSpeedValue(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Speed_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                // IDS_rpm is used only when the speed unit lookup fails.
                variables["Unit"] = "IDS_rpm";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Inclusive range check; the result and message keys are always set as a pair.
            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// DCS key setup for the speed routine, registering the speed unit under the sibling axis
        /// path.
        /// </summary>
        public static void SafetyFunctionCommonSpeedComplexFunctionDCSVariables(IDictionary<String, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizeSpeedValueDCSVariables(variables);

            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Speed_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// DCS twin of the speed routine, with DCS wrapper arguments, the DCS speed denormalizer
        /// and the sibling axis speed unit.
        /// </summary>
        public static object SafetyFunctionCommonSpeedComplexFunctionDCS(IDictionary<string, object> variables, int i_fkt, bool useZeroForMinimum = false)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Speed_Unit_PropertyName = "LogicalParent.Children[IDCH_Axis_1].IDP_Speed_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // Trailing arguments 1 and true, as in every DCS position and speed call.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, 1, true);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {

                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            // The zero-minimum override precedes the Minimum write, so the published limit and the
            // check both use 0.
            if (useZeroForMinimum)
                range.min = 0;

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            object denormalizedValue = DenormalizeSpeedValueDCS(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Speed_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                // IDS_rpm fallback when the sibling axis speed unit is not available.
                variables["Unit"] = "IDS_rpm";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// Key setup for the acceleration routine. It registers the acceleration unit key, while
        /// the conversion keys come from the speed denormalizer's variable method, matching the
        /// speed converter that routine calls.
        /// </summary>
        public static void SafetyFunctionCommonAccelerationComplexFunctionVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizeSpeedValueVariables(variables);

            variables["MyAxis.IDP_Acceleration_Unit"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Shared acceleration routine: the position flow with the speed converter, IDS_rpm_s as
        /// fallback unit, and no zero-minimum option.
        /// </summary>
        public static object SafetyFunctionCommonAccelerationComplexFunction(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Acceleration_Unit_PropertyName = "MyAxis.IDP_Acceleration_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }
            
            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            // The range default is converted with the speed denormalizer; its result becomes
            // DefaultValue.
            object denormalizedValue = DenormalizeSpeedValue(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Acceleration_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                // IDS_rpm_s is used only when the acceleration unit lookup fails.
                variables["Unit"] = "IDS_rpm_s";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Inclusive check of the stored value, or of the converted default, against the
            // wrapper's range.
            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// DCS key setup for acceleration, registering the unit and IDP_ExtendedMesslaenge under
        /// the sibling axis path.
        /// </summary>
        public static void SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizeSpeedValueDCSVariables(variables);

            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Acceleration_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// DCS twin of the acceleration routine, with the DCS wrapper call, the DCS speed
        /// denormalizer and the sibling axis acceleration unit.
        /// </summary>
        public static object SafetyFunctionCommonAccelerationComplexFunctionDCS(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Acceleration_Unit_PropertyName = "LogicalParent.Children[IDCH_Axis_1].IDP_Acceleration_Unit";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // Trailing arguments 1 and true, as in the other DCS routines.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, 1, true);

            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;

            object denormalizedValue = DenormalizeSpeedValueDCS(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            string myAxisPositionUnit = null;
            if (!GetValue<string>(MyAxis_Acceleration_Unit_PropertyName, variables, ref myAxisPositionUnit))
            {
                // IDS_rpm_s fallback when the sibling axis acceleration unit cannot be read.
                variables["Unit"] = "IDS_rpm_s";
            }
            else
            {
                variables["Unit"] = myAxisPositionUnit;
            }

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }


        /// <summary>
        /// Key setup for the acceleration-difference routine. IDP_Max_Acceleration is added without
        /// an axis prefix, matching the plain name the routine reads.
        /// </summary>
        public static void SafetyFunctionCommonAccelerationDiffComplexFunctionVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            DenormalizeSpeedValueVariables(variables);

            variables["IDP_Max_Acceleration"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Acceleration-difference routine. The axis maximum acceleration is normalized first and
        /// handed to the wrapper, so the returned range depends on it. The unit is always ms.
        /// </summary>
        public static object SafetyFunctionCommonAccelerationDiffComplexFunction(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Max_Acceleration_PropertyName = "IDP_Max_Acceleration";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            double max_acceleration = 0.0;
            // Without IDP_Max_Acceleration, the method returns before the wrapper call and writes
            // no keys.
            if (!GetValue<double>(MyAxis_Max_Acceleration_PropertyName, variables, ref max_acceleration))
                return "";

            // Input carries the maximum acceleration into NormalizeSpeedValue; it is overwritten
            // with range.def after the wrapper call.
            variables["Input"] = max_acceleration;
            object normalizedValue = NormalizeSpeedValue(variables);
            // A null or non-int normalized maximum also ends the method before anything is
            // written.
            if (normalizedValue == null || !(normalizedValue is int))
                return "";

            // Narrowing to short keeps the low 16 bits, so a normalized 40000 would reach the
            // wrapper as -25536.
            short normalizedMaxAcceleration = (short)((int)normalizedValue);


            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // The normalized maximum fills the argument slot that the DCS position, speed and
            // acceleration calls fill with 1.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, normalizedMaxAcceleration);
            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;
            // NormalizedMaxAcceleration is stored as an int next to Input before the denormalize
            // call. It holds the same number the wrapper received, after the short narrowing.
            variables["NormalizedMaxAcceleration"] = (int)normalizedMaxAcceleration;

            object denormalizedValue = DenormalizeSpeedValue(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            // Unit is fixed to ms; no axis unit key is consulted.
            variables["Unit"] = "ms";

            // Without a stored value, the converted default is the value checked.
            if (!isSetOldValue)
                value = (double)denormalizedValue;

            // Inclusive range check against the range computed from the normalized maximum.
            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        /// <summary>
        /// DCS key setup for the acceleration-difference routine. IDP_Max_Acceleration stays
        /// unprefixed, while IDP_ExtendedMesslaenge uses the sibling axis path.
        /// </summary>
        public static void SafetyFunctionCommonAccelerationDiffComplexFunctionDCSVariables(IDictionary<string, object> variables)
        {
            // für diese Funktion muss zwingend RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables aufgerufen werden.

            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            DenormalizeSpeedValueDCSVariables(variables);

            variables["IDP_Max_Acceleration"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// DCS twin of the acceleration-difference routine, using NormalizeSpeedValueDCS for the
        /// maximum and DenormalizeSpeedValueDCS for the default.
        /// </summary>
        public static object SafetyFunctionCommonAccelerationDiffComplexFunctionDCS(IDictionary<string, object> variables, int i_fkt)
        {
            const string Value_PropertyName = "Value";
            const string Error_PropertyName = "Error";
            const string MyAxis_Max_Acceleration_PropertyName = "IDP_Max_Acceleration";

            double value = 0.0;
            bool isSetOldValue = false;
            if (GetValue<double>(Value_PropertyName, variables, ref value))
            {
                isSetOldValue = true;
            }

            double max_acceleration = 0.0;
            // Missing maximum acceleration ends the method before any key is written.
            if (!GetValue<double>(MyAxis_Max_Acceleration_PropertyName, variables, ref max_acceleration))
                return "";

            variables["Input"] = max_acceleration;
            object normalizedValue = NormalizeSpeedValueDCS(variables);
            if (normalizedValue == null || !(normalizedValue is int))
                return "";

            // Same 16-bit narrowing as the plain variant; 40000 would become -25536.
            short normalizedMaxAcceleration = (short)((int)normalizedValue);


            Config.Range_typ range = new Config.Range_typ();
            int i_fkt_output = 0;
            // The normalized maximum plus true, the DCS form of the plain call above.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref i_fkt_output, normalizedMaxAcceleration, true);
            //damit eine undefinierte Anzeige vermieden wird, wenn die Achse nicht connected ist, liefert die Funktion für Position in rev die Werte 0 ... 1
            string error = null;
            if (GetValue<string>(Error_PropertyName, variables, ref error) && !string.IsNullOrEmpty(error))
            {
                variables["Minimum"] = 0d;
                variables["Maximum"] = 1d;
                variables["DefaultValue"] = 0d;
                variables["Unit"] = "";

                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                variables["Error"] = "";
                return "";
            }

            variables["Enable"] = true;
            variables["Minimum"] = range.min;
            variables["Maximum"] = range.max;
            variables["Input"] = range.def;
            // Stored as an int so the following DCS denormalize call sees the same maximum the
            // wrapper used.
            variables["NormalizedMaxAcceleration"] = (int)normalizedMaxAcceleration;

            object denormalizedValue = DenormalizeSpeedValueDCS(variables);

            if (denormalizedValue == null || !(denormalizedValue is double))
                return "";

            variables["DefaultValue"] = (double)denormalizedValue;

            // Unit is fixed to ms, as in the plain variant.
            variables["Unit"] = "ms";

            if (!isSetOldValue)
                value = (double)denormalizedValue;

            if (value >= range.min && value <= range.max)
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
            }

            return "";
        }

        #endregion common functions for safety functions



        #region position safety functions

        /// <summary>
        /// Delegates to the plain position key setup, so SLI_StepMeasure finds the keys it reads.
        /// </summary>
        public static void SLI_StepMeasureVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Runs the shared position routine with function code 101 and the wrapper's own minimum.
        /// The code reaches the wrapper unchanged as i_fkt.
        /// </summary>
        public static object SLI_StepMeasure(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 101);
        }

        /// <summary>
        /// DCS key setup for the same function.
        /// </summary>
        public static void SLI_StepMeasureDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS position routine with function code 101.
        /// </summary>
        public static object SLI_StepMeasureDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, 101);
        }

        /// <summary>
        /// Plain position key setup for SLI_Limit.
        /// </summary>
        public static void SLI_LimitVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Shared position routine with function code 102 and no zero-minimum override.
        /// </summary>
        public static object SLI_Limit(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 102);
        }

        /// <summary>
        /// DCS key setup for the limit function.
        /// </summary>
        public static void SLI_LimitDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS position routine with function code 102.
        /// </summary>
        public static object SLI_LimitDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, 102);
        }

        #endregion position safety functions



        #region speed safety functions

        /// <summary>
        /// Speed key setup for DEM_LimitSpeed.
        /// </summary>
        public static void DEM_LimitSpeedVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Shared speed routine with function code 71. Negative minimums from the wrapper are kept,
        /// since useZeroForMinimum stays false.
        /// </summary>
        public static object DEM_LimitSpeed(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonSpeedComplexFunction(variables, 71);
        }

        #endregion speed safety functions



        #region position 32000 safety functions

        /// <summary>
        /// Uses the plain position key setup.
        /// </summary>
        public static void PSC_Maxposval_EOSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Runs the plain position routine with function code 23, so only the inclusive range check
        /// applies; the normalized 32000 test of SafetyFunctionCommonPosition32000ComplexFunction
        /// does not run.
        /// </summary>
        public static object PSC_Maxposval_EOS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 23);
        }

        #endregion position 32000 safety functions



        #region period safety functions

        /// <summary>
        /// Key setup that calls only the wrapper's variable method and adds the MyAxis
        /// IDP_ExtendedMesslaenge key. No denormalizer keys and no unit key are registered.
        /// </summary>
        public static void PDM_OffPeriodVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);

            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        #endregion period safety functions


    }
}
