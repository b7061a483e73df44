/*
 * Computes the allowed range, default and normalized integer for a configuration input selected by
 * a function code. It builds a peripheral configuration structure from a variable dictionary and
 * runs it through SP100Norm.CHK_input. Callers first register the needed keys with one of the
 * Variables methods. They then call CallDllsp100NormDllFunction, directly or through the
 * ForDefault, ForMin, ForMax and preset getters, which reads cycle time, encoder maximum, axis
 * index and extended measuring length from the same dictionary and falls back to defaults where
 * these are absent. The dcs flag switches the key paths and fill routines to the
 * LogicalParent-based forms, and a native export of the same check is also declared with its own
 * thin wrapper.
 */
using System.Collections.Generic;
using System.Runtime.InteropServices;

namespace Configuration
{
    public static class RangeCheckerWrapper
    {
        /// <summary>
        /// Native entry point called with the Cdecl convention; its parameter order puts the cycle
        /// time before the axis index and acceleration, unlike the managed wrapper below.
        /// </summary>
        [DllImport("dllsp100Norm.dll", CallingConvention = CallingConvention.Cdecl)]
        public static extern int dllsp100NormCheck(int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref int o_normVal, double i_Zykluszeit, int i_actAxis, short i_actAcc);

        /// <summary>
        /// Reorders the arguments into the native order, so a caller passes axis, acceleration and
        /// cycle time, which are then forwarded as cycle time, axis and acceleration.
        /// </summary>
        public static int dllsp100NormCheckInterface(int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref int o_normVal, int i_actAxis, short i_accMax, double i_Zykluszeit)
        {
            return dllsp100NormCheck(i_fkt, ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, i_Zykluszeit, i_actAxis, i_accMax);
        }

        /// <summary>
        /// Registers the inputs this calculation reads, with the encoder maximum and the extended
        /// measuring length added as null placeholders so the keys exist before values are supplied.
        /// </summary>
        public static void CallDllsp100NormDllFunctionVariables(IDictionary<string, object> variables)
        {
            SMXConfigPeripherie.FillConfigPeripherieStructureVariables(variables);

            variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = null;
            variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Same registration as the non-DCS variant, but with keys addressed through
        /// LogicalParent.Children, matching the paths read when dcs is true.
        /// </summary>
        public static void CallDllsp100NormDllFunctionVariablesDCS(IDictionary<string, object> variables)
        {
            SMXConfigPeripherie.FillConfigPeripherieStructureVariablesDCS(variables);

            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_AUFL_MAX"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
        }

        /// <summary>
        /// Clears range and normInt first, so every early return leaves min, max, def and the
        /// normalized value at zero. The cycle time defaults to 0.008 unless IDP_SSX_Cycle_Time
        /// holds a value; that value must be a boxed double, or the unboxing cast throws. The fill
        /// routine may then change cycletime through its ref parameter.
        /// </summary>
        public static int CallDllsp100NormDllFunction(IDictionary<string, object> variables, int i_fkt, double value, ref SMXDeviceInterface_Conf.Config.Range_typ range, ref int normInt, short accMax = 1, bool dcs = false)
        {
            range.min = 0;
            range.max = 0;
            range.def = 0;
            normInt = 0;
            int returnLocal = 0;
            smx_cfg.SMXConfigPeripherie_TYP pTypLocaltest = new smx_cfg.SMXConfigPeripherie_TYP();
            pTypLocaltest.Initialize();
            double cycletime = 0.008;
            if (variables.ContainsKey("IDP_SSX_Cycle_Time") && variables["IDP_SSX_Cycle_Time"] != null)
            {
                cycletime = (double)variables["IDP_SSX_Cycle_Time"];
            }

            if (dcs)
            {
                if (!SMXConfigPeripherie.FillConfigPeripherieStructureDCS(variables, ref pTypLocaltest, ref cycletime))
                {
                    // A failed fill appends a line to the accumulated Error text and returns 0
                    // without running the check.
                    variables["Error"] = variables["Error"]?.ToString() + "FillConfigPeripherieStructure failed.\r\n";
                    return 0;
                }
            }
            else
            {
                if (!SMXConfigPeripherie.FillConfigPeripherieStructure(variables, ref pTypLocaltest, ref cycletime))
                {
                    variables["Error"] = variables["Error"]?.ToString() + "FillConfigPeripherieStructure failed.\r\n";
                    return 0;
                }
            }

            int curIAUFL_MAX = 0;
            if (dcs)
            {
                // When the lookup reports no value, the encoder maximum falls back to 2000000; it
                // is passed on as a double.
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_AUFL_MAX", variables, ref curIAUFL_MAX))
                {
                    curIAUFL_MAX = 2000000;
                }
            }
            else
            {
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_AUFL_MAX", variables, ref curIAUFL_MAX))
                {
                    curIAUFL_MAX = 2000000;
                }
            }
            int curAxisPosition = 0;
            if (variables.ContainsKey("_AxisPosition") && variables["_AxisPosition"] != null)
            {
                // _AxisPosition selects the axis, and later indexes io_pTyp.Axis, so it must be a
                // boxed int that is a valid index; without the key, axis 0 is used.
                curAxisPosition = (int)variables["_AxisPosition"];
            }
            bool curExtendedMesslaenge = false;
            if (dcs)
            {
                if (!RangeCalculator.GetValue<bool>("LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge", variables, ref curExtendedMesslaenge))
                {
                    curExtendedMesslaenge = false;
                }
            }
            else
            {
                if (!RangeCalculator.GetValue<bool>("MyAxis.IDP_ExtendedMesslaenge", variables, ref curExtendedMesslaenge))
                {
                    curExtendedMesslaenge = false;
                }
            }

            returnLocal = dllsp100NormCheckInterface(variables, i_fkt, ref pTypLocaltest, value, ref range, ref normInt, curAxisPosition, accMax, cycletime, curIAUFL_MAX, curExtendedMesslaenge);

            return returnLocal;
        }

        /// <summary>
        /// The same check for a value measured by the given device.
        /// </summary>
        public static int CallDllsp100NormDllFunction(IDictionary<string, object> variables, int i_fkt, double value, ref SMXDeviceInterface_Conf.Config.Range_typ range, ref int normInt, ReadRange.InputDevice device, bool dcs = false)
        {
            // The device enum is cast to short and passed in the accMax slot, so it reaches
            // SP100Norm as ActAcc.
            return CallDllsp100NormDllFunction(variables, i_fkt, value, ref range, ref normInt, (short)device, dcs);
        }

        /// <summary>
        /// Runs the check with value 0 and returns only the range default; if the fill fails, the
        /// zeroed range yields 0.
        /// </summary>
        public static double CallDllsp100NormDllFunctionForDefault(IDictionary<string, object> variables, int i_fkt)
        {
            SMXDeviceInterface_Conf.Config.Range_typ rangeLocal = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normInt = 0;
            int result = Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, 0, ref rangeLocal, ref normInt);
            return rangeLocal.def;
        }

