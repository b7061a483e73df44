/*
 * Derives encoder position and speed scaling values, namely shift counts, normalisation values and
 * one resolution, from axis settings held in a string-keyed dictionary. The methods mostly come in
 * pairs. Each ...Variables method writes a null entry under every key its partner may read. The
 * partner reads those keys through GetValue and returns null once a required read fails. It then
 * combines the readings with the Calc* helpers, computing a shift first and passing it to the
 * matching normalisation call. The variants differ in key paths (MyAxis versus
 * LogicalParent.Children[...] for DCS), in the cycle-time key (FBUS), or in which shift helper
 * they use (the 2 forms).
 */
using System;
using System.Collections.Generic;

namespace Configuration {
  public static partial class RangeCalculator {
    /// <summary>
    /// Puts a null entry into the dictionary for every key GetEncoderNormPos can read. Assigning
    /// through the indexer adds missing keys and also replaces any value already stored under these
    /// keys with null.
    /// </summary>
    public static void GetEncoderNormPosVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
      variables["MyAxis.IDP_Position_Processing"] = null;
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_SectionLength"] = null;
      variables["MyAxis.IDP_Sect_Length_Default"] = null;
      // This encoder-1 resolution feeds only the section-length conversion; the unprefixed
      // IDP_Cfg_Resolution on the next line feeds the shift and norm calculations instead.
      variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_ExtendedMesslaenge"] = null; 
    }

