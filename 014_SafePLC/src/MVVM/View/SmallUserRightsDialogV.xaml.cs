/*
 * Code-behind for a user-rights dialog. A read, write or link checkbox applies its state for
 * MainVM.CurrentUser to every row selected in userRightsGrid. Space key handlers reuse the same
 * change handlers, and OK closes the host window with a true DialogResult.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View
{
    /// <summary>
    /// Interaction logic for SmallUserRightsDialogV.xaml
    /// </summary>
    public partial class SmallUserRightsDialogV : UserControl
    {
        public SmallUserRightsDialogV()
        {
            InitializeComponent();
        }

        private void UserRightsGridCanReadCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            // Reads IsChecked with .Value, so the checkbox must be two-state; a null value would
            // throw.
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            // Applies to all selected rows, not only the row holding the checkbox; every selected
            // item must be an ObjectVM or the loop cast throws.
            foreach (ObjectVM vm in userRightsGrid.SelectedItems)
            {
                vm.SetCanRead(MainVM.CurrentUser, isChecked);
            }
        }
        private void UserRightsGridCanWriteCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            foreach (ObjectVM vm in userRightsGrid.SelectedItems)
            {
                vm.SetCanWrite(MainVM.CurrentUser, isChecked);
            }
        }

        private void UserRightsGridCanLinkCheckBox_IsCheckedChanged(object sender, RoutedEventArgs e)
        {
            bool isChecked = ((CheckBox)sender).IsChecked.Value;
            foreach (ObjectVM vm in userRightsGrid.SelectedItems)
            {
                vm.SetCanLink(MainVM.CurrentUser, isChecked);
            }
        }

        private void UserRightsGridCanReadCheckBox_OnKeyDown(object sender, KeyEventArgs e)
        {
            // A Space press reruns the matching change handler with the checkbox as sender.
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

        /// <summary>
        /// The control must be the direct content of a Window shown as a dialog; setting
        /// DialogResult closes it.
        /// </summary>
        private void OKButton_OnClick(object sender, RoutedEventArgs e)
        {
            (this.Parent as Window).DialogResult = true;
        }
    }
}
