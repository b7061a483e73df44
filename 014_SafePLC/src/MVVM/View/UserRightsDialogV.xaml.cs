/*
 * Code-behind for a rights dialog with a tree of objects and a grid of user groups. A tree
 * checkbox first selects its own TreeViewItem, then sets read, write or link on the selected
 * ObjectVM for the CurrentUser of the UserRightsDialogVM DataContext. A group grid checkbox sets
 * the same flag on every selected UserGroupVM. Space key presses rerun the tree handlers, and OK
 * closes the host window.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.UserRights;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for UserRightsDialogV.xaml
    /// </summary>
    public partial class UserRightsDialogV : UserControl
    {
        public UserRightsDialogV()
        {
            InitializeComponent();
        }

        private void UserRightsGridCanReadCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // The checkbox's own item must be selected first, because the update below goes
            // through userRightsTreeView.SelectedItem; otherwise the change would land on whatever
            // item was selected before.
            TreeViewItem parent = (sender as CheckBox).TemplatedParent as TreeViewItem;
            parent.IsSelected = true;

            // The selected item must be an ObjectVM and the DataContext a UserRightsDialogVM for
            // the update below to succeed.
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            (userRightsTreeView.SelectedItem as ObjectVM).SetCanRead((this.DataContext as UserRightsDialogVM).CurrentUser, isChecked);
        }
        private void UserRightsGridCanWriteCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Same ordering as the read handler: select the owning tree item before updating
            // through SelectedItem.
            TreeViewItem parent = (sender as CheckBox).TemplatedParent as TreeViewItem;
            parent.IsSelected = true;

            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            (userRightsTreeView.SelectedItem as ObjectVM).SetCanWrite((this.DataContext as UserRightsDialogVM).CurrentUser, isChecked);
        }

        private void UserRightsGridCanLinkCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Same ordering as the read handler: select the owning tree item before updating
            // through SelectedItem.
            TreeViewItem parent = (sender as CheckBox).TemplatedParent as TreeViewItem;
            parent.IsSelected = true;

            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            (userRightsTreeView.SelectedItem as ObjectVM).SetCanLink((this.DataContext as UserRightsDialogVM).CurrentUser, isChecked);
        }

        private void UserRightsGridCanReadCheckBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // A Space press reruns the tree handler with the same checkbox as sender.
            if (e.Key == Key.Space)
            {
                UserRightsGridCanReadCheckBox_IsCheckedChanged(sender, e);
            }
        }
        private void UserRightsGridCanWriteCheckBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                UserRightsGridCanWriteCheckBox_IsCheckedChanged(sender, e);
            }
        }
        private void UserRightsGridCanLinkCheckBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Space)
            {
                UserRightsGridCanLinkCheckBox_IsCheckedChanged(sender, e);
            }
        }

        private void GroupRightsGridCanReadCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            // IsChecked is read with .Value, so the checkbox must be two-state.
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            // Unlike the tree, the group grid applies the flag to every selected row, so one click
            // can change several groups.
            foreach (UserGroupVM vm in groupRightsGrid.SelectedItems)
            {
                vm.CanRead = isChecked;
            }
        }
        private void GroupRightsGridCanWriteCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            foreach (UserGroupVM vm in groupRightsGrid.SelectedItems)
            {
                vm.CanWrite = isChecked;
            }
        }
        private void GroupRightsGridCanLinkCheckBox_OnClick(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            foreach (UserGroupVM vm in groupRightsGrid.SelectedItems)
            {
                vm.CanLink = isChecked;
            }
        }

        /// <summary>
        /// Setting DialogResult to true closes the Window that directly hosts this control.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            (this.Parent as Window).DialogResult = true;
        }
    }
}