    /// <summary>
    /// Reads the enable flag, the section flag and the unit first, because they decide which
    /// section-length keys are needed. It then computes the data-acquisition factor, then the shift
    /// from it, and finally the norm value from all of these. The result is whatever
    /// CalcEncoderNormPos returns: null when a required read fails, or an empty string when only
    /// the extended flag is unavailable.
    /// </summary>
    public static object GetEncoderNormPos(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      // Every required read has the same shape: GetValue fills the ref local and returns false
      // when it cannot, which ends the method before any calculation runs.
      if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      bool sectionActive = false;
      if (!GetValue("MyAxis.IDP_Position_Processing", variables, ref sectionActive)) {
        return null;
      }
      // The unit is read before the branch because CalcMeasureDistance needs it, not only the
      // later shift and norm calls.
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int sectionLength = 0;
      // Only the enabled-and-active case uses IDP_Cfg_SectionLength as it stands. The other two
      // cases start from IDP_Sect_Length_Default and convert it with CalcMeasureDistance, using
      // the unit and encoder 1's resolution. The converted value is what the factor, shift and
      // norm steps see.
      if (processingEnabled) {
        if (sectionActive) {
          if (!GetValue<int>("MyAxis.IDP_Cfg_SectionLength", variables, ref sectionLength)) {
            return null;
          }
        } else {
          // Encoder 1's resolution is needed only to convert the default section length, so the
          // active branch never reads it.
          int encoderResolution1 = 0;
          if (!GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref encoderResolution1)) {
            return null;
          }
          if (!GetValue<int>("MyAxis.IDP_Sect_Length_Default", variables, ref sectionLength)) {
            return null;
          }
          sectionLength = CalcMeasureDistance(sectionLength, unit, encoderResolution1);
        }
      } else {
        // This is the same conversion as the inactive branch above with the two reads in the
        // opposite order; either read failing still returns null.
        if (!GetValue<int>("MyAxis.IDP_Sect_Length_Default", variables, ref sectionLength)) {
          return null;
        }
        int encoderResolution1 = 0;
        if (!GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref encoderResolution1)) {
          return null;
        }
        sectionLength = CalcMeasureDistance(sectionLength, unit, encoderResolution1);
      }
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      bool extendedMesslaenge = false;
      // A missing extended flag returns an empty string rather than null, unlike every other
      // failed read in this method.
      if (!GetValue("MyAxis.IDP_ExtendedMesslaenge", variables, ref extendedMesslaenge)) {
        return "";
      }
      // The factor depends on the final section length, so it must follow the branch above; the
      // shift is then computed from it before the norm call, which takes the shift as its last
      // argument.
      double factorDataAcquisition = CalcFactorPos(sectionLength, extendedMesslaenge);
      // The bit with value 4 in the mode word is passed as a flag. The effective resolution is
      // IDP_Cfg_Resolution times IDP_ImpulsMultiplier, so 2048 and 4 give 8192. The same two
      // expressions go to both the shift and the norm call, so both see identical inputs.
      int shift = CalcEncoderShiftPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier);
      return CalcEncoderNormPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier, shift);
    }

    /// <summary>
    /// Holds the same key set as GetEncoderNormPosVariables. Axis and encoder keys are addressed
    /// through LogicalParent.Children[IDCH_Axis_1] and [IDCH_Encoder_1], while the resolution and
    /// impulse-multiplier keys stay unprefixed.
    /// </summary>
    public static void GetEncoderNormPosDCSVariables(IDictionary<string, object> variables) {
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
    /// Mirrors GetEncoderNormPos step for step using the LogicalParent.Children paths, so any
    /// change to the branches or to the calculation order there needs the same change here.
    /// </summary>
    public static object GetEncoderNormPosDCS(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      bool sectionActive = false;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Position_Processing", variables, ref sectionActive)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int sectionLength = 0;
      // Section-length selection matches GetEncoderNormPos: only the enabled-and-active case uses
      // the configured length directly, and the other cases convert the default length.
      if (processingEnabled) {
        if (sectionActive) {
          if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SectionLength", variables, ref sectionLength)) {
            return null;
          }
        } else {
          int encoderResolution1 = 0;
          if (!GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref encoderResolution1)) {
            return null;
          }
          if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Sect_Length_Default", variables, ref sectionLength)) {
            return null;
          }
          sectionLength = CalcMeasureDistance(sectionLength, unit, encoderResolution1);
        }
      } else {
        if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Sect_Length_Default", variables, ref sectionLength)) {
          return null;
        }
        int encoderResolution1 = 0;
        if (!GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref encoderResolution1)) {
          return null;
        }
        sectionLength = CalcMeasureDistance(sectionLength, unit, encoderResolution1);
      }
      int mode = 0;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      bool extendedMesslaenge = false;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_ExtendedMesslaenge", variables, ref extendedMesslaenge)) {
        // As in the MyAxis form, a missing extended flag returns an empty string rather than null.
        return "";
      }
      double factorDataAcquisition = CalcFactorPos(sectionLength, extendedMesslaenge);
      int shift = CalcEncoderShiftPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier);
      return CalcEncoderNormPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier, shift);
    }

    /// <summary>
    /// Holds the GetEncoderNormPos key set plus IDP_Cfg_FactorPos.
    /// </summary>
    public static void GetEncoderNormPos2Variables(IDictionary<string, object> variables) {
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
    /// Unlike GetEncoderNormPos, the section length is taken from IDP_Cfg_SectionLength on every
    /// path with no CalcMeasureDistance conversion. The factor is also routed through GetValue for
    /// IDP_Cfg_FactorPos. Both flags are still read, and a failed read of either returns null.
    /// </summary>
    public static object GetEncoderNormPos2(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      bool sectionActive = false;
      if (!GetValue("MyAxis.IDP_Position_Processing", variables, ref sectionActive)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int sectionLength = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_SectionLength", variables, ref sectionLength)) {
        return null;
      }
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      bool extendedMesslaenge = false;
      if (!GetValue("MyAxis.IDP_ExtendedMesslaenge", variables, ref extendedMesslaenge)) {
        return "";
      }
      // The computed factor is truncated to int (12.7 becomes 12) and becomes the starting value
      // of the ref argument for IDP_Cfg_FactorPos. Whatever GetValue leaves in it is what the
      // shift and norm calls receive, and a failed read returns null.
      int factorDataAcquisition = (int)CalcFactorPos(sectionLength, extendedMesslaenge);
      if (!GetValue("MyAxis.IDP_Cfg_FactorPos", variables, ref factorDataAcquisition)) {
        return null;
      }
      int shift = CalcEncoderShiftPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier);
      return CalcEncoderNormPos(unit, sectionLength, factorDataAcquisition, (mode & 4) != 0, resolution * impulsMultiplier, shift);
    }

    /// <summary>
    /// Registers the eight keys GetEncoderShiftSpeedSCU reads, including both position limits, the
    /// cycle time and the maximal speed; no impulse multiplier is involved on this path.
    /// </summary>
    public static void GetEncoderShiftSpeedSCUVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Negative_PosLim"] = null;
      variables["MyAxis.IDP_Positive_PosLim"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["MyAxis.IDP_CycleTime"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null; 
    }

    /// <summary>
    /// Passes the raw IDP_Cfg_Resolution, with no impulse multiplier, to CalcEncoderShiftSpeedSCU
    /// together with the unit, the mode bit, both position limits, the cycle time and the maximal
    /// speed. The enable flag must still be readable, or null is returned.
    /// </summary>
    public static object GetEncoderShiftSpeedSCU(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int negativePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Negative_PosLim", variables, ref negativePosLimit)) {
        return null;
      }
      int positivePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Positive_PosLim", variables, ref positivePosLimit)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      // A missing cycle time falls back to 0.008, and the value is reset after a failed read so
      // nothing GetValue left in the local is used. Unlike the non-SCU speed methods, 0 and 0.016
      // are not replaced here.
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      return CalcEncoderShiftSpeedSCU(unit, (mode & 4) != 0, negativePosLimit, positivePosLimit, resolution, cycleTime, maximalSpeed);
    }

    /// <summary>
    /// Holds the same six keys as GetEncoderNormPosSCUVariables.
    /// </summary>
    public static void GetEncoderShiftPosSCUVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Negative_PosLim"] = null;
      variables["MyAxis.IDP_Positive_PosLim"] = null;
      variables["IDP_Cfg_Resolution"] = null; 
    }

    /// <summary>
    /// Computes the SCU position shift from the unit, the mode bit with value 4, both position
    /// limits and the raw resolution; all six reads must succeed or null is returned.
    /// </summary>
    public static object GetEncoderShiftPosSCU(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int negativePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Negative_PosLim", variables, ref negativePosLimit)) {
        return null;
      }
      int positivePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Positive_PosLim", variables, ref positivePosLimit)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      return CalcEncoderShiftPosSCU(unit, (mode & 4) != 0, negativePosLimit, positivePosLimit, resolution);
    }

    public static void GetEncoderNormPosSCUVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Negative_PosLim"] = null;
      variables["MyAxis.IDP_Positive_PosLim"] = null;
      variables["IDP_Cfg_Resolution"] = null; 
    }

    /// <summary>
    /// Derives the shift first, then a power-of-ten factor from the position range, and passes both
    /// with the raw resolution to CalcEncoderNormPosSCU. The limits reach the norm only through the
    /// shift and the factor.
    /// </summary>
    public static object GetEncoderNormPosSCU(IDictionary<string, object> variables) {
      bool processingEnabled = false;
      if (!GetValue("MyAxis.IDP_PositionProcessingEnabled", variables, ref processingEnabled)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int negativePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Negative_PosLim", variables, ref negativePosLimit)) {
        return null;
      }
      int positivePosLimit = 0;
      if (!GetValue("MyAxis.IDP_Positive_PosLim", variables, ref positivePosLimit)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      // This shift comes from the limits and the resolution alone; unlike GetEncoderNormPos, it
      // does not take the factor as an input.
      int shift = CalcEncoderShiftPosSCU(unit, (mode & 4) != 0, negativePosLimit, positivePosLimit, resolution);
      // Picks the largest power of ten not above 2^24 divided by twice the span. Example: limits
      // -1000 and 1000 give a span of 2000, and 16777216 / 4000 = 4194.3, whose log10 is 3.62,
      // floor 3, so the factor is 1000. The limits must differ so the divisor is nonzero. Once
      // twice the span exceeds 2^24, the power drops below one and the int cast gives 0.
      int factorDataAcquisition = (int)Math.Pow(10, Math.Floor(Math.Log10(Math.Pow(2, 24) / ((positivePosLimit - negativePosLimit) * 2))));
      return CalcEncoderNormPosSCU(unit, factorDataAcquisition, resolution, shift);
    }

    /// <summary>
    /// Lists the keys for GetEncoderShiftSpeed; the cycle time is optional on the read side.
    /// </summary>
    public static void GetEncoderShiftSpeedVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// Reads the mode, unit, maximal speed, resolution and impulse multiplier, all of them
    /// required. It derives a speed factor from the maximal speed alone with CalcFactorSpeed and
    /// returns the CalcEncoderShiftSpeed result.
    /// </summary>
    public static object GetEncoderShiftSpeed(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      // A cycle time of exactly 0.016 or 0 is replaced with 0.008, just as a missing one is; any
      // other period, such as 0.004, passes through unchanged.
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      return CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
    }

    public static void GetEncoderShiftSpeedDCSVariables(IDictionary<string, object> variables) {
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// DCS form of GetEncoderShiftSpeed: identical steps and cycle-time handling, with the axis
    /// keys under LogicalParent.Children[IDCH_Axis_1].
    /// </summary>
    public static object GetEncoderShiftSpeedDCS(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      return CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
    }

    public static void GetEncoderShiftSpeedFBUSVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTimeFBUS"] = null; 
    }

    /// <summary>
    /// FBUS form of GetEncoderShiftSpeed: only the cycle-time key differs (IDP_CycleTimeFBUS), and
    /// it gets the same 0.008 fallback and replacement.
    /// </summary>
    public static object GetEncoderShiftSpeedFBUS(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTimeFBUS", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      return CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
    }

    public static void GetEncoderShiftSpeed2Variables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// Uses the same inputs and cycle-time handling as GetEncoderShiftSpeed, but takes the shift
    /// from CalcEncoderShiftSpeed2.
    /// </summary>
    public static object GetEncoderShiftSpeed2(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      return CalcEncoderShiftSpeed2(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
    }

    public static void GetEncoderNormSpeedVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// Computes the speed shift exactly as GetEncoderShiftSpeed does, then hands it to
    /// CalcEncoderNormSpeed with the factor, the effective resolution and the cycle time. The
    /// maximal speed reaches the norm only through the factor and the shift.
    /// </summary>
    public static object GetEncoderNormSpeed(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      // The shift must be computed first because the norm call takes it as an argument; both calls
      // get the same effective resolution and cycle time.
      int shift = CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
      return CalcEncoderNormSpeed(unit, factorFunc, resolution * impulsMultiplier, shift, cycleTime);
    }

    public static void GetEncoderNormSpeedDCSVariables(IDictionary<string, object> variables) {
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// DCS form of GetEncoderNormSpeed, with the axis keys under
    /// LogicalParent.Children[IDCH_Axis_1] and the same steps.
    /// </summary>
    public static object GetEncoderNormSpeedDCS(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      int shift = CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
      return CalcEncoderNormSpeed(unit, factorFunc, resolution * impulsMultiplier, shift, cycleTime);
    }

    public static void GetEncoderNormSpeedFBUSVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTimeFBUS"] = null; 
    }

    /// <summary>
    /// FBUS form of GetEncoderNormSpeed; only the cycle-time key IDP_CycleTimeFBUS differs.
    /// </summary>
    public static object GetEncoderNormSpeedFBUS(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTimeFBUS", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      int shift = CalcEncoderShiftSpeed(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
      return CalcEncoderNormSpeed(unit, factorFunc, resolution * impulsMultiplier, shift, cycleTime);
    }

    public static void GetEncoderNormSpeed2Variables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["IDP_ImpulsMultiplier"] = null;
      variables["MyAxis.IDP_CycleTime"] = null; 
    }

    /// <summary>
    /// Uses CalcEncoderShiftSpeed2 for the shift but the common CalcEncoderNormSpeed for the norm,
    /// so only the shift differs from GetEncoderNormSpeed.
    /// </summary>
    public static object GetEncoderNormSpeed2(IDictionary<string, object> variables) {
      int mode = 0;
      if (!GetValue("MyAxis.IDP_Cfg_Modes", variables, ref mode)) {
        return null;
      }
      int unit = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref unit)) {
        return null;
      }
      int maximalSpeed = 0;
      if (!GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref maximalSpeed)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue("IDP_Cfg_Resolution", variables, ref resolution)) {
        return null;
      }
      int impulsMultiplier = 0;
      if (!GetValue("IDP_ImpulsMultiplier", variables, ref impulsMultiplier)) {
        return null;
      }
      double cycleTime = 0.008;
      if (!GetValue("MyAxis.IDP_CycleTime", variables, ref cycleTime)) {
        cycleTime = 0.008;
      }
      if ((cycleTime == 0.016) || (cycleTime == 0)) { cycleTime = 0.008; }
      double factorFunc = CalcFactorSpeed(maximalSpeed);
      int shift = CalcEncoderShiftSpeed2(unit, maximalSpeed, factorFunc, (mode & 4) != 0, resolution * impulsMultiplier, cycleTime);
      return CalcEncoderNormSpeed(unit, factorFunc, resolution * impulsMultiplier, shift, cycleTime);
    }

    /// <summary>
    /// Registers the six keys CalcResolutionSCP reads; IDP_Resolution here is a separate key from
    /// the IDP_Cfg_Resolution used elsewhere in this class.
    /// </summary>
    public static void CalcResolutionSCPVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_Position_Unit"] = null;
      variables["MyAxis.IDP_Motor_Shaft_Rev"] = null;
      variables["MyAxis.IDP_Driving_Shaft_Rev_GR"] = null;
      variables["MyAxis.IDP_Feed_Constant"] = null;
      variables["MyAxis.IDP_Driving_Shaft_Rev_FC"] = null;
      variables["IDP_Resolution"] = null; 
    }

    /// <summary>
    /// Combines a base resolution with the gear ratio, the feed constant and a unit multiplier,
    /// rounded to the nearest int. Every read is required, and the unit is read as a string rather
    /// than as an int as in the other methods.
    /// </summary>
    public static object CalcResolutionSCP(IDictionary<string, object> variables) {
      string unit = null;
      if (!GetValue("MyAxis.IDP_Position_Unit", variables, ref unit)) {
        return null;
      }
      int motorShaftRev = 0;
      if (!GetValue<int>("MyAxis.IDP_Motor_Shaft_Rev", variables, ref motorShaftRev)) {
        return null;
      }
      int drivingShaftRevGR = 0;
      if (!GetValue<int>("MyAxis.IDP_Driving_Shaft_Rev_GR", variables, ref drivingShaftRevGR)) {
        return null;
      }
      int feedConstant = 0;
      if (!GetValue<int>("MyAxis.IDP_Feed_Constant", variables, ref feedConstant)) {
        return null;
      }
      int drivingShaftRevFC = 0;
      if (!GetValue<int>("MyAxis.IDP_Driving_Shaft_Rev_FC", variables, ref drivingShaftRevFC)) {
        return null;
      }
      int resolution = 0;
      if (!GetValue<int>("IDP_Resolution", variables, ref resolution)) {
        return null;
      }
      // The unit multiplier defaults to 1: IDS_mm gives 1000, IDS_degr gives 360, and any other
      // string or a null unit keeps 1.
      int udt = 1;
      if (unit != null) {
        switch (unit) {
          case "IDS_mm": udt = 1000; break;
          case "IDS_degr": udt = 360; break;
        }
      }
      // Computes resolution × (motorShaftRev / drivingShaftRevGR) × (udt × drivingShaftRevFC /
      // feedConstant) in double, so the ratios are not truncated by integer division. Example:
      // 4096 with 10/1 and 1000 × 1 / 5 gives 4096 × 10 × 200 = 8,192,000. drivingShaftRevGR and
      // feedConstant must be nonzero, and Math.Round rounds halves to even by default.
      return (int)Math.Round(resolution * (motorShaftRev / (double)drivingShaftRevGR) * ((double)udt * drivingShaftRevFC / feedConstant));
    }

    /// <summary>
    /// Registers the same eight keys as GetEncoderShiftSpeedSCUVariables: enable flag, mode, unit,
    /// both position limits, resolution, cycle time and maximal speed.
    /// </summary>
    public static void GetEncoderNormSpeedSCUVariables(IDictionary<string, object> variables) {
      variables["MyAxis.IDP_PositionProcessingEnabled"] = null;
      variables["MyAxis.IDP_Cfg_Modes"] = null;
      variables["MyAxis.IDP_Cfg_Unit"] = null;
      variables["MyAxis.IDP_Negative_PosLim"] = null;
      variables["MyAxis.IDP_Positive_PosLim"] = null;
      variables["IDP_Cfg_Resolution"] = null;
      variables["MyAxis.IDP_CycleTime"] = null;
      variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null; 
    }
  }
}
