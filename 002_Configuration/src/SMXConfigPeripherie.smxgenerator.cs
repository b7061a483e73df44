/*
 * Copies a flat dictionary of named configuration values into the first axis entry of an
 * smx_cfg.SMXConfigPeripherie_TYP structure, and returns a cycle time separately. The methods work
 * in pairs for two key layouts. In each pair, one method seeds the dictionary with every key its
 * reader needs, all mapped to null. The reader fetches those keys through
 * RangeCalculator.GetValue, converts most of them with RangeCalculator helpers, and stores them
 * into Axis[0] and its Geber entries. One pair uses "MyAxis..." keys and the other uses
 * "LogicalParent.Children[...]..." keys; the reading logic is otherwise the same. A reader stops
 * and returns false at the first value GetValue cannot supply.
 */
using System.Collections.Generic;
using System;

namespace Configuration
{
    /// <summary>
    /// A static class with no fields. Each method works only on the dictionary and the ref
    /// arguments it receives, so calls share no state with one another.
    /// </summary>
    public static class SMXConfigPeripherie
    {
        /// <summary>
        /// Seeds the dictionary with the 52 keys that FillConfigPeripherieStructure reads, each
        /// mapped to null. The indexer setter adds a missing key or overwrites an existing one, so
        /// calling this on a filled dictionary resets those entries to null instead of failing on
        /// duplicates. The MyEncoder2 keys are seeded too, although the reader asks for them only
        /// in the redundant-encoder case.
        /// </summary>
        public static void FillConfigPeripherieStructureVariables(IDictionary<string, object> variables)
        {
            // Twelve axis-level keys, each of which becomes a field of configPeripherie.Axis[0] in
            // the reader. AxisCfgId among them also decides whether the reader asks for any
            // encoder key at all.
            variables["MyAxis.IDP_Cfg_ClassID"] = null;
            variables["MyAxis.IDP_Cfg_GeneralFlags"] = null;
            variables["MyAxis.IDP_Cfg_Modes"] = null;
            variables["MyAxis.IDP_Cfg_AxisCfgId"] = null;
            variables["MyAxis.IDP_Cfg_SectionLength"] = null;
            variables["MyAxis.IDP_Cfg_SpeedFilter"] = null;
            variables["MyAxis.IDP_Cfg_FactorPos"] = null;
            variables["MyAxis.IDP_Cfg_FactorSpeed"] = null;
            variables["MyAxis.IDP_Cfg_MaximalSpeed"] = null;
            variables["MyAxis.IDP_Cfg_CutoffThresholdPos"] = null;
            variables["MyAxis.IDP_Cfg_CutoffThresholdSpeed"] = null;
            variables["MyAxis.IDP_Cfg_Unit"] = null;
            // The reader fetches this value as a string, not an int, and compares it with
            // "RedundantEncoder" to decide whether the MyEncoder2 keys are needed.
            variables["MyAxis.IDP_Encoder_Type"] = null;
            // Nineteen keys for the first encoder, stored into Geber[0]. The reader asks for them
            // only when the axis AxisCfgId value is not zero.
            variables["MyAxis.MyEncoder1.IDP_Cfg_ClassID"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_GeneralFlags"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_Modes"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_ExtModes"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_NormPos"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_NormSpeed"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftPos"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusLength"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusIdx"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_ResolvParam"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_Offset"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_Resolution"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_FilterTime"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_DataLength"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_DataIdx"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskErr"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_StatusMaskDef"] = null;
            variables["MyAxis.MyEncoder1.IDP_Cfg_FrameLength"] = null;
            // The same nineteen suffixes as MyEncoder1, in the same order, stored into Geber[1].
            // They are read only when AxisCfgId is non-zero and the encoder type equals
            // "RedundantEncoder".
            variables["MyAxis.MyEncoder2.IDP_Cfg_ClassID"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_GeneralFlags"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_Modes"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_ExtModes"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_NormPos"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_NormSpeed"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftPos"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusLength"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusIdx"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_ResolvParam"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_Offset"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_Resolution"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_FilterTime"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_DataLength"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_DataIdx"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskErr"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_StatusMaskDef"] = null;
            variables["MyAxis.MyEncoder2.IDP_Cfg_FrameLength"] = null;
            // The cycle time is not stored in the structure. The reader fetches it last and
            // returns it through its separate ref double parameter.
            variables["MyAxis.IDP_CycleTime"] = null;
        }