        public static double CallDllsp100NormDllFunctionForMin(IDictionary<string, object> variables, int i_fkt)
        {
            SMXDeviceInterface_Conf.Config.Range_typ rangeLocal = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normInt = 0;
            int result = Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, 0, ref rangeLocal, ref normInt);
            return rangeLocal.min;
        }

        /// <summary>
        /// Runs the check with value 0 and returns the range maximum, which the called method takes
        /// from the dictionary entries as read there.
        /// </summary>
        public static double CallDllsp100NormDllFunctionForMax(IDictionary<string, object> variables, int i_fkt, double i_AUFL_MAX, bool ExtendedMesslaenge)
        {
            SMXDeviceInterface_Conf.Config.Range_typ rangeLocal = new SMXDeviceInterface_Conf.Config.Range_typ();
            int normInt = 0;
            int result = Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, i_fkt, 0, ref rangeLocal, ref normInt);
            return rangeLocal.max;
        }

        /// <summary>
        /// Each preset getter below is paired with a Variables method that registers the same
        /// non-DCS keys, since every getter calls the check with dcs left false.
        /// </summary>
        public static void GetSEL_AccDiffMax_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSEL_AccDiffMax_Preset(IDictionary<string, object> variables)
        {
            // The double default is truncated toward zero by the int cast, so a default of 12.9
            // becomes 12, and it is returned boxed as object.
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 46);
        }

        public static void GetSLP_AccDiffMax_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSLP_AccDiffMax_Preset(IDictionary<string, object> variables)
        {
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 55);
        }

        public static void GetSEL_SpeedMax_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSEL_SpeedMax_Preset(IDictionary<string, object> variables)
        {
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 44);
        }

        public static void GetSEL_Latenztime_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSEL_Latenztime_Preset(IDictionary<string, object> variables)
        {
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 43);
        }

        public static void GetSLP_SpeedMax_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSLP_SpeedMax_Preset(IDictionary<string, object> variables)
        {
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 53);
        }

        public static void GetSLP_Latenztime_PresetVariables(IDictionary<string, object> variables)
        {
            Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
        }

        public static object GetSLP_Latenztime_Preset(IDictionary<string, object> variables)
        {
            return (int)Configuration.RangeCheckerWrapper.CallDllsp100NormDllFunctionForDefault(variables, 52);
        }


        /// <summary>
        /// Forwards to the managed check, carrying the encoder maximum and the extended measuring
        /// flag that the native signature lacks.
        /// </summary>
        public static int dllsp100NormCheckInterface(IDictionary<string, object> variables, int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref int o_normVal, int i_actAxis, short i_accMax, double i_Zykluszeit, double i_AUFL_MAX, bool ExtendedMesslaenge)
        {
            return dllsp100NormCheck(variables, i_fkt, ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, i_Zykluszeit, i_actAxis, i_accMax, i_AUFL_MAX, ExtendedMesslaenge);
        }

        /// <summary>
        /// Runs SP100Norm.CHK_input with the axis, acceleration and cycle time from the caller. If
        /// the result is 0, it sets io_pTyp back from a snapshot taken before the check.
        /// </summary>
        public static int dllsp100NormCheck(IDictionary<string, object> variables, int i_fkt, ref smx_cfg.SMXConfigPeripherie_TYP io_pTyp, double i_val, ref SMXDeviceInterface_Conf.Config.Range_typ o_rangeTyp, ref int o_normVal, double i_Zykluszeit, int i_actAxis, short i_actAcc, double i_AUFL_MAX, bool ExtendedMesslaenge)
        {
            int result = 0;

            var m = new
            SP100Norm();
            m.Zykluszeit = i_Zykluszeit;
            m.ActAxis = i_actAxis;
            m.ActAcc = i_actAcc;
            smx_cfg.SMXConfigPeripherie_TYP tmp = new smx_cfg.SMXConfigPeripherie_TYP();
            tmp.Initialize();
            // tmp takes io_pTyp's state before CHK_input can modify it through its ref parameter.
            tmp.Set(ref io_pTyp);
            // The mask 2 tests the second-lowest bit of Modes: a Modes value of 6 (binary 110)
            // gives linear movement, and 5 (binary 101) gives rotatory movement.
            if (BIT_CHECK(io_pTyp.Axis[i_actAxis].Modes, 2))
            {
                m.Mvmt = AxisCfg.MVMTTYP.eLinear;
            }
            else
            {
                m.Mvmt = AxisCfg.MVMTTYP.eRotatory;
            }
            m.ActDevice = AxisCfg.DVCTYP.eUnknown;

            // This cycle time is read again from the dictionary and passed to CHK_input, while
            // i_Zykluszeit goes to m.Zykluszeit. Both default to 0.008, but they differ when the
            // fill routine changed the caller's value.
            double IDP_SSX_Cycle_Time = 0.008;
            if (variables.ContainsKey("IDP_SSX_Cycle_Time") && variables["IDP_SSX_Cycle_Time"] != null)
            {
                IDP_SSX_Cycle_Time = (double)variables["IDP_SSX_Cycle_Time"];
            }

            // With both the position and speed factors at or below zero, function codes above 8
            // return 0 without running the check; codes up to 8 still run. For example, code 44 on
            // an axis with both factors 0 gives result 0, and the range is left unchanged.
            if (io_pTyp.Axis[i_actAxis].FaktorPos <= 0 && io_pTyp.Axis[i_actAxis].FaktorSpeed <= 0 && i_fkt > 8)
            {
                result = 0;
            }
            else
            {
                result = m.CHK_input(i_fkt, ref io_pTyp, i_val, ref o_rangeTyp, ref o_normVal, i_AUFL_MAX, ExtendedMesslaenge, IDP_SSX_Cycle_Time);
            }
            if (result == 0)
            {
                // A zero result, whether from the guard or from CHK_input, sets the configuration
                // structure back to its state before the check.
                io_pTyp.Set(ref tmp);
            }

            return result;
        }

        /// <summary>
        /// Takes a mask, not a bit index: BIT_CHECK(x, 4) tests bit 2, and it is true when any bit
        /// of the mask is set in number.
        /// </summary>
        public static bool BIT_CHECK(int number, int bitMask)
        {
            return ((number) & (bitMask)) != 0;
        }
    }
}
