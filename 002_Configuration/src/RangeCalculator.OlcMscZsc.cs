/*
 * Computes value ranges, defaults and validation results for several safety-function parameters,
 * working on one shared string-keyed dictionary. Each parameter has a pair of methods. The method
 * ending in Variables declares keys by inserting them with null values, mostly through shared
 * helpers. The other method reads those keys, calls a shared calculation or the range wrapper with
 * a fixed function code, and writes outputs such as Minimum, Maximum, DefaultValue, Unit,
 * ValueValidation and ValidationResult back into the same dictionary. The DCS variants mirror the
 * plain ones but call the DCS helpers; for the limit-speed pair they read axis data under
 * LogicalParent.Children[IDCH_Axis_1] instead of MyAxis.
 */
using System;
using System.Collections.Generic;
using static SMXDeviceInterface_Conf.Config;

namespace Configuration
{
	public static partial class RangeCalculator
	{
		/// <summary>
		/// Declares every connector-side key that OLC_PosSmfY copies, each set to null. OLC_PosSmfY
		/// reads them with the dictionary indexer rather than GetValue, so with a standard
		/// dictionary any key left out here would throw KeyNotFoundException there.
		/// </summary>
		public static void OLC_PosSmfYVariables(IDictionary<string, object> variables)
		{
			// Axis-level keys come first, then the same field set for MyEncoder1 and MyEncoder2.
			// Each name must match the source key in OLC_PosSmfY character for character, because
			// the two lists are not derived from each other.
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_ClassID"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_GeneralFlags"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_Modes"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_AxisCfgId"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_SectionLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_SpeedFilter"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_MaximalSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_Unit"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Encoder_Type"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ClassID"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_GeneralFlags"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Modes"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ExtModes"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusIdx"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ResolvParam"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Offset"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Resolution"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FilterTime"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataIdx"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskErr"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskDef"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FrameLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ClassID"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_GeneralFlags"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Modes"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ExtModes"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftSpeed"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusIdx"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ResolvParam"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Offset"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Resolution"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FilterTime"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataLength"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataIdx"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskErr"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskDef"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FrameLength"] = null;
			// These trailing keys sit outside the encoder blocks. Only MyEncoder1 gets an
			// IDP_AUFL_MAX entry. IDP_Cfg_FactorPos was already set above, so this line just
			// writes null to the same entry again.
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_CycleTime"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Position_Unit"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_ExtendedMesslaenge"] = null;
			variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_AUFL_MAX"] = null;
		}

