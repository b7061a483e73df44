/*
 * Shows a positions table as a grid whose columns come from the table's row template. Each column
 * is bound by index to the row item, displayed through IntToStringConverter, checked by
 * SmfPositionsCellRule and edited with the shared SMF editing style.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using SafePLCDialogs.Core.Converters;
using SafePLCDialogs.Core.ValidationRules;

namespace SafePLCDialogs.Views
{
    public class SmfPositionsTableView : TableView
    {
        /// <summary>
        /// This override has no null check; the base TableView calls it only with a non-null table
        /// after UpdateTable.
        /// </summary>
        protected override void ChangeTableSource(ITable newTable)
        {
            this.ItemsSource = newTable;
            var col = 0;
            Columns.Clear();

            var cellStyle = SafePlcDialogsAdapter.GetStyle("TableCellStyle");
            var editingCellStyle = SafePlcDialogsAdapter .GetStyle("SmfTableCellEditingStyle");
            // A single converter instance is shared by every column binding.
            var intToStringConverter = new IntToStringConverter();

            // Columns
            foreach (var colDefinition in newTable.RowTemplate)
            {
                var binding = new Binding($"[{col}]")
                {
                    Mode = BindingMode.TwoWay,
                    Converter = intToStringConverter
                };
                binding.ValidationRules.Add(new SmfPositionsCellRule());

                var column = TableUtils.GetColumnFromType(colDefinition.DefaultValue.GetType(), binding) as DataGridTextColumn;
                if (column == null)
                {
                    throw new NotSupportedException("Column should of DataGridTextColumn type!");
                }

                column.Header = colDefinition.Header;
                column.CellStyle = cellStyle;
                column.EditingElementStyle = editingCellStyle;
                Columns.Add(column);
                col++;
            }
        }
    }
}
