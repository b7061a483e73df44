/*
 * Turns a set of property groups into a WPF DataGrid backed by a DataTable, with one column per
 * group and one row per index into the groups' property lists, and keeps a list of category header
 * widths in step with the grid columns. Setting Columns, or toggling IsAddExportColumn, rebuilds
 * the table and assigns its DefaultView as ItemsSource, which makes the grid auto-generate its
 * columns. AutoGeneratingColumn swaps each generated column for a template column picked from
 * CellViewResourceDictionary by cell type. After generation, ActualWidth listeners on every column
 * rebuild CategoryItems whenever a width changes. SelectedNodeObjectNames selects and scrolls to
 * the row whose name cell belongs to a listed object.
 */
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.View.DataTreeViewScheme.Additional;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Data;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class PropertyGroupBindingBehavior : Behavior<DataGrid>
    {
        /// <summary>
        /// Name of the group that sets the row count. ColumnsChanged throws if Columns has no group
        /// with exactly this Name, and the comparison happens before any localization.
        /// </summary>
        private static string _namePropertyGroupName = "IDS_Name";
        /// <summary>
        /// One descriptor serves all columns for ActualWidth change notifications. Handlers added
        /// through it are removed before being added again, and again on detach.
        /// </summary>
        private PropertyDescriptor _actualWidthPropertyDescriptor = DependencyPropertyDescriptor.FromProperty(
            DataGridColumn.ActualWidthProperty, typeof(DataGridColumn));

        /// <summary>
        /// Only replacing the whole sequence triggers a rebuild, because changes inside an existing
        /// collection are not observed here.
        /// </summary>
        public IEnumerable<ITreeViewPropertyGroup> Columns
        {
            get => (IEnumerable<ITreeViewPropertyGroup>)GetValue(ColumnsProperty);
            set => SetValue(ColumnsProperty, value);
        }

        /// <summary>
        /// The behavior writes this property and does not read it. OnColumnsChanged assigns a new
        /// collection on each width change, and an empty Columns clears the existing collection in
        /// place.
        /// </summary>
        public ObservableCollection<ICategoryViewItem> CategoryItems
        {
            get => (ObservableCollection<ICategoryViewItem>)GetValue(CategoryItemsProperty);
            set => SetValue(CategoryItemsProperty, value);
        }

        /// <summary>
        /// When true, group names are treated as resource keys and passed through LocalizationMgr
        /// to get the column captions and names.
        /// </summary>
        public bool IsIDSColumnNames
        {
            get => (bool)GetValue(IsIDSColumnNamesProperty);
            set => SetValue(IsIDSColumnNamesProperty, value);
        }

        /// <summary>
        /// Must be set before the grid generates its columns. It holds one DataTemplate per cell
        /// type, matched on DataType.
        /// </summary>
        public ResourceDictionary CellViewResourceDictionary
        {
            get => (ResourceDictionary)GetValue(CellViewResourceDictionaryProperty);
            set => SetValue(CellViewResourceDictionaryProperty, value);
        }

        /// <summary>
        /// When true, an IsExportViewItem column is put first, holding the owner Id for each row.
        /// </summary>
        public bool IsAddExportColumn
        {
            get { return (bool)GetValue(IsAddExportColumnProperty); }
            set { SetValue(IsAddExportColumnProperty, value); }
        }

        public static readonly DependencyProperty ColumnsProperty = DependencyProperty.Register("Columns",
            typeof(IEnumerable<ITreeViewPropertyGroup>), typeof(PropertyGroupBindingBehavior), new PropertyMetadata(null, ColumnsChanged));

        public static readonly DependencyProperty CategoryItemsProperty = DependencyProperty.Register("CategoryItems",
            typeof(ObservableCollection<ICategoryViewItem>), typeof(PropertyGroupBindingBehavior));

        public static readonly DependencyProperty IsIDSColumnNamesProperty = DependencyProperty.Register("IsIDSColumnNames", typeof(bool),
            typeof(PropertyGroupBindingBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty CellViewResourceDictionaryProperty = DependencyProperty.Register(
            "CellViewResourceDictionary", typeof(ResourceDictionary), typeof(PropertyGroupBindingBehavior));

        public static readonly DependencyProperty IsAddExportColumnProperty = DependencyProperty.Register("IsAddExportColumn",
            typeof(bool), typeof(PropertyGroupBindingBehavior), new PropertyMetadata(false, OnIsAddColumnChanged));

        /// <summary>
        /// Reruns ColumnsChanged with the current Columns as both the old and the new value, so the
        /// table is rebuilt with or without the export column. If Columns is null, nothing happens.
        /// </summary>
        private static void OnIsAddColumnChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGroupBindingBehavior behavior = (PropertyGroupBindingBehavior)d;
            ColumnsChanged(d, new DependencyPropertyChangedEventArgs(e.Property, behavior.Columns, behavior.Columns));
        }

        public IEnumerable<string> SelectedNodeObjectNames
        {
            get { return (IEnumerable<string>)GetValue(SelectedNodeObjectNamesProperty); }
            set { SetValue(SelectedNodeObjectNamesProperty, value); }
        }

        public static readonly DependencyProperty SelectedNodeObjectNamesProperty = DependencyProperty.Register("SelectedNodeObjectNames",
            typeof(IEnumerable<string>), typeof(PropertyGroupBindingBehavior), new PropertyMetadata(null, OnSelectedNodeObjectNamesChanged));

        private static void OnSelectedNodeObjectNamesChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((PropertyGroupBindingBehavior)d).OnSelectedNodeObjectNamesChanged(e.NewValue as IEnumerable<string>);
        }

        /// <summary>
        /// Key under which each DataColumn's ExtendedProperties carries its category name.
        /// OnColumnsChanged reads it back.
        /// </summary>
        private static readonly string _categoryNameKey = "CategoryName";

        /// <summary>
        /// Rebuilds the whole grid source. Example with export on and groups IDS_Name and Type,
        /// each with 3 properties: the table columns are Export, Name and Type, and each of the
        /// three rows holds an IsExportViewItem, the i-th name property and the i-th type property.
        /// </summary>
        private static void ColumnsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            PropertyGroupBindingBehavior behavior = (PropertyGroupBindingBehavior)d;
            IEnumerable<ITreeViewPropertyGroup> columns = e.NewValue as IEnumerable<ITreeViewPropertyGroup>;

            if (behavior == null || columns == null)
            {
                return;
            }

            DataGrid dataGrid = behavior.AssociatedObject;

            // An empty sequence clears the columns, the source and the categories, while a null
            // one leaves everything as it was.
            if (!columns.Any())
            {
                dataGrid.Columns.Clear();
                dataGrid.ItemsSource = null;

                if (behavior.CategoryItems != null)
                {
                    behavior.CategoryItems.Clear();
                }

                return;
            }

            dataGrid.Columns.Clear();
            // Auto-generation raises AutoGeneratingColumn for each DataColumn once ItemsSource is
            // set at the end of this method.
            dataGrid.AutoGenerateColumns = true;

            DataTable dataTable = new DataTable();
            List<DataColumn> dataColumns = new List<DataColumn>();

            foreach (ITreeViewPropertyGroup group in columns)
            {
                string name = behavior.IsIDSColumnNames ? LocalizationMgr.GetString(group.Name, true) : group.Name;

                // A GUID suffix keeps column names unique, because a DataTable rejects duplicate
                // names and two groups may share a caption. The readable text is kept in Caption,
                // which the header uses.
                DataColumn dataColumn = new DataColumn($"{name}_{Guid.NewGuid().ToString()}", group.Type)
                {
                    Caption = name,
                    AllowDBNull = true
                };

                dataColumn.ExtendedProperties.Add(_categoryNameKey, group.CategoryName);

                dataColumns.Add(dataColumn);
            }

            if (behavior.IsAddExportColumn)
            {
                string nameExport = LocalizationMgr.GetString("IDS_Export", true);
                // The IsExportViewItem type also selects this column's cell template. Its category
                // is the localized export text, so it forms its own header band.
                DataColumn dataColumnExport = new DataColumn($"{nameExport}_{Guid.NewGuid().ToString()}", typeof(IsExportViewItem))
                {
                    Caption = nameExport,
                };

                dataColumnExport.ExtendedProperties.Add(_categoryNameKey, nameExport);

                // Inserted at index 0 to match the row arrays built below, which also start with
                // the export cell when this flag is set.
                dataColumns.Insert(0, dataColumnExport);
            }

            dataTable.Columns.AddRange(dataColumns.ToArray());

            // SingleOrDefault also throws if more than one group has this name.
            ITreeViewPropertyGroup groupName = columns.SingleOrDefault(f => f.Name == _namePropertyGroupName) ??
                                                  throw new Exception($"Can't find {_namePropertyGroupName} property group.");
            // Every other group is indexed up to this count, so each one must have at least as
            // many properties as this group, or ElementAt throws.
            int propertiesCount = groupName.Properties.Count();

            for (int i = 0; i < propertiesCount; i++)
            {
                List<object> itemArray = new List<object>();

                if (behavior.IsAddExportColumn)
                {
                    // The export cell takes the Owner Id of the name property at the same index.
                    itemArray.Add(new IsExportViewItem(groupName.Properties.ElementAt(i).Owner.Id));
                }

                foreach (ITreeViewPropertyGroup group in columns)
                {
                    ITreeViewBaseProperty property = group.Properties.ElementAt(i);

                    itemArray.Add(property);
                }

                dataTable.Rows.Add(itemArray.ToArray());
            }

            // Setting the view starts column auto-generation through the handlers hooked in
            // OnAttached.
            dataGrid.ItemsSource = dataTable.DefaultView;
        }

        /// <summary>
        /// Does nothing when the grid has no DataView yet, or when the list is null or empty. The
        /// current selection is then kept.
        /// </summary>
        private void OnSelectedNodeObjectNamesChanged(IEnumerable<string> selectedNodeObjectNames)
        {
            DataView itemsSource = AssociatedObject.ItemsSource as DataView;
            if (itemsSource == null) return;

            DataTable table = itemsSource.Table;

            if (selectedNodeObjectNames != null && selectedNodeObjectNames.Any())
            {
                SelectRow(table, selectedNodeObjectNames);
            }
        }

        /// <summary>
        /// Scans every row for its single PropertyName cell and matches that cell's Owner.Name
        /// against the list. Each match clears the selection before adding its own row, so when
        /// several rows match, the last one ends up selected and scrolled to.
        /// </summary>
        private void SelectRow(DataTable table, IEnumerable<string> selectedNodeObjectNames)
        {
            foreach (DataRow row in table.Rows)
            {
                // SingleOrDefault throws if a row holds more than one PropertyName cell.
                PropertyName nameCell = row.ItemArray.SingleOrDefault(f => f is PropertyName) as PropertyName;

                if (nameCell != null && selectedNodeObjectNames.Any(n => n == nameCell.Owner.Name))
                {
                    // The row's index in the table is used as the index into the grid's Items.
                    DataRowView rowView = AssociatedObject.Items[table.Rows.IndexOf(row)] as DataRowView;
                    AssociatedObject.SelectedItems.Clear();
                    AssociatedObject.SelectedItems.Add(rowView);
                    AssociatedObject.ScrollIntoView(rowView);
                }
            }
        }

        /// <summary>
        /// Hooks only the generation events here. The width listeners are attached after the
        /// columns exist, in AssociatedObjectAutoGeneratedColumns.
        /// </summary>
        protected override void OnAttached()
        {
            AssociatedObject.AutoGeneratingColumn += AssociatedObjectAutoGeneratingColumn;
            AssociatedObject.AutoGeneratedColumns += AssociatedObjectAutoGeneratedColumns;

            base.OnAttached();
        }

        private void AssociatedObjectAutoGeneratedColumns(object sender, EventArgs e)
        {
            // редактирование подписки на тот случай, когда generate происходит в тот момент, когда есть подписка до этого вызова. 
            PropertyDescriptorRemoveHandler();
            PropertyDescriptorAddHandler();
        }

        private void PropertyDescriptorAddHandler()
        {
            foreach (DataGridColumn column in AssociatedObject.Columns)
            {
                _actualWidthPropertyDescriptor.AddValueChanged(column, ColumnWidthPropertyChanged);
            }
        }

        private void PropertyDescriptorRemoveHandler()
        {
            foreach (DataGridColumn column in AssociatedObject.Columns)
            {
                _actualWidthPropertyDescriptor.RemoveValueChanged(column, ColumnWidthPropertyChanged);
            }
        }

        /// <summary>
        /// Merges neighbouring columns that share a category name into one CategoryViewItem whose
        /// width is the sum of their ActualWidth values. Example: categories A, A, B with widths
        /// 100, 50, 80 give A at 150 and B at 80. A later column named A again would start a new A
        /// item, because only neighbours merge.
        /// </summary>
        private void OnColumnsChanged()
        {
            DataView itemsSource = AssociatedObject.ItemsSource as DataView;
            if (itemsSource == null || itemsSource.Table == null) return;

            List<CategoryViewItem> categories = new List<CategoryViewItem>();

            int columnCount = itemsSource.Table.Columns.Count;
            for (int i = 0; i < columnCount; i++)
            {
                DataColumn dataColumn = itemsSource.Table.Columns[i];
                // The grid column is taken at the same index as the table column, which relies on
                // the generated columns following the table's column order.
                DataGridColumn gridColumn = AssociatedObject.Columns[itemsSource.Table.Columns.IndexOf(dataColumn)];

                string categoryName = (string)dataColumn.ExtendedProperties[_categoryNameKey];

                // если добавляется первая (клонированная) колонка. Ей даётся имя первой категории из коллекции Columns. 
                // эквивалентно первая категория.
                if (i == 0)
                {
                    categories.Add(new CategoryViewItem(categoryName, gridColumn.ActualWidth));
                }
                else
                {
                    CategoryViewItem lastItem = categories.Last();

                    // если название предыдущей категории совпадает, то метод прибавляет к предыдущей категории ширину текущей колонки.
                    if (lastItem.Name == categoryName)
                    {
                        lastItem.Width += gridColumn.ActualWidth;
                    }
                    // если название перешло на следующую, то создаётся новая категория с соответствующим названием. 
                    else
                    {
                        categories.Add(new CategoryViewItem(categoryName, gridColumn.ActualWidth));
                    }
                }
            }

            // A new collection is assigned each time rather than the old one being edited.
            CategoryItems = new ObservableCollection<ICategoryViewItem>(categories);
        }

        /// <summary>
        /// This runs once per column whose width changes, so a layout pass that changes several
        /// widths rebuilds the categories several times.
        /// </summary>
        private void ColumnWidthPropertyChanged(object sender, EventArgs e)
        {
            OnColumnsChanged();
        }

        private void AssociatedObjectAutoGeneratingColumn(object sender, DataGridAutoGeneratingColumnEventArgs e)
        {
            if (CellViewResourceDictionary == null)
            {
                throw new Exception("CellViewResourceDictionary not set.");
            }

            DataTemplate dataTemplate = CellViewResourceDictionary.Values.OfType<DataTemplate>().
                SingleOrDefault(r => (Type)r.DataType == e.PropertyType) ?? throw new Exception($"Template doesn't found for {e.PropertyType.Name}.");

            // The header text is the DataColumn's Caption, looked up by the GUID-suffixed name
            // that e.PropertyName carries. SortMemberPath uses that same name.
            DataGridTemplateColumn column = new DataGridTemplateColumn
            {
                CellTemplate = dataTemplate,
                Header = ((sender as DataGrid).ItemsSource as DataView).Table.Columns[e.PropertyName].Caption,
                HeaderTemplate = e.Column.HeaderTemplate,
                HeaderStringFormat = e.Column.HeaderStringFormat, //Формат (тип отображаемых цифр после запятой и непонятно чего еще)
                SortMemberPath = e.PropertyName
            };

            e.Column = column;
        }

        /// <summary>
        /// Also removes the width listeners, because the descriptor keeps references to the columns
        /// and to this handler.
        /// </summary>
        protected override void OnDetaching()
        {
            AssociatedObject.AutoGeneratingColumn -= AssociatedObjectAutoGeneratingColumn;
            AssociatedObject.AutoGeneratedColumns -= AssociatedObjectAutoGeneratedColumns;

            PropertyDescriptorRemoveHandler();

            base.OnDetaching();
        }
    }
}
