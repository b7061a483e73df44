/*
 * Shows a message whose one action, OK, closes the hosting Window with a true dialog result.
 */
using System.Windows;
using System.Windows.Controls;

namespace UserManagementService
{
    public partial class Notification
    {
        public Notification()
        {
            InitializeComponent();
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Window).DialogResult = true;
        }
    }
}