		/// <summary>
		/// Re-keys the Y-axis connector data under the MyAxis prefix, then runs the shared position
		/// calculation with function code 51 and false, and returns its result as is. Unlike
		/// MSC_Overspeed, this method has no DivideByZeroException handler, so any exception from
		/// the shared calculation reaches the caller.
		/// </summary>
		public static object OLC_PosSmfY(IDictionary<string, object> variables)
		{
			// Each assignment stores the source entry's value without any conversion, so a null
			// source gives a null MyAxis entry. All copies are made before the shared call at the
			// end of the method.
			variables["MyAxis.IDP_Cfg_ClassID"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_ClassID"];
			variables["MyAxis.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_GeneralFlags"];
			variables["MyAxis.IDP_Cfg_Modes"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_Modes"];
			variables["MyAxis.IDP_Cfg_AxisCfgId"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_AxisCfgId"];
			variables["MyAxis.IDP_Cfg_SectionLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_SectionLength"];
			variables["MyAxis.IDP_Cfg_SpeedFilter"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_SpeedFilter"];
			variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
			variables["MyAxis.IDP_Cfg_FactorSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorSpeed"];
			variables["MyAxis.IDP_Cfg_MaximalSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_MaximalSpeed"];
			variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdPos"];
			variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_CutoffThresholdSpeed"];
			variables["MyAxis.IDP_Cfg_Unit"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_Unit"];
			variables["MyAxis.IDP_Encoder_Type"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Encoder_Type"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_ClassID"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ClassID"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_GeneralFlags"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_Modes"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Modes"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_ExtModes"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ExtModes"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_NormPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormPos"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_NormSpeed"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftPos"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ShiftSpeed"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_StatusLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusLength"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_StatusIdx"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusIdx"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_ResolvParam"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_ResolvParam"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_Offset"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Offset"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_Resolution"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_FilterTime"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FilterTime"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_DataLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataLength"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_DataIdx"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_DataIdx"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskErr"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskErr"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskDef"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_StatusMaskDef"];
			variables["MyAxis.MyEncoder1.IDP_Cfg_FrameLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_Cfg_FrameLength"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_ClassID"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ClassID"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_GeneralFlags"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_GeneralFlags"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_Modes"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Modes"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_ExtModes"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ExtModes"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_NormPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormPos"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_NormSpeed"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftPos"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ShiftSpeed"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_StatusLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusLength"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_StatusIdx"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusIdx"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_ResolvParam"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_ResolvParam"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_Offset"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Offset"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_Resolution"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_Resolution"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_FilterTime"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FilterTime"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_DataLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataLength"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_DataIdx"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_DataIdx"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskErr"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskErr"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskDef"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_StatusMaskDef"];
			variables["MyAxis.MyEncoder2.IDP_Cfg_FrameLength"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder2.IDP_Cfg_FrameLength"];
			variables["MyAxis.IDP_CycleTime"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_CycleTime"];
			// Writes MyAxis.IDP_Cfg_FactorPos a second time from the same source key, which leaves
			// the value written earlier unchanged.
			variables["MyAxis.IDP_Cfg_FactorPos"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Cfg_FactorPos"];
			variables["MyAxis.IDP_Position_Unit"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_Position_Unit"];
			variables["MyAxis.IDP_ExtendedMesslaenge"] = variables["Connectors[AxisYInput].Connection.LogicalParent.IDP_ExtendedMesslaenge"];
			variables["MyAxis.MyEncoder1.IDP_AUFL_MAX"] = variables["Connectors[AxisYInput].Connection.LogicalParent.MyEncoder1.IDP_AUFL_MAX"];
			// Control reaches the shared calculation only after every MyAxis key has been written.
			return SafetyFunctionCommonPositionComplexFunction(variables, 51, false);
		}

		/// <summary>
		/// Delegates entirely to the shared acceleration-difference key set; no extra keys are
		/// added.
		/// </summary>
		public static void OLC_AccDiffMaxVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonAccelerationDiffComplexFunctionVariables(variables);
		}

		/// <summary>
		/// Passes function code 55 with no exception handling. A DivideByZeroException here is
		/// therefore not turned into the 0 to 1 fallback range used by the MSC methods.
		/// </summary>
		public static object OLC_AccDiffMax(IDictionary<string, object> variables)
		{
			return SafetyFunctionCommonAccelerationDiffComplexFunction(variables, 55);
		}

		/// <summary>
		/// DCS counterpart of OLC_AccDiffMaxVariables, delegating to the DCS key set.
		/// </summary>
		public static void OLC_AccDiffMaxDCSVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonAccelerationDiffComplexFunctionDCSVariables(variables);
		}

		/// <summary>
		/// Uses the same code 55 as OLC_AccDiffMax and likewise has no exception handling.
		/// </summary>
		public static object OLC_AccDiffMaxDCS(IDictionary<string, object> variables)
		{
			return SafetyFunctionCommonAccelerationDiffComplexFunctionDCS(variables, 55);
		}

		/// <summary>
		/// Uses the shared speed key set plus IDP_DEM_Limit_Speed and its unit. They are inserted
		/// after the helper runs, so they end up present and null even if the helper does not touch
		/// them.
		/// </summary>
		public static void MSC_SpeedMaxVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonSpeedComplexFunctionVariables(variables);
			variables["IDP_DEM_Limit_Speed"] = null;
			variables["IDP_DEM_Limit_Speed.Unit"] = null;
		}

		/// <summary>
		/// Runs the shared speed calculation with code 71. On success it calls
		/// CheckSpeedWith_DEM_Limit_Speed and then returns the calculation's result unchanged.
		/// </summary>
		public static object MSC_SpeedMax(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				result = SafetyFunctionCommonSpeedComplexFunction(variables, 71, false);
			}
			catch (DivideByZeroException)
			{
				// Fallback when the calculation divides by zero: range 0 to 1 with default 1,
				// marked invalid with a localized message, and an empty string is returned.
				// Entries the calculation wrote before throwing, other than these five, keep
				// whatever value they had. The limit check below is skipped on this path.
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			// Runs only after a successful calculation, once its outputs are already in the
			// dictionary.
			CheckSpeedWith_DEM_Limit_Speed(variables);
			return result;
		}

		/// <summary>
		/// DCS key set plus the same two IDP_DEM_Limit_Speed entries as MSC_SpeedMaxVariables.
		/// </summary>
		public static void MSC_SpeedMaxDCSVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonSpeedComplexFunctionDCSVariables(variables);
			variables["IDP_DEM_Limit_Speed"] = null;
			variables["IDP_DEM_Limit_Speed.Unit"] = null;
		}

		/// <summary>
		/// Same flow as MSC_SpeedMax, using the DCS speed calculation.
		/// </summary>
		public static object MSC_SpeedMaxDCS(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				// Same code 71 and the same false argument as the non-DCS method; only the helper
				// differs.
				result = SafetyFunctionCommonSpeedComplexFunctionDCS(variables, 71, false);
			}
			catch (DivideByZeroException)
			{
				// Same five fallback entries as MSC_SpeedMax. The limit check is skipped here as
				// well.
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			CheckSpeedWith_DEM_Limit_Speed(variables);
			return result;
		}

		/// <summary>
		/// Delegates entirely to the shared acceleration key set.
		/// </summary>
		public static void MSC_AccMaxVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonAccelerationComplexFunctionVariables(variables);
		}

		/// <summary>
		/// Runs the shared acceleration calculation with code 72, guarded against division by zero.
		/// No limit check follows.
		/// </summary>
		public static object MSC_AccMax(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				result = SafetyFunctionCommonAccelerationComplexFunction(variables, 72);
			}
			catch (DivideByZeroException)
			{
				// Division-by-zero fallback: range 0 to 1, default 1, invalid, localized message,
				// empty string returned.
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			// On success the shared calculation's result is passed through untouched.
			return result;
		}

		/// <summary>
		/// DCS counterpart of MSC_AccMaxVariables.
		/// </summary>
		public static void MSC_AccMaxDCSVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonAccelerationComplexFunctionDCSVariables(variables);
		}

		/// <summary>
		/// DCS acceleration calculation with the same code 72 and the same fallback.
		/// </summary>
		public static object MSC_AccMaxDCS(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				result = SafetyFunctionCommonAccelerationComplexFunctionDCS(variables, 72);
			}
			catch (DivideByZeroException)
			{
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			return result;
		}

		/// <summary>
		/// Takes its keys from the shared position key set, not the speed one.
		/// </summary>
		public static void MSC_OverspeedVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonPositionComplexFunctionVariables(variables);
		}

		/// <summary>
		/// Runs the shared position calculation with code 73 and false, guarded against division by
		/// zero.
		/// </summary>
		public static object MSC_Overspeed(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				result = SafetyFunctionCommonPositionComplexFunction(variables, 73, false);
			}
			catch (DivideByZeroException)
			{
				// Same fallback values as the other MSC methods; no further checks run after it.
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			return result;
		}

		/// <summary>
		/// DCS counterpart, using the DCS position key set.
		/// </summary>
		public static void MSC_OverspeedDCSVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonPositionComplexFunctionDCSVariables(variables);
		}

		/// <summary>
		/// DCS position calculation with the same code 73 and false argument.
		/// </summary>
		public static object MSC_OverspeedDCS(IDictionary<string, object> variables)
		{
			object result;
			try
			{
				result = SafetyFunctionCommonPositionComplexFunctionDCS(variables, 73, false);
			}
			catch (DivideByZeroException)
			{
				variables["Minimum"] = 0;
				variables["Maximum"] = 1;
				variables["DefaultValue"] = 1;
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "DivideByZeroException occured in range checker codes.");
				return "";
			}
			return result;
		}

