/*
 * Copies position values from a Table input into indexed entries of a configuration byte array.
 * Parse requires non-blank element text naming the table, plus Path and RowCount attributes, and
 * optionally reads ColumnCount, TableColumnCount and Mode. Evaluate resolves the counts, looks the
 * table up and expands {name} tokens in the path. It checks for the mapping, the byte[] data and
 * the read-only flag, then writes either a two-dimensional SMF grid or one value per row.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class WritePositionTableInstruction : BaseInstruction
    {
        private string _path;
        /// <summary>
        /// The count fields hold raw attribute expressions evaluated on each call; _columnCount and
        /// _tableColumnCount stay null when their attributes are absent.
        /// </summary>
        private string _rowCount;
        private string _columnCount;
        private string _mode; // SMF of the table.
        private string _tableColumnCount;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            int rowCount = 0;
            var rowCountObject = EvaluateInput(_rowCount, inputs, ref error);
                // RowCount must evaluate to a boxed int; a double such as 3.0 fails this test and
                // aborts.
                if(rowCountObject is int) {
                    rowCount = (int) rowCountObject;
                } else {
                    AddErrorLine(ref error, "RowCount is not integer number. Property path: " + _rowCount);
                    return null;
                }

            // Zero rows is an error, not a no-op.
            if (rowCount <= 0) {
                AddErrorLine(ref error, "RowCount is zero or negative. RowCount: " + rowCount);
                return null;
            }

            int columnCount = 0;

            // Optional counts default to 0, and a non-int result is silently ignored. In SMF mode
            // a missing ColumnCount therefore means the inner loop writes nothing.
            if (!string.IsNullOrEmpty(_columnCount)) {
                var columnCountObject = EvaluateInput(_columnCount, inputs, ref error);
                if (columnCountObject is int) {
                    columnCount = (int)columnCountObject;
                }
            }

            int tableColumnCount = 0;

            if (!string.IsNullOrEmpty(_tableColumnCount)) {
                var tableColumnCountObject = EvaluateInput(_tableColumnCount, inputs, ref error);
                if (tableColumnCountObject is int) {
                    tableColumnCount = (int) tableColumnCountObject;
                }
            }

            Table table = null;

            // Try to get table.
           
            if (Right[0] == '{' && Right[Right.Length - 1] == '}') {
                 table = inputs[Right.Substring(1, Right.Length - 2)] as Table;             
            }

            if (table == null) {
                AddErrorLine(ref error, "Input property is not PropertyTable. Property path: " + Right);
                return null;
            }

            // Replace {property} values with the inputs.

            var parsedPath = _path;

            // Same placeholder rule as the other writers: "Pos[{Idx}]" with Idx = 1 becomes
            // "Pos[1]". The row and column brackets are appended after this step.
            foreach (KeyValuePair<string, object> pair in inputs) {
                parsedPath = parsedPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            }

            if (string.IsNullOrEmpty(parsedPath)) {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object configurationMappingObject;
            if (!inputs.TryGetValue("ConfigurationMapping", out configurationMappingObject) || !(configurationMappingObject is ConfigurationMapping)) {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object configurationDataObject;
            if (!inputs.TryGetValue("ConfigurationData", out configurationDataObject) || !(configurationDataObject is byte[])) {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }
            var configurationData = (byte[])configurationDataObject;

            object outputDataAreReadOnlyObject;
            // Writes are refused only when ConfigurationDataAreReadOnly holds a true bool; a
            // missing key or a non-bool value allows them.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out outputDataAreReadOnlyObject) && outputDataAreReadOnlyObject is bool &&
                (bool)outputDataAreReadOnlyObject) {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            // Try to write all values from the table.
            if (!string.IsNullOrEmpty(_mode) && _mode == "SMF") {
                    
                        // Only the exact, case-sensitive text "SMF" selects this mode. Example:
                        // RowCount 2 and ColumnCount 3 visit six cells and may write Pos[0][0]
                        // through Pos[1][2].
                        for (int rowId = 0; rowId < rowCount; rowId++) {

                            for (int columnId = 0; columnId < columnCount; columnId++) {
                    
                                var cell = table.GetSMFCellData(rowId, columnId, tableColumnCount);
                                int posValue = 0;
                                // Only byte cells count. A zero byte or any other type leaves
                                // posValue at 0, and that entry is skipped, keeping its existing
                                // configuration value.
                                if (cell is byte) {
                                    posValue = (byte) cell;
                                }

                                if (posValue != 0) {
                                    ((ConfigurationMapping) configurationMappingObject).SetPropertyValue(configurationData, parsedPath + "[" + rowId + "][" + columnId + "]", posValue, ref error);
                                }

                            }
                        }

            } else {
                // Simplified.Leave the rest untouched (otherwise it would destroy valid SMF config.)

                for (int col = 0; col < rowCount; col++) {
                    // Every row below RowCount is written. Rows the table lacks, or whose first
                    // cell is not an int, get int.MaxValue - 1 (2147483646). With RowCount 3 and a
                    // two-row table, Pos[2] receives that value.
                    int posValue = int.MaxValue - 1;
                    if (col < table.Count && table[col].Count >= 1 && table[col][0] is int) {
                        posValue = (int) table[col][0];
                    }
                    ((ConfigurationMapping) configurationMappingObject).SetPropertyValue(configurationData, parsedPath + "[" + col + "]", posValue, ref error);
                }
            }

            return null;
        }


        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new WritePositionTableInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            // Blank text is rejected, but Right is kept untrimmed, which matters for the brace
            // test in Evaluate.
            if (instruction.Right.Trim().Length == 0) {
                instruction.AddErrorLine(ref error, "Empty WritePositionTableInstruction instruction.");
                return null;
            }

            var pathAttribute = parentNode.Attributes["Path"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._path = pathAttribute.Value;
            } else {
                instruction.AddErrorLine(ref error, "Path attribute in WritePositionTableInstruction instruction missing or empty.");
                return null;
            }

            pathAttribute = parentNode.Attributes["RowCount"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._rowCount = pathAttribute.Value;
            } else {
                instruction.AddErrorLine(ref error, "RowCount attribute in WritePositionTableInstruction instruction missing or empty.");
                return null;
            }

            pathAttribute = parentNode.Attributes["ColumnCount"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._columnCount = pathAttribute.Value;
            }
            pathAttribute = parentNode.Attributes["TableColumnCount"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._tableColumnCount = pathAttribute.Value;
            }

            pathAttribute = parentNode.Attributes["Mode"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._mode = pathAttribute.Value;
            }

            // Right and Path go to FillInputs; the count and mode expressions do not.
            FillInputs(instruction.Right, inputs, ref error, instruction);
            FillInputs(instruction._path, inputs, ref error, instruction);

            // PRESET is set to null in the inputs dictionary, creating the key if absent. The
            // WriteString and WriteUInt instructions in this document read inputs["PRESET"] with
            // the indexer, which requires the key.
            inputs["PRESET"] = null;

            return instruction;
        }
    }
}
