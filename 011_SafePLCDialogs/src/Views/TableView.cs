/*
 * Base DataGrid for the dialog tables. Setting the TableSource dependency property asks the table
 * for an updated version and rebuilds the columns from it through the overridable
 * ChangeTableSource. The default build binds each column by index and updates the source as text
 * changes, and each row gets a localized position header.
 */
using System.Windows;
using System.Windows.Controls;
using SafePLCBase;
using SafePLCBase.Core.Utilities;
using SafePLCBase.Interfaces;
using System.Windows.Data;

namespace SafePLCDialogs.Views
{
    public abstract class TableView : DataGrid
    {
        public static readonly DependencyProperty TableSourceProperty = DependencyProperty.Register("TableSource",
            typeof(ITable),
            typeof(TableView),
            new FrameworkPropertyMetadata(null, OnTableSourceChanged));

        public static ITable GetTableSource(DependencyObject d)
        {
            return (ITable)d.GetValue(TableSourceProperty);
        }

        public static void SetTableSource(DependencyObject d, ITable value)
        {
            d.SetValue(TableSourceProperty, value);
        }

        private static void OnTableSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (TableView)d;
            var table = (ITable)e.NewValue;
            // A SarcCellValuesTableView hands itself to the table before UpdateTable, so the table
            // can refer back to that view.
            if (d is SarcCellValuesTableView && table != null)
            {
                table.TableView = d as SarcCellValuesTableView;
            }
            // The grid shows whatever UpdateTable returns; a null source or a null result leaves
            // the grid as it was.
            table = table?.UpdateTable(); 
            if (table != null)
                view.ChangeTableSource(table);
        }

        public bool ShowRowHeaders { get; private set; }

        protected TableView()
        {
            ShowRowHeaders = true;
            Style = SafePlcDialogsAdapter.GetStyle("TableViewStyle");
        }

        protected virtual void ChangeTableSource(ITable newTable)
        {
            this.ItemsSource = newTable;
            var col = 0;
            Columns.Clear();

            var cellStyle = SafePlcDialogsAdapter.GetStyle("TableCellStyle");

            // Columns
            foreach(var colDefinition in newTable.RowTemplate)
            {
                // The column type follows the type of the template's default value;
                // UpdateSourceTrigger.PropertyChanged pushes each edit to the row item as the text
                // changes, not only when the cell is left.
                var column = TableUtils.GetColumnFromType(colDefinition.DefaultValue.GetType(), new Binding($"[{col}]") { Mode = BindingMode.TwoWay, UpdateSourceTrigger = UpdateSourceTrigger.PropertyChanged });
                column.Header = colDefinition.Header;
                column.CellStyle = cellStyle;
                Columns.Add(column);
                col++;
            }
        }

        protected override void OnLoadingRow(DataGridRowEventArgs e)
        {
            base.OnLoadingRow(e);
            // The row index is zero-based, so the first row reads as the position label followed
            // by 0.
            e.Row.Header = string.Format("{0} {1}", SafePlcBaseResources.LocalizationMgr.GetStringInstance("IDS_Table_Position"), e.Row.GetIndex());
            e.Row.Style = SafePlcDialogsAdapter.GetStyle("TableRowStyle");
        }
    }
}
