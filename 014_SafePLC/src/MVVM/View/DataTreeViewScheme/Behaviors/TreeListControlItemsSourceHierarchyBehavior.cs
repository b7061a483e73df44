/*
 * Fills a DevExpress TreeListControl from a collection of hierarchy property groups and chooses
 * which predefined column set to show. Only replacing PropertyGroups triggers a rebuild. The
 * rebuild clears the source, swaps the columns for PmtColumns, ExportablePropertiesColumns or
 * PropertiesColumns, refreshes the data, binds the converted groups and then best-fits the
 * columns. The flags and column arrays are read only at that moment, so they must be set before
 * PropertyGroups changes for them to take effect.
 */
using DevExpress.Xpf.Grid;
using DevExpress.Xpf.Ribbon.Customization;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.View.Helpers;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Interactivity;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class TreeListControlItemsSourceHierarchyBehavior : Behavior<TreeListControl>
    {
        /// <summary>
        /// Takes precedence over AddExportColumns when both are true.
        /// </summary>
        public static readonly DependencyProperty AddPmtColumnsProperty = DependencyProperty.Register("AddPmtColumns", typeof(bool),
            typeof(TreeListControlItemsSourceHierarchyBehavior), new PropertyMetadata(false));

        public static readonly DependencyProperty AddExportColumnsProperty = DependencyProperty.Register("AddExportColumns", typeof(bool),
            typeof(TreeListControlItemsSourceHierarchyBehavior), new PropertyMetadata(false));

        /// <summary>
        /// This is the only property here with a change callback. Adding items to or removing items
        /// from the same collection does not rebuild anything.
        /// </summary>
        public static readonly DependencyProperty PropertyGroupsProperty = DependencyProperty.Register("PropertyGroups",
            typeof(ObservableCollection<ITreeViewHierarchyPropertyGroup>), typeof(TreeListControlItemsSourceHierarchyBehavior), new PropertyMetadata(null, OnPropertyGroupsChanged));

        /// <summary>
        /// These two properties are registered with TreeListControlItemsSourceHierarchyBehavior as owner type.
        /// </summary>
        public static readonly DependencyProperty ExportablePropertiesColumnsProperty = DependencyProperty.Register("ExportablePropertiesColumns",
            typeof(TreeListColumn[]), typeof(TreeListControlItemsSourceHierarchyBehavior));

        public static readonly DependencyProperty PropertiesColumnsProperty = DependencyProperty.Register("PropertiesColumns",
            typeof(TreeListColumn[]), typeof(TreeListControlItemsSourceHierarchyBehavior));

        public bool AddExportColumns
        {
            get => (bool)GetValue(AddExportColumnsProperty);
            set => SetValue(AddExportColumnsProperty, value);
        }

        public ObservableCollection<ITreeViewHierarchyPropertyGroup> PropertyGroups
        {
            get => (ObservableCollection<ITreeViewHierarchyPropertyGroup>)GetValue(PropertyGroupsProperty);
            set => SetValue(PropertyGroupsProperty, value);
        }

        public TreeListColumn[] ExportablePropertiesColumns
        {
            get => (TreeListColumn[])GetValue(ExportablePropertiesColumnsProperty);
            set => SetValue(ExportablePropertiesColumnsProperty, value);
        }

        public TreeListColumn[] PropertiesColumns
        {
            get => (TreeListColumn[])GetValue(PropertiesColumnsProperty);
            set => SetValue(PropertiesColumnsProperty, value);
        }

        public bool AddPmtColumns
        {
            get => (bool)GetValue(AddPmtColumnsProperty);
            set => SetValue(AddPmtColumnsProperty, value);
        }

        /// <summary>
        /// A plain CLR property, so it cannot be a binding target and setting it triggers nothing.
        /// It is read only when AddPmtColumns is true.
        /// </summary>
        public TreeListColumn[] PmtColumns { get; set; }

        private static void OnPropertyGroupsChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            ((TreeListControlItemsSourceHierarchyBehavior)d).OnPropertyGroupsChanged(e.NewValue as IEnumerable<ITreeViewHierarchyPropertyGroup>);
        }

        /// <summary>
        /// Null or empty groups only clear ItemsSource and leave the columns in place.
        /// </summary>
        private void OnPropertyGroupsChanged(IEnumerable<ITreeViewHierarchyPropertyGroup> groups)
        {
            if (groups == null || !groups.Any())
            {
                AssociatedObject.ItemsSource = null;
                return;
            }

            // In export mode without PMT columns, the rebuild waits until
            // ExportablePropertiesColumns is supplied. The grid is emptied, but the old columns
            // stay.
            if (AddExportColumns && !AddPmtColumns && ExportablePropertiesColumns == null)
            {
                AssociatedObject.ItemsSource = null;
                return;
            }

            // The source is detached first, so the old items are not bound while the columns are
            // replaced.
            AssociatedObject.ItemsSource = null;
            AssociatedObject.Columns.Clear();

            if (AddPmtColumns)
            {
                AssociatedObject.Columns.AddRange(PmtColumns);
            }
            else
            {
                if (AddExportColumns)
                {
                    AssociatedObject.Columns.AddRange(ExportablePropertiesColumns);
                }
                else
                {
                    AssociatedObject.Columns.AddRange(PropertiesColumns);
                }
            }

            AssociatedObject.RefreshData();

            // The groups are converted into the ITreeViewHierarchyItem sequence that is bound as
            // ItemsSource, and the columns are then sized to the new content.
            IEnumerable<ITreeViewHierarchyItem> ss = groups.ToSelfReferential();
            AssociatedObject.ItemsSource = ss;
            AssociatedObject.View.BestFitColumns();
        }
    }
}
