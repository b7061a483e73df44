/*
 * Hosts a table view inside a styled content control and exposes three boolean flags for its
 * template. When IsDialogOpened changes from true to false, the hosted TableView's ItemsSource is
 * set to null so the grid drops its rows.
 */
using System.Windows;
using System.Windows.Controls;

namespace SafePLCDialogs.Views
{
    public class TableContainer : ContentControl
    {
        public static readonly DependencyProperty IsDialogOpenedProperty = DependencyProperty.Register("IsDialogOpened", typeof(bool), typeof(TableContainer), new PropertyMetadata(false, IsDialogOpenedChangedCallback));
        public static readonly DependencyProperty IsEmptyProperty = DependencyProperty.Register("IsEmpty", typeof(bool), typeof(TableContainer), new PropertyMetadata(false));
        public static readonly DependencyProperty ShowPlusMinusProperty = DependencyProperty.Register("ShowPlusMinus", typeof(bool), typeof(TableContainer), new PropertyMetadata(false));

        private static void IsDialogOpenedChangedCallback(DependencyObject o, DependencyPropertyChangedEventArgs e)
        {
            var tableContainer = (TableContainer)o;
            // Only a change from true to false goes on; a change from false to true returns here.
            if (!((bool)e.OldValue) || ((bool)e.NewValue))
            {
                return;
            }

            // Content that is not a TableView is left untouched.
            var tableView = tableContainer.Content as TableView;
            if (tableView != null)
            {
                tableView.ItemsSource = null;
            }
        }

        public bool IsDialogOpened
        {
            get { return (bool) GetValue(IsDialogOpenedProperty); }
            set { SetValue(IsDialogOpenedProperty, value); }
        }

        public bool IsEmpty
        {
            get { return (bool)GetValue(IsEmptyProperty); }
            set { SetValue(IsEmptyProperty, value); }
        }

        public bool ShowPlusMinus
        {
            get { return (bool)GetValue(ShowPlusMinusProperty); }
            set { SetValue(ShowPlusMinusProperty, value); }
        }

        public TableContainer()
        {
            // The style comes from the adapter's parsed Styles resource, so a Styles resource that
            // cannot be parsed throws here.
            Style = SafePlcDialogsAdapter.GetStyle("TableContainerStyle");
        }
    }
}
