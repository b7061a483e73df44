/*
 * Shows a SARC cell-value table as a grid whose columns come from the table's row template. Each
 * column is bound by index, checked with SarcPositionsCellRule and edited with the shared SMF
 * editing style. A mouse-up event setter on that style gives editing elements a context menu with
 * Set Connector and Set Number. On a text box these write or clear a Connector marker directly. On
 * a grid cell they put the cell into edit mode and leave the request in cellValue, where the
 * TextBox_Check handlers apply it and then reset it. OnApplyTemplate rebuilds the columns from the
 * current ItemsSource.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using SafePLCBase;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using SafePLCDialogs.Core.Converters;
using SafePLCDialogs.Core.ValidationRules;
using System.Windows.Input;

namespace SafePLCDialogs.Views
{
    public class SarcCellValuesTableView : TableView
    {
        private string ColCount;
        private string RowCount;

        #region DependencyProperties

        public static readonly DependencyProperty CellValuesProperty = DependencyProperty.Register("CellValues",
            typeof(ITable),
            typeof(SarcCellValuesTableView),
            new FrameworkPropertyMetadata(null, OnCellValuesChanged));

        #endregion

        #region Getters & Setters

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

        private static void OnCellValuesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((SarcCellValuesTableView)d).Refresh();
        }

        #endregion
        protected override void ChangeTableSource(ITable newTable)
        {
            // In some cases (mvvm) binding is still prepared, so we need to wait until it is prepared -> javi se
            if (newTable == null)
            {
                return;
            }

            // ItemsSource is the table itself, so each row item is indexed by column number in the
            // bindings below.
            this.ItemsSource = newTable;
            var col = 0;
            Columns.Clear();

            var cellStyle = SafePlcDialogsAdapter.GetStyle("TableCellStyle");
            var editingCellStyle = SafePlcDialogsAdapter.GetStyle("SmfTableCellEditingStyle");
            // The style comes from the adapter's cached resource dictionary. The handler is added
            // only while the style has no setters, so repeated rebuilds don't stack handlers, and
            // a style that starts with setters never gets it.
            if (editingCellStyle.Setters.Count == 0)
            {
                // TextBox_Loaded runs on each mouse-up over an editing element and replaces that
                // element's context menu every time.
                editingCellStyle.Setters.Add(new EventSetter(MouseUpEvent, new System.Windows.Input.MouseButtonEventHandler(TextBox_Loaded)));
            }

            // Columns
            foreach (var colDefinition in newTable.RowTemplate)
            {
                var binding = new Binding($"[{col}]") { Mode = BindingMode.TwoWay };
                
                binding.ValidationRules.Add(new SarcPositionsCellRule());

                // The column type follows the type of the template's default value; a type that
                // does not map to a text column throws.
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

        /// <summary>
        /// Holds a pending Connector request from SetConnector_Click on a grid cell; the check
        /// handlers apply it once and then reset it to empty.
        /// </summary>
        private string cellValue = "";
        private void TextBox_Check(Object sender, RoutedEventArgs e)
        {

            TextBox tb = sender as TextBox;
            // A box already holding Connector is locked; otherwise a pending request writes
            // Connector and locks the box.
            if (tb.Text.Equals("Connector"))
            {
                tb.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            }
            else if (cellValue.Equals("Connector"))
            {
                tb.SetValue(TextBox.TextProperty, "Connector");
                tb.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            }
            cellValue = "";
        }
        private void TextBox_Check2(Object sender, RoutedEventArgs e)
        {
            TextBox tb = sender as TextBox;
            // Same as TextBox_Check, except that a pending request writes Connector without making
            // the box read-only.
            if (tb.Text.Equals("Connector"))
            {
                tb.SetValue(TextBoxBase.IsReadOnlyProperty, true);
            }
            else if (cellValue.Equals("Connector"))
            {
                tb.SetValue(TextBox.TextProperty, "Connector");
            }
            cellValue = "";
        }
        /// <summary>
        /// Gives the control a fresh context menu with Set Connector followed by Set Number; any
        /// previous menu is replaced, not extended.
        /// </summary>
        public void TextBox_Loaded(Object sender, RoutedEventArgs e)
        {
            Control ctrl = sender as Control;
            MenuItem menuItemConector = new MenuItem();
            menuItemConector.Header = "Set Connector";
            menuItemConector.Click += new RoutedEventHandler(SetConnector_Click);
            ctrl.ContextMenu = new ContextMenu();
            ctrl.ContextMenu.Items.Add(menuItemConector);

            MenuItem menuItemNumber = new MenuItem();
            menuItemNumber.Header = "Set Number";
            menuItemNumber.Click += new RoutedEventHandler(SetNumber_Click);
            ctrl.ContextMenu.Items.Add(menuItemNumber);

        }
        private void SetConnector_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                // The menu item's parent is the context menu, and its PlacementTarget is the
                // element the menu was opened on.
                ContextMenu cm = mi.Parent as ContextMenu;
                if (cm != null)
                {
                    if (cm.PlacementTarget is TextBox)
                    {
                        TextBox tb = cm.PlacementTarget as TextBox;
                        if (tb != null)
                        {
                            // A text box target changes at once: its text becomes Connector and
                            // editing is locked.
                            tb.SetValue(TextBox.TextProperty, "Connector");
                            tb.SetValue(TextBoxBase.IsReadOnlyProperty, true);
                        }
                    }
                    else if (cm.PlacementTarget is DataGridCell)
                    {
                        DataGridCell dgc = cm.PlacementTarget as DataGridCell;
                        if (dgc != null)
                        {
                            // A grid cell has no text box yet, so the request is stored and the
                            // cell is put into edit mode, where the check handlers can apply it.
                            cellValue = "Connector";
                            dgc.IsEditing = true;
                        }
                    }
                }
            }
        }
        private void SetNumber_Click(object sender, RoutedEventArgs e)
        {
            MenuItem mi = sender as MenuItem;
            if (mi != null)
            {
                ContextMenu cm = mi.Parent as ContextMenu;
                if (cm != null)
                {
                    if (cm.PlacementTarget is TextBox)
                    {
                        TextBox tb = cm.PlacementTarget as TextBox;
                        if (tb != null)
                        {
                            // Clearing the text and unlocking the box undoes Set Connector and
                            // leaves it empty for a number.
                            tb.SetValue(TextBox.TextProperty, "");
                            tb.SetValue(TextBoxBase.IsReadOnlyProperty, false);
                        }
                    }
                    else if (cm.PlacementTarget is DataGridCell)
                    {
                        DataGridCell dgc = cm.PlacementTarget as DataGridCell;
                        if (dgc != null)
                        {
                            // On a grid cell this only starts editing; any pending Connector
                            // request in cellValue stays as it was.
                            dgc.IsEditing = true;
                        }
                    }
                }
            }
        }

        #region Overrides

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            // The header is the localized Y label plus the zero-based row index, for example index
            // 4 for the fifth row.
            e.Row.Header = $"{SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_ID_Y")} {e.Row.GetIndex()}";
            e.Row.Style = SafePlcDialogsAdapter.GetStyle("TableRowStyle");
        }

        public override void OnApplyTemplate()
        {
            base.OnApplyTemplate();
            // Rebuilds the columns once the template is applied; ItemsSource must be null or an
            // ITable, and null returns early in ChangeTableSource.
            ChangeTableSource((ITable)ItemsSource);
        }

        #endregion

        #region Private Methods

        private void Refresh()
        {

        }

        private void PrepareMergedTable()
        {
            var list = new List<Core.Data.SmfRow<byte>>();
            var cellValues = GetCellValues(this).Rows.ToList();
        }

        #endregion
    }
}