        /// <summary>
        /// Counterpart of FillConfigPeripherieStructureVariables for the
        /// LogicalParent.Children[...] key layout that FillConfigPeripherieStructureDCS reads. The
        /// suffixes and their order match the MyAxis set one to one; only the prefix changes. Here
        /// the axis and each encoder are addressed as sibling children instead of nesting the
        /// encoders under the axis path.
        /// </summary>
        public static void FillConfigPeripherieStructureVariablesDCS(IDictionary<string, object> variables)
        {
            // The IDCH_Axis_1 child carries the same twelve axis keys as MyAxis, then the encoder
            // type, and the cycle time at the very end.
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_ClassID"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_GeneralFlags"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SectionLength"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SpeedFilter"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit"] = null;
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_Encoder_Type"] = null;
            // The IDCH_Encoder_1 child takes the place of MyEncoder1 and feeds Geber[0] when
            // AxisCfgId is non-zero.
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ClassID"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_GeneralFlags"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Modes"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ExtModes"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormPos"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftPos"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusLength"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusIdx"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ResolvParam"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Offset"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_FilterTime"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_DataLength"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_DataIdx"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusMaskErr"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusMaskDef"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_FrameLength"] = null;
            // The IDCH_Encoder_2 child takes the place of MyEncoder2 and feeds Geber[1], but only
            // in the redundant-encoder case.
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ClassID"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_GeneralFlags"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Modes"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ExtModes"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormPos"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftPos"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusLength"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusIdx"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ResolvParam"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Offset"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Resolution"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_FilterTime"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_DataLength"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_DataIdx"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusMaskErr"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusMaskDef"] = null;
            variables["LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_FrameLength"] = null;
            // The cycle time belongs to the axis child, not to an encoder child. Renaming this key
            // requires the matching change in FillConfigPeripherieStructureDCS.
            variables["LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime"] = null;
        }

        /// <summary>
        /// Reads the MyAxis keys and writes them into configPeripherie.Axis[0], returning true only
        /// if every key required on the chosen path was read. The order is fixed: axis fields,
        /// encoder type, then either dictionary-based or literal encoder values, and finally
        /// cycleTime. Because configPeripherie is passed by ref, fields written before a failed
        /// read stay in the caller's structure. A false result therefore leaves Axis[0] partly
        /// updated. cycleTime is touched only by the final read.
        /// </summary>
        public static Boolean FillConfigPeripherieStructure(IDictionary<string, object> variables, ref smx_cfg.SMXConfigPeripherie_TYP configPeripherie, ref Double cycleTime)
        {
            // Each field follows the same pattern: a local seeded with 0, GetValue filling it
            // through ref, an immediate return of false if GetValue reports failure, then an
            // assignment that usually goes through a converter. Moving a read changes which fields
            // are already written when a later key fails.
            int IDP_Cfg_ClassID_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val))
            {
                // If this first read fails, nothing has been written yet, so the caller's
                // structure is unchanged on this path.
                return false;
            }
            // The axis-level ClassID and GeneralFlags go through IntToUshort, while the
            // encoder-level fields of the same names further down use IntToShort. Copying a line
            // between the two levels must keep the matching converter. The dictionary is passed to
            // every converter call as well.
            configPeripherie.Axis[0].KlassenID = RangeCalculator.IntToUshort(IDP_Cfg_ClassID_Val, variables);
            int IDP_Cfg_GeneralFlags_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].General_flags = RangeCalculator.IntToUshort(IDP_Cfg_GeneralFlags_Val, variables);
            // The axis mode is narrowed with IntToShort. Its local is declared at method scope and
            // is reused later for the encoder modes.
            int IDP_Cfg_Modes_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
            // The raw int stays in IDP_Cfg_AxisCfgId_Val after the narrowed copy is stored. The
            // encoder branch further down tests this int, not the converted field.
            int IDP_Cfg_AxisCfgId_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_AxisCfgId", variables, ref IDP_Cfg_AxisCfgId_Val))
            {
                return false;
            }
            // AxisCfgId is stored through IntToShort, while the unconverted int is the one
            // consulted for the branch.
            configPeripherie.Axis[0].AxisCfgId = RangeCalculator.IntToShort(IDP_Cfg_AxisCfgId_Val, variables);
            int IDP_Cfg_SectionLength_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_SectionLength", variables, ref IDP_Cfg_SectionLength_Val))
            {
                return false;
            }
            // Messlaenge takes the int directly, with no converter. FaktorPos, FaktorSpeed,
            // Normierung_Pos, Normierung_Speed, Offset and Aufloesung do the same. Only fields
            // passed through an IntTo helper are narrowed.
            configPeripherie.Axis[0].Messlaenge = IDP_Cfg_SectionLength_Val;
            int IDP_Cfg_SpeedFilter_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_SpeedFilter", variables, ref IDP_Cfg_SpeedFilter_Val))
            {
                return false;
            }
            // SpeedFilter is the only axis-level value narrowed with IntToByte.
            configPeripherie.Axis[0].Mittel_Filter = RangeCalculator.IntToByte(IDP_Cfg_SpeedFilter_Val, variables);
            // free1, free2 and free3 have no dictionary key. They are set to 0 on every call that
            // gets past the SpeedFilter read.
            configPeripherie.Axis[0].free1 = 0;
            configPeripherie.Axis[0].free2 = 0;
            configPeripherie.Axis[0].free3 = 0;
            int IDP_Cfg_FactorPos_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_FactorPos", variables, ref IDP_Cfg_FactorPos_Val))
            {
                return false;
            }
            // The position and speed factors are stored as plain ints, like Messlaenge.
            configPeripherie.Axis[0].FaktorPos = IDP_Cfg_FactorPos_Val;
            int IDP_Cfg_FactorSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_FactorSpeed", variables, ref IDP_Cfg_FactorSpeed_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].FaktorSpeed = IDP_Cfg_FactorSpeed_Val;
            int IDP_Cfg_MaximalSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed_Val))
            {
                return false;
            }
            // MaxSpeed and the two cutoff thresholds that follow are all narrowed with IntToShort.
            configPeripherie.Axis[0].MaxSpeed = RangeCalculator.IntToShort(IDP_Cfg_MaximalSpeed_Val, variables);
            int IDP_Cfg_CutoffThresholdPos_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_CutoffThresholdPos", variables, ref IDP_Cfg_CutoffThresholdPos_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Abschaltschwelle_Pos = RangeCalculator.IntToShort(IDP_Cfg_CutoffThresholdPos_Val, variables);
            int IDP_Cfg_CutoffThresholdSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_CutoffThresholdSpeed", variables, ref IDP_Cfg_CutoffThresholdSpeed_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Abschaltschwelle_Speed = RangeCalculator.IntToShort(IDP_Cfg_CutoffThresholdSpeed_Val, variables);
            int IDP_Cfg_Unit_Val = 0;
            if (!RangeCalculator.GetValue<int>("MyAxis.IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit_Val))
            {
                return false;
            }
            // Unit is the last axis-level field. Once it is stored, every Axis[0] field except the
            // Geber entries has been written from the dictionary.
            configPeripherie.Axis[0].Einheit = RangeCalculator.IntToShort(IDP_Cfg_Unit_Val, variables);
            // The encoder type is required even when AxisCfgId turns out to be 0, where the string
            // is then never used. A missing or unreadable key still makes the method return false
            // here, after all axis fields are written.
            string IDP_Encoder_Type_Val = "";
            if (!RangeCalculator.GetValue<string>("MyAxis.IDP_Encoder_Type", variables, ref IDP_Encoder_Type_Val))
            {
                return false;
            }
            // Decides where Geber[0] comes from. Example: AxisCfgId 0 skips every MyEncoder key
            // and loads the literal set in the else branch. AxisCfgId 5 with type
            // "RedundantEncoder" reads both encoders into Geber[0] and Geber[1]. AxisCfgId 5 with
            // any other type reads only Geber[0] and leaves Geber[1] as the caller passed it.
            if (IDP_Cfg_AxisCfgId_Val != 0)
            {
                // The _2 suffix is needed because IDP_Cfg_ClassID_Val and IDP_Cfg_GeneralFlags_Val
                // are already declared at method scope. C# forbids declaring a local with the same
                // name in a nested block.
                int IDP_Cfg_ClassID_Val_2 = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val_2))
                {
                    return false;
                }
                // The encoder ClassID and GeneralFlags use IntToShort, unlike the IntToUshort used
                // for the axis fields of the same names.
                configPeripherie.Axis[0].Geber[0].KlassenID = RangeCalculator.IntToShort(IDP_Cfg_ClassID_Val_2, variables);
                int IDP_Cfg_GeneralFlags_Val_2 = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val_2))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].General_flags = RangeCalculator.IntToShort(IDP_Cfg_GeneralFlags_Val_2, variables);
                // For the same scoping reason, the method-scope IDP_Cfg_Modes_Val is reused
                // instead of redeclared. Resetting it to 0 discards the axis mode, which
                // Axis[0].Modes already holds.
                IDP_Cfg_Modes_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
                int IDP_Cfg_ExtModes_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ExtModes", variables, ref IDP_Cfg_ExtModes_Val))
                {
                    return false;
                }
                // ExtModes exists only at encoder level and is narrowed with IntToShort.
                configPeripherie.Axis[0].Geber[0].ExtModes = RangeCalculator.IntToShort(IDP_Cfg_ExtModes_Val, variables);
                int IDP_Cfg_NormPos_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_NormPos", variables, ref IDP_Cfg_NormPos_Val))
                {
                    return false;
                }
                // Normierung_Pos and Normierung_Speed receive the raw int, with no range
                // conversion.
                configPeripherie.Axis[0].Geber[0].Normierung_Pos = IDP_Cfg_NormPos_Val;
                int IDP_Cfg_NormSpeed_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_NormSpeed", variables, ref IDP_Cfg_NormSpeed_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Normierung_Speed = IDP_Cfg_NormSpeed_Val;
                int IDP_Cfg_ShiftPos_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ShiftPos", variables, ref IDP_Cfg_ShiftPos_Val))
                {
                    return false;
                }
                // Both shift values are narrowed with IntToShort.
                configPeripherie.Axis[0].Geber[0].Shiftval_pos = RangeCalculator.IntToShort(IDP_Cfg_ShiftPos_Val, variables);
                int IDP_Cfg_ShiftSpeed_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ShiftSpeed", variables, ref IDP_Cfg_ShiftSpeed_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Shiftval_speed = RangeCalculator.IntToShort(IDP_Cfg_ShiftSpeed_Val, variables);
                int IDP_Cfg_StatusLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_StatusLength", variables, ref IDP_Cfg_StatusLength_Val))
                {
                    return false;
                }
                // StatusLength and StatusIdx are narrowed to byte, unlike the short conversions
                // used for the shift values.
                configPeripherie.Axis[0].Geber[0].StatusLength = RangeCalculator.IntToByte(IDP_Cfg_StatusLength_Val, variables);
                int IDP_Cfg_StatusIdx_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_StatusIdx", variables, ref IDP_Cfg_StatusIdx_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].StatusIdx = RangeCalculator.IntToByte(IDP_Cfg_StatusIdx_Val, variables);
                // SinCosTol has no dictionary key. It is set to 0 on every path that writes
                // Geber[0], including the literal branch.
                configPeripherie.Axis[0].Geber[0].SinCosTol = 0;
                int IDP_Cfg_ResolvParam_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_ResolvParam", variables, ref IDP_Cfg_ResolvParam_Val))
                {
                    return false;
                }
                // ResolvParam is narrowed with IntToByte.
                configPeripherie.Axis[0].Geber[0].Resolv_param = RangeCalculator.IntToByte(IDP_Cfg_ResolvParam_Val, variables);
                int IDP_Cfg_Offset_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_Offset", variables, ref IDP_Cfg_Offset_Val))
                {
                    return false;
                }
                // Offset and Aufloesung are stored as plain ints, with no converter.
                configPeripherie.Axis[0].Geber[0].Offset = IDP_Cfg_Offset_Val;
                int IDP_Cfg_Resolution_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Aufloesung = IDP_Cfg_Resolution_Val;
                int IDP_Cfg_FilterTime_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_FilterTime", variables, ref IDP_Cfg_FilterTime_Val))
                {
                    return false;
                }
                // FilterTime and DataLength use IntToShort. DataIdx and the two status masks that
                // follow use IntToByte.
                configPeripherie.Axis[0].Geber[0].FilterTime = RangeCalculator.IntToShort(IDP_Cfg_FilterTime_Val, variables);
                int IDP_Cfg_DataLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_DataLength", variables, ref IDP_Cfg_DataLength_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].DataLength = RangeCalculator.IntToShort(IDP_Cfg_DataLength_Val, variables);
                int IDP_Cfg_DataIdx_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_DataIdx", variables, ref IDP_Cfg_DataIdx_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].DataIdx = RangeCalculator.IntToByte(IDP_Cfg_DataIdx_Val, variables);
                int IDP_Cfg_StatusMaskErr_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_StatusMaskErr", variables, ref IDP_Cfg_StatusMaskErr_Val))
                {
                    return false;
                }
                // The error and default status masks are both narrowed to byte.
                configPeripherie.Axis[0].Geber[0].StatusMaskErr = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskErr_Val, variables);
                int IDP_Cfg_StatusMaskDef_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_StatusMaskDef", variables, ref IDP_Cfg_StatusMaskDef_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].StatusMaskDef = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskDef_Val, variables);
                int IDP_Cfg_FrameLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder1.IDP_Cfg_FrameLength", variables, ref IDP_Cfg_FrameLength_Val))
                {
                    return false;
                }
                // FrameLength is the last encoder-1 field. Once this read succeeds, every Geber[0]
                // field has been written from the dictionary.
                configPeripherie.Axis[0].Geber[0].FrameLength = RangeCalculator.IntToByte(IDP_Cfg_FrameLength_Val, variables);
                // This is a case-sensitive ordinal string comparison. "redundantEncoder", or a
                // value with extra spaces, does not match, and Geber[1] is then left untouched.
                if (IDP_Encoder_Type_Val == "RedundantEncoder")
                {
                    // Locals declared in the encoder-1 block are still in scope in this nested
                    // block. Each one is reset to 0 and reused for the MyEncoder2 read rather than
                    // redeclared.
                    IDP_Cfg_ClassID_Val_2 = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val_2))
                    {
                        return false;
                    }
                    // Geber[1] receives exactly the same conversions, field by field, as Geber[0].
                    // Keep the two blocks in step when a field or converter changes.
                    configPeripherie.Axis[0].Geber[1].KlassenID = RangeCalculator.IntToShort(IDP_Cfg_ClassID_Val_2, variables);
                    IDP_Cfg_GeneralFlags_Val_2 = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val_2))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].General_flags = RangeCalculator.IntToShort(IDP_Cfg_GeneralFlags_Val_2, variables);
                    IDP_Cfg_Modes_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
                    {
                        return false;
                    }
                    // This reuses the method-scope mode local a third time, after the axis and
                    // encoder-1 values have been stored.
                    configPeripherie.Axis[0].Geber[1].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
                    IDP_Cfg_ExtModes_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_ExtModes", variables, ref IDP_Cfg_ExtModes_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].ExtModes = RangeCalculator.IntToShort(IDP_Cfg_ExtModes_Val, variables);
                    IDP_Cfg_NormPos_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_NormPos", variables, ref IDP_Cfg_NormPos_Val))
                    {
                        return false;
                    }
                    // As with Geber[0], both norm values are stored without conversion.
                    configPeripherie.Axis[0].Geber[1].Normierung_Pos = IDP_Cfg_NormPos_Val;
                    IDP_Cfg_NormSpeed_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_NormSpeed", variables, ref IDP_Cfg_NormSpeed_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Normierung_Speed = IDP_Cfg_NormSpeed_Val;
                    IDP_Cfg_ShiftPos_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_ShiftPos", variables, ref IDP_Cfg_ShiftPos_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Shiftval_pos = RangeCalculator.IntToShort(IDP_Cfg_ShiftPos_Val, variables);
                    IDP_Cfg_ShiftSpeed_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_ShiftSpeed", variables, ref IDP_Cfg_ShiftSpeed_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Shiftval_speed = RangeCalculator.IntToShort(IDP_Cfg_ShiftSpeed_Val, variables);
                    IDP_Cfg_StatusLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_StatusLength", variables, ref IDP_Cfg_StatusLength_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusLength = RangeCalculator.IntToByte(IDP_Cfg_StatusLength_Val, variables);
                    IDP_Cfg_StatusIdx_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_StatusIdx", variables, ref IDP_Cfg_StatusIdx_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusIdx = RangeCalculator.IntToByte(IDP_Cfg_StatusIdx_Val, variables);
                    // Set to 0 here too, because no MyEncoder2 key feeds SinCosTol.
                    configPeripherie.Axis[0].Geber[1].SinCosTol = 0;
                    IDP_Cfg_ResolvParam_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_ResolvParam", variables, ref IDP_Cfg_ResolvParam_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Resolv_param = RangeCalculator.IntToByte(IDP_Cfg_ResolvParam_Val, variables);
                    IDP_Cfg_Offset_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_Offset", variables, ref IDP_Cfg_Offset_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Offset = IDP_Cfg_Offset_Val;
                    IDP_Cfg_Resolution_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Aufloesung = IDP_Cfg_Resolution_Val;
                    IDP_Cfg_FilterTime_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_FilterTime", variables, ref IDP_Cfg_FilterTime_Val))
                    {
                        return false;
                    }
                    // FilterTime and DataLength are narrowed to short, as for Geber[0].
                    configPeripherie.Axis[0].Geber[1].FilterTime = RangeCalculator.IntToShort(IDP_Cfg_FilterTime_Val, variables);
                    IDP_Cfg_DataLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_DataLength", variables, ref IDP_Cfg_DataLength_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].DataLength = RangeCalculator.IntToShort(IDP_Cfg_DataLength_Val, variables);
                    IDP_Cfg_DataIdx_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_DataIdx", variables, ref IDP_Cfg_DataIdx_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].DataIdx = RangeCalculator.IntToByte(IDP_Cfg_DataIdx_Val, variables);
                    IDP_Cfg_StatusMaskErr_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_StatusMaskErr", variables, ref IDP_Cfg_StatusMaskErr_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusMaskErr = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskErr_Val, variables);
                    IDP_Cfg_StatusMaskDef_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_StatusMaskDef", variables, ref IDP_Cfg_StatusMaskDef_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusMaskDef = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskDef_Val, variables);
                    IDP_Cfg_FrameLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("MyAxis.MyEncoder2.IDP_Cfg_FrameLength", variables, ref IDP_Cfg_FrameLength_Val))
                    {
                        return false;
                    }
                    // If any MyEncoder2 read fails, Geber[0] and the Geber[1] fields before the
                    // failing read are already written when false is returned.
                    configPeripherie.Axis[0].Geber[1].FrameLength = RangeCalculator.IntToByte(IDP_Cfg_FrameLength_Val, variables);
                }
            }
            else
            {
                // With AxisCfgId 0, no encoder key is read and Geber[0] is loaded from literals.
                // The same literal set appears in FillConfigPeripherieStructureDCS, so a change
                // must be made in both places. Geber[1] is not written on this path.
                configPeripherie.Axis[0].Geber[0].KlassenID = 3300;
                configPeripherie.Axis[0].Geber[0].General_flags = 1;
                configPeripherie.Axis[0].Geber[0].Modes = 6;
                configPeripherie.Axis[0].Geber[0].ExtModes = 4;
                configPeripherie.Axis[0].Geber[0].Normierung_Pos = 4194;
                // This literal exceeds the short and ushort ranges, so Normierung_Speed must be a
                // type that holds at least int values. Like the other plain-int fields, it is
                // assigned directly.
                configPeripherie.Axis[0].Geber[0].Normierung_Speed = 286331;
                configPeripherie.Axis[0].Geber[0].Shiftval_pos = 10;
                configPeripherie.Axis[0].Geber[0].Shiftval_speed = 19;
                // The status length, index, tolerance, resolver parameter and offset are all zero
                // in the literal set.
                configPeripherie.Axis[0].Geber[0].StatusLength = 0;
                configPeripherie.Axis[0].Geber[0].StatusIdx = 0;
                configPeripherie.Axis[0].Geber[0].SinCosTol = 0;
                configPeripherie.Axis[0].Geber[0].Resolv_param = 0;
                configPeripherie.Axis[0].Geber[0].Offset = 0;
                // Aufloesung, FilterTime and DataLength are the only non-zero values in the second
                // half of the literal set. DataIdx, the masks and FrameLength stay 0.
                configPeripherie.Axis[0].Geber[0].Aufloesung = 1024;
                configPeripherie.Axis[0].Geber[0].FilterTime = 1;
                configPeripherie.Axis[0].Geber[0].DataLength = 24;
                configPeripherie.Axis[0].Geber[0].DataIdx = 0;
                configPeripherie.Axis[0].Geber[0].StatusMaskErr = 0;
                configPeripherie.Axis[0].Geber[0].StatusMaskDef = 0;
                configPeripherie.Axis[0].Geber[0].FrameLength = 0;
            }
            // The cycle time is read last, straight into the caller's ref cycleTime, and it is the
            // only value fetched as double. A failure here still returns false, after every
            // structure field on the chosen path has been written.
            if (!RangeCalculator.GetValue<double>("MyAxis.IDP_CycleTime", variables, ref cycleTime))
            {
                return false;
            }
            // Reaching this line means every key required by the chosen branch was read.
            return true;
        }

        /// <summary>
        /// Follows the same procedure as FillConfigPeripherieStructure, field for field and in the
        /// same order. The keys differ: they live under LogicalParent.Children[IDCH_Axis_1],
        /// [IDCH_Encoder_1] and [IDCH_Encoder_2], matching what
        /// FillConfigPeripherieStructureVariablesDCS seeds. The same partial-write behaviour
        /// applies: a false result leaves in configPeripherie.Axis[0] the fields set before the
        /// failing read.
        /// </summary>
        public static Boolean FillConfigPeripherieStructureDCS(IDictionary<string, object> variables, ref smx_cfg.SMXConfigPeripherie_TYP configPeripherie, ref Double cycleTime)
        {
            int IDP_Cfg_ClassID_Val = 0;
            // This is the first read; a failure here returns before anything in configPeripherie
            // is changed.
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val))
            {
                return false;
            }
            // The axis ClassID and GeneralFlags use IntToUshort here as well, while the encoder
            // child's fields of the same names use IntToShort.
            configPeripherie.Axis[0].KlassenID = RangeCalculator.IntToUshort(IDP_Cfg_ClassID_Val, variables);
            int IDP_Cfg_GeneralFlags_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].General_flags = RangeCalculator.IntToUshort(IDP_Cfg_GeneralFlags_Val, variables);
            int IDP_Cfg_Modes_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
            // As in the MyAxis reader, the raw int AxisCfgId is kept for the encoder branch below.
            // Only its narrowed copy is stored in the structure.
            int IDP_Cfg_AxisCfgId_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_AxisCfgId", variables, ref IDP_Cfg_AxisCfgId_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].AxisCfgId = RangeCalculator.IntToShort(IDP_Cfg_AxisCfgId_Val, variables);
            int IDP_Cfg_SectionLength_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SectionLength", variables, ref IDP_Cfg_SectionLength_Val))
            {
                return false;
            }
            // Messlaenge, FaktorPos and FaktorSpeed take the ints directly; SpeedFilter is
            // narrowed to byte.
            configPeripherie.Axis[0].Messlaenge = IDP_Cfg_SectionLength_Val;
            int IDP_Cfg_SpeedFilter_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_SpeedFilter", variables, ref IDP_Cfg_SpeedFilter_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Mittel_Filter = RangeCalculator.IntToByte(IDP_Cfg_SpeedFilter_Val, variables);
            // No key feeds these three fields; they are zeroed on every call that gets this far.
            configPeripherie.Axis[0].free1 = 0;
            configPeripherie.Axis[0].free2 = 0;
            configPeripherie.Axis[0].free3 = 0;
            int IDP_Cfg_FactorPos_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorPos", variables, ref IDP_Cfg_FactorPos_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].FaktorPos = IDP_Cfg_FactorPos_Val;
            int IDP_Cfg_FactorSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_FactorSpeed", variables, ref IDP_Cfg_FactorSpeed_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].FaktorSpeed = IDP_Cfg_FactorSpeed_Val;
            int IDP_Cfg_MaximalSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_MaximalSpeed", variables, ref IDP_Cfg_MaximalSpeed_Val))
            {
                return false;
            }
            // MaxSpeed, both cutoff thresholds and Unit are narrowed with IntToShort.
            configPeripherie.Axis[0].MaxSpeed = RangeCalculator.IntToShort(IDP_Cfg_MaximalSpeed_Val, variables);
            int IDP_Cfg_CutoffThresholdPos_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdPos", variables, ref IDP_Cfg_CutoffThresholdPos_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Abschaltschwelle_Pos = RangeCalculator.IntToShort(IDP_Cfg_CutoffThresholdPos_Val, variables);
            int IDP_Cfg_CutoffThresholdSpeed_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_CutoffThresholdSpeed", variables, ref IDP_Cfg_CutoffThresholdSpeed_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Abschaltschwelle_Speed = RangeCalculator.IntToShort(IDP_Cfg_CutoffThresholdSpeed_Val, variables);
            int IDP_Cfg_Unit_Val = 0;
            if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Axis_1].IDP_Cfg_Unit", variables, ref IDP_Cfg_Unit_Val))
            {
                return false;
            }
            configPeripherie.Axis[0].Einheit = RangeCalculator.IntToShort(IDP_Cfg_Unit_Val, variables);
            // Read from the axis child and required on every path, even when AxisCfgId is 0 and
            // the string goes unused.
            string IDP_Encoder_Type_Val = "";
            if (!RangeCalculator.GetValue<string>("LogicalParent.Children[IDCH_Axis_1].IDP_Encoder_Type", variables, ref IDP_Encoder_Type_Val))
            {
                return false;
            }
            // Example: AxisCfgId 0 reads no IDCH_Encoder key and loads the literals below. A
            // non-zero AxisCfgId reads the IDCH_Encoder_1 child, and also the IDCH_Encoder_2 child
            // when the type string is exactly "RedundantEncoder".
            if (IDP_Cfg_AxisCfgId_Val != 0)
            {
                // The _2 suffix is needed because the unsuffixed names are method-scope locals and
                // cannot be redeclared in this nested block.
                int IDP_Cfg_ClassID_Val_2 = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val_2))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].KlassenID = RangeCalculator.IntToShort(IDP_Cfg_ClassID_Val_2, variables);
                int IDP_Cfg_GeneralFlags_Val_2 = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val_2))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].General_flags = RangeCalculator.IntToShort(IDP_Cfg_GeneralFlags_Val_2, variables);
                // Reuses the method-scope local that held the axis mode, whose value Axis[0].Modes
                // already holds.
                IDP_Cfg_Modes_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
                int IDP_Cfg_ExtModes_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ExtModes", variables, ref IDP_Cfg_ExtModes_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].ExtModes = RangeCalculator.IntToShort(IDP_Cfg_ExtModes_Val, variables);
                int IDP_Cfg_NormPos_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormPos", variables, ref IDP_Cfg_NormPos_Val))
                {
                    return false;
                }
                // The norm values, Offset and Aufloesung of the encoder child are stored as plain
                // ints; the other encoder fields go through IntToShort or IntToByte.
                configPeripherie.Axis[0].Geber[0].Normierung_Pos = IDP_Cfg_NormPos_Val;
                int IDP_Cfg_NormSpeed_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_NormSpeed", variables, ref IDP_Cfg_NormSpeed_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Normierung_Speed = IDP_Cfg_NormSpeed_Val;
                int IDP_Cfg_ShiftPos_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftPos", variables, ref IDP_Cfg_ShiftPos_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Shiftval_pos = RangeCalculator.IntToShort(IDP_Cfg_ShiftPos_Val, variables);
                int IDP_Cfg_ShiftSpeed_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ShiftSpeed", variables, ref IDP_Cfg_ShiftSpeed_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Shiftval_speed = RangeCalculator.IntToShort(IDP_Cfg_ShiftSpeed_Val, variables);
                int IDP_Cfg_StatusLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusLength", variables, ref IDP_Cfg_StatusLength_Val))
                {
                    return false;
                }
                // StatusLength, StatusIdx, ResolvParam, DataIdx and the two masks are narrowed to
                // byte, matching the MyAxis reader.
                configPeripherie.Axis[0].Geber[0].StatusLength = RangeCalculator.IntToByte(IDP_Cfg_StatusLength_Val, variables);
                int IDP_Cfg_StatusIdx_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusIdx", variables, ref IDP_Cfg_StatusIdx_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].StatusIdx = RangeCalculator.IntToByte(IDP_Cfg_StatusIdx_Val, variables);
                // Neither key layout has a key for SinCosTol, so it is always zeroed.
                configPeripherie.Axis[0].Geber[0].SinCosTol = 0;
                int IDP_Cfg_ResolvParam_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_ResolvParam", variables, ref IDP_Cfg_ResolvParam_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Resolv_param = RangeCalculator.IntToByte(IDP_Cfg_ResolvParam_Val, variables);
                int IDP_Cfg_Offset_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Offset", variables, ref IDP_Cfg_Offset_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Offset = IDP_Cfg_Offset_Val;
                int IDP_Cfg_Resolution_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].Aufloesung = IDP_Cfg_Resolution_Val;
                int IDP_Cfg_FilterTime_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_FilterTime", variables, ref IDP_Cfg_FilterTime_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].FilterTime = RangeCalculator.IntToShort(IDP_Cfg_FilterTime_Val, variables);
                int IDP_Cfg_DataLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_DataLength", variables, ref IDP_Cfg_DataLength_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].DataLength = RangeCalculator.IntToShort(IDP_Cfg_DataLength_Val, variables);
                int IDP_Cfg_DataIdx_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_DataIdx", variables, ref IDP_Cfg_DataIdx_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].DataIdx = RangeCalculator.IntToByte(IDP_Cfg_DataIdx_Val, variables);
                int IDP_Cfg_StatusMaskErr_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusMaskErr", variables, ref IDP_Cfg_StatusMaskErr_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].StatusMaskErr = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskErr_Val, variables);
                int IDP_Cfg_StatusMaskDef_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_StatusMaskDef", variables, ref IDP_Cfg_StatusMaskDef_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].StatusMaskDef = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskDef_Val, variables);
                int IDP_Cfg_FrameLength_Val = 0;
                if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_1].IDP_Cfg_FrameLength", variables, ref IDP_Cfg_FrameLength_Val))
                {
                    return false;
                }
                configPeripherie.Axis[0].Geber[0].FrameLength = RangeCalculator.IntToByte(IDP_Cfg_FrameLength_Val, variables);
                // The match is case-sensitive. Any other string, including one that differs only
                // in case, skips the IDCH_Encoder_2 child and leaves Geber[1] as passed in.
                if (IDP_Encoder_Type_Val == "RedundantEncoder")
                {
                    // Locals from the encoder-1 block are reset and reused here. The read order
                    // mirrors the encoder-1 block exactly.
                    IDP_Cfg_ClassID_Val_2 = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ClassID", variables, ref IDP_Cfg_ClassID_Val_2))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].KlassenID = RangeCalculator.IntToShort(IDP_Cfg_ClassID_Val_2, variables);
                    IDP_Cfg_GeneralFlags_Val_2 = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_GeneralFlags", variables, ref IDP_Cfg_GeneralFlags_Val_2))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].General_flags = RangeCalculator.IntToShort(IDP_Cfg_GeneralFlags_Val_2, variables);
                    IDP_Cfg_Modes_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Modes", variables, ref IDP_Cfg_Modes_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Modes = RangeCalculator.IntToShort(IDP_Cfg_Modes_Val, variables);
                    IDP_Cfg_ExtModes_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ExtModes", variables, ref IDP_Cfg_ExtModes_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].ExtModes = RangeCalculator.IntToShort(IDP_Cfg_ExtModes_Val, variables);
                    IDP_Cfg_NormPos_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormPos", variables, ref IDP_Cfg_NormPos_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Normierung_Pos = IDP_Cfg_NormPos_Val;
                    IDP_Cfg_NormSpeed_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_NormSpeed", variables, ref IDP_Cfg_NormSpeed_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Normierung_Speed = IDP_Cfg_NormSpeed_Val;
                    IDP_Cfg_ShiftPos_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftPos", variables, ref IDP_Cfg_ShiftPos_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Shiftval_pos = RangeCalculator.IntToShort(IDP_Cfg_ShiftPos_Val, variables);
                    IDP_Cfg_ShiftSpeed_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ShiftSpeed", variables, ref IDP_Cfg_ShiftSpeed_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Shiftval_speed = RangeCalculator.IntToShort(IDP_Cfg_ShiftSpeed_Val, variables);
                    IDP_Cfg_StatusLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusLength", variables, ref IDP_Cfg_StatusLength_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusLength = RangeCalculator.IntToByte(IDP_Cfg_StatusLength_Val, variables);
                    IDP_Cfg_StatusIdx_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusIdx", variables, ref IDP_Cfg_StatusIdx_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusIdx = RangeCalculator.IntToByte(IDP_Cfg_StatusIdx_Val, variables);
                    configPeripherie.Axis[0].Geber[1].SinCosTol = 0;
                    IDP_Cfg_ResolvParam_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_ResolvParam", variables, ref IDP_Cfg_ResolvParam_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Resolv_param = RangeCalculator.IntToByte(IDP_Cfg_ResolvParam_Val, variables);
                    IDP_Cfg_Offset_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Offset", variables, ref IDP_Cfg_Offset_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Offset = IDP_Cfg_Offset_Val;
                    IDP_Cfg_Resolution_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_Resolution", variables, ref IDP_Cfg_Resolution_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].Aufloesung = IDP_Cfg_Resolution_Val;
                    IDP_Cfg_FilterTime_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_FilterTime", variables, ref IDP_Cfg_FilterTime_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].FilterTime = RangeCalculator.IntToShort(IDP_Cfg_FilterTime_Val, variables);
                    IDP_Cfg_DataLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_DataLength", variables, ref IDP_Cfg_DataLength_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].DataLength = RangeCalculator.IntToShort(IDP_Cfg_DataLength_Val, variables);
                    IDP_Cfg_DataIdx_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_DataIdx", variables, ref IDP_Cfg_DataIdx_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].DataIdx = RangeCalculator.IntToByte(IDP_Cfg_DataIdx_Val, variables);
                    IDP_Cfg_StatusMaskErr_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusMaskErr", variables, ref IDP_Cfg_StatusMaskErr_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusMaskErr = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskErr_Val, variables);
                    IDP_Cfg_StatusMaskDef_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_StatusMaskDef", variables, ref IDP_Cfg_StatusMaskDef_Val))
                    {
                        return false;
                    }
                    configPeripherie.Axis[0].Geber[1].StatusMaskDef = RangeCalculator.IntToByte(IDP_Cfg_StatusMaskDef_Val, variables);
                    IDP_Cfg_FrameLength_Val = 0;
                    if (!RangeCalculator.GetValue<int>("LogicalParent.Children[IDCH_Encoder_2].IDP_Cfg_FrameLength", variables, ref IDP_Cfg_FrameLength_Val))
                    {
                        return false;
                    }
                    // A failure anywhere in this block leaves Geber[0] fully written and Geber[1]
                    // partly written.
                    configPeripherie.Axis[0].Geber[1].FrameLength = RangeCalculator.IntToByte(IDP_Cfg_FrameLength_Val, variables);
                }
            }
            else
            {
                // This literal encoder set is identical to the one in
                // FillConfigPeripherieStructure; neither IDCH_Encoder child is consulted when
                // AxisCfgId is 0.
                configPeripherie.Axis[0].Geber[0].KlassenID = 3300;
                configPeripherie.Axis[0].Geber[0].General_flags = 1;
                configPeripherie.Axis[0].Geber[0].Modes = 6;
                configPeripherie.Axis[0].Geber[0].ExtModes = 4;
                configPeripherie.Axis[0].Geber[0].Normierung_Pos = 4194;
                configPeripherie.Axis[0].Geber[0].Normierung_Speed = 286331;
                configPeripherie.Axis[0].Geber[0].Shiftval_pos = 10;
                configPeripherie.Axis[0].Geber[0].Shiftval_speed = 19;
                configPeripherie.Axis[0].Geber[0].StatusLength = 0;
                configPeripherie.Axis[0].Geber[0].StatusIdx = 0;
                configPeripherie.Axis[0].Geber[0].SinCosTol = 0;
                configPeripherie.Axis[0].Geber[0].Resolv_param = 0;
                configPeripherie.Axis[0].Geber[0].Offset = 0;
                configPeripherie.Axis[0].Geber[0].Aufloesung = 1024;
                configPeripherie.Axis[0].Geber[0].FilterTime = 1;
                configPeripherie.Axis[0].Geber[0].DataLength = 24;
                configPeripherie.Axis[0].Geber[0].DataIdx = 0;
                configPeripherie.Axis[0].Geber[0].StatusMaskErr = 0;
                configPeripherie.Axis[0].Geber[0].StatusMaskDef = 0;
                configPeripherie.Axis[0].Geber[0].FrameLength = 0;
            }
            // The cycle time comes from the axis child, not from an encoder child, and is written
            // straight into the caller's cycleTime.
            if (!RangeCalculator.GetValue<double>("LogicalParent.Children[IDCH_Axis_1].IDP_CycleTime", variables, ref cycleTime))
            {
                return false;
            }
            // Returns true only after every key required by the chosen branch has been read.
            return true;
        }
    }
}