		/// <summary>
		/// Combines the range-wrapper keys, the denormalization keys and five extra entries.
		/// ZSC_LimitSpeed reads IDP_UseFastChannel and MyAxis.IDP_Speed_Unit through GetValue and
		/// handles a false result itself instead of relying on the key being present.
		/// </summary>
		public static void ZSC_LimitSpeedVariables(IDictionary<string, object> variables)
		{
			RangeCheckerWrapper.CallDllsp100NormDllFunctionVariables(variables);
			DenormalizeSpeedValueVariables(variables);
			variables["MyAxis.IDP_Speed_Unit"] = null;
			variables["IDP_UseFastChannel"] = null;
			variables["IDP_DEM_Limit_Speed"] = null;
			variables["IDP_DEM_Limit_Speed.Unit"] = null;
			variables["MyAxis.IDP_ExtendedMesslaenge"] = null;
		}

		/// <summary>
		/// Validates a limit speed against a range obtained from the norm wrapper with code 61. It
		/// always returns an empty string, so every result reaches the caller only through the
		/// dictionary: Enable, Minimum, Maximum, Input, DefaultValue, Unit, ValueValidation and
		/// ValidationResult.
		/// </summary>
		public static object ZSC_LimitSpeed(IDictionary<string, object> variables)
		{
			double value = 0.0;
			bool valueSet = false;
			// Value is optional. Without it the wrapper is called with 0.0, and the range check
			// later uses the denormalized default instead.
			if (GetValue<double>("Value", variables, ref value))
			{
				valueSet = true;
			}
			bool ufc = false;
			// IDP_UseFastChannel is required. Without it the method stops before calling the
			// wrapper, disables the field, and writes the untranslated message into Error
			// alongside the localized one in ValidationResult.
			if (!GetValue<bool>("IDP_UseFastChannel", variables, ref ufc))
			{
				variables["Minimum"] = 0.0;
				variables["Maximum"] = 1.0;
				variables["DefaultValue"] = 0.0;
				variables["Unit"] = "";
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "IDP_UseFastChannel property not found.");
				variables["Enable"] = false;
				variables["Error"] = "IDP_UseFastChannel property not found.";
				return "";
			}
			Range_typ range = new Range_typ();
			int speedMode = 0;
			// The fast-channel flag is inverted into a short: true gives 0 and false gives 1. The
			// last argument false selects the non-DCS path of the wrapper; ZSC_LimitSpeedDCS
			// passes true.
			int retCode = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 61, value, ref range, ref speedMode, (short)(ufc ? 0 : 1), false);
			string error = null;
			// Error is read after the wrapper call. Any non-empty text, whatever it says, is
			// reported as a disconnected axis. Error is then set to an empty string, so a later
			// read of Error in this dictionary finds it empty.
			if (GetValue<string>("Error", variables, ref error) && (!string.IsNullOrEmpty(error)))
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
			// Minimum and Maximum take the wrapper's range as returned. range.def is stored in
			// Input before DenormalizeSpeedValue runs on the same dictionary.
			variables["Enable"] = true;
			variables["Minimum"] = range.min;
			variables["Maximum"] = range.max;
			variables["Input"] = range.def;
			object res = DenormalizeSpeedValue(variables);
			// If denormalization yields null or anything other than a boxed double, the method
			// returns early. At that point Enable is true and the new Minimum and Maximum are
			// already written, but DefaultValue, Unit, ValueValidation and ValidationResult are
			// not updated in this call.
			if ((res == null) || (!(res is double)))
			{
				return "";
			}
			variables["DefaultValue"] = (double)res;
			string unit = null;
			// Falls back to the IDS_rpm unit key when the axis speed unit cannot be read.
			if (!GetValue<string>("MyAxis.IDP_Speed_Unit", variables, ref unit))
			{
				variables["Unit"] = "IDS_rpm";
			}
			else
			{
				variables["Unit"] = unit;
			}
			// When no Value was supplied, the denormalized default is the value that gets
			// validated.
			if (!valueSet)
			{
				value = (double)res;
			}
			// Inclusive bounds, compared against the same range.min and range.max that were stored
			// in Minimum and Maximum. Example: a range of 0 to 3000 accepts 0 and 3000 and rejects
			// 3000.5.
			if ((value >= range.min) && (value <= range.max))
			{
				variables["ValueValidation"] = true;
				variables["ValidationResult"] = "";
			}
			else
			{
				variables["ValueValidation"] = false;
				// An inverted range together with a zero return code gets the fast-channel message
				// instead of the generic one. With min 100 and max 50, no value can be both at
				// least 100 and at most 50, so every value fails the check above and lands here.
				if ((retCode == 0) && (range.max < range.min))
				{
					string currentCultureName = "";
					// A missing culture name defaults to en-US, which selects the English text.
					// Only an exact de-DE match gives the German text.
					if (!GetValue<string>("CurrentCultureName", variables, ref currentCultureName))
					{
						currentCultureName = "en-US";
					}
					if (currentCultureName == "de-DE")
					{
						variables["ValidationResult"] = "Fast Channel kann nicht aktiviert werden!";
					}
					else
					{
						variables["ValidationResult"] = "Fast Channel cannot be activated!";
					}
				}
				else
				{
					// The numbers are formatted with ToString, which uses the current thread
					// culture, not CurrentCultureName. Example: value 3500 with range 0 to 3000
					// passes the strings 3500, 0 and 3000.
					variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
				}
			}
			// Runs after both valid and invalid outcomes, but not after any of the three early
			// returns.
			CheckSpeedWith_DEM_Limit_Speed(variables);
			return "";
		}

		/// <summary>
		/// Same key layout as ZSC_LimitSpeedVariables, but with the DCS wrapper and denormalization
		/// helpers, and axis keys under LogicalParent.Children[IDCH_Axis_1] instead of MyAxis.
		/// </summary>
		public static void ZSC_LimitSpeedDCSVariables(IDictionary<string, object> variables)
		{
			RangeCheckerWrapper.CallDllsp100NormDllFunctionVariablesDCS(variables);
			DenormalizeSpeedValueDCSVariables(variables);
			variables["LogicalParent.Children[IDCH_Axis_1].IDP_Speed_Unit"] = null;
			variables["IDP_UseFastChannel"] = null;
			variables["IDP_DEM_Limit_Speed"] = null;
			variables["IDP_DEM_Limit_Speed.Unit"] = null;
			variables["LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge"] = null;
		}

		/// <summary>
		/// Mirrors ZSC_LimitSpeed step for step. It differs only in passing true as the wrapper's
		/// last argument, calling DenormalizeSpeedValueDCS and reading the unit from the child-axis
		/// key path. A change to either method needs the same change in the other to keep their
		/// results consistent.
		/// </summary>
		public static object ZSC_LimitSpeedDCS(IDictionary<string, object> variables)
		{
			double value = 0.0;
			bool valueSet = false;
			if (GetValue<double>("Value", variables, ref value))
			{
				valueSet = true;
			}
			bool ufc = false;
			if (!GetValue<bool>("IDP_UseFastChannel", variables, ref ufc))
			{
				variables["Minimum"] = 0.0;
				variables["Maximum"] = 1.0;
				variables["DefaultValue"] = 0.0;
				variables["Unit"] = "";
				variables["ValueValidation"] = false;
				variables["ValidationResult"] = GetLocalizedString(variables, "IDP_UseFastChannel property not found.");
				variables["Enable"] = false;
				variables["Error"] = "IDP_UseFastChannel property not found.";
				return "";
			}
			Range_typ range = new Range_typ();
			int speedMode = 0;
			// Passing true selects the DCS path of the same wrapper call with code 61 and the same
			// inverted fast-channel short.
			int retCode = RangeCheckerWrapper.CallDllsp100NormDllFunction(variables, 61, value, ref range, ref speedMode, (short)(ufc ? 0 : 1), true);
			string error = null;
			if (GetValue<string>("Error", variables, ref error) && (!string.IsNullOrEmpty(error)))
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
			variables["Enable"] = true;
			variables["Minimum"] = range.min;
			variables["Maximum"] = range.max;
			variables["Input"] = range.def;
			// DCS denormalization of the value stored in Input; the same early return on a null or
			// non-double result applies.
			object res = DenormalizeSpeedValueDCS(variables);
			if ((res == null) || (!(res is double)))
			{
				return "";
			}
			variables["DefaultValue"] = (double)res;
			string unit = null;
			// The unit comes from the child axis under LogicalParent, with the same IDS_rpm
			// fallback.
			if (!GetValue<string>("LogicalParent.Children[IDCH_Axis_1].IDP_Speed_Unit", variables, ref unit))
			{
				variables["Unit"] = "IDS_rpm";
			}
			else
			{
				variables["Unit"] = unit;
			}
			if (!valueSet)
			{
				value = (double)res;
			}
			// Same inclusive bounds check as ZSC_LimitSpeed, against the values stored in Minimum
			// and Maximum.
			if ((value >= range.min) && (value <= range.max))
			{
				variables["ValueValidation"] = true;
				variables["ValidationResult"] = "";
			}
			else
			{
				variables["ValueValidation"] = false;
				// Same inverted-range rule and culture choice as ZSC_LimitSpeed.
				if ((retCode == 0) && (range.max < range.min))
				{
					string currentCultureName = "";
					if (!GetValue<string>("CurrentCultureName", variables, ref currentCultureName))
					{
						currentCultureName = "en-US";
					}
					if (currentCultureName == "de-DE")
					{
						variables["ValidationResult"] = "Fast Channel kann nicht aktiviert werden!";
					}
					else
					{
						variables["ValidationResult"] = "Fast Channel cannot be activated!";
					}
				}
				else
				{
					variables["ValidationResult"] = GetLocalizedValueIsOutOfRange(variables, value.ToString(), range.min.ToString(), range.max.ToString());
				}
			}
			// As in ZSC_LimitSpeed, this runs only when none of the early returns was taken.
			CheckSpeedWith_DEM_Limit_Speed(variables);
			return "";
		}

		/// <summary>
		/// Declares only the shared position key set, the same one MSC_Overspeed uses.
		/// </summary>
		public static void ZSC_LimitPosVariables(IDictionary<string, object> variables)
		{
			SafetyFunctionCommonPositionComplexFunctionVariables(variables);
		}
	}
}
