/*
 * Best-fits the columns of a DevExpress TreeListView when it is loaded, but only once per
 * DataContext. The hash of the last fitted DataContext is kept, and a Loaded event with an equal
 * hash is skipped.
 */
using System.Windows;
using System.Windows.Interactivity;
using DevExpress.Xpf.Grid;

namespace SafePLC.MVVM.View.DataTreeViewScheme.Behaviors
{
    internal class TreeListViewBestColumnFitBehavior : Behavior<TreeListView>
    {
        /// <summary>
        /// Hash of the DataContext that was last fitted. Loaded can fire again whenever the view
        /// re-enters the visual tree.
        /// </summary>
        private int _prevDataContextHash;

        protected override void OnAttached()
        {
            AssociatedObject.Loaded += OnAssociatedObjectLoaded;

            base.OnAttached();
        }

        protected override void OnDetaching()
        {
            AssociatedObject.Loaded -= OnAssociatedObjectLoaded;

            base.OnDetaching();
        }

        private void OnAssociatedObjectLoaded(object sender, RoutedEventArgs e)
        {
            // Nothing to fit until the view and its DataContext are available.
            if (AssociatedObject == null || AssociatedObject.DataContext == null)
                return;

            int dataContextHash = AssociatedObject.DataContext.GetHashCode();

            if (AssociatedObject == null || _prevDataContextHash == dataContextHash)
                return;

            _prevDataContextHash = dataContextHash;
            BestFitColumns();
        }

        private void BestFitColumns()
        {
            foreach (var column in AssociatedObject.VisibleColumns)
            {
                // Columns with AllowBestFit left at Default are fitted as well as those set to
                // True.
                if (column.AllowBestFit != DevExpress.Utils.DefaultBoolean.False)
                {
                    AssociatedObject.BestFitColumn(column);
                }
            }
        }
    }
}
