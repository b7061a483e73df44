using System.Windows;

namespace UserManagementService
{
    /// <summary>
    /// Settings of the user management: whether the user may be changed by a manual login.
    /// </summary>
    public partial class SettingsDialog
    {
        public SettingsDialog()
        {
            InitializeComponent();
        }

        public bool CanChangeUser
        {
            get { return canChangeUserCheckBox.IsChecked == true; }
            set { canChangeUserCheckBox.IsChecked = value; }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Window).DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Window).DialogResult = false;
        }
    }
}
