/*
 * Validates and adapts timing parameters kept in a shared string-keyed variable dictionary, and
 * computes encoder normalization values from measure lengths, resolutions, speeds and cycle times.
 * Most public functions come with a method ending in Variables that seeds the keys it uses with
 * null. The matching function reads its inputs through GetValue and returns null when a required
 * key cannot be read. It then writes results such as Unit, DefaultValue, Minimum, Maximum,
 * ValueValidation, ValidationResult or Description back into the same dictionary. Complex
 * functions report validity and return an empty string, while adaptation functions return the
 * corrected value. The private encoder helpers are pure calculations that share GetK_n_factor for
 * unit scaling and ROUND for rounding, and shift results appear as inputs of the normalization
 * helpers.
 */
using System;
using System.Collections.Generic;
using System.Text;

namespace Configuration
{
    public static partial class RangeCalculator
    {
        /// <summary>
        /// Berechnung der Cycle-Time-Anpassungsfunktion für DI_SMVA_TELE_PAR_ValueInMS
        /// </summary>
        public static Object CycleTimeAdaptationFunction(IDictionary<string, Object> variables)
        {
            // Value, Unit and _CycleTime are all required; if any of them is missing, the function
            // returns null and leaves Description untouched.
            double inputValue = 0.0;
            if (!RangeCalculator.GetValue<double>("Value", variables, ref inputValue))
                return null;

            string unit = "";
            if (!RangeCalculator.GetValue<string>("Unit", variables, ref unit))
                return null;

            int cycleTime = 0;
            if (!RangeCalculator.GetValue<int>("_CycleTime", variables, ref cycleTime))
                return null;

            // The value is converted to milliseconds because the cycle time is compared in
            // milliseconds; any unit other than "s" or "min" is taken as already being in
            // milliseconds.
            double tempValue = inputValue;
            if (unit == "s")
                tempValue = 1000.0 * inputValue;
            else if (unit == "min")
                tempValue = 60000.0 * inputValue;

            // This rounds down to a whole number of cycles and then raises the result to at least
            // one cycle. For example, 2.5 with unit "s" and a cycle of 8 becomes 2500 ms, which
            // rounds to 312 * 8 = 2496, and that is returned as 2.496.
            double value = CalcTime(tempValue, cycleTime);
            if (value < cycleTime)
                value = cycleTime;

            // This converts back to the caller's unit so the returned value and the description
            // match the input unit.
            if (unit == "s")
                value /= 1000.0;
            else if (unit == "min")
                value /= 60000.0;

            variables["Description"] = RangeCalculator.GetLocalizedValueWasAdaptedToString(variables, inputValue, value, unit);

            return value;
        }
        /// <summary>
        /// Declares the keys ClampingIntFunction exchanges; the _Step key it also reads is not
        /// seeded here, just as the other underscore-prefixed keys in this class are not.
        /// </summary>
        public static void ClampingIntFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["Value"] = null; // input
            variables["Description"] = null; // output
            variables["Unit"] = null; // input
        }
        /// <summary>
        /// Snaps an integer down to a multiple of _Step. All three inputs are required.
        /// </summary>
        public static Object ClampingIntFunction(IDictionary<string, Object> variables)
        {
            int inputValue = 0;
            if (!RangeCalculator.GetValue<int>("Value", variables, ref inputValue))
                return null;

            string unit = "";
            if (!RangeCalculator.GetValue<string>("Unit", variables, ref unit))
                return null;

            int step = 0;
            if (!RangeCalculator.GetValue<int>("_Step", variables, ref step))
                return null;

            // Integer division truncates toward zero, so 17 with step 5 gives 15 and -17 gives
            // -15. A step of 0 throws DivideByZeroException.
            int result = (inputValue / step) * step;

            variables["Description"] = RangeCalculator.GetLocalizedValueWasAdaptedToString(variables, inputValue, result, unit);
            return result;
        }
        /// <summary>
        /// Berechnung der zeitrelevanten Werte für DI_SMVA_TELE_PAR_ValueInMS
        /// </summary>
        private static double CalcTime(double value, int cycleTime)
        {
            // The int cast truncates the quotient toward zero, so the result is the largest whole
            // multiple of cycleTime not above a positive value. For example, 2500 with 8 gives 312
            // * 8 = 2496.
            return (((int)(((double)value) / cycleTime)) * cycleTime);
        }
        /// <summary>
        /// Seeds only the unit key; Value, _CycleTime and _Maximum are read by TimerComplexFunction
        /// without being seeded here.
        /// </summary>
        public static void TimerComplexFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["IDP_Delay_Unit"] = null; // input
        }
        public static Object TimerComplexFunction(IDictionary<string, Object> variables)
        {
            // Value is optional; when it is absent, the default of one cycle time is validated
            // instead.
            double inputValue = 0;
            bool valueParameter = false;
            if (RangeCalculator.GetValue<double>("Value", variables, ref inputValue))
                valueParameter = true;

            string unitParam = null;
            // A missing unit falls back to milliseconds, and that choice is published back through
            // the Unit key.
            if (!RangeCalculator.GetValue<string>("IDP_Delay_Unit", variables, ref unitParam))
                unitParam = "ms";

            int cycleTime = 0;
            if (!RangeCalculator.GetValue<int>("_CycleTime", variables, ref cycleTime))
                return null;

            variables["Unit"] = unitParam;

            // The default equals one cycle, which is also the minimum, so the default always
            // passes both the range check and the multiple check.
            double defaultValue = cycleTime;
            variables["DefaultValue"] = defaultValue;
            if (!valueParameter)
                inputValue = defaultValue;

            double minValue = cycleTime;
            // The upper limit is expressed in milliseconds. A _Maximum key that exists but cannot
            // be read also falls back to this limit.
            double maxValue = 3.1999992E7;
            if (variables.ContainsKey("_Maximum"))
            {
                if (!RangeCalculator.GetValue<double>("_Maximum", variables, ref maxValue))
                    maxValue = 3.1999992E7;
            }

            double timerValueInMs = 0;

            // The minimum and maximum are converted into the caller's unit for the range check and
            // for publishing, while the value is converted to milliseconds for the cycle-multiple
            // check.
            if (unitParam == "ms")
            {
                timerValueInMs = inputValue;
            }
            else if (unitParam == "s")
            {
                minValue = minValue / 1000.0;
                maxValue = maxValue / 1000.0;
                timerValueInMs = inputValue * 1000;
            }
            else if (unitParam == "min")
            {
                minValue = minValue / 60000.0;
                maxValue = maxValue / 60000.0;
                timerValueInMs = inputValue * 60000;
            }
            else
            {
                // For an unknown unit, the limits stay in milliseconds and timerValueInMs stays 0,
                // so the multiple check passes and only the range check decides the result.
                variables["Error"] = "Unknow timer unit.";
            }

            variables["Minimum"] = minValue;
            variables["Maximum"] = maxValue;

            if (inputValue >= minValue && inputValue <= maxValue)
            {
                // No delta -> range validated
                if (timerValueInMs == CalcTime(timerValueInMs, cycleTime))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = RangeCalculator.GetLocalizedValueInMsIsNotDivided(variables, cycleTime.ToString());
                }
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = RangeCalculator.GetLocalizedValueIsOutOfRange(variables, inputValue.ToString(), minValue.ToString(), maxValue.ToString());
            }

            // The outcome travels in ValueValidation and ValidationResult; the empty return value
            // only signals that the required inputs were present.
            return "";
        }

        /// <summary>
        /// Declares the delay and its unit, which TimerNormalizationFunction both requires.
        /// </summary>
        public static void TimerNormalizationFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["IDP_Delay"] = null; // input
            variables["IDP_Delay_Unit"] = null; // input
        }
        /// <summary>
        /// Converts a delay into a count of 8 ms steps, clamped to the range 1 through 4999999.
        /// </summary>
        public static Object TimerNormalizationFunction(IDictionary<string, Object> variables)
        {
            double delay = 0.0;
            if (!RangeCalculator.GetValue<double>("IDP_Delay", variables, ref delay))
                return null;

            string unit = null;
            if (!RangeCalculator.GetValue<string>("IDP_Delay_Unit", variables, ref unit))
                return null;

            // Each branch converts to milliseconds, divides by 8 and truncates. For example, 2 s
            // becomes 2000 / 8 = 250, and 0.5 ms becomes 0, which is then lifted to 1.
            int timeInMs = 1;

            if (unit == "ms")
            {
                timeInMs = (int)(delay / 8);
            }
            else if (unit == "s")
            {
                timeInMs = (int)((delay * 1000.0) / 8);
            }
            else if (unit == "min")
            {
                timeInMs = (int)((delay * 60000.0) / 8);
            }
            else
            {
                // Unlike TimerComplexFunction, an unknown unit here sets Error and also returns
                // null.
                variables["Error"] = "Unknow timer unit.";
                return null;
            }
            // To below Min
            if (timeInMs < 1)
                timeInMs = 1;
            // To above Max
            else if (timeInMs > 4999999)
                timeInMs = 4999999;

            return timeInMs;
        }
        /// <summary>
        /// Seeds no keys, although SMMCCycleTimeComplexFunction reads four master cycle times and
        /// Value.
        /// </summary>
        public static void SMMCCycleTimeComplexFunctionVariables(IDictionary<string, Object> variables)
        {
        }

        public static Object SMMCCycleTimeComplexFunction(IDictionary<string, Object> variables)
        {
            // All four master cycle times are required; a master value of 0 makes the modulo
            // checks below throw DivideByZeroException.
            int[] masterCycleTime = new int[4] { 1, 1, 1, 1 };

            if (!RangeCalculator.GetValue<int>("_masterCycleTime0", variables, ref masterCycleTime[0]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime1", variables, ref masterCycleTime[1]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime2", variables, ref masterCycleTime[2]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime3", variables, ref masterCycleTime[3]))
                return null;

            int inputValue = 0;
            bool valueParameter = false;
            if (RangeCalculator.GetValue<int>("Value", variables, ref inputValue))
                valueParameter = true;

            string unitParam = "ms";
            variables["Unit"] = unitParam;

            // When Value is absent, 16 ms is validated.
            int defaultValue = 16;
            variables["DefaultValue"] = defaultValue;
            if (!valueParameter)
                inputValue = defaultValue;

            int minValue = 1;
            int maxValue = int.MaxValue;
            variables["Minimum"] = minValue;
            variables["Maximum"] = maxValue;

            if (inputValue >= minValue && inputValue <= maxValue)
            {
                string nonMatchingCycleTimes = "";
                // Only the first master that does not divide the value is reported. For example,
                // with masters 1, 2, 4 and 8, a value of 12 fails at 8 because 12 % 8 = 4, so the
                // message names 8.
                for (int i = 0; i < masterCycleTime.Length; i++)
                {
                    if (inputValue % masterCycleTime[i] != 0)
                    {
                        nonMatchingCycleTimes = masterCycleTime[i].ToString();
                        break;
                    }
                }
                if (string.IsNullOrEmpty(nonMatchingCycleTimes))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = RangeCalculator.GetLocalizedValueInMsIsNotDivided(variables, nonMatchingCycleTimes.ToString());
                }
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = RangeCalculator.GetLocalizedValueIsOutOfRange(variables, inputValue.ToString(), minValue.ToString(), maxValue.ToString());
            }

            return "";


        }
        /// <summary>
        /// Declares the input value and the Description output; the four master cycle times are
        /// read without being seeded.
        /// </summary>
        public static void SMMCCycleTimeAdaptationFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["Value"] = null; // input
            variables["Description"] = null; // output
        }

        public static Object SMMCCycleTimeAdaptationFunction(IDictionary<string, Object> variables)
        {
            // The adapted result is a common multiple of all four masters that is at least the
            // input.
            int[] masterCycleTime = new int[4] { 1, 1, 1, 1 };

            if (!RangeCalculator.GetValue<int>("_masterCycleTime0", variables, ref masterCycleTime[0]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime1", variables, ref masterCycleTime[1]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime2", variables, ref masterCycleTime[2]))
                return null;

            if (!RangeCalculator.GetValue<int>("_masterCycleTime3", variables, ref masterCycleTime[3]))
                return null;

            int inputValue = 0;
            if (!RangeCalculator.GetValue<int>("Value", variables, ref inputValue))
                return null;

            int result = inputValue;
            bool isChanged;

            // Each pass raises the result to the next multiple of any master it does not divide.
            // Because raising it for one master can break divisibility by another, passes repeat
            // until one full pass makes no change. For example, masters 4 and 6 with input 5: 5
            // becomes 8, 8 becomes 12, and a second pass leaves 12 unchanged.
            do
            {
                isChanged = false;
                for (int i = 0; i < masterCycleTime.Length; i++)
                {
                    if (result % masterCycleTime[i] != 0)
                    {
                        result = masterCycleTime[i] * (1 + (result / masterCycleTime[i]));
                        isChanged = true;
                    }
                }
            } while (isChanged);

            // The description is always in milliseconds because this function has no unit input.
            variables["Description"] = RangeCalculator.GetLocalizedValueWasAdaptedToString(variables, inputValue, result, "ms");

            return result;
        }
        /// <summary>
        /// Declares the cycle time and the optional default timeout that SMMCTimeoutComplexFunction
        /// reads.
        /// </summary>
        public static void SMMCTimeoutComplexFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["IDP_SMMC_Cycle_Time"] = null; // input
            variables["IDP_SMMC_Timeout_Default"] = null; // input
        }

        public static Object SMMCTimeoutComplexFunction(IDictionary<string, Object> variables)
        {
            // The cycle time is required and serves as both the minimum and the divisor; a cycle
            // time of 0 makes the modulo below throw for any non-negative value.
            int cycleTimeSCMMC = 1;
            if (!RangeCalculator.GetValue<int>("IDP_SMMC_Cycle_Time", variables, ref cycleTimeSCMMC))
                return null;

            int inputValue = 0;
            bool valueParameter = false;
            if (RangeCalculator.GetValue<int>("Value", variables, ref inputValue))
                valueParameter = true;

            string unitParam = "ms";
            variables["Unit"] = unitParam;

            // The default is 32 ms unless IDP_SMMC_Timeout_Default supplies another value; it is
            // the value validated when Value is absent.
            int defaultValue = 32;
            int timeoutDefault = 0;
            if (RangeCalculator.GetValue<int>("IDP_SMMC_Timeout_Default", variables, ref timeoutDefault))
                defaultValue = timeoutDefault;
            variables["DefaultValue"] = defaultValue;
            if (!valueParameter)
                inputValue = defaultValue;

            int minValue = cycleTimeSCMMC;
            int maxValue = int.MaxValue;
            variables["Minimum"] = minValue;
            variables["Maximum"] = maxValue;

            if (inputValue >= minValue && inputValue <= maxValue)
            {
                string nonMatchingCycleTimes = "";
                // For example, with a cycle of 8, a value of 30 leaves remainder 6, so the message
                // names 8; a value of 32 passes.
                if (inputValue % cycleTimeSCMMC != 0)
                {
                    nonMatchingCycleTimes = cycleTimeSCMMC.ToString();
                }

                if (string.IsNullOrEmpty(nonMatchingCycleTimes))
                {
                    variables["ValueValidation"] = true;
                    variables["ValidationResult"] = "";
                }
                else
                {
                    variables["ValueValidation"] = false;
                    variables["ValidationResult"] = RangeCalculator.GetLocalizedValueInMsIsNotDivided(variables, nonMatchingCycleTimes.ToString());
                }
            }
            else
            {
                variables["ValueValidation"] = false;
                variables["ValidationResult"] = RangeCalculator.GetLocalizedValueIsOutOfRange(variables, inputValue.ToString(), minValue.ToString(), maxValue.ToString());
            }

            return "";


        }
        /// <summary>
        /// Declares the inputs and output of SMMCTimeoutAdaptationFunction.
        /// </summary>
        public static void SMMCTimeoutAdaptationFunctionVariables(IDictionary<string, Object> variables)
        {
            variables["IDP_SMMC_Cycle_Time"] = null; // input for cycle time
            variables["Value"] = null; // input for value
            variables["Description"] = null; // output
        }

        /// <summary>
        /// Rounds a timeout up to the next multiple of the cycle time.
        /// </summary>
        public static Object SMMCTimeoutAdaptationFunction(IDictionary<string, Object> variables)
        {
            int cycleTimeSCMMC = 1;
            if (!RangeCalculator.GetValue<int>("IDP_SMMC_Cycle_Time", variables, ref cycleTimeSCMMC))
                return null;

            int inputValue = 0;
            if (!RangeCalculator.GetValue<int>("Value", variables, ref inputValue))
                return null;

            int result = inputValue;
            // Values that are already multiples are kept; other values move to the next multiple
            // above. For example, with a cycle of 8, 30 becomes 8 * (1 + 3) = 32.
            if (inputValue % cycleTimeSCMMC != 0)
            {
                result = cycleTimeSCMMC * (1 + (inputValue / cycleTimeSCMMC));
            }

            variables["Description"] = RangeCalculator.GetLocalizedValueWasAdaptedToString(variables, inputValue, result, "ms");

            return result;
        }
        /// <summary>
        /// Tightens an earlier validation: a value that already passed is marked invalid when it
        /// exceeds the speed limit.
        /// </summary>
        private static void CheckSpeedWith_DEM_Limit_Speed(IDictionary<string, Object> variables)
        {
            // The Value has to be valid
            bool valueValidation = false;
            // The check runs only when ValueValidation is present and true, so a failed result and
            // its message are never overwritten.
            if (!RangeCalculator.GetValue<bool>("ValueValidation", variables, ref valueValidation) || !valueValidation)
                return;

            double defaultValue = 0.0;
            double inputValue = 0.0;

            if (!RangeCalculator.GetValue<double>("Value", variables, ref inputValue))
                if (!RangeCalculator.GetValue<double>("DefaultValue", variables, ref defaultValue))
                    return;

            // The comparison needs Value itself; if Value cannot be read, the validation stays as
            // it was.
            if (!RangeCalculator.GetValue<double>("Value", variables, ref inputValue))
                return;

            double DEM_Limit_Speed = 0.0;
            // A missing or negative limit skips the check.
            if (!RangeCalculator.GetValue<double>("IDP_DEM_Limit_Speed", variables, ref DEM_Limit_Speed) || DEM_Limit_Speed < 0.0)
                return;

            string DEM_Limit_Speed_Unit = "";
            // The leading space lets the unit be appended directly after each number in the
            // message.
            if (RangeCalculator.GetValue<string>("IDP_DEM_Limit_Speed.Unit", variables, ref DEM_Limit_Speed_Unit))
                DEM_Limit_Speed_Unit = " " + DEM_Limit_Speed_Unit;

            // The comparison is strict, so a value equal to the limit still passes.
            if (inputValue > DEM_Limit_Speed)
            {
                variables["ValueValidation"] = false;
                string cultureName = "";
                // German text is used only for de-DE; every other culture, including a missing
                // culture name, gets English.
                if (!RangeCalculator.GetValue<string>("CurrentCultureName", variables, ref cultureName))
                    cultureName = "en-US";

                if (cultureName == "de-DE")
                    variables["ValidationResult"] = "Wert: " + inputValue.ToString() + DEM_Limit_Speed_Unit + " ist größer als die DEM Geschwindigkeitsschwelle: " + DEM_Limit_Speed.ToString() + DEM_Limit_Speed_Unit;
                else
                    variables["ValidationResult"] = "Value: " + inputValue.ToString() + DEM_Limit_Speed_Unit + " is greater than DEM Limit Speed: " + DEM_Limit_Speed.ToString() + DEM_Limit_Speed_Unit;
            }
        }
        /// <summary>
        /// Berechnung der Messweglaenge
        /// </summary>
        private static int CalcMeasureDistance(int defaultValue, int unit, int encoderResolution)
        {
            // Unit 1 keeps the default and divides by 1000, unit 3 uses 1800 divided by 360, and
            // units 2, 4 and 5 use fixed distances with a factor of 1. Any other unit keeps the
            // default with a factor of 1.
            int measureDistance = defaultValue; // Mikrometer
            if (unit == 2)
                measureDistance = 50; // Winkelgrad
            else if (unit == 3)
                measureDistance = 1800; // Arcminute
            else if (unit == 4 || unit == 5)
                measureDistance = 500; // SGU (DC) oder Spannungseinheiten (DC)

            int unitFactor = (unit == 1) ? 1000 : 1;
            if (unit == 3)
                unitFactor = 360;

            // Integer division truncates here, so a unit 1 default of 1500 gives an iT of 1.
            int iT = measureDistance / unitFactor;
            int Rg = encoderResolution * 4; // Rg=RG*4

            double Q = (double)Rg * (double)iT; // Q=Rg*iT

            // Log(Q) / Log(2) is log2(Q), so R is the power of two just above Q. For example, Q =
            // 200000 gives h = 18 and R = 262144.
            int h = 1 + (int)(System.Math.Log(Q) / System.Math.Log(2));

            double R;

            R = System.Math.Pow(2, h); // R=2^h

            // Unit 3 uses a 95% threshold and other units use 85%. When Q falls short of the
            // threshold, the threshold is mapped back into distance units; otherwise the chosen
            // distance is returned unchanged.
            if (unit == 3)
            {
                if (Q < 0.95 * R)
                {
                    return (int)(0.95 * R * 1 / Rg * unitFactor);
                }
                else
                {
                    return measureDistance;
                }
            }
            else
            {
                if (Q < 0.85 * R)
                {
                    // For example, unit 2 with a resolution of 1000 gives Rg = 4000 and Q =
                    // 200000, which is below 0.85 * 262144 = 222822.4, so the result is
                    // (int)(222822.4 / 4000) = 55.
                    return (int)(0.85 * R * 1 / Rg * unitFactor);
                }
                else
                {
                    return measureDistance;
                }
            }
        }
        /// <summary>
        /// Berechnung der Messweglaenge (Version for MINAS)
        /// </summary>
        private static int CalcMeasureDistanceMINAS(int defaultValue, int unit, int encoderResolution, int encoderImpulseMultiplier)
        {
            // Chooses the same distances and unit factors as CalcMeasureDistance, but Rg is the
            // resolution times the given multiplier instead of times 4, and the 95% threshold
            // applies to every unit.
            int measureDistance = defaultValue; // Mikrometer
            int unitFactor = 1;
            if (unit == 1)
            {
                unitFactor = 1000;
            }
            if (unit == 3)
            {
                unitFactor = 360;
            }


            if (unit == 2)
            {
                measureDistance = 50; // Winkelgrad
            }
            else if (unit == 3)
            {
                measureDistance = 1800; // Arcminute
            }
            else if (unit == 4 || unit == 5)
            {
                measureDistance = 500; // SGU (DC) oder Spannungseinheiten (DC)
            }


            // A resolution of 0 is treated as 1 so the cap below can divide by it; a multiplier of
            // 0 still makes that division throw.
            if (encoderResolution == 0)
                encoderResolution = 1;
            // This caps the distance so that iT * Rg stays within int range. For example, a
            // resolution of 1000000 with a multiplier of 4 allows an iT of at most 536, so a unit
            // 1 distance of 1000000 becomes 536000.
            if (measureDistance / unitFactor > (int.MaxValue / (encoderResolution * encoderImpulseMultiplier)))
            {
                measureDistance = (int.MaxValue / (encoderResolution * encoderImpulseMultiplier)) * unitFactor;
            }

            int iT = measureDistance / unitFactor;
            int Rg = encoderResolution * encoderImpulseMultiplier;

            double Q = (double)Rg * (double)iT; // Q=Rg*iT

            int h = 1 + (int)(System.Math.Log(Q) / System.Math.Log(2));

            double R;

            R = System.Math.Pow(2, h); // R=2^h

            {
                if (Q < 0.95 * R)
                {
                    return (int)(0.95 * R * 1 / Rg * unitFactor);
                }
                else
                {
                    return measureDistance;
                }
            }
        }
        /// <summary>
        /// Berechnung des Faktors Pos
        /// </summary>
        private static double CalcFactorPos(int measureDistance, bool ExtendedMesslaenge)
        {
            // Returns the largest power of ten not above 2^24 / measureDistance, or 2^20 /
            // measureDistance when extended is false. For example, a distance of 50 gives 20971.52
            // and so 10000, and a distance of 2000000 gives 0.52 and so 0.1.
            if (ExtendedMesslaenge)
            {
                return System.Math.Pow(10, System.Math.Floor(System.Math.Log10((double)(1.0 * 16777216) / measureDistance)));
            }
            else
            {
                return System.Math.Pow(10, System.Math.Floor(System.Math.Log10((double)(1.0 * 1048576) / measureDistance)));
            }
        }
        /// <summary>
        /// Berechnung des Encoder_Shift_Pos
        /// </summary>
        private static int CalcEncoderShiftPos(int unit, int measureDistance, double factorPos, bool bSingleTurn, int encoderFactor)
        {
            double K_n_factor = GetK_n_factor(unit);

            // For a factor of at least 1, this multiplier is 1 and drops out of the product.
            int x_10_factorPos = (factorPos < 1) ? (int)factorPos : 1;

            double Temp_Calc = 1 / ((double)measureDistance * encoderFactor * K_n_factor * x_10_factorPos);

            int encoderShiftPos;
            // log10(x) / log10(2) is log2(x), and the floor gives the largest shift for which the
            // scaled distance fits in 2^30 (single-turn) or 2^31. For example, 55 * 4000 with K =
            // 1 gives floor(log2(2^31 / 220000)) = 13, or 12 for single-turn.
            if (bSingleTurn)
                encoderShiftPos = (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 30) * Temp_Calc) / System.Math.Log10(2));
            else
                encoderShiftPos = (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 31) * Temp_Calc) / System.Math.Log10(2));

            // Shifts above 26 are capped at 26.
            if (encoderShiftPos <= 26)
                return encoderShiftPos;
            else
                return 26;
        }
        /// <summary>
        /// Berechnung des Normalisierungsfaktors Encoder_Norm_Pos
        /// </summary>
        private static int CalcEncoderNormPos(int unit, int measureDistance, double factorPos, bool bSingleTurn, int encoderFactor, int encoderShiftPos)
        {
            double K_n_factor = GetK_n_factor(unit);

            // For example, shift 12, encoder factor 4000, K = 1 and factorPos 10000 give 4096 *
            // 4000 / 10000 = 1638.4, which rounds to 1638.
            int encoderNormPos = (int)ROUND(System.Math.Pow(2, encoderShiftPos) * encoderFactor * K_n_factor / factorPos, 0, true);

            // For single-turn, the norm is raised by one when the scaled full range, divided by
            // the norm, reaches measureDistance. In the example above, 4096 * 4000 / 1638 = 10002
            // is at least 55, so the norm becomes 1639.
            if (bSingleTurn && (int)(System.Math.Pow(2, encoderShiftPos) * encoderFactor / encoderNormPos) >= measureDistance)
            {
                encoderNormPos += 1;
            }

            return encoderNormPos;
        }
        /// <summary>
        /// Berechnung des Normalisierungsfaktors Encoder_Norm_Pos für BELSARO MotionControl
        /// </summary>
        private static int CalcEncoderNormPosSCU(int unit, int axisFactorPos, int resolution, int shiftPos)
        {
            double K_n_factor = GetK_n_factor(unit);

            // Both scale values are 1, so the result reduces to round(2^shiftPos * resolution * K
            // / axisFactorPos). For example, unit 1, shift 10, resolution 5000 and axis factor 1
            // give 5120.
            double axisScaleFactor = 1;		//Zur Umrechnung von nanomechanische Einheiten pro NM_AxisScale in mm-Einheiten
            double axisScaleDivisor = 1;	//NM_AxisScaleDivisor im PS_IPO_Axis = 1 nach DTS 631078
            
            return (int)ROUND(System.Math.Pow(2, shiftPos) * (axisScaleDivisor * resolution * axisScaleFactor * K_n_factor) / axisFactorPos, 0, true);
        }
        /// <summary>
        /// Berechnung des Normalisierungsfaktors Encoder_Norm_Speed für BELSARO MotionControl
        /// </summary>
        private static int CalcEncoderNormSpeedSCU(int unit, double axisFactorSpeed, int resolution, int shiftSpeed, double cycleTime)
        {
            double K_n_factor = GetK_n_factor(unit);

            // With both scale values at 1, the result is round(2^shiftSpeed * cycleTime *
            // resolution * K / axisFactorSpeed), computed in double.
            double axisScaleFactor = 1;		//Zur Umrechnung von nanomechanische Einheiten pro NM_AxisScale in mm-Einheiten
			double axisScaleDivisor = 1;	//NM_AxisScaleDivisor im PS_IPO_Axis = 1 nach DTS 631078
            
            return (int)ROUND(System.Math.Pow(2, shiftSpeed) * (cycleTime * resolution * axisScaleFactor * K_n_factor) / axisFactorSpeed, 0, true);
        }
        /// <summary>
        /// Berechnung des Parameters x_10_factorPos
        /// </summary>
        private static int GetX_10_factorPos(int unit, double factorPos, int encoderResolution)
        {
            double comp1;
            // Takes the larger of 1 / factorPos and the per-increment unit size (1000 / resolution
            // for unit 1, 360 / resolution for unit 3, 1 / resolution otherwise) and returns its
            // decimal exponent. For example, unit 1 with factorPos 10000 and resolution 2000
            // compares 0.0001 with 0.5, so floor(log10 0.5) = -1.
            double userUnitAxis = (unit == 1) ? 1000 : 1;
            double comp2 = 1 / factorPos;
            double comp3 = (unit == 3) ? userUnitAxis / (encoderResolution * GetK_n_factor(unit)) : userUnitAxis / encoderResolution;

            if (comp3 > comp2)
                comp1 = comp3;
            else
                comp1 = comp2;

            return (int)System.Math.Floor(System.Math.Log10(comp1));
        }
        /// <summary>
        /// Berechnung des Faktors Speed
        /// </summary>
        private static double CalcFactorSpeed(int maxSpeed)
        {
            // This is the largest power of ten not above 16000 / maxSpeed. For example, 3000 gives
            // 1 and 100 gives 100.
            double temp = System.Math.Pow(10, System.Math.Floor(System.Math.Log10(16000.0 / maxSpeed)));

            // Any maxSpeed above 16000 would give 0.1 or less, so those speeds always return 1
            // instead.
            if ((maxSpeed > 16000) && (temp < 1))
                return 1;
            else
                return temp;
        }
        /// <summary>
        /// Berechnung des Encoder_Shift_Speed
        /// </summary>
        private static int CalcEncoderShiftSpeed(int unit, int maxSpeed, double factorSpeed, bool bSingleTurn, int encoderFactor, double cycleTime)
        {
            double K_n_factor = GetK_n_factor(unit);

            int x_10_factorSpeed = (factorSpeed < 1) ? (int)factorSpeed : 1;

            double maxSpeedTempAxis;
            // Unit 5 speeds are divided by 60 before scaling; CalcEncoderNormSpeed multiplies the
            // factor by 60 for the same unit.
            if (unit == 5)
                maxSpeedTempAxis = maxSpeed / 60.0;
            else
                maxSpeedTempAxis = maxSpeed;

            // For example, unit 2, maxSpeed 3000, a cycle time of 0.002 and an encoder factor of
            // 4000 give a denominator of 48000. Then floor(log2(2^31 / 48000)) = 15, and shifts
            // above 24 are capped at 24.
            double Temp_Calc = 1 / (2 * cycleTime * maxSpeedTempAxis * encoderFactor * K_n_factor * x_10_factorSpeed);

            int encoderShiftSpeed;
            if (bSingleTurn)
                encoderShiftSpeed = (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 30) * Temp_Calc) / System.Math.Log10(2));
            else
                encoderShiftSpeed = (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 31) * Temp_Calc) / System.Math.Log10(2));


            if (encoderShiftSpeed <= 24)
                return encoderShiftSpeed;
            else
                return 24;
        }

        /// <summary>
        /// Berechnung des Encoder_Shift_Speed2
        /// </summary>
        private static int CalcEncoderShiftSpeed2(int unit, int maxSpeed, double factorSpeed, bool bSingleTurn, int encoderFactor, double cycleTime)
        {
            double K_n_factor = GetK_n_factor(unit);

            double maxSpeedTempAxis;
            if (unit == 5)
                maxSpeedTempAxis = maxSpeed / 60.0;
            else
                maxSpeedTempAxis = maxSpeed;

            // Math.Log(x, 2) is log2, and both roundings go to the nearest value with ties to even
            // instead of flooring. With the inputs from the previous example, 2^31 / 48000 rounds
            // to 44739, whose log2 of about 15.45 rounds to 15.
            int encoderShiftSpeed2 = (int)System.Math.Round(System.Math.Log(System.Math.Round(System.Math.Pow(2, 31) / (encoderFactor * K_n_factor * 2 * maxSpeedTempAxis * cycleTime)), 2));

            if (encoderShiftSpeed2 <= 24)
                return encoderShiftSpeed2;
            else
                return 24;
        }
        /// <summary>
        /// Berechnung des Encoder_Shift_Pos
        /// </summary>
        private static int CalcEncoderShiftPosSCU(int unit, bool bSingleTurn, int Messlaenge_Lo, int Messlaenge_Hi, int resolution)
        {
            double K_n_factor = GetK_n_factor(unit);

            double axisScaleFactor = 1;		//Zur Umrechnung von nanomechanische Einheiten pro NM_AxisScale in mm-Einheiten
            double x_10_factorPos = 1;

            // The measure span (Hi - Lo) * 2 is formed in int arithmetic before conversion to
            // double. No cap is applied here. For example, unit 1, resolution 1000 and a span from
            // -500000 to 500000 give a denominator of 2000000 and a shift of 10.
            double Temp_Calc = 1 / (resolution * (double)((Messlaenge_Hi - Messlaenge_Lo) * 2) * axisScaleFactor * K_n_factor * x_10_factorPos);

            if (bSingleTurn)
                return (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 30) * Temp_Calc) / System.Math.Log10(2));
            else
                return (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 31) * Temp_Calc) / System.Math.Log10(2));
        }
        /// <summary>
        /// Berechnung des Encoder_Shift_Speed
        /// </summary>
        private static int CalcEncoderShiftSpeedSCU(int unit, bool bSingleTurn, int Messlaenge_Lo, int Messlaenge_Hi, int resolution, double cycleTime, int maxSpeed)
        {
            double K_n_factor = GetK_n_factor(unit);

            double axisScaleFactor = 1;		//Zur Umrechnung von nanomechanische Einheiten pro NM_AxisScale in mm-Einheiten
            double x_10_factorSpeed = 1;

            double maxSpeedTempAxis;
            if (unit == 5)
                maxSpeedTempAxis = maxSpeed / 60.0;
            else
                maxSpeedTempAxis = maxSpeed;

            // This works like CalcEncoderShiftSpeed with the multiplier and scale fixed at 1, and
            // returns the floored log2 without the cap of 24.
            double Temp_Calc = 1 / (resolution * 2 * maxSpeedTempAxis * cycleTime * axisScaleFactor * K_n_factor * x_10_factorSpeed);

            if (bSingleTurn)
                return (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 30) * Temp_Calc) / System.Math.Log10(2));
            else
                return (int)System.Math.Floor(System.Math.Log10(System.Math.Pow(2, 31) * Temp_Calc) / System.Math.Log10(2));
        }
        /// <summary>
        /// Berechnung des Normalisierungsfaktors Encoder_Norm_Speed
        /// </summary>
        private static int CalcEncoderNormSpeed(int unit, double factorSpeed, int encoderFactor, int encoderShiftSpeed, double cycleTime)
        {
            double K_n_factor = GetK_n_factor(unit);

            // For unit 5, multiplying the factor by 60 offsets the division of the speed by 60
            // when the shift is computed. For example, shift 15, cycle time 0.002, encoder factor
            // 4000, K = 1 and factor 1 give exactly 262144.
            if (unit == 5)
                factorSpeed = factorSpeed * 60;

            return (int)ROUND(System.Math.Pow(2, encoderShiftSpeed) * cycleTime * encoderFactor * K_n_factor / factorSpeed, 0, true);
        }
        /// <summary>
        /// Berechnung des Normalisierungsfaktors Encoder_Norm_Speed
        /// </summary>
        private static int CalcEncoderNormSpeed2(int unit, double factorSpeed, int encoderFactor, int encoderShiftSpeed, double cycleTime)
        {
            double K_n_factor = GetK_n_factor(unit);

            // Same formula as CalcEncoderNormSpeed but without the unit 5 adjustment.
            return (int)ROUND(System.Math.Pow(2, encoderShiftSpeed) * cycleTime * encoderFactor * K_n_factor / factorSpeed, 0, true);
        }
        /// <summary>
        /// Berechnung des Parameters x_10_factorSpeed
        /// </summary>
        private static int GetX_10_factorSpeed(double factorSpeed)
        {
            // Returns the decimal exponent of 1 / factorSpeed, so a factor of 100 gives -2 and a
            // factor of 1 gives 0.
            return (int)System.Math.Floor(System.Math.Log10(1 / factorSpeed));
        }
        /// <summary>
        /// Berechnung des Skalierungsfaktors der Streckengeber
        /// </summary>
        private static double GetK_n_factor(int unit)
        {
            // These factors are the reciprocals of the unit factors 1000 and 360 used for units 1
            // and 3 in the measure-distance calculations; every other unit is unscaled.
            if (unit == 1)
                return 0.001;
            else if (unit == 3)
                return 0.002777777777777778; // 1 / 360
            else
                return 1.0;
        }
        /// <summary>
        /// Rundung eines Fließkommazahl.
        /// </summary>
        private static double ROUND(double eNumber, int iDigits, bool roundMode)
        {
            // Because the digit count is negated, the factor is 1 when iDigits is 0, as every
            // caller in this class passes. A positive iDigits such as 2 gives a factor of 0.01 and
            // rounds to a multiple of 100.
            iDigits *= -1;

            // Rounding works on the magnitude and then restores the sign. In mode true, halves go
            // away from zero, so 2.5 gives 3 and -2.5 gives -3. In mode false, the ceiling of the
            // magnitude is taken, so 2.1 gives 3 and -2.1 gives -3.
            bool blnIsNegative = (eNumber < 0);
            double real = (eNumber < 0) ? -1f * eNumber : eNumber;
            double factor = System.Math.Pow(10, iDigits);

            if (roundMode == true)
            {
                eNumber = (double)((double)System.Math.Floor(((double)real) * factor + 0.5) / factor);
            }
            else
            {
                eNumber = (double)((double)System.Math.Ceiling(((double)real) * factor) / factor);
            }

            if (blnIsNegative)
            {
                eNumber *= -1;
            }

            return eNumber;
        }
        /// <summary>
        /// Konvertiert einen Float-Wert in einen IEEE-754 Format.
        /// Nur für 32-Bit
        /// </summary>
        private static double FloatToBinary(float f)
        {
            // The four bytes of f are read back as a single at offset 0 and widened to double, so
            // the value returned is f's own value.
            byte[] data = System.BitConverter.GetBytes(f);
            return BitConverter.ToSingle(data, 0);
        }
    }
}
