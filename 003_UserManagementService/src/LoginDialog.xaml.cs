/*
 * Checks a typed name and password against a user list and, on a match, closes its hosting Window
 * with true and exposes the match as CurrentUser. The change-password button runs the same check
 * but leaves a marker in DataContext, which the service reads after the dialog closes.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using UserManagementAPI;

namespace UserManagementService
{
    public partial class LoginDialog
    {
        private IEnumerable<UserDefinition> _userList;
        public LoginDialog()
        {
            InitializeComponent();
        }

        public UserDefinition CurrentUser { get; private set; }

        public IEnumerable<UserDefinition> UserList
        {
            get { return _userList; }
            set 
            {
                _userList = value;
                // Count() enumerates the list, and an empty list is reported at once, since the
                // loader returns an empty list when the database cannot be read.
                if (UserList.Count() == 0)
                {
                    wrongLoginTextBlock.Visibility = Visibility.Visible;
                    wrongLoginTextBlock.Text = "User database is empty or badly encrypted";
                }
            }
        }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            if (UserList == null)
            {
                (Parent as Window).DialogResult = false;
                return;
            }

            string username = usernameBox.Text.Trim();
            string password = passwordBox.Password;
            // A match needs the trimmed name and the password exactly as typed; a failed match
            // leaves CurrentUser null and the dialog open.
            CurrentUser = UserList.FirstOrDefault(definition => definition.Name == username && definition.Password == password);

            if (CurrentUser != null)
                (Parent as Window).DialogResult = true;
            else
            {
                if (UserList.Count() == 0)
                {
                    wrongLoginTextBlock.Visibility = Visibility.Visible;
                    wrongLoginTextBlock.Text = "User database is empty or badly encrypted";
                }
                else
                {
                    wrongLoginTextBlock.Visibility = Visibility.Visible;
                    wrongLoginTextBlock.Text = "ID or password is wrong";
                }
            }
        }

        /// <summary>
        /// Logs in like OK; the service then opens the change dialog for this user, as the
        /// DataContext asks.
        /// </summary>
        private void changePasswordButton_Click(object sender, RoutedEventArgs e)
        {
            DataContext = "newPassword";
            okButton_Click(sender, e);
            // The dialog stays open after a failed login, so the marker is cleared; otherwise a
            // later plain OK would still be read as a change request.
            if (CurrentUser == null)
                DataContext = null;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Window).DialogResult = false;
        }
    }
}
