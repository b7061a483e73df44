/*
 * Builds an editable grid of byte cell values laid out by two position tables. PosX and PosY are
 * each flattened into a single list of positions when set. Once both lists and CellValues are
 * present and no items are shown yet, PrepareMergedTable creates one row per Y position, each
 * holding one cell per X position over the shared cell-value rows. Columns bind to each cell's
 * Value and are checked with SmfCellValuesCellRule. The grid is built only once, so later changes
 * to the three properties do not rebuild it.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using SafePLCBase;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using SafePLCDialogs.Core.ValidationRules;

namespace SafePLCDialogs.Views
{
    public class SmfCellValuesTableView : TableView
    {
        /// <summary>
        /// Flattened X positions; only their count is used to size the grid.
        /// </summary>
        private IList<object> _posX;
        private IList<object> _posY;

        #region DependencyProperties

        public static readonly DependencyProperty PosXProperty = DependencyProperty.Register("PosX",
             typeof(ITable),
             typeof(SmfCellValuesTableView),
             new FrameworkPropertyMetadata(null, OnPosXChanged));

        public static readonly DependencyProperty PosYProperty = DependencyProperty.Register("PosY",
            typeof(ITable),
            typeof(SmfCellValuesTableView),
            new FrameworkPropertyMetadata(null, OnPosYChanged));

        public static readonly DependencyProperty CellValuesProperty = DependencyProperty.Register("CellValues",
            typeof(ITable),
            typeof(SmfCellValuesTableView),
            new FrameworkPropertyMetadata(null, OnCellValuesChanged));

        #endregion

        #region Getters & Setters

        public static ITable GetPosX(DependencyObject d)
        {
            return (ITable)d.GetValue(PosXProperty);
        }

        public static void SetPosX(DependencyObject d, ITable value)
        {
            d.SetValue(PosXProperty, value);
        }

        public static ITable GetPosY(DependencyObject d)
        {
            return (ITable)d.GetValue(PosYProperty);
        }

        public static void SetPosY(DependencyObject d, ITable value)
        {
            d.SetValue(PosYProperty, value);
        }

        public static ITable GetCellValues(DependencyObject d)
        {
            return (ITable)d.GetValue(CellValuesProperty);
        }

        public static void SetCellValues(DependencyObject d, ITable value)
        {
            d.SetValue(CellValuesProperty, value);
        }

        #endregion

        #region OnChanged

        private static void OnPosXChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            // The new value must enumerate as rows of objects, or the cast below throws.
            var view = (SmfCellValuesTableView) d;
            // A null new value clears the positions.
            var table = (IEnumerable<IEnumerable<object>>) e.NewValue;
            if (table == null)
            {
                view._posX = null;
                // Clearing returns before Refresh, so an already built grid stays as it is.
                return;
            }
            // Concatenates the table's rows in order: rows [a, b] and [c] become [a, b, c], which
            // counts as three positions.
            var tableRegular = new List<object>();

            foreach (var item in table)
            {
                tableRegular.AddRange(item);
            }

            view._posX = tableRegular;
            ((SmfCellValuesTableView) d).Refresh();
        }

        private static void OnPosYChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (SmfCellValuesTableView) d;
            var table = (IEnumerable<IEnumerable<object>>) e.NewValue;
            if (table == null)
            {
                view._posY = null;
                return;
            }
            var tableRegular = new List<object>();

            foreach (var item in table)
            {
                tableRegular.AddRange(item);
            }

            // Like PosX, a null value clears the list without calling Refresh.
            view._posY = tableRegular;

            ((SmfCellValuesTableView) d).Refresh();
        }

        private static void OnCellValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SmfCellValuesTableView) d).Refresh();
        }

        #endregion

        #region Overrides

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            // Row headers use the Y label instead of the base class's position label, followed by
            // the zero-based row index.
            e.Row.Header = $"{SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_ID_Y")} {e.Row.GetIndex()}";
            e.Row.Style = SafePlcDialogsAdapter.GetStyle("TableRowStyle");
        }

        #endregion

        #region Private Methods

        private void Refresh()
        {
            // All three inputs must be present, so whichever arrives last triggers the build, and
            // a non-null ItemsSource blocks any rebuild.
            if (_posX == null || _posY == null || GetCellValues(this) == null || ItemsSource != null)
            {
                return; // Table is already prepared
            }

            PrepareMergedTable();
        }

        private void PrepareMergedTable()
        {
            var list = new List<Core.Data.SmfRow<byte>>();
            var cellValues = GetCellValues(this).Rows.ToList();

            // Rows
            for (var y = 0; y < _posY.Count; y++)
            {
                // Each cell gets its row y, its column x, the row width and the whole list of
                // cell-value rows; 4 X and 3 Y positions yield 3 rows of 4 cells.
                var cells = _posX.Select((t, x) => new Core.Data.SmfCell<byte>(y, x, _posX.Count, cellValues)).ToList();

                list.Add(new Core.Data.SmfRow<byte>(y, cells));
            }

            // ItemsSource is set before the columns, and it is the value the Refresh guard later
            // checks.
            ItemsSource = list;
            Columns.Clear();
            var cellStyle = SafePlcDialogsAdapter.GetStyle("SmfTableCellStyle");
            var editingCellStyle = SafePlcDialogsAdapter.GetStyle("SmfTableCellEditingStyle");

            // Columns
            for(var x = 0; x < _posX.Count; x++)
            {
                // Binds through the row's Cells list to the x-th cell's Value, two-way so that
                // edits reach the cell object.
                var binding = new Binding($"Cells[{x}].Value") { Mode = BindingMode.TwoWay };
                binding.ValidationRules.Add(new SmfCellValuesCellRule());

                // Every column is built as a byte column, whatever the column types of the
                // cell-value table.
                var column = TableUtils.GetColumnFromType(typeof(byte), binding) as DataGridTextColumn;
                if (column == null)
                {
                    throw new NotSupportedException("Column should of DataGridTextColumn type!");
                }

                // The header is the localized X label plus the zero-based column index, for
                // example 2 for the third column.
                column.Header = $"{SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_ID_X")} {x}";
                column.CellStyle = cellStyle;
                column.EditingElementStyle = editingCellStyle;
                Columns.Add(column);
            }
        }

        #endregion
    }
}
