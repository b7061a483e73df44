/*
 * Transfers position data from a Table input into a configuration byte array, addressed by an
 * indexed path. Parse takes the table reference from the element text and requires Path and
 * RowCount. ColumnCount, TableColumnCount and Mode are optional. Evaluate validates the counts and
 * the table, expands the path placeholders, and checks that a mapping and writable data exist. It
 * then writes cell by cell in SMF mode, or one first-column value per row otherwise.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core.Compiler;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class WritePositionTableInstruction : BaseInstruction
    {
        private string _path;
        /// <summary>
        /// Raw expressions; only _rowCount is mandatory, and the rest are null when their
        /// attributes are missing or empty.
        /// </summary>
        private string _rowCount;
        private string _columnCount;
        private string _mode;
        private string _tableColumnCount;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            int rowCount = 0;
            object result = EvaluateInput(_rowCount, inputs, ref error);
            // Only a boxed int is accepted; an evaluation that yields a double or a string ends
            // with an error.
            if (result is int)
            {
                rowCount = (int)result;
            }
            else
            {
                AddErrorLine(ref error, "RowCount is not integer number. Property path: " + _rowCount);
                return null;
            }
            // RowCount must be at least 1.
            if (rowCount <= 0)
            {
                AddErrorLine(ref error, "RowCount is zero or negative. RowCount: " + rowCount.ToString());
                return null;
            }

            int columnCount = 0;
            // ColumnCount and TableColumnCount fall back to 0 when absent or not int. The SMF loop
            // then has no columns to visit.
            if (!string.IsNullOrEmpty(_columnCount))
            {
                result = EvaluateInput(_columnCount, inputs, ref error);
                if (result is int)
                {
                    columnCount = (int)result;
                }
            }

            int tableColumnCount = 0;
            if (!string.IsNullOrEmpty(_tableColumnCount))
            {
                result = EvaluateInput(_tableColumnCount, inputs, ref error);
                if (result is int)
                {
                    tableColumnCount = (int)result;
                }
            }

            SafePLC.Core.Utilities.Table table = null;
            // The table reference must be wrapped in braces with nothing around them; " {T}" fails
            // and reports that the input is not a table. The key inside the braces must exist in
            // inputs.
            if ((Right[0] == '{') &&
                (Right[Right.Length - 1] == '}'))
            {
                table = inputs[Right.Substring(1, Right.Length - 2)] as SafePLC.Core.Utilities.Table;
            }

            if (table == null)
            {
                AddErrorLine(ref error, "Input property is not PropertyTable. Property path: " + Right);
                return null;
            }

            string path = _path;
            // Each {key} becomes its value's text, or "null": "Cam[{N}]" with N = 0 becomes
            // "Cam[0]". Tokens with no matching input remain literal.
            foreach (var input in inputs)
            {
                path = path.Replace("{" + input.Key + "}", (input.Value == null) ? "null" : input.Value.ToString());
            }

            if (string.IsNullOrEmpty(path))
            {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object mappingObject;	
            if (!inputs.TryGetValue("ConfigurationMapping", out mappingObject) ||
                !(mappingObject is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object dataObject;
            if (!inputs.TryGetValue("ConfigurationData", out dataObject) ||
                !(dataObject is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            byte[] data = (byte[])dataObject;

            object dataReadOnlyObject;
            // A true bool under ConfigurationDataAreReadOnly blocks the write with false as the
            // result; anything else lets it proceed.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out dataReadOnlyObject) && 
                (dataReadOnlyObject is bool) && (bool)dataReadOnlyObject)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            // SMF mode writes a row by column grid. RowCount 3 and ColumnCount 2 probe cells (0,0)
            // to (2,1) and address path[i][j]. TableColumnCount is passed to GetSMFCellData with
            // each cell lookup.
            if (!string.IsNullOrEmpty(_mode) && _mode == "SMF")
            {
                for (int i = 0; i < rowCount; ++i)
                {
                    for (int j = 0; j < columnCount; ++j)
                    {
                        object cell = table.GetSMFCellData(i, j, tableColumnCount);
                        int val = 0;
                        // Non-byte cells and zero bytes produce 0, and those entries are left
                        // untouched in the data.
                        if (cell is byte)
                            val = (byte)cell;
                        if (val != 0)
                            ((ConfigurationMapping)mappingObject).SetPropertyValue(data, path + "[" + i + "][" + j + "]", val, ref error);
                    }
                }
            }
            else
            {
                for (int i = 0; i < rowCount; ++i)
                {
                    // All RowCount entries are written. Missing rows or a non-int first cell get
                    // Int32.MaxValue - 1, which is 2147483646. With four rows requested and a
                    // table of one row, path[1] to path[3] receive it.
                    int val = Int32.MaxValue - 1;
                    if (i < table.Count && table[i].Count >= 1 && (table[i][0] is int))
                        val = (int)table[i][0];
                    ((ConfigurationMapping)mappingObject).SetPropertyValue(data, path + "[" + i + "]", val, ref error);
                }
            }

            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WritePositionTableInstruction result = new WritePositionTableInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty WritePositionTableInstruction instruction.");
                return null;
            }

            XAttribute attribute = parentNode.Attribute("Path");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._path = attribute.Value;
            }
            else
            {
                result.AddErrorLine(ref error, "Path attribute in WritePositionTableInstruction instruction missing or empty.");
                return null;
            }

            attribute = parentNode.Attribute("RowCount");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._rowCount = attribute.Value;
            }
            else
            {
                result.AddErrorLine(ref error, "RowCount attribute in WritePositionTableInstruction instruction missing or empty.");
                return null;
            }

            attribute = parentNode.Attribute("ColumnCount");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._columnCount = attribute.Value;
            }

            attribute = parentNode.Attribute("TableColumnCount");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._tableColumnCount = attribute.Value;
            }

            attribute = parentNode.Attribute("Mode");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._mode = attribute.Value;
            }

            // Right and the path are the only expressions passed to FillInputs.
            BaseInstruction.FillInputs(result.Right, inputs, ref error, result);
            BaseInstruction.FillInputs(result._path, inputs, ref error, result);
            // PRESET is reset to null at parse time. This also makes the key present for the
            // indexer reads in WriteString and WriteUInt when the same dictionary reaches them.
            inputs["PRESET"] = null;

            return result;
        }
    }
}
