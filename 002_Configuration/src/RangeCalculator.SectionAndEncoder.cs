/*
 * Computes the allowed range, default value and validation verdict for several axis and encoder
 * parameters, and for a few arithmetic helpers, by reading inputs from a shared string-keyed
 * dictionary and writing results back into it. Most checks come in pairs: a "...Variables" method
 * stores null under the keys the check needs, and the check reads those keys with GetValue. The
 * check then writes its answer under Minimum, Maximum, DefaultValue, ValueValidation,
 * ValidationResult and sometimes Unit. Each check has plain (MyAxis/MyEncoder1 keys), DCS
 * (LogicalParent.Children[...] keys) and MINAS forms that differ mainly in key paths and a few
 * rules. The cutoff-speed checks also place temporary keys in the dictionary before calling
 * RangeCheckerWrapper and remove them afterwards.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        /// <summary>
        /// Validates the cutoff threshold speed in "Value" with the range-checker DLL wrapper. The
        /// steps are: check that encoder 1 exists, put temporary threshold keys into the
        /// dictionary, call the wrapper, remove the temporary keys, then publish the wrapper's min
        /// and max with the rotatory default. The verdict depends on the wrapper's return code, the
        /// "value" it returns and the thresholds-visible flag. The method returns "" on every path,
        /// so results are passed back only through the dictionary.
        /// </summary>
        public static Object AxisCutoffThresholdSpeedComplexFunction(IDictionary<String, Object> variables)
        {
            //check the axis with the first encoder type, as if it does not exist, the error message must belong to the Encoder 1
            //Check this inside the function instead of using IDP_InvisibleUnlessEncConnected,
            //as the is_connected values of the Encoder change only when the user activates the Encoder Interface
            int classId = 0;
            // Only the success of this read matters; the class id itself is never used afterwards.
            if (!GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref classId))
            {
                // Without encoder 1 the range is a placeholder 0..1 with default 1, and validation
                // fails with a localized message instead of an out-of-range text.
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            double cutoffSpeed;
            cutoffSpeed = 100.0d;
            // The success of this read is not checked, so the method goes on with whatever
            // cutoffSpeed holds afterwards, starting from the preset 100.
            GetValue<double>("Value", variables, ref cutoffSpeed);

            // Only the temporary dictionary entry is clamped; cutoffSpeed itself goes to the
            // wrapper unclamped. Example: 40000 is stored as 32000, while 1234.7 is stored as 1234
            // because the int cast truncates.
            if (cutoffSpeed > 32000.0d)
            {
                variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = 32000;
            }
            else
            {
                variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = (int)cutoffSpeed;
            }
            // The position threshold companion entry is fixed at 10 for the duration of the
            // wrapper call.
            variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = 10;

            SMXDeviceInterface_Conf.Config.Range_typ rangeTyp;
            rangeTyp = new SMXDeviceInterface_Conf.Config.Range_typ();
            int value = 0;
            // rangeTyp and value are filled by reference. A return of 0 is treated below as a
            // failed range check. The last argument is false here and true in the DCS form.
            int resultOnSelectionChanged = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 8, cutoffSpeed, ref rangeTyp, ref value, 1, false);

            // The two temporary threshold entries are removed after the call, so they are not left
            // in the dictionary returned to the caller.
            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            }

            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            }
            // The published range comes straight from the wrapper's rangeTyp, not from the 32000
            // clamp used above.
            variables["Minimum"] = rangeTyp.min;
            variables["Maximum"] = rangeTyp.max;

            AxisCfg axisCfg = new AxisCfg();
            // The default is the rotatory movement type's default, whatever the axis is configured
            // as, and it is stored as a double.
            variables["DefaultValue"] = (double)axisCfg.GetDefaultAbschaltschwelle_Speed(AxisCfg.MVMTTYP.eRotatory);

            bool visibility = true;
            // Thresholds count as visible unless the dictionary says otherwise. While hidden,
            // every verdict below passes.
            GetValue<bool>("MyAxis.IDP_Thresholds_Visible", variables, ref visibility);
            // A zero return fails validation only while the thresholds are visible; when they are
            // hidden, the value is accepted with an empty message.
            if (resultOnSelectionChanged == 0)
            {
                if (visibility == true)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                }
                else
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }
            else
            {
                // Even when the wrapper succeeds, a returned value above 32000 is reported as out
                // of range, again only if the thresholds are visible.
                if (value > 32000)
                {
                    if (visibility == true)
                    {
                        variables["ValueValidation"] = false;
                        variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                    }
                    else
                    {
                        variables["ValueValidation"] = true;
                        variables["ValidationResult"] = "";
                    }
                }
                else
                {
                    // A successful wrapper call with a returned value of 32000 or less is accepted
                    // whatever the visibility.
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }

            return "";
        }

        /// <summary>
        /// Registers the inputs of the DCS cutoff-speed check: the wrapper's own DCS key list plus
        /// the extended-measurement key of axis 1. Both threshold keys of axis 1 are then dropped
        /// if present, so they are not left among the listed inputs.
        /// </summary>
        public static void AxisCutoffThresholdSpeedComplexFunctionDCSVariables(IDictionary<String, Object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;

            if (variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
            {
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
            }

            if (variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
            {
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
            }
        }

        /// <summary>
        /// DCS form of the cutoff-speed check. It reads the encoder class id and the temporary
        /// threshold keys through LogicalParent.Children paths and passes true as the wrapper's
        /// last argument. It reads no visibility flag, so a failed range check is always reported.
        /// </summary>
        public static Object AxisCutoffThresholdSpeedComplexFunctionDCS(IDictionary<String, Object> variables)
        {
            //check the axis with the first encoder type, as if it does not exist, the error message must belong to the Encoder 1
            //Check this inside the function instead of using IDP_InvisibleUnlessEncConnected,
            //as the is_connected values of the Encoder change only when the user activates the Encoder Interface
            int classId = 0;
            // Encoder 1 is looked up as a child of the logical parent rather than under MyAxis.
            if (!GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            double cutoffSpeed;
            cutoffSpeed = 100.0d;
            GetValue<double>("Value", variables, ref cutoffSpeed);

            if (cutoffSpeed > 32000.0d)
            {
                variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"] = 32000;
            }
            else
            {
                variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"] = (int)cutoffSpeed;
            }
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"] = 10;

            SMXDeviceInterface_Conf.Config.Range_typ rangeTyp;
            rangeTyp = new SMXDeviceInterface_Conf.Config.Range_typ();
            int value = 0;
            // The wrapper is called the same way as in the plain form except for the final true
            // argument.
            int resultOnSelectionChanged = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 8, cutoffSpeed, ref rangeTyp, ref value, 1, true);

            if (variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"))
            {
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos");
            }

            if (variables.ContainsKey("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"))
            {
                variables.Remove("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed");
            }
            variables["Minimum"] = rangeTyp.min;
            variables["Maximum"] = rangeTyp.max;

            AxisCfg axisCfg = new AxisCfg();
            variables["DefaultValue"] = (double)axisCfg.GetDefaultAbschaltschwelle_Speed(AxisCfg.MVMTTYP.eRotatory);

            // With no visibility flag, a zero return always sets ValueValidation to false with the
            // out-of-range message.
            if (resultOnSelectionChanged == 0)
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
            }
            else
            {
                // A successful call still fails when the returned value exceeds 32000; otherwise
                // the value passes.
                if (value > 32000)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                }
                else
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }

            return "";
        }

        /// <summary>
        /// Registers the MINAS cutoff-speed inputs. It uses the non-DCS wrapper key list, adds
        /// MyAxis.IDP_ExtendedMesslaenge, and removes both MyAxis threshold keys if present.
        /// </summary>
        public static void AxisCutoffThresholdSpeedComplexFunctionMINASVariables(IDictionary<String, Object> variables)
        {
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;

            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            }

            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            }
        }

        /// <summary>
        /// MINAS form of the cutoff-speed check. The wrapper is still called, but only its minimum
        /// is kept. The maximum becomes the axis maximal speed, lowered so that maximum times speed
        /// factor stays within 32767, and the verdict is computed locally instead of from the
        /// wrapper's return code.
        /// </summary>
        public static Object AxisCutoffThresholdSpeedComplexFunctionMINAS(IDictionary<String, Object> variables)
        {
            //check the axis with the first encoder type, as if it does not exist, the error message must belong to the Encoder 1
            //Check this inside the function instead of using IDP_InvisibleUnlessEncConnected,
            //as the is_connected values of the Encoder change only when the user activates the Encoder Interface
            int classId = 0;
            if (!GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref classId))
            {
                variables["Minimum"] = 0;
                variables["Maximum"] = 1;
                variables["DefaultValue"] = 1;
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedString(variables, "Encoder 1 is not connected.");
                return "";
            }

            double cutoffSpeed;
            cutoffSpeed = 100.0d;
            GetValue<double>("Value", variables, ref cutoffSpeed);

            if (cutoffSpeed > 32000.0d)
            {
                variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = 32000;
            }
            else
            {
                variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = (int)cutoffSpeed;
            }
            variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = 10;

            int factorSpeed = 0;
            // A missing speed factor falls back to 1, which leaves the maximal speed unscaled.
            if (!GetValue<int>("MyAxis.IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
            {
                factorSpeed = 1;
            }

            int maximalSpeed = 0;
            // A missing maximal speed falls back to 2000.
            if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed))
            {
                maximalSpeed = 2000;
            }

            SMXDeviceInterface_Conf.Config.Range_typ rangeTyp;
            rangeTyp = new SMXDeviceInterface_Conf.Config.Range_typ();
            int value = 0;
            // The return value is ignored here. Only rangeTyp.min from this call is used.
            RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 8, cutoffSpeed, ref rangeTyp, ref value, 1, false);

            // The temporary threshold keys are removed once the wrapper call is done, as in the
            // other forms.
            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdPos"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdPos");
            }

            if (variables.ContainsKey("MyAxis.IDP_Cfg_CutoffThresholdSpeed"))
            {
                variables.Remove("MyAxis.IDP_Cfg_CutoffThresholdSpeed");
            }

            // The wrapper's maximum is replaced here; only its minimum survives into the published
            // range.
            rangeTyp.max = maximalSpeed;
            variables["Minimum"] = rangeTyp.min;

            // Caps the maximum so the scaled speed fits 32767. Example: maximal speed 2000 and
            // factor 20 give 40000, which exceeds 32767, so the maximum becomes 32767 / 20 = 1638
            // by integer division.
            if ((rangeTyp.max * factorSpeed) > 32767)
            {
                rangeTyp.max = 32767 / factorSpeed;
            }
            variables["Maximum"] = rangeTyp.max;

            AxisCfg axisCfg = new AxisCfg();
            variables["DefaultValue"] = (double)axisCfg.GetDefaultAbschaltschwelle_Speed(AxisCfg.MVMTTYP.eRotatory);

            // lResult1 multiplies the truncated speed by the factor. Example: 1500.9 with factor
            // 20 gives 1500 * 20 = 30000.
            int lResult1 = ((int)cutoffSpeed * factorSpeed);
            // The value must lie inside [min, max] inclusive; a speed just above the capped
            // maximum, such as 1638.5 against 1638, fails here.
            if ((cutoffSpeed > rangeTyp.max) || (cutoffSpeed < rangeTyp.min))
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
            }
            else
            {
                // A value inside the range is still rejected if its scaled integer exceeds 32767.
                if (lResult1 > 32767)
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, cutoffSpeed.ToString(), rangeTyp.min.ToString(), rangeTyp.max.ToString());
                }
                else
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
            }

            return "";
        }

        /// <summary>
        /// Registers the two factor keys read by the multiplication helper.
        /// </summary>
        public static void SARC_MultiplicationVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_Factor1"] = null;
            variables["IDP_Factor2"] = null;
        }

        /// <summary>
        /// Multiplies IDP_Factor1 by IDP_Factor2 and stores the product, through FloatToBinary, as
        /// DefaultValue. If either factor cannot be read, the method returns null and writes
        /// nothing, unlike the "" returned on success.
        /// </summary>
        public static Object SARC_Multiplication(IDictionary<String, Object> variables)
        {
            double factor1 = 0;
            if (!GetValue<double>("IDP_Factor1", variables, ref factor1))
            {
                return null;
            }

            double factor2 = 0;
            if (!GetValue<double>("IDP_Factor2", variables, ref factor2))
            {
                return null;
            }

            variables["ValueValidation"] = true;
            variables["ValidationResult"] = "";
            // Both factors are narrowed to float before multiplying, so the product is computed in
            // single precision. Example: 1.5 and 2 give 3.0f, which is passed to FloatToBinary.
            variables["DefaultValue"] = FloatToBinary((float)factor1 * (float)factor2);

            return "";
        }

        /// <summary>
        /// Registers the two factor keys read by the addition helper.
        /// </summary>
        public static void SARC_AdditionVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_Factor1"] = null;
            variables["IDP_Factor2"] = null;
        }
        
        /// <summary>
        /// Adds IDP_Factor1 and IDP_Factor2 in single precision and stores the sum, through
        /// FloatToBinary, as DefaultValue. A missing factor returns null without touching the
        /// validation keys.
        /// </summary>
        public static Object SARC_Addition(IDictionary<String, Object> variables)
        {
            double factor1 = 0;
            if (!GetValue<double>("IDP_Factor1", variables, ref factor1))
            {
                return null;
            }

            double factor2 = 0;
            if (!GetValue<double>("IDP_Factor2", variables, ref factor2))
            {
                return null;
            }

            variables["ValueValidation"] = true;
            variables["ValidationResult"] = "";
            // Each operand is cast to float first. Example: 0.1 + 0.2 is computed on the float
            // values, not on the doubles.
            variables["DefaultValue"] = FloatToBinary((float)factor1 + (float)factor2);

            return "";
        }

        /// <summary>
        /// Registers the single angle key read by the sine helper.
        /// </summary>
        public static void SARC_SinusVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_Factor1"] = null;
        }

        /// <summary>
        /// Stores the sine of IDP_Factor1, taken in degrees, as a float through FloatToBinary. A
        /// missing angle returns null.
        /// </summary>
        public static Object SARC_Sinus(IDictionary<String, Object> variables)
        {
            double factor1 = 0;
            if (!GetValue<double>("IDP_Factor1", variables, ref factor1))
            {
                return null;
            }

            variables["ValueValidation"] = true;
            variables["ValidationResult"] = "";
            // Degrees are converted to radians before Math.Sin. Example: 30 becomes PI/6, sin is
            // about 0.5, and that is narrowed to float.
            variables["DefaultValue"] = FloatToBinary((float)Math.Sin((Math.PI * factor1) / 180.0));

            return "";
        }

        /// <summary>
        /// Registers the single angle key read by the cosine helper.
        /// </summary>
        public static void SARC_CosinusVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_Factor1"] = null;
        }

        /// <summary>
        /// Stores the cosine of IDP_Factor1, taken in degrees, as a float through FloatToBinary. A
        /// missing angle returns null.
        /// </summary>
        public static Object SARC_Cosinus(IDictionary<String, Object> variables)
        {
            double factor1 = 0;
            if (!GetValue<double>("IDP_Factor1", variables, ref factor1))
            {
                return null;
            }

            variables["ValueValidation"] = true;
            variables["ValidationResult"] = "";
            // Example: 60 degrees becomes PI/3 radians; Math.Cos gives about 0.5, which is
            // narrowed to float.
            variables["DefaultValue"] = FloatToBinary((float)Math.Cos((Math.PI*factor1)/180.0));

            return "";
        }

        //zum Text parameter: (PositionProcessingEnabled)(idle)(Velocity)(Position)(Bool) , (!PositionProcessingEnabled)(Width)(Position)(Uns32)
        public static void AxisSectionLengthComplexFunctionVariables(IDictionary<String, Object> variables)
        {
            //maximum section length
            variables["IDP_Sect_Length_MaxValue"] = null;
            //unit
            variables["IDP_Position_Unit"] = null;
            //default section length
            variables["IDP_Sect_Length_Default"] = null;
            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            variables["IDP_PositionProcessingEnabled"] = null;
            //Positioninterface: Mode
            variables["IDP_Cfg_Modes"] = null;
            //Positioninterface: Unit
            variables["IDP_Cfg_Unit"] = null;
            //Positioninterface: Extended Measurement Range
            variables["IDP_ExtendedMesslaenge"] = null;
            //Encoder 1: Resolution
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            //Encoder 1: Load ratio
            variables["MyEncoder1.IDP_ImpulsMultiplier"] = null;
        }

        /// <summary>
        /// Sets the section-length range (1 to the configured maximum), validates "Value" against
        /// it, and derives DefaultValue. The default comes from position-processing mode or from an
        /// integer scaling chain over encoder resolution and load ratio. Missing inputs end the
        /// method early with a plain return "", so later outputs such as Unit, validation or
        /// DefaultValue may be left unset. The order of reads matters because each early return
        /// skips every step after it.
        /// </summary>
        public static Object AxisSectionLengthComplexFunction(IDictionary<String, Object> variables)
        {
            //try to get the values of the different settings
            //minimum section length
            int minimumSectionLength = 1;

            //maximum section length
            int maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            // A missing maximum falls back to the same 1048576 used as the initializer.
            if (!GetValue<int>("IDP_Sect_Length_MaxValue", variables, ref maximumSectionLength))
            {
                maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            }

            // Minimum and Maximum are written before any early return, so they are set even when
            // the unit or later inputs are missing.
            variables["Minimum"] = minimumSectionLength;
            variables["Maximum"] = maximumSectionLength;

            //unit
            string unit = null;
            //try to get position unit, this value will be used to validate the minimum and maximum values of section length
            if (!GetValue<string>("IDP_Position_Unit", variables, ref unit))
            {
                // Without a position unit, neither Unit, nor validation, nor DefaultValue is
                // written.
                return "";
            }

            variables["Unit"] = unit;

            //Validate the current user value
            int sectionLength_Value = 0;
            // A missing user value is treated as valid rather than as an error.
            if (!GetValue<int>("Value", variables, ref sectionLength_Value))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                // Both bounds are inclusive. Example: with the fallback maximum, 1 and 1048576
                // pass, while 0 and 1048577 fail.
                if ((sectionLength_Value >= minimumSectionLength) && (sectionLength_Value <= maximumSectionLength))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, sectionLength_Value.ToString(), minimumSectionLength.ToString(), maximumSectionLength.ToString());
                }
            }

            //default section length
            int defaultSectionLength = 0;
            // Without a configured default length, DefaultValue is not written at all.
            if (!GetValue<int>("IDP_Sect_Length_Default", variables, ref defaultSectionLength))
            {
                return "";
            }

            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue<bool>("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return "";
            }


            //Positioninterface: Mode
            int IDP_Cfg_Modes = 0;
            if (!GetValue<int>("IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return "";
            }
            // Bit 0x4 of the mode word selects the rotatory case. Example: modes 5 gives 5 & 4 =
            // 4, so rotatory; modes 3 gives 0, so not rotatory.
            bool rotatory = (IDP_Cfg_Modes & 0x00000004) != 0;

            // With position processing on, the encoder scaling chain is skipped entirely, and the
            // unit, encoder and extended-range inputs are not read.
            if (IDP_PositionProcessingEnabled == true)
            {
                if (rotatory)
                {
                    //default section length should be 360 deg, not 1 rev
                    variables["DefaultValue"] = 360;
                }
                else
                { 
                    variables["DefaultValue"] = defaultSectionLength;
                }
                return "";
            }
            
            //Positioninterface: Unit
            int IDP_Cfg_Unit = 0;
            // Reaching here requires position processing to be off; the unit code later also
            // selects the rounding precision.
            if (!GetValue<int>("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return "";
            }

            //Encoder 1: Resolution
            int movem_e1_inkrunde = 0;
            if (!GetValue<int>("MyEncoder1.IDP_Cfg_Resolution", variables, ref movem_e1_inkrunde))
            {
                // Without an encoder resolution, the configured default length is used unchanged.
                variables["DefaultValue"] = defaultSectionLength;
                return "";
            }

            //Encoder 1: Load ratio
            int movem_e1_defaultimpulsmultiplier = 0;
            if (!GetValue<int>("MyEncoder1.IDP_ImpulsMultiplier", variables, ref movem_e1_defaultimpulsmultiplier))
            {
                return "";
            }

            //Positioninterface: Extended Measurement Range
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue<bool>("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }

            //das ist der algorithmus fuer die integerberechnung der virtuellen distance
            int MVmeasdistance = CalcMeasureDistance(defaultSectionLength, IDP_Cfg_Unit, movem_e1_inkrunde);
            // The scaling chain runs in order, each step taking earlier results: the factor from
            // the measure distance, the shift from both, and the norm from the shift. The encoder
            // count passed on is resolution times load ratio.
            double MVfactorpos = CalcFactorPos(MVmeasdistance, IDP_ExtendedMesslaenge);
            int MVEncShiftPos = CalcEncoderShiftPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier);
            int MVEncNormPos = CalcEncoderNormPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier, MVEncShiftPos);
            // Uses int arithmetic with the factor truncated to int, then a right shift by
            // MVEncShiftPos. Example: distance 520, factor 1, norm 4096 and shift 12 give 520 *
            // 4096 >> 12 = 520. The product can exceed int range for large inputs.
            int MVShiftTermPos = (MVmeasdistance * (int)MVfactorpos * MVEncNormPos) >> MVEncShiftPos; //ungerundet

            int multOverflow = 0x7FFFFFFF;    //statistisch haeufigster Wert fuer exT_MULASMX
            // A non-positive term, or one equal to int.MaxValue, falls back to the measure
            // distance as the default.
            if ((MVShiftTermPos <= 0) || (MVShiftTermPos >= multOverflow))
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            // Halves the all-ones mask until it is no longer above the term. Example: for term
            // 520, the mask goes 1023 then 511, which is at most 520, so the loop stops.
            do
            {
                multOverflow >>= 1;
            } while (multOverflow > MVShiftTermPos);

            // Undoes the last halving to get back the smallest 2^n - 1 mask above the term.
            // Example: 511 becomes 1023 for term 520.
            multOverflow <<= 1;
            multOverflow += 1;

            // Example: 1023 / 520 is about 1.967. For term 1000 the mask is also 1023, giving
            // about 1.023.
            double rangeRatio = (double)multOverflow / MVShiftTermPos;
            double rangePower100 = 1.8;

            // When the mask is at most 1.8 times the term (term 1000 gives 1.023), the measure
            // distance is used as the default unchanged.
            if (rangeRatio <= rangePower100)
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            // Scales the mask down by 1.8 and then reverses the shift, norm and factor. Example:
            // 1023 / 1.8 is about 568.3, times 2^12, divided by 4096 and by 1, stays about 568.3.
            double result = (double)(multOverflow / rangePower100);
            result = (result * Math.Pow(2, MVEncShiftPos)) / MVEncNormPos / MVfactorpos;


            // The unit code picks the digit argument for ROUND: 3 for unit 1, 1 for unit 3, and 0
            // otherwise. The int cast then truncates whatever ROUND returns.
            switch (IDP_Cfg_Unit)
            {
                case 1: //Resolution um gemaess PRO_Cfg_ChoosableUnit.hti KEY_MOVEM_Range_Mode_um wie ueblich zu runden
                    variables["DefaultValue"] = (int)ROUND(result, 3, false);
                    break;
                case 3: //Resolution
                    variables["DefaultValue"] = (int)ROUND(result, 1, false);
                    break;
                default:    //im Sinne der Prod-Umstellung so weit noetig
                    variables["DefaultValue"] = (int)ROUND(result, 0, false);
                    break;
            }
				
            return "";
        }

        //zum Text parameter: (PositionProcessingEnabled)(idle)(Velocity)(Position)(Bool) , (!PositionProcessingEnabled)(Width)(Position)(Uns32)
        public static void AxisSectionLengthComplexFunctionDCSVariables(IDictionary<String, Object> variables)
        {
            //maximum section length
            variables["IDP_Sect_Length_MaxValue"] = null;
            //unit
            variables["IDP_Position_Unit"] = null;
            //default section length
            variables["IDP_Sect_Length_Default"] = null;
            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            variables["IDP_PositionProcessingEnabled"] = null;
            //Positioninterface: Mode
            variables["IDP_Cfg_Modes"] = null;
            //Positioninterface: Unit
            variables["IDP_Cfg_Unit"] = null;
            //Positioninterface: Extended Measurement Range
            variables["IDP_ExtendedMesslaenge"] = null;
            //Encoder 1: Resolution
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;
            //Encoder 1: Load ratio
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_ImpulsMultiplier"] = null;
        }

        /// <summary>
        /// DCS form of the section-length calculation. It follows the same steps and early returns
        /// but reads encoder 1 resolution and load ratio as children of the logical parent.
        /// </summary>
        public static Object AxisSectionLengthComplexFunctionDCS(IDictionary<String, Object> variables)
        {
            //try to get the values of the different settings
            //minimum section length
            int minimumSectionLength = 1;

            //maximum section length
            int maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            // The maximum falls back to 1048576 when the key cannot be read.
            if (!GetValue<int>("IDP_Sect_Length_MaxValue", variables, ref maximumSectionLength))
            {
                maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            }

            variables["Minimum"] = minimumSectionLength;
            variables["Maximum"] = maximumSectionLength;

            //unit
            string unit = null;
            //try to get position unit, this value will be used to validate the minimum and maximum values of section length
            if (!GetValue<string>("IDP_Position_Unit", variables, ref unit))
            {
                return "";
            }

            variables["Unit"] = unit;

            //Validate the current user value
            int sectionLength_Value = 0;
            // A missing user value counts as valid here too.
            if (!GetValue<int>("Value", variables, ref sectionLength_Value))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                if ((sectionLength_Value >= minimumSectionLength) && (sectionLength_Value <= maximumSectionLength))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, sectionLength_Value.ToString(), minimumSectionLength.ToString(), maximumSectionLength.ToString());
                }
            }

            //default section length
            int defaultSectionLength = 0;
            if (!GetValue<int>("IDP_Sect_Length_Default", variables, ref defaultSectionLength))
            {
                return "";
            }

            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            bool IDP_PositionProcessingEnabled = false;
            if (!GetValue<bool>("IDP_PositionProcessingEnabled", variables, ref IDP_PositionProcessingEnabled))
            {
                return "";
            }


            //Positioninterface: Mode
            int IDP_Cfg_Modes = 0;
            if (!GetValue<int>("IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return "";
            }
            // The rotatory bit is 0x4 of the mode word, tested as in the plain form.
            bool rotatory = (IDP_Cfg_Modes & 0x00000004) != 0;

            // Position processing short-circuits to 360 for rotatory axes, or to the configured
            // default otherwise.
            if (IDP_PositionProcessingEnabled == true)
            {
                if (rotatory)
                {
                    //default section length should be 360 deg, not 1 rev
                    variables["DefaultValue"] = 360;
                }
                else
                {
                    variables["DefaultValue"] = defaultSectionLength;
                }
                return "";
            }

            //Positioninterface: Unit
            int IDP_Cfg_Unit = 0;
            if (!GetValue<int>("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return "";
            }

            //Encoder 1: Resolution
            int movem_e1_inkrunde = 0;
            // The encoder resolution is read through the LogicalParent path; when it is missing,
            // the configured default is returned as DefaultValue.
            if (!GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref movem_e1_inkrunde))
            {
                variables["DefaultValue"] = defaultSectionLength;
                return "";
            }

            //Encoder 1: Load ratio
            int movem_e1_defaultimpulsmultiplier = 0;
            // A missing load ratio ends the method without writing DefaultValue.
            if (!GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_ImpulsMultiplier", variables, ref movem_e1_defaultimpulsmultiplier))
            {
                return "";
            }
            
            //Positioninterface: Extended Measurement Range
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue<bool>("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }

            //das ist der algorithmus fuer die integerberechnung der virtuellen distance
            int MVmeasdistance = CalcMeasureDistance(defaultSectionLength, IDP_Cfg_Unit, movem_e1_inkrunde);
            // The same chain as the plain form; the measure distance still comes from
            // CalcMeasureDistance without the load ratio.
            double MVfactorpos = CalcFactorPos(MVmeasdistance, IDP_ExtendedMesslaenge);
            int MVEncShiftPos = CalcEncoderShiftPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier);
            int MVEncNormPos = CalcEncoderNormPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier, MVEncShiftPos);
            // int product then right shift; the factor is truncated to int here but used as a
            // double when the result is scaled back.
            int MVShiftTermPos = (MVmeasdistance * (int)MVfactorpos * MVEncNormPos) >> MVEncShiftPos; //ungerundet

            int multOverflow = 0x7FFFFFFF;    //statistisch haeufigster Wert fuer exT_MULASMX
            // A non-positive term, or one at int.MaxValue, yields the measure distance as the
            // default.
            if ((MVShiftTermPos <= 0) || (MVShiftTermPos >= multOverflow))
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            // Same mask search as in the plain form: halve until the mask is at most the term,
            // then restore the last larger mask.
            do
            {
                multOverflow >>= 1;
            } while (multOverflow > MVShiftTermPos);

            multOverflow <<= 1;
            multOverflow += 1;

            double rangeRatio = (double)multOverflow / MVShiftTermPos;
            double rangePower100 = 1.8;

            // At a ratio of 1.8 or less, the measure distance is used as the default.
            if (rangeRatio <= rangePower100)
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            double result = (double)(multOverflow / rangePower100);
            // Reverses the shift, norm and factor on the scaled mask before unit-dependent
            // rounding.
            result = (result * Math.Pow(2, MVEncShiftPos)) / MVEncNormPos / MVfactorpos;


            // Rounding digits: 3 for unit 1, 1 for unit 3, 0 for any other unit, then truncation
            // by the int cast.
            switch (IDP_Cfg_Unit)
            {
                case 1: //Resolution um gemaess PRO_Cfg_ChoosableUnit.hti KEY_MOVEM_Range_Mode_um wie ueblich zu runden
                    variables["DefaultValue"] = (int)ROUND(result, 3, false);
                    break;
                case 3: //Resolution
                    variables["DefaultValue"] = (int)ROUND(result, 1, false);
                    break;
                default:    //im Sinne der Prod-Umstellung so weit noetig
                    variables["DefaultValue"] = (int)ROUND(result, 0, false);
                    break;
            }

            return "";
        }

        //zum Text parameter: (PositionProcessingEnabled)(idle)(Velocity)(Position)(Bool) , (!PositionProcessingEnabled)(Width)(Position)(Uns32)
        public static void AxisSectionLengthComplexFunctionMINASVariables(IDictionary<String, Object> variables)
        {
            //maximum section length
            variables["IDP_Sect_Length_MaxValue"] = null;
            //unit
            variables["IDP_Position_Unit"] = null;
            //default section length
            variables["IDP_Sect_Length_Default"] = null;
            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            variables["IDP_Position_Processing"] = null;
            //Positioninterface: Mode
            variables["IDP_Cfg_Modes"] = null;
            //Positioninterface: Unit
            variables["IDP_Cfg_Unit"] = null;
            //Positioninterface: Extended Measurement Range
            variables["IDP_ExtendedMesslaenge"] = null;
            //Encoder 1: Resolution
            variables["MyEncoder1.IDP_Cfg_Resolution"] = null;
            //Encoder 1: Load ratio
            variables["MyEncoder1.IDP_ImpulsMultiplier"] = null;
        }

        /// <summary>
        /// MINAS form of the section-length calculation. It reads the processing flag from
        /// IDP_Position_Processing instead of IDP_PositionProcessingEnabled. It computes the
        /// measure distance with CalcMeasureDistanceMINAS, which also receives the load ratio.
        /// </summary>
        public static Object AxisSectionLengthComplexFunctionMINAS(IDictionary<String, Object> variables)
        {
            //try to get the values of the different settings
            //minimum section length
            int minimumSectionLength = 1;

            //maximum section length
            int maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            // A missing maximum falls back to 1048576.
            if (!GetValue<int>("IDP_Sect_Length_MaxValue", variables, ref maximumSectionLength))
            {
                maximumSectionLength = 1048576; //raw value, needs to be change dependent on the setting of the attribute READ_MAX_PUNITS
            }

            variables["Minimum"] = minimumSectionLength;
            variables["Maximum"] = maximumSectionLength;

            //unit
            string unit = null;
            //try to get position unit, this value will be used to validate the minimum and maximum values of section length
            if (!GetValue<string>("IDP_Position_Unit", variables, ref unit))
            {
                return "";
            }

            variables["Unit"] = unit;

            //Validate the current user value
            int sectionLength_Value = 0;
            // A missing user value counts as valid.
            if (!GetValue<int>("Value", variables, ref sectionLength_Value))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                if ((sectionLength_Value >= minimumSectionLength) && (sectionLength_Value <= maximumSectionLength))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, sectionLength_Value.ToString(), minimumSectionLength.ToString(), maximumSectionLength.ToString());
                }
            }

            //default section length
            int defaultSectionLength = 0;
            if (!GetValue<int>("IDP_Sect_Length_Default", variables, ref defaultSectionLength))
            {
                return "";
            }

            //Positioninterface, Control System: Position --> Ratio, Sectionlength
            bool IDP_PositionProcessingEnabled = false;
            // Note the different key; the value still lands in IDP_PositionProcessingEnabled and
            // drives the 360 or default shortcut below.
            if (!GetValue<bool>("IDP_Position_Processing", variables, ref IDP_PositionProcessingEnabled))
            {
                return "";
            }

            //Positioninterface: Mode
            int IDP_Cfg_Modes = 0;
            if (!GetValue<int>("IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes))
            {
                return "";
            }
            // Bit 0x4 of the mode word marks the axis as rotatory.
            bool rotatory = (IDP_Cfg_Modes & 0x00000004) != 0;

            if (IDP_PositionProcessingEnabled == true)
            {
				if (rotatory)
                {
                    //default section length should be 360 deg, not 1 rev
                    variables["DefaultValue"] = 360;
                }
                else
                {
                    variables["DefaultValue"] = defaultSectionLength;
                }
                return "";
            }

            //Positioninterface: Unit
            int IDP_Cfg_Unit = 0;
            if (!GetValue<int>("IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit))
            {
                return "";
            }

            //Encoder 1: Resolution
            int movem_e1_inkrunde = 0;
            if (!GetValue<int>("MyEncoder1.IDP_Cfg_Resolution", variables, ref movem_e1_inkrunde))
            {
                // Without an encoder resolution, the configured default length is written
                // unchanged.
                variables["DefaultValue"] = defaultSectionLength;
                return "";
            }

            //Encoder 1: Load ratio
            int movem_e1_defaultimpulsmultiplier = 0;
            if (!GetValue<int>("MyEncoder1.IDP_ImpulsMultiplier", variables, ref movem_e1_defaultimpulsmultiplier))
            {
                return "";
            }

            //Positioninterface: Extended Measurement Range
            bool IDP_ExtendedMesslaenge = false;
            if (!GetValue<bool>("IDP_ExtendedMesslaenge", variables, ref IDP_ExtendedMesslaenge))
            {
                return "";
            }

            // Unlike the other two forms, the measure distance here also depends on the load
            // ratio.
            int MVmeasdistance;
            //das ist der algorithmus fuer die integerberechnung der virtuellen distance
            MVmeasdistance = CalcMeasureDistanceMINAS(defaultSectionLength, IDP_Cfg_Unit, movem_e1_inkrunde, movem_e1_defaultimpulsmultiplier);
            double MVfactorpos = CalcFactorPos(MVmeasdistance, IDP_ExtendedMesslaenge);
            int MVEncShiftPos = CalcEncoderShiftPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier);
            int MVEncNormPos = CalcEncoderNormPos(IDP_Cfg_Unit, MVmeasdistance, MVfactorpos, rotatory, movem_e1_inkrunde * movem_e1_defaultimpulsmultiplier, MVEncShiftPos);
            // Same shifted int product as the other forms, built from the MINAS measure distance.
            int MVShiftTermPos = (MVmeasdistance * (int)MVfactorpos * MVEncNormPos) >> MVEncShiftPos; //ungerundet

            int multOverflow = 0x7FFFFFFF;    //statistisch haeufigster Wert fuer exT_MULASMX
            // Non-positive or int.MaxValue terms fall back to the measure distance.
            if ((MVShiftTermPos <= 0) || (MVShiftTermPos >= multOverflow))
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            // Mask search: halve from int.MaxValue until at most the term; the next two lines
            // restore the last mask above it.
            do
            {
                multOverflow >>= 1;
            } while (multOverflow > MVShiftTermPos);

            multOverflow <<= 1;
            multOverflow += 1;

            double rangeRatio = (double)multOverflow / MVShiftTermPos;
            double rangePower100 = 1.8;

            // Ratios up to 1.8 keep the measure distance as the default.
            if (rangeRatio <= rangePower100)
            {
                variables["DefaultValue"] = MVmeasdistance;
                return "";
            }

            double result = (double)(multOverflow / rangePower100);
            // The scaled-down mask is converted back through shift, norm and factor before
            // rounding.
            result = (result * Math.Pow(2, MVEncShiftPos)) / MVEncNormPos / MVfactorpos;


            // The unit code chooses the ROUND digits: 3, 1, or 0 for any other unit.
            switch (IDP_Cfg_Unit)
            {
                case 1: //Resolution um gemaess PRO_Cfg_ChoosableUnit.hti KEY_MOVEM_Range_Mode_um wie ueblich zu runden
                    variables["DefaultValue"] = (int)ROUND(result, 3, false);
                    break;
                case 3: //Resolution
                    variables["DefaultValue"] = (int)ROUND(result, 1, false);
                    break;
                default:    //im Sinne der Prod-Umstellung so weit noetig
                    variables["DefaultValue"] = (int)ROUND(result, 0, false);
                    break;
            }

            return "";
        }


        /// <summary>
        /// Registers the encoder index, the axis configuration id under MyAxis, and the
        /// maximum-resolution key.
        /// </summary>
        public static void EncoderResolutionComplexFunctionVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_EncoderIndex"] = null;
            variables["MyAxis.IDP_Cfg_AxisCfgId"] = null;
            variables["IDP_AUFL_MAX"] = null;
        }

        /// <summary>
        /// Validates an encoder resolution against a range chosen by encoder type. The type comes
        /// from the axis configuration: type B when the encoder index is 1, type A otherwise. When
        /// "Value" cannot be read, the type's default resolution is validated in its place.
        /// </summary>
        public static Object EncoderResolutionComplexFunction(IDictionary<String, Object> variables)
        {
            bool bValueCached = false;
            int resolution = 1024;
            // bValueCached records whether a user value was read; the 1024 preset is replaced by
            // the default below when it was not.
            if (GetValue<int>("Value", variables, ref resolution))
            {
                bValueCached = true;
            }

            int encoderIndex = 0;
            if (!GetValue<int>("IDP_EncoderIndex", variables, ref encoderIndex))
            {
                // A missing encoder index or axis id ends the method with no range or default
                // written.
                return "";
            }

            int axisCfgId = 0;
            if (!GetValue<int>("MyAxis.IDP_Cfg_AxisCfgId", variables, ref axisCfgId))
            {
                return "";
            }

            //speicher Encoder, Defaultwert und Beschraenkung aus dem AxisCfg, wird pro 'Variable fuer DefaultResolution' neu bestimmt
            int maximumEncoderResolution = 0;
            if (!GetValue<int>("IDP_AUFL_MAX", variables, ref maximumEncoderResolution))
            {
                // A missing maximum-resolution key falls back to 2000000.
                maximumEncoderResolution = 2000000;
            }

            AxisCfg axisCfg = new AxisCfg();
            // The id is narrowed to short. Example: 70000 becomes 4464.
            axisCfg.SetConfiguration((short)axisCfgId);
            EncCfg.ENCTYP encoderType = axisCfg.GetEncoderTypA();
            // Index 1 selects type B; any other index, including 0 or 2, keeps type A.
            if (encoderIndex == 1)
            {
                encoderType = axisCfg.GetEncoderTypB();
            }
            EncCfg encCfg = new EncCfg();
            encCfg.SetEncoder(encoderType);
            int minimum;
            int maximum;
            int defaultResolution;
            // A resolver gets the fixed range 1..6144 with default 1; every other type uses 1 up
            // to the configured maximum and the EncCfg default.
            if (encoderType == EncCfg.ENCTYP.eResolver)
            {
                minimum = 1;
                maximum = 6144;
                defaultResolution = 1;
            }
            else
            {
                minimum = 1;
                maximum = maximumEncoderResolution;
                defaultResolution = encCfg.GetDefaultResolution();
            }

            // Without a user value, the default itself is range-checked, so a default outside the
            // range fails validation.
            if (!bValueCached)
            {
                resolution = defaultResolution;
            }
            variables["Minimum"] = minimum;
            variables["Maximum"] = maximum;
            variables["DefaultValue"] = defaultResolution;
            // Both bounds are inclusive. Example: for a resolver, 6144 passes and 6145 fails.
            if ((resolution >= minimum) && (resolution <= maximum))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, resolution.ToString(), minimum.ToString(), maximum.ToString());
            }
            return "";
        }

        /// <summary>
        /// Registers the DCS encoder-resolution inputs, with the axis id read through the
        /// LogicalParent path of axis 1.
        /// </summary>
        public static void EncoderResolutionComplexFunctionDCSVariables(IDictionary<String, Object> variables)
        {
            variables["IDP_EncoderIndex"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId"] = null;
            variables["IDP_AUFL_MAX"] = null;
        }

        /// <summary>
        /// DCS form of the resolution check; it differs only in reading the axis configuration id
        /// through LogicalParent.Children[IDCH_Axis_1].
        /// </summary>
        public static Object EncoderResolutionComplexFunctionDCS(IDictionary<String, Object> variables)
        {
            bool bValueCached = false;
            int resolution = 1024;
            // The preset 1024 is used only if no default replaces it; bValueCached tracks whether
            // "Value" was read.
            if (GetValue<int>("Value", variables, ref resolution))
            {
                bValueCached = true;
            }

            int encoderIndex = 0;
            if (!GetValue<int>("IDP_EncoderIndex", variables, ref encoderIndex))
            {
                return "";
            }

            int axisCfgId = 0;
            if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId", variables, ref axisCfgId))
            {
                return "";
            }

            //speicher Encoder, Defaultwert und Beschraenkung aus dem AxisCfg, wird pro 'Variable fuer DefaultResolution' neu bestimmt
            int maximumEncoderResolution = 0;
            // The maximum resolution falls back to 2000000 when the key is missing.
            if (!GetValue<int>("IDP_AUFL_MAX", variables, ref maximumEncoderResolution))
            {
                maximumEncoderResolution = 2000000;
            }

            AxisCfg axisCfg = new AxisCfg();
            // The axis id is narrowed to short before selecting the configuration.
            axisCfg.SetConfiguration((short)axisCfgId);
            EncCfg.ENCTYP encoderType = axisCfg.GetEncoderTypA();
            // Encoder index 1 picks type B; every other index uses type A.
            if (encoderIndex == 1)
            {
                encoderType = axisCfg.GetEncoderTypB();
            }
            EncCfg encCfg = new EncCfg();
            encCfg.SetEncoder(encoderType);
            int minimum;
            int maximum;
            int defaultResolution;
            // The resolver range is 1..6144 with default 1; other types use the configured maximum
            // and the EncCfg default.
            if (encoderType == EncCfg.ENCTYP.eResolver)
            {
                minimum = 1;
                maximum = 6144;
                defaultResolution = 1;
            }
            else
            {
                minimum = 1;
                maximum = maximumEncoderResolution;
                defaultResolution = encCfg.GetDefaultResolution();
            }

            // With no user value, the default resolution is what gets validated.
            if (!bValueCached)
            {
                resolution = defaultResolution;
            }
            variables["Minimum"] = minimum;
            variables["Maximum"] = maximum;
            variables["DefaultValue"] = defaultResolution;
            // Both bounds are inclusive, as in the plain form.
            if ((resolution >= minimum) && (resolution <= maximum))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, resolution.ToString(), minimum.ToString(), maximum.ToString());
            }
            return "";
        }

        /// <summary>
        /// Registers only the axis configuration id under MyAxis for the offset check.
        /// </summary>
        public static void EncoderOffsetComplexFunctionVariables(IDictionary<String, Object> variables)
        {
            variables["MyAxis.IDP_Cfg_AxisCfgId"] = null;
        }

        /// <summary>
        /// Validates an encoder offset against the fixed range ±268435455 (2^28 - 1). The default
        /// comes from the type-A encoder of the configured axis; no encoder index is read. Without
        /// a user value, that default is the one validated.
        /// </summary>
        public static Object EncoderOffsetComplexFunction(IDictionary<String, Object> variables)
        {
            bool bValueCached = false;
            int offset = 0;
            if (GetValue<int>("Value", variables, ref offset))
            {
                bValueCached = true;
            }

            int axisCfgId = 0;
            if (!GetValue<int>("MyAxis.IDP_Cfg_AxisCfgId", variables, ref axisCfgId))
            {
                // A missing axis id ends the method with no range, default or verdict written.
                return "";
            }

            AxisCfg axisCfg = new AxisCfg();
            // The id is narrowed to short before selecting the axis configuration, as in the
            // resolution checks.
            axisCfg.SetConfiguration((short)axisCfgId);
            EncCfg encCfg = new EncCfg();
            encCfg.SetEncoder(axisCfg.GetEncoderTypA());
            int defaultMinimum = -268435455;
            int defaultMaximum = 268435455;
            int defaultOffset = encCfg.GetDefaultOffset();
            // When no user value was read, the encoder's default offset is checked instead of the
            // preset 0.
            if (!bValueCached)
            {
                offset = defaultOffset;
            }
            variables["Minimum"] = defaultMinimum;
            variables["Maximum"] = defaultMaximum;
            variables["DefaultValue"] = defaultOffset;
            // Both bounds are inclusive. Example: 268435455 passes and 268435456 fails.
            if ((offset >= defaultMinimum) && (offset <= defaultMaximum))
            {
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = "";
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, offset.ToString(), defaultMinimum.ToString(), defaultMaximum.ToString());
            }
            return "";
        }

        /// <summary>
        /// Registers the axis configuration id through the LogicalParent path of axis 1 for a DCS
        /// offset check.
        /// </summary>
        public static void EncoderOffsetComplexFunctionDCSVariables(IDictionary<String, Object> variables)
        {
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId"] = null;
        }
    }
}
