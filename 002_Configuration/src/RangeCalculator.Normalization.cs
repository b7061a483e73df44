using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        // GetEncoderNormSpeedSCU
        // Computes the normalized encoder speed from the axis configuration
        public static object GetEncoderNormSpeedSCU(IDictionary<string, object> variables)
        {
            // Every required input is read before any calculation. The first one missing, null or
            // of the wrong type makes the whole method return null.
            bool positionProcessingEnabled = false;
            if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref positionProcessingEnabled))
                return null;

            int unit = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Unit", variables, ref unit))
                return null;

            int modes = 0;
            if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref modes))
                return null;

            int negativePosLim = 0;
            if (!GetValue("MyAxis.IDP_Negative_PosLim", variables, ref negativePosLim))
                return null;

            int positivePosLim = 0;
            if (!GetValue("MyAxis.IDP_Positive_PosLim", variables, ref positivePosLim))
                return null;

            int maximalSpeed = 0;
            if (!GetValue("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed))
                return null;

            int resolution = 0;
            // This key has no "MyAxis." prefix, unlike the other inputs read here.
            if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution))
                return null;

            // cycle time defaults to 8 ms
            double cycleTime = 0.008;
            // If the cycle time is missing, the 8 ms default is kept. GetValue still appends a
            // "Missing" line to Error in that case.
            if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime))
                cycleTime = 0.008;

            // Bit 2 (mask 4) of the modes word is passed on as a flag. The shift is computed
            // before the speed factor because the norm speed needs both.
            int shiftSpeed = CalcEncoderShiftSpeedSCU(unit, (modes & 4) != 0, negativePosLim, positivePosLim, resolution, cycleTime, maximalSpeed);

            // The factor is the power of ten at or below 32000 / (2 * maximalSpeed). For example,
            // maximalSpeed 1000 gives 16, so the factor is 10. maximalSpeed 100 gives 160, so the
            // factor is 100. maximalSpeed 20000 gives 0.8, so the factor is 0.1.
            double speedFactor = Math.Pow(10.0, Math.Floor(Math.Log10(32.0 * Math.Pow(10.0, 3.0) / (2 * maximalSpeed))));
            // Above 16000 the quotient is always below 1, so the factor would be 0.1 or smaller.
            // It is raised to 1.0 so the speed is never scaled down. At exactly 16000 the quotient
            // is 1, which already gives 1.0.
            if (maximalSpeed > 16000 && speedFactor < 1.0)
                speedFactor = 1.0;

            return CalcEncoderNormSpeedSCU(unit, speedFactor, resolution, shiftSpeed, cycleTime);
        }

        /// <summary>
        /// Declares the inputs NormalizePositionValue reads. Each key is added with a null value,
        /// and the caller fills them in.
        /// </summary>
        public static void NormalizePositionValueVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorPos"] = null;
        }

        // NormalizePositionValue
        // Changes a position value from unit to a value that fits in a signed 32 bit value (int32)
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorPos, 0 ... 2.147.483.647, input
        */
        public static object NormalizePositionValue(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorPos value
            int factorPos = 0;
            if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref factorPos))
                return null;

            // The result is scaled by the integer factor. For example, 12.345 with factor 1000
            // gives 12345.0.
            double result = input * factorPos;
            // Only the upper bound is clamped. Results above int.MaxValue come back as
            // int.MaxValue.
            if (result > int.MaxValue)
                return int.MaxValue;

            // The cast drops the fraction toward zero. For example, 12.3459 * 1000 = 12345.9
            // becomes 12345, and -2.7 becomes -2.
            return (int)result;
        }

        /// <summary>
        /// Same inputs as NormalizePositionValueVariables, but the factor is taken from the first
        /// axis child of the logical parent.
        /// </summary>
        public static void NormalizePositionValueDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos"] = null;
        }

        // NormalizePositionValueDCS
        // NormalizePositionValue for DCS
        // Changes a position value from unit to a value that fits in a signed 32 bit value (int32)
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorPos, 0 ... 2.147.483.647, input
        */
        public static object NormalizePositionValueDCS(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorPos value
            int factorPos = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos", variables, ref factorPos))
                return null;

            // Same scaling, clamping and truncation as NormalizePositionValue.
            double result = input * factorPos;
            if (result > int.MaxValue)
                return int.MaxValue;

            return (int)result;
        }

        public static void NormalizeSpeedValueVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = null;
        }

        // NormalizeSpeedValue
        // Changes a speed value from 0.0 mm/s ... 409.600.000,0 mm/s to a value that fits in a signed 32 bit value (int32)
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, input
        */
        public static object NormalizeSpeedValue(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorSpeed value
            int factorSpeed = 0;
            if (!GetValue("MyAxis.IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;

            // Speed uses the speed factor. For example, 250.5 with factor 100 gives 25050, and
            // 250.509 gives 25050 as well once truncated.
            double result = input * factorSpeed;
            if (result > int.MaxValue)
                return int.MaxValue;

            return (int)result;
        }

        public static void NormalizeSpeedValueDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = null;
        }

        // NormalizeSpeedValueDCS
        // NormalizeSpeedValue for DCS
        // Changes a speed value from 0.0 mm/s ... 409.600.000,0 mm/s to a value that fits in a signed 32 bit value (int32)
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, input
        */
        public static object NormalizeSpeedValueDCS(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorSpeed value
            int factorSpeed = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;

            // Same scaling, clamping and truncation as NormalizeSpeedValue.
            double result = input * factorSpeed;
            if (result > int.MaxValue)
                return int.MaxValue;

            return (int)result;
        }

        /// <summary>
        /// Collects its own inputs plus those of NormalizeSpeedValue and the DLL wrapper. Keys that
        /// repeat are only set to null again, so the order of these calls does not matter.
        /// </summary>
        public static void NormalizeAccelerationDiffValueSELVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["IDP_Max_Acceleration"] = null;
            variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = null;
            NormalizeSpeedValueVariables(variables);
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        // NormalizeAccelerationDiffValueSEL
        // Changes an acceleration/ deceleration difference value from 0 mm/(sms) ... 51.200.000,00 mm/(sms) to a value of 0 ... 65535
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        IDP_Max_Acceleration, 0 ... 65535, input
        MyAxis.MyEncoder1.IDP_AUFL_MAX, 0.00 ... 51.200.000,00 mm/(sms), input
        cdat_NormMaxSpeeds, CDAT, used from NormalizeSpeedValue function
        IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, used from NormalizeSpeedValue function
        MyAxis.IDP_ExtendedMesslaenge, 0 ... 16777215, input

        */
        public static object NormalizeAccelerationDiffValueSEL(IDictionary<string, object> variables)
        {
            // get input value
            double accAdaptValue = 0.0;
            // Input must be read before it is overwritten below.
            if (!GetValue("Input", variables, ref accAdaptValue))
                return null;

            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return null;

            // call NormalizeSpeedValue to provide input to the Dll
            variables["Input"] = maxAcceleration;
            object normSpeed = NormalizeSpeedValue(variables);
            if (normSpeed == null || !(normSpeed is int))
                return null;
            // The normalized maximum is narrowed to 16 bits for the DLL call.
            short maxNormSpeed = IntToShort((int)normSpeed, variables);

            SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normalValue = 0;

            // call calculation function
            // AngularDist = TRUE
            // Linear = FALSE
            // MaxPosDist = FALSE
            // norm_MaxSpeed = normSpeed
            if (RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 46, 
                accAdaptValue, ref range, ref normalValue, maxNormSpeed, false) == 0)
                return null;

            return normalValue;
        }

        /// <summary>
        /// DCS counterpart: the same inputs, but the axis values come from the first axis child of
        /// the logical parent.
        /// </summary>
        public static void NormalizeAccelerationDiffValueSELDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["IDP_Max_Acceleration"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].MyEncoder1.IDP_AUFL_MAX"] = null;
            NormalizeSpeedValueDCSVariables(variables);
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        // NormalizeSpeedValueSELDCS
        // NormalizeSpeedValueSEL for DCS
        // Changes an acceleration/ deceleration difference value from 0 mm/(sms) ... 51.200.000,00 mm/(sms) to a value of 0 ... 65535
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        IDP_Max_Acceleration, 0 ... 65535, input
        LogicalParent.Children[IDCH_Axis_1].MyEncoder1.IDP_AUFL_MAX, 0.00 ... 51.200.000,00 mm/(sms), input
        cdat_NormMaxSpeeds, CDAT, used from NormalizeSpeedValue function
        LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, used from NormalizeSpeedValue function
        LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge, 0 ... 16777215, input

        */
        public static object NormalizeAccelerationDiffValueSELDCS(IDictionary<string, object> variables)
        {
            // get input value
            double accAdaptValue = 0.0;
            if (!GetValue("Input", variables, ref accAdaptValue))
                return null;

            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return null;

            // call NormalizeSpeedValue to provide input to the Dll
            variables["Input"] = maxAcceleration;
            object normSpeed = NormalizeSpeedValueDCS(variables);
            if (normSpeed == null || !(normSpeed is int))
                return null;
            short maxNormSpeed = IntToShort((int)normSpeed, variables);

            SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normalValue = 0;

            // call calculation function
            // AngularDist = TRUE
            // Linear = FALSE
            // MaxPosDist = FALSE
            // norm_MaxSpeed = normSpeed
            if (RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 46,
                accAdaptValue, ref range, ref normalValue, maxNormSpeed, true) == 0)
                return null;

            return normalValue;
        }

        public static void NormalizeAccelerationDiffValueSLPVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["IDP_Max_Acceleration"] = null;
            variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = null;
            NormalizeSpeedValueVariables(variables);
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        // NormalizeAccelerationDiffValueSLP
        // Changes an acceleration/ deceleration difference value from 0 mm/sec² ... 2.560.000 mm/sec² to a value of 0 ... 65535
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        IDP_Max_Acceleration, 0 ... 65535, input
        UINT8 ptIDP_Limitations_Encoder/uint32_t m_E1_MaxAcceleration, 0.00 ... 51.200.000,00 mm/(sms), chapter 3.1 of document "Calculation EAnnearSLP for precut wires"
        cdat_NormMaxSpeeds, CDAT, used from NormalizeSpeedValue function
        IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, used from NormalizeSpeedValue function
        EAnnear_ptIDP_Cfg_ExtendedMesslaenge/m_EA_ExtendedLength, 0 ... 16777215, input

        */
        public static object NormalizeAccelerationDiffValueSLP(IDictionary<string, object> variables)
        {
            // get input value
            double accAdaptValue = 0.0;
            if (!GetValue("Input", variables, ref accAdaptValue))
                return null;

            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return null;

            // call NormalizeSpeedValue to provide input to the Dll
            variables["Input"] = maxAcceleration;
            object normSpeed = NormalizeSpeedValue(variables);
            if (normSpeed == null || !(normSpeed is int))
                return null;
            short maxNormSpeed = IntToShort((int)normSpeed, variables);

            SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normalValue = 0;

            // call calculation function
            // AngularDist = FALSE
            // Linear = TRUE
            // MaxPosDist = TRUE
            // norm_MaxSpeed = normSpeed
            if (RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 55,
                accAdaptValue, ref range, ref normalValue, maxNormSpeed, false) == 0)
                return null;

            return normalValue;
        }

        public static void NormalizeAccelerationDiffValueSLPDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["IDP_Max_Acceleration"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].MyEncoder1.IDP_AUFL_MAX"] = null;
            NormalizeSpeedValueDCSVariables(variables);
            RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        // NormalizeAccelerationDiffValueSLPDCS
        // NormalizeAccelerationDiffValueSLPDCS for DCS
        // Changes an acceleration/ deceleration difference value from 0 mm/sec² ... 2.560.000 mm/sec² to a value of 0 ... 65535
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        IDP_Max_Acceleration, 0 ... 65535, input
        UINT8 ptIDP_Limitations_Encoder/uint32_t m_E1_MaxAcceleration, 0.00 ... 51.200.000,00 mm/(sms), chapter 3.1 of document "Calculation EAnnearSLP for precut wires"
        cdat_NormMaxSpeeds, CDAT, used from NormalizeSpeedValue function
        IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, used from NormalizeSpeedValue function
        EAnnear_ptIDP_Cfg_ExtendedMesslaenge/m_EA_ExtendedLength, 0 ... 16777215, input

        */
        public static object NormalizeAccelerationDiffValueSLPDCS(IDictionary<string, object> variables)
        {
            // get input value
            double accAdaptValue = 0.0;
            if (!GetValue("Input", variables, ref accAdaptValue))
                return null;

            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return null;

            // call NormalizeSpeedValue to provide input to the Dll
            variables["Input"] = maxAcceleration;
            object normSpeed = NormalizeSpeedValueDCS(variables);
            if (normSpeed == null || !(normSpeed is int))
                return null;
            short maxNormSpeed = IntToShort((int)normSpeed, variables);

            SMXDeviceInterface_Conf.Config.Range_typ range = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normalValue = 0;

            // call calculation function
            // AngularDist = FALSE
            // Linear = TRUE
            // MaxPosDist = TRUE
            // norm_MaxSpeed = normSpeed
            if (RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 55,
                accAdaptValue, ref range, ref normalValue, maxNormSpeed, true) == 0)
                return null;

            return normalValue;
        }

        public static void DenormalizePositionValueVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorPos"] = null;
        }

        // DenormalizePositionValue
        // Changes a position value from a value that fits in a signed 32 bit value (int32) to unit
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorPos, 0 ... 2.147.483.647, input

        */
        public static object DenormalizePositionValue(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorPos value
            int factorPos = 0;
            if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref factorPos))
                return null;

            // prevent division by zero
            if (factorPos == 0)
                factorPos = 1;

            // This is the inverse of NormalizePositionValue. For example, 12345 with factor 1000
            // gives 12.345.
            return (double)input / factorPos;
        }

        public static void DenormalizePositionValueDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos"] = null;
        }

        // DenormalizePositionValueDCS
        // DenormalizePositionValue for DCS
        // Changes a position value from a value that fits in a signed 32 bit value (int32) to unit
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorPos, 0 ... 2.147.483.647, input

        */
        public static object DenormalizePositionValueDCS(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorPos value
            int factorPos = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos", variables, ref factorPos))
                return null;

            // prevent division by zero
            if (factorPos == 0)
                factorPos = 1;

            return (double)input / factorPos;
        }

        public static void DenormalizeSpeedValueVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = null;
        }

        // DenormalizeSpeedValue
        // Changes a speed value from a value that fits in a signed 32 bit value (int32) to 0.0 mm/s ... 409.600.000,0 mm/s
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, input
        */
        public static object DenormalizeSpeedValue(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorSpeed value
            int factorSpeed = 0;
            if (!GetValue("MyAxis.IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;

            // prevent division by zero
            if (factorSpeed == 0)
                factorSpeed = 1;

            // For example, 25050 with factor 100 gives 250.5.
            return (double)input / factorSpeed;
        }

        public static void DenormalizeSpeedValueDCSVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = null;
        }

        // DenormalizeSpeedValueDCS
        // DenormalizeSpeedValue for DCS
        // Changes a speed value from a value that fits in a signed 32 bit value (int32) to 0.0 mm/s ... 409.600.000,0 mm/s
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        MyAxis.IDP_Cfg_FactorSpeed, 0 ... 2.147.483.647, input
        */
        public static object DenormalizeSpeedValueDCS(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            // get factorSpeed value
            int factorSpeed = 0;
            if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed", variables, ref factorSpeed))
                return null;

            // prevent division by zero
            if (factorSpeed == 0)
                factorSpeed = 1;

            return (double)input / factorSpeed;
        }

        public static void DenormalizeAccelerationDiffValueVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Input"] = null;
            variables["NormalizedMaxAcceleration"] = null;
        }

        // DenormalizeAccelerationDiffValue
        // Changes an acceleration/ deceleration difference value from a value that fits in an unsigned 16 bit value (uint16, 0 ... 65535) to 0 mm/sec² ... 51.200.000 mm/sec²
        /*
        Parameters:
        Name, Type, Input/Output
        Input, double, input
        NormalizedMaxAcceleration, 0 ... 65535, input
        */
        public static object DenormalizeAccelerationDiffValue(IDictionary<string, object> variables)
        {
            // get input parameters
            double input = 0.0;
            if (!GetValue("Input", variables, ref input))
                return null;

            int normalizedMaxAcceleration = 0;
            if (!GetValue("NormalizedMaxAcceleration", variables, ref normalizedMaxAcceleration))
                return null;

            // compute the value
            if (input == 0.0)
                return null;
            double result = (int)Math.Ceiling(normalizedMaxAcceleration / input * 1000.0);

            return result;
        }

        /// <summary>
        /// Reads a variable only when its runtime type is exactly T. No conversion is done, so an
        /// int stored where a double is expected fails with a "Wrong variable type" note. On
        /// failure, output keeps the value it had on entry.
        /// </summary>
        public static bool GetValue<T>(string name, IDictionary<string, object> variables, ref T output)
        {
            // With no dictionary there is nowhere to write an error, so this just returns false.
            if (variables == null)
                return false;

            // check if value exists in dictionary
            if (!variables.ContainsKey(name))
            {
                // set error if not
                variables["Error"] = variables["Error"] + "Missing " + name + " variable." + "\r\n";
                return false;
            }

            // try to cast variable from dictionary to T
            object obj = variables[name];
            // A present but null value is treated as "not set". It returns false without adding to
            // Error, which is the state the ...Variables methods leave behind.
            if (obj == null)
            {
                // keep output at default
                return false;
            }
            if (obj.GetType() == typeof(T))
            {
                // return the variable
                output = (T)obj;
                return true;
            }

            // if wrong type, set error and return default value
            variables["Error"] = variables["Error"] + "Wrong variable type. Property: " + name + " is " + obj.GetType().ToString() + ", but should be " + typeof(T).ToString() + "." + "\r\n";
            return false;
        }

        /// <summary>
        /// Only the exact culture name "de-DE" gives German text. Any other or missing culture
        /// gives English. The unit part is left out when unit is null or empty.
        /// </summary>
        public static string GetLocalizedValueWasAdaptedToString(IDictionary<string, object> variables, object oldValue, object newValue, string unit)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (!string.IsNullOrEmpty(unit))
            {
                if (currentCultureName == "de-DE") return "Wert " + oldValue + " " + unit + " wurde geändert in " + newValue + " " + unit + ".";
                else return "Value " + oldValue + " " + unit + " was adapted to " + newValue + " " + unit + ".";
            }
            else
            {
                if (currentCultureName == "de-DE") return "Wert " + oldValue + " wurde geändert in " + newValue + ".";
                else return "Value " + oldValue + " was adapted to " + newValue + ".";
            }
        }

        /// <summary>
        /// Same German/English choice as above. The range text is "minimum - maximum" as given.
        /// </summary>
        public static string GetLocalizedValueIsOutOfRange(IDictionary<string, object> variables, string value, string minimum, string maximum)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE") return "Wert: " + value + " ist außerhalb des gültigen Beriches: " + minimum + " - " + maximum;
            else return "Value: " + value + " is out of range: " + minimum + " - " + maximum;
        }

        /// <summary>
        /// The text is identical to GetLocalizedValueIsOutOfRange.
        /// </summary>
        public static string GetLocalizedValueIsOutOfRangeMINAS(IDictionary<string, object> variables, string value, string minimum, string maximum) //Needed to add a new function for MINAS Acceleration/Deceleration due to the overlapping with the EAnnear one....
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE") return "Wert: " + value + " ist außerhalb des gültigen Beriches: " + minimum + " - " + maximum;
            else return "Value: " + value + " is out of range: " + minimum + " - " + maximum;
        }

        /// <summary>
        /// Translates only the listed English sentences, and only for "de-DE". Any other text is
        /// returned as given, so a caller's sentence must match one of these exactly to be
        /// translated.
        /// </summary>
        public static string GetLocalizedString(IDictionary<string, object> variables, string english)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE")
            {
                if (english == "Encoder 1 is not connected.") return "Geber 1 ist nicht verbunden.";
                if (english == "Axis is not connected.") return "Achse ist nicht verbunden.";
                if (english == "DivideByZeroException occured in range checker codes.") return "Division durch Null kann in Ausnahmen im Code der Bereichsprüfung vorkommen.";
                if (english == "IDP_UseFastChannel property not found.") return "IDP_UseFastChannel Eigenschaft nicht gefunden.";
                if (english == "Value must be greater than Lower Speed Threshold.") return "Wert muss größer als die untere Geschwindigkeitsschwelle.";
                return english;
            }
            else
            {
                return english;
            }
        }

        public static string GetLocalizedUpperlimitPositionX2(IDictionary<string, object> variables, string value, string lowerLimitPositionX1)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE") return "Obere Endposition X2 muss größer sein als die untere Endposition X1! Wert: " + value + " ist niedriger als " + lowerLimitPositionX1;
            else return "Upper limit position X2 must be bigger than Lower limit position X1! Value: " + value + " is lower then " + lowerLimitPositionX1;
        }

        public static string GetLocalizedNormalizedValueIsBigger32000(IDictionary<string, object> variables, string value)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE") return "Normalisierter Wert des Wertes: " + value + " ist größer als 32000, niedrigeren Wert eingestellt.";
            else return "Normalized value of value: " + value + " is bigger than 32000, set lower value.";
        }

        public static string GetLocalizedValueInMsIsNotDivided(IDictionary<string, object> variables, string cycleTime)
        {
            string currentCultureName = "";
            if (!GetValue("CurrentCultureName", variables, ref currentCultureName))
                currentCultureName = "en-US";

            if (currentCultureName == "de-DE") return "Wert in ms ist nicht teilbar ohne Rest durch " + cycleTime + ".";
            else return "Value in ms is not divided by " + cycleTime + " without rest.";
        }

        /// <summary>
        /// Clamps to 0 ... 255. Each clamp appends a note to Error, so the dictionary needs an
        /// "Error" key.
        /// </summary>
        public static byte IntToByte(int value, IDictionary<string, object> variables)
        {
            if (value > byte.MaxValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)byte.MaxValue + " by conversion to byte.\r\n";
                return byte.MaxValue;
            }
            if (value < byte.MinValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)byte.MinValue + " by conversion to byte.\r\n";
                return byte.MinValue;
            }

            return (byte)value;
        }

        /// <summary>
        /// Clamps to -32768 ... 32767 and notes the clamp in Error.
        /// </summary>
        public static short IntToShort(int value, IDictionary<string, object> variables)
        {
            if (value > short.MaxValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)short.MaxValue + " by conversion to short.\r\n";
                return short.MaxValue;
            }
            if (value < short.MinValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)short.MinValue + " by conversion to short.\r\n";
                return short.MinValue;
            }

            return (short)value;
        }

        /// <summary>
        /// Clamps to 0 ... 65535 and notes the clamp in Error.
        /// </summary>
        public static ushort IntToUshort(int value, IDictionary<string, object> variables)
        {
            if (value > ushort.MaxValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)ushort.MaxValue + " by conversion to ushort.\r\n";
                return ushort.MaxValue;
            }
            if (value < ushort.MinValue)
            {
                variables["Error"] = variables["Error"] + "Int value: " + value + " clip to " + (int)ushort.MinValue + " by conversion to ushort.\r\n";
                return ushort.MinValue;
            }

            return (ushort)value;
        }

        // ComputeSqrt
        /*
        Parameters:
        Name, Type, Input/Output
        IDP_Delay, double - in seconds, input
        */
        public static void ComputeSqrtVariables(IDictionary<string, object> variables)
        {
            if (variables == null)
                return;
            
            // input
            variables["IDP_Delay"] = null;
        }

        public static object ComputeSqrt(IDictionary<string, object> variables)
        {
            // get input value
            double input = 0.0;
            if (!GetValue("IDP_Delay", variables, ref input))
                return null;


            // A negative delay gives NaN from Math.Sqrt rather than an error.
            return Math.Sqrt(input);
        }

        public static void ComplexFunctionTestVariables(IDictionary<string, object> variables)
        {
        }

        /// <summary>
        /// Sample rule: valid range 10 ... 100 mm, with 123 used when Value cannot be read.
        /// </summary>
        public static object ComplexFunctionTest(IDictionary<string, object> variables)
        {
            // set default value to 123
            double defaultValue = 123;
            variables["DefaultValue"] = defaultValue;

            // get double variable "Value" from variables dictionary. If it does not exist, set value to default value.
            double currentValue = 0.0;
            if (!GetValue("Value", variables, ref currentValue))
                currentValue = defaultValue;

            // Error is cleared after the read, so a "Missing Value" note written by GetValue is
            // discarded.
            variables["Error"] = "";

            // validate parameter
            if (currentValue >= 10 && currentValue <= 100)
            {
                // set validation parameters
                variables["ValueValidation"] = true;
                variables["ValidationResult"] = string.Empty;
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, currentValue.ToString(), "10", "100");
            }

            // set parameter restrictions
            variables["Minimum"] = (double)10;
            variables["Maximum"] = (double)100;
            variables["Unit"] = "mm";

            return "";
        }

        /// <summary>
        /// Declares the union of the inputs for normalizing and denormalizing a position.
        /// </summary>
        public static void NormalizationPositionAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            NormalizePositionValueVariables(variables);
            DenormalizePositionValueVariables(variables);
        }

        public static object NormalizationPositionAdaptationFunction(IDictionary<string, object> variables)
        {
            // get input value
            double inputValue = 0.0;
            // Without a readable Value there is nothing to adapt, so this returns null. The unit
            // is optional and stays empty.
            if (!GetValue("Value", variables, ref inputValue))
                return null;

            string unit = "";
            GetValue("Unit", variables, ref unit);

            // normalize value
            variables["Input"] = inputValue;
            object normValue = NormalizePositionValue(variables);
            if (normValue == null || !(normValue is int))
                return inputValue;

            // denormalize value
            variables["Input"] = (double)(int)normValue;
            object denormValue = DenormalizePositionValue(variables);
            if (denormValue == null || !(denormValue is double))
                return inputValue;

            // set adapted description
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, inputValue, denormValue, unit);

            return denormValue;
        }

        /// <summary>
        /// Declares Input and the X axis connector factor. It does not reuse
        /// NormalizePositionValueVariables.
        /// </summary>
        public static void NormalizationPositionAdaptationFunctionSmfXVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            variables["Input"] = null;
            variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
        }

        public static object NormalizationPositionAdaptationFunctionSmfX(IDictionary<string, object> variables)
        {
            // The connector's factor is copied under the key NormalizePositionValue reads, so the
            // shared function can be used. The source key must exist in the dictionary.
            variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisXInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
            return NormalizationPositionAdaptationFunction(variables);
        }

        public static void NormalizationPositionAdaptationFunctionSmfYVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            variables["Input"] = null;
            variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
        }

        public static object NormalizationPositionAdaptationFunctionSmfY(IDictionary<string, object> variables)
        {
            // Same as the X variant, using the Y axis connector.
            variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
            return NormalizationPositionAdaptationFunction(variables);
        }

        public static void NormalizationSpeedAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;

            // Declares the union of the inputs for normalizing and denormalizing a speed.
            NormalizeSpeedValueVariables(variables);
            DenormalizeSpeedValueVariables(variables);
        }

        public static object NormalizationSpeedAdaptationFunction(IDictionary<string, object> variables)
        {
            // get input value
            double inputValue = 0.0;
            if (!GetValue("Value", variables, ref inputValue))
                return null;

            string unit = "";
            GetValue("Unit", variables, ref unit);

            // normalize value
            variables["Input"] = inputValue;
            object normValue = NormalizeSpeedValue(variables);
            if (normValue == null || !(normValue is int))
                return inputValue;

            // denormalize value
            variables["Input"] = (double)(int)normValue;
            object denormValue = DenormalizeSpeedValue(variables);
            if (denormValue == null || !(denormValue is double))
                return inputValue;

            // set adapted description
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, inputValue, denormValue, unit);

            return denormValue;
        }

        // NormalizationStandardLatencyTimeFunction
        // Client: DBPS, Fenlara and independent drives, SYSTEM>SDCONFIG>LATENCY TIME
        // Input: 1 ... 32000 in us
        // Output: 1 ... 32000 in us
        // This is an internal SD Config time and it does not had to be multiple of the cycle time!
        public static void NormalizationStandardLatencyTimeFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;
        }

        public static object NormalizationStandardLatencyTimeFunction(IDictionary<string, object> variables)
        {
            // get input value
            double inputValue = 0.0;
            if (!GetValue("Value", variables, ref inputValue))
                return null;

            string unit = "";
            GetValue("Unit", variables, ref unit);

            // set output value
            double outputValue = (short)inputValue;
            // The description is written even when the value is unchanged.
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, inputValue, outputValue, unit);

            return outputValue;
        }

        public static void NormalizationAccDiffSELAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;
            variables["IDP_Max_Acceleration"] = null;

            NormalizeAccelerationDiffValueSELVariables(variables);
            NormalizeSpeedValueVariables(variables);
            DenormalizeAccelerationDiffValueVariables(variables);
        }

        public static object NormalizationAccDiffSELAdaptationFunction(IDictionary<string, object> variables)
        {
            // get input value
            double inputValue = 0.0;
            // Unlike the position and speed functions, a missing Value returns 0.0 here instead of
            // null.
            if (!GetValue("Value", variables, ref inputValue))
                return inputValue;

            // get maxAcceleration value
            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return inputValue;

            string unit = "";
            GetValue("Unit", variables, ref unit);

            // normalize value
            variables["Input"] = inputValue;
            // This call overwrites Input with IDP_Max_Acceleration, so Input is set again before
            // each later step.
            object normValue = NormalizeAccelerationDiffValueSEL(variables);
            if (normValue == null || !(normValue is int))
                return inputValue;

            // normalize value
            variables["Input"] = maxAcceleration;
            // The maximum acceleration is normalized as a speed to give the scale that is passed
            // as NormalizedMaxAcceleration.
            object normMaxAcceleration = NormalizeSpeedValue(variables);
            if (normMaxAcceleration == null || !(normMaxAcceleration is int))
                return inputValue;

            // denormalize value
            variables["Input"] = (double)(int)normValue;
            variables["NormalizedMaxAcceleration"] = (int)normMaxAcceleration;
            object denormValue = DenormalizeAccelerationDiffValue(variables);
            if (denormValue == null || !(denormValue is double))
                return inputValue;

            // set adapted description
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, inputValue, denormValue, unit);

            return denormValue;
        }

        public static void NormalizationAccDiffSLPAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;
            variables["IDP_Max_Acceleration"] = null;

            NormalizeAccelerationDiffValueSLPVariables(variables);
            NormalizeSpeedValueVariables(variables);
            DenormalizeAccelerationDiffValueVariables(variables);
        }

        public static object NormalizationAccDiffSLPAdaptationFunction(IDictionary<string, object> variables)
        {
            // get input value
            double inputValue = 0.0;
            // A missing Value returns 0.0, the default, rather than null.
            if (!GetValue("Value", variables, ref inputValue))
                return inputValue;

            // get maxAcceleration value
            double maxAcceleration = 0.0;
            if (!GetValue("IDP_Max_Acceleration", variables, ref maxAcceleration))
                return inputValue;

            string unit = "";
            GetValue("Unit", variables, ref unit);

            // normalize value
            variables["Input"] = inputValue;
            // Input is overwritten by this call, and reset below.
            object normValue = NormalizeAccelerationDiffValueSLP(variables);
            if (normValue == null || !(normValue is int))
                return inputValue;

            // normalize value
            variables["Input"] = maxAcceleration;
            object normMaxAcceleration = NormalizeSpeedValue(variables);
            if (normMaxAcceleration == null || !(normMaxAcceleration is int))
                return inputValue;

            // denormalize value
            variables["Input"] = (double)(int)normValue;
            variables["NormalizedMaxAcceleration"] = (int)normMaxAcceleration;
            object denormValue = DenormalizeAccelerationDiffValue(variables);
            if (denormValue == null || !(denormValue is double))
                return inputValue;

            // set adapted description
            variables["Description"] = GetLocalizedValueWasAdaptedToString(variables, inputValue, denormValue, unit);

            return denormValue;
        }

        /// <summary>
        /// Declares only Value, Description and Unit.
        /// </summary>
        public static void CycleTimeAdaptationFunctionVariables(IDictionary<string, object> variables)
        {
            // inputs
            variables["Value"] = null;
            variables["Description"] = null;
            variables["Unit"] = null;
        }
    }
}
