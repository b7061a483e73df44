/*
 * Range and validation entries for several safety functions, all working on one shared
 * string-keyed dictionary. Most functions come in pairs: a method ending in Variables puts null
 * entries under the names its partner will read, and the partner then computes and writes Minimum,
 * Maximum, DefaultValue, Unit, Enable, ValueValidation and ValidationResult into the same
 * dictionary. The off-period entries call the native range checker directly, with the numeric id
 * 111, and handle its Error entry themselves. Most other entries pass their own numeric id to
 * shared Speed, Position, Position32000, Acceleration or AccelerationDiff helpers. Each DCS
 * variant differs from its plain form by a DCS-specific helper or flag.
 */
using System;
using System.Collections.Generic;
using static SMXDeviceInterface_Conf.Config;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        /// <summary>
        /// Fills range, default and validation entries for the off period from the native checker's
        /// result. The optional Value entry decides what gets validated: the given value if
        /// present, otherwise the computed default. Both the error path and the normal path return
        /// an empty string, so callers must read the outcome from the dictionary, not from the
        /// return value.
        /// </summary>
        public static object PDM_OffPeriod(IDictionary<string, object> variables)
        {
            // Parameterübergabe per Reference..
            Double value = 0.0;
            // True only when a Value entry could be read. When it is false, the check further down
            // validates the default in place of a value entry.
            bool secondCallValueWasSet = false;

            // wurde der Wert beim zweiten Aufruf übergeben?
            if (GetValue("Value", variables, ref value))
                secondCallValueWasSet = true;

            // Ausgabeparameter
            Range_typ range_Typ = new Range_typ();
            // Passed by reference to the native call, but its returned value is not read anywhere
            // in this method.
            int index = 0;

            // Mapping der Parameter und Aufruf der C-DLL-Funktion..
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 111, value, ref range_Typ, ref index, 1, false);

            // A non-empty Error entry, as it stands after the native call, selects the disabled
            // branch. A missing or empty entry selects the normal branch.
            string errorConditionString = null;
            // Prüfe auf Fehlercodes
            if (GetValue("Error", variables, ref errorConditionString) && !string.IsNullOrEmpty(errorConditionString))
            {
                // Minimum und Maximum anpassen
                variables["Minimum"] = 0.0;
                variables["Maximum"] = 1.0;
                variables["DefaultValue"] = 0.0;
                variables["Unit"] = "";
                // In the error branch the entry is disabled and marked invalid with the
                // axis-not-connected text. The range 0 to 1 and the default of 0 are fixed
                // placeholders, not checker results.
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                // Error is reset to empty once it has been handled. A later call therefore takes
                // the normal branch unless the Error entry is set to a non-empty value again.
                variables["Error"] = "";
                // Returns an empty string here as well, so the error case cannot be told apart by
                // the return value.
                return "";
            }
            else
            {
                // Variablen setzen
                variables["Enable"] = true;
                // Minimum and maximum are stored exactly as the checker returned them, without the
                // factor of 100 that the default gets.
                variables["Minimum"] = range_Typ.min;
                variables["Maximum"] = range_Typ.max;
                // The checker's default is multiplied by 100 before it is stored. For example, def
                // = 3 gives DefaultValue = 300.0, and with no Value entry that 300.0 is what the
                // range check below tests against min and max.
                Double defaultValue = range_Typ.def * 100.0;
                variables["DefaultValue"] = defaultValue;
                // Fixed unit string for this entry, whatever the native result is.
                variables["Unit"] = "ms";

                // Falls kein Wert übergeben wurde, wird der Defaultwert geprüft.
                if (!secondCallValueWasSet)
                    value = defaultValue;

                // Check-Range..
                if (value >= range_Typ.min && value <= range_Typ.max)
                {
                    // Bounds are inclusive. With min = 0 and max = 1000, the values 0 and 1000
                    // both pass and 1000.5 fails.
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    // The out-of-range message gets the value and both bounds as text from
                    // ToString(), so their number format follows the current culture.
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables,
                                value.ToString(),
                                range_Typ.min.ToString(),
                                range_Typ.max.ToString());
                }
                return "";
            }
        }

        /// <summary>
        /// Declares the inputs for the DCS off period: the wrapper's DCS variable set plus one
        /// extra key from the first axis child. Following the null-means-supplied convention used
        /// in this class, these entries are then supplied by the framework.
        /// </summary>
        public static void PDM_OffPeriodDCSVariables(IDictionary<string, object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            // Extra key besides the wrapper's DCS variables. PDM_OffPeriodDCS does not read it
            // directly, so it is available to the native call, which receives the whole
            // dictionary.
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }
        /// <summary>
        /// Same flow as PDM_OffPeriod: Value or default, Error handling, default times 100, unit ms
        /// and an inclusive range check. The only difference is that it passes true as the last
        /// argument of the native call.
        /// </summary>
        public static object PDM_OffPeriodDCS(IDictionary<string, object> variables)
        {
            // Parameterübergabe per Reference..
            Double value = 0.0;
            bool secondCallValueWasSet = false;

            // wurde der Wert beim zweiten Aufruf übergeben?
            if (GetValue("Value", variables, ref value))
                secondCallValueWasSet = true;

            // Ausgabeparameter
            Range_typ range_Typ = new Range_typ();
            // Passed by reference only to satisfy the native call's signature; the result is not
            // used afterwards.
            int index = 0;

            // Mapping der Parameter und Aufruf der C-DLL-Funktion..
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 111, value, ref range_Typ, ref index, 1, true);

            // Same Error rule as the plain variant: only a non-empty string switches to the
            // disabled branch.
            string errorConditionString = null;
            // Prüfe auf Fehlercodes
            if (GetValue("Error", variables, ref errorConditionString) && !string.IsNullOrEmpty(errorConditionString))
            {
                // Minimum und Maximum anpassen
                variables["Minimum"] = 0.0;
                variables["Maximum"] = 1.0;
                variables["DefaultValue"] = 0.0;
                variables["Unit"] = "";
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Axis is not connected.");
                variables["Enable"] = false;
                // Resets the Error entry, exactly as in the plain variant.
                variables["Error"] = "";
                return "";
            }
            else
            {
                // Variablen setzen
                variables["Enable"] = true;
                variables["Minimum"] = range_Typ.min;
                variables["Maximum"] = range_Typ.max;
                // Uses the same scaling as the plain variant: the checker default times 100.
                Double defaultValue = range_Typ.def * 100.0;
                variables["DefaultValue"] = defaultValue;
                variables["Unit"] = "ms";

                // Falls kein Wert übergeben wurde, wird der Defaultwert geprüft.
                if (!secondCallValueWasSet)
                    value = defaultValue;

                // Check-Range..
                if (value >= range_Typ.min && value <= range_Typ.max)
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables,
                                value.ToString(),
                                range_Typ.min.ToString(),
                                range_Typ.max.ToString());
                }
                return "";
            }
        }
        /// <summary>
        /// Declares the three entries the adaptation function works with: Value and Unit as inputs,
        /// and Description as the output it fills in.
        /// </summary>
        public static void PDM_OffPeriodAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;
        }

        /// <summary>
        /// Rounds a proposed off period down to a whole multiple of 100 and records a localized
        /// note about the change in Description. Returns the adapted number as a boxed double, or
        /// null when there is nothing to adapt.
        /// </summary>
        public static object PDM_OffPeriodAdaptationFunction(IDictionary<string, object> variables)
        {
            // holt variablen.. Variablen werden nur per Reference geholt..
            Double value = 0.0;

            // Without a readable Value entry the method returns null and writes nothing,
            // Description included.
            if (!GetValue("Value", variables, ref value))
                return null;

            // Unit stays an empty string if no Unit entry can be read. It is only used in the
            // description text.
            string unit = "";
            GetValue("Unit", variables, ref unit);

            // Adaptieren auf 100ms Stellen..
            // (x/100) vor der Multiplikation in Byte casten (abschneiden) ohne runden..
            Double newvalue = (Byte)(value / 100.0) * 100.0;

            // Beschreibung einfügen.
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, value, newvalue, unit);
            // The returned number is the adapted value. Description has already been written at
            // this point, so both outputs are present together.
            return (Object)newvalue;
        }

        /// <summary>
        /// Uses the common speed inputs, plus the two entries that the extra check in
        /// DMC_Speed_Limit reads.
        /// </summary>
        public static void DMC_Speed_LimitVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);
            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
        }

        /// <summary>
        /// Runs the shared speed check with id 82 first, then the additional check against
        /// IDP_DEM_Limit_Speed.
        /// </summary>
        public static object DMC_Speed_Limit(IDictionary<string, object> variables)
        {
            var result = SafetyFunctionCommonSpeedComplexFunction(variables, 82, false);

            // Runs after the shared helper, so it sees the dictionary exactly as the helper left
            // it. Anything it returns is ignored.
            CheckSpeedWith_DEM_Limit_Speed(variables);

            // Returns the shared helper's result, not anything from the additional check.
            return result;
        }

        /// <summary>
        /// DCS counterpart of DMC_Speed_LimitVariables: the same two extra entries on top of the
        /// DCS speed inputs.
        /// </summary>
        public static void DMC_Speed_LimitDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionDCSVariables(variables);
            variables["IDP_DEM_Limit_Speed"] = null;
            variables["IDP_DEM_Limit_Speed.Unit"] = null;
        }

        /// <summary>
        /// Same two-step order as DMC_Speed_Limit, but using the DCS speed helper with id 82.
        /// </summary>
        public static object DMC_Speed_LimitDCS(IDictionary<string, object> variables)
        {
            var result = SafetyFunctionCommonSpeedComplexFunctionDCS(variables, 82, false);

            CheckSpeedWith_DEM_Limit_Speed(variables);

            return result;
        }

        /// <summary>
        /// Declares the inputs of the shared position helper without adding any entries of its own.
        /// </summary>
        public static void PRF_POSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Thin forward to the shared position helper with id 83 and false, with no extra checks.
        /// </summary>
        public static object PRF_POS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 83, false);
        }

        /// <summary>
        /// Declares the inputs of the shared speed helper without adding any entries.
        /// </summary>
        public static void PRF_SpeedVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonSpeedComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Thin forward to the shared speed helper with id 84 and false.
        /// </summary>
        public static object PRF_Speed(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonSpeedComplexFunction(variables, 84, false);
        }


        /// <summary>
        /// Uses the Position32000 input set, not the plain position set.
        /// </summary>
        public static void DMC_Pos_LimitVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPosition32000ComplexFunctionVariables(variables);
        }
        /// <summary>
        /// The Position32000 helper takes only the dictionary and id 81, without the boolean that
        /// the plain position helper receives.
        /// </summary>
        public static object DMC_Pos_Limit(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPosition32000ComplexFunction(variables, 81);
        }

        /// <summary>
        /// DCS input set of the Position32000 helper.
        /// </summary>
        public static void DMC_Pos_LimitDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPosition32000ComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS form of DMC_Pos_Limit with the same id, 81.
        /// </summary>
        public static object DMC_Pos_LimitDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPosition32000ComplexFunctionDCS(variables, 81);
        }


        /// <summary>
        /// Same inputs as every other plain position entry.
        /// </summary>
        public static void ELC_PosMinVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Shared position helper with id 41. This entry differs from OLC_Pos and PRF_POS only in
        /// the id it passes.
        /// </summary>
        public static object ELC_PosMin(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 41, false);
        }

        /// <summary>
        /// DCS position input set, used as it stands.
        /// </summary>
        public static void ELC_PosMinDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS position helper with id 41.
        /// </summary>
        public static object ELC_PosMinDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, 41, false);
        }

        /// <summary>
        /// Adds the lower limit X1 to the position inputs, because ELC_PosMax compares its value
        /// against it.
        /// </summary>
        public static void ELC_PosMaxVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
            // Needed by the comparison in ELC_PosMax. If this entry cannot be read there, the
            // method returns null.
            variables["IDP_Lower_Limit_position_X1"] = null;
        }
        /// <summary>
        /// Runs the shared position check with id 42. If that check passes, it also requires the
        /// value to be at least IDP_Lower_Limit_position_X1. It returns null when a needed entry is
        /// missing and an empty string otherwise, whatever the outcome.
        /// </summary>
        public static object ELC_PosMax(IDictionary<string, object> variables)
        {
            // The helper's return value is discarded. Only what it writes into the dictionary,
            // ValueValidation and DefaultValue in particular, is used below.
            SafetyFunctionCommonPositionComplexFunction(variables, 42, false);

            // Read back from the helper's output. If the entry is missing, the method stops with
            // null before any limit comparison.
            bool validationResult = false;
            // prüfen ob Rangecheck des klassischen Rangechecker o.k. ist.. 
            if (!GetValue("ValueValidation", variables, ref validationResult))
                return null;

            // nur prüfen, wenn alle normalen Bereiche o.k. sind..
            if (validationResult)
            {
                // Read only when the basic check passed, so a missing lower limit does not matter
                // when the value is already invalid.
                Double IDP_Lower_Limit_position_X1 = 0.0;
                // IDP_Lower_Limit_position_X1 holen..
                if (!GetValue("IDP_Lower_Limit_position_X1", variables, ref IDP_Lower_Limit_position_X1))
                    return null;

                // Zweiter Aufruf, kein Wert da, defaultwert von oben nehmen..
                Double value = 0.0;
                // True only when a Value entry could be read. Otherwise the DefaultValue entry is
                // used for the comparison.
                bool secondCallValueWasSet = false;

                // wurde der Wert beim zweiten Aufruf übergeben?
                if (GetValue("Value", variables, ref value))
                    secondCallValueWasSet = true;

                // Falls kein value übergeben wurde, wird der aktuelle Defaultwert für die Prüfung benutzt
                if (!secondCallValueWasSet
                    && !GetValue("DefaultValue", variables, ref value))
                    return null;

                // IDP_Maximale_Endlage_position_X2 muss immer größer oder gleich IDP_Lower_Limit_position_X1 sein..
                if (value < IDP_Lower_Limit_position_X1)
                {
                    // Fails only when the value is strictly below X1. With X1 = 100, a value of 80
                    // fails and a value of exactly 100 passes. This overwrites the helper's
                    // positive result with the lower-limit message.
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedUpperlimitPositionX2(variables, value.ToString(), IDP_Lower_Limit_position_X1.ToString());
                }
            }

            // An empty string is returned whether the extra check passed, failed or was skipped.
            // The outcome is only in ValueValidation and ValidationResult.
            return "";
        }

        /// <summary>
        /// DCS counterpart: the DCS position inputs plus the lower limit X1.
        /// </summary>
        public static void ELC_PosMaxDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
            variables["IDP_Lower_Limit_position_X1"] = null;
        }
        /// <summary>
        /// Same flow as ELC_PosMax, with the DCS position helper and id 42. It returns null when
        /// ValueValidation, the lower limit or both Value and DefaultValue are missing.
        /// </summary>
        public static object ELC_PosMaxDCS(IDictionary<string, object> variables)
        {
            // The result is discarded here as well; only the dictionary entries written by the
            // helper are read back.
            SafetyFunctionCommonPositionComplexFunctionDCS(variables, 42, false);

            bool validationResult = false;
            // prüfen ob Rangecheck des klassischen Rangechecker o.k. ist.. 
            if (!GetValue("ValueValidation", variables, ref validationResult))
                return null;

            // nur prüfen, wenn alle normalen Bereiche o.k. sind..
            if (validationResult)
            {
                Double IDP_Lower_Limit_position_X1 = 0.0;
                // IDP_Lower_Limit_position_X1 holen..
                if (!GetValue("IDP_Lower_Limit_position_X1", variables, ref IDP_Lower_Limit_position_X1))
                    return null;

                // Zweiter Aufruf, kein Wert da, defaultwert von oben nehmen..
                Double value = 0.0;
                bool secondCallValueWasSet = false;

                // wurde der Wert beim zweiten Aufruf übergeben?
                if (GetValue("Value", variables, ref value))
                    secondCallValueWasSet = true;

                // Falls kein value übergeben wurde, wird der aktuelle Defaultwert für die Prüfung benutzt
                if (!secondCallValueWasSet
                    && !GetValue("DefaultValue", variables, ref value))
                    return null;

                // IDP_Maximale_Endlage_position_X2 muss immer größer oder gleich IDP_Lower_Limit_position_X1 sein..
                if (value < IDP_Lower_Limit_position_X1)
                {
                    // Same strict comparison as the plain variant: equal to X1 passes, below X1
                    // fails with the localized lower-limit message.
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedUpperlimitPositionX2(variables, value.ToString(), IDP_Lower_Limit_position_X1.ToString());
                }
            }

            return "";
        }

        /// <summary>
        /// Shared acceleration input set, with no entries of its own.
        /// </summary>
        public static void ELC_AccMaxVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionVariables(variables);
        }

        /// <summary>
        /// Shared acceleration helper with id 45. The acceleration helpers take no boolean
        /// argument.
        /// </summary>
        public static object ELC_AccMax(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunction(variables, 45);
        }

        /// <summary>
        /// DCS acceleration input set.
        /// </summary>
        public static void ELC_AccMaxDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS acceleration helper with id 45.
        /// </summary>
        public static object ELC_AccMaxDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunctionDCS(variables, 45);
        }

        /// <summary>
        /// Input set of the acceleration-difference helper, kept separate from the plain
        /// acceleration set.
        /// </summary>
        public static void ELC_AccDiffMaxVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationDiffComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Acceleration-difference helper with id 46.
        /// </summary>
        public static object ELC_AccDiffMax(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationDiffComplexFunction(variables, 46);
        }

        /// <summary>
        /// DCS input set of the acceleration-difference helper.
        /// </summary>
        public static void ELC_AccDiffMaxDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationDiffComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS acceleration-difference helper with id 46.
        /// </summary>
        public static object ELC_AccDiffMaxDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationDiffComplexFunctionDCS(variables, 46);
        }

        /// <summary>
        /// Same acceleration input set as ELC_AccMax.
        /// </summary>
        public static void OLC_AccMaxVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionVariables(variables);
        }

        /// <summary>
        /// Same helper as ELC_AccMax, with a different id: 54.
        /// </summary>
        public static object OLC_AccMax(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunction(variables, 54);
        }

        /// <summary>
        /// DCS acceleration input set, the same one ELC_AccMaxDCS uses.
        /// </summary>
        public static void OLC_AccMaxDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS acceleration helper with id 54.
        /// </summary>
        public static object OLC_AccMaxDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonAccelerationComplexFunctionDCS(variables, 54);
        }

        /// <summary>
        /// Plain position input set.
        /// </summary>
        public static void OLC_PosVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionVariables(variables);
        }
        /// <summary>
        /// Shared position helper with id 51 and false, the same call OLC_PosSmfX makes after
        /// copying its inputs.
        /// </summary>
        public static object OLC_Pos(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunction(variables, 51, false);
        }

        /// <summary>
        /// DCS position input set.
        /// </summary>
        public static void OLC_PosDCSVariables(IDictionary<string, object> variables)
        {
            SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
        }
        /// <summary>
        /// DCS position helper with id 51.
        /// </summary>
        public static object OLC_PosDCS(IDictionary<string, object> variables)
        {
            return SafetyFunctionCommonPositionComplexFunctionDCS(variables, 51, false);
        }

        /// <summary>
        /// Declares the connected axis's settings and the settings of its two encoders, read
        /// through the AxisXInput connector path, as inputs. OLC_PosSmfX reads every one of these
        /// keys with the dictionary indexer, so this list and that method's sources must stay in
        /// step.
        /// </summary>
        public static void OLC_PosSmfXVariables(IDictionary<string, object> variables)
        {
            // Parameter als null setzen, damit es vom SMF-Framework bereit gestellt wird.
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_ClassID"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_GeneralFlags"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_Modes"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_AxisCfgId"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_SectionLength"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_SpeedFilter"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_MaximalSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_Unit"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Encoder_Type"] = null;

            // Settings of the first encoder under the connected axis. The same fields follow for
            // the second encoder.
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ClassID"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_GeneralFlags"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Modes"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ExtModes"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusLength"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusIdx"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ResolvParam"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Offset"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FilterTime"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataLength"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataIdx"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskErr"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskDef"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FrameLength"] = null;

            // Second encoder with the same field list as the first. Adding a field to one encoder
            // without the other breaks the symmetry that OLC_PosSmfX copies.
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ClassID"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_GeneralFlags"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Modes"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ExtModes"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftSpeed"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusLength"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusIdx"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ResolvParam"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Offset"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Resolution"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FilterTime"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataLength"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataIdx"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskErr"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskDef"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FrameLength"] = null;
            // Remaining axis-level and first-encoder keys. FactorPos appears here a second time;
            // as a null entry it has the same effect as the first.
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_CycleTime"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Position_Unit"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_ExtendedMesslaenge"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_AUFL_MAX"] = null;
        }

        /// <summary>
        /// Copies each connector-path entry to the matching MyAxis key, then runs the same position
        /// check as OLC_Pos with id 51. The copies are made before the call, so any MyAxis entries
        /// the helper reads hold the connected axis's values. Reads use the dictionary indexer, so
        /// a missing source key throws instead of producing null.
        /// </summary>
        public static object OLC_PosSmfX(IDictionary<string, object> variables)
        {
            //umsetzen auf alte Variablen-Namensgebung

            variables["MyAxis.IDP_Cfg_ClassID"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_ClassID"];
            variables["MyAxis.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_GeneralFlags"];
            variables["MyAxis.IDP_Cfg_Modes"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_Modes"];
            variables["MyAxis.IDP_Cfg_AxisCfgId"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_AxisCfgId"];
            variables["MyAxis.IDP_Cfg_SectionLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_SectionLength"];
            variables["MyAxis.IDP_Cfg_SpeedFilter"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_SpeedFilter"];
            variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorSpeed"];
            variables["MyAxis.IDP_Cfg_MaximalSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_MaximalSpeed"];
            variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdPos"];
            variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdSpeed"];
            variables["MyAxis.IDP_Cfg_Unit"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_Unit"];
            variables["MyAxis.IDP_Encoder_Type"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Encoder_Type"];

            // First-encoder values go to MyAxis.MyEncoder1, field by field in the same order as
            // the declarations.
            variables["MyAxis.MyEncoder1.IDP_Cfg_ClassID"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ClassID"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_GeneralFlags"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_Modes"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Modes"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_ExtModes"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ExtModes"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_NormPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormPos"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormSpeed"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftPos"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftSpeed"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusLength"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusIdx"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusIdx"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_ResolvParam"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ResolvParam"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_Offset"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Offset"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Resolution"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_FilterTime"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FilterTime"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_DataLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataLength"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_DataIdx"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataIdx"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskErr"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskErr"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskDef"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskDef"];
            variables["MyAxis.MyEncoder1.IDP_Cfg_FrameLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FrameLength"];

            // Second-encoder values go to MyAxis.MyEncoder2. Every source key here must also be
            // declared in OLC_PosSmfXVariables.
            variables["MyAxis.MyEncoder2.IDP_Cfg_ClassID"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ClassID"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_GeneralFlags"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_Modes"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Modes"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_ExtModes"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ExtModes"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_NormPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormPos"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormSpeed"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftPos"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftSpeed"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusLength"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusIdx"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusIdx"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_ResolvParam"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ResolvParam"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_Offset"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Offset"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_Resolution"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Resolution"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_FilterTime"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FilterTime"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_DataLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataLength"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_DataIdx"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataIdx"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskErr"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskErr"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskDef"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskDef"];
            variables["MyAxis.MyEncoder2.IDP_Cfg_FrameLength"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FrameLength"];
            // Trailing keys, including a second copy of IDP_Cfg_FactorPos from the same source,
            // which leaves the already copied value unchanged.
            variables["MyAxis.IDP_CycleTime"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_CycleTime"];
            variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
            variables["MyAxis.IDP_Position_Unit"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Position_Unit"];
            variables["MyAxis.IDP_ExtendedMesslaenge"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_ExtendedMesslaenge"];
            variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = variables["Connectors[AxisXInput].Connection.LogicalParent.MyEncoder1.IDP_AUFL_MAX"];

            // Returns the helper's result directly. Unlike ELC_PosMax, no further check follows.
            return SafetyFunctionCommonPositionComplexFunction(variables, 51, false);
        }
    }
}
