/*
 * Lets a logged-in user choose a new user name and password, and checks the input before the
 * hosting window closes with a true result. The service sets UserList first and then CurrentUser,
 * whose setter copies the name into usernameBox. After OK, the service reads CurrentUser back as
 * the replacement UserDefinition. CheckTextBoxes turns OK on or off and shows the first validation
 * message; okButton_Click repeats the name-clash and mismatch checks. usernameBox_KeyDown uses
 * KeyToChar to block keys that would not type a letter or digit. Closing works by setting
 * DialogResult on the parent Window, so the control must be hosted as a Window's content.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Ink;
using System.Windows.Input;
using System.Windows.Media.Animation;
using UserManagementAPI;
using System.Text.RegularExpressions;

namespace UserManagementService
{
    public partial class ChangePasswordDialog
    {
        private UserDefinition _currentUser;

        public ChangePasswordDialog()
        {
            InitializeComponent();
        }

        public UserDefinition CurrentUser
        {
            get { return _currentUser; }
            // Dereferences value, so it needs a non-null user; assigning also overwrites whatever
            // is typed in usernameBox with the user's Name.
            set
            {
                _currentUser = value;
                usernameBox.Text = _currentUser.Name;
            }
        }


        /// <summary>
        /// Users already stored, used to refuse a name another user has; okButton_Click later
        /// narrows it so that it excludes the user being edited.
        /// </summary>
        public IEnumerable<UserDefinition> UserList { get; set; }

        private SampleUserManagementService sampleUserManagementService { get; set; }

        private void okButton_Click(object sender, RoutedEventArgs e)
        {
            // Without a user list nothing can be checked, so the dialog closes as if cancelled.
            if (UserList == null)
            {
                (Parent as Window).DialogResult = false;
                return;
            }

            // The name is trimmed before comparison, while both passwords are used exactly as
            // typed.
            string username = usernameBox.Text.Trim();
            string password = passwordBox.Password;
            string confirmPassword = passwordConfirmBox.Password;

            var sameUser = UserList.FirstOrDefault(definition => definition.Name == username);
            // A name found in UserList is refused only when it differs from the current name, so
            // keeping your own name is allowed; e.g. current user 'alpha1' typing 'alpha1' passes,
            // but typing another listed user's name fails.
            if (!CurrentUser.Name.Equals(username) && sameUser != null)
            {
                wrongLoginTextBlock.Text = "Please select a different Username.";
                wrongLoginTextBlock.Visibility = Visibility.Visible;
                return;
            }

            if (password != confirmPassword)
            {
                wrongLoginTextBlock.Text = "Passwords are not identical!";
                wrongLoginTextBlock.Visibility = Visibility.Visible;
                return;
            }

            // The old user is captured in a local because Where is evaluated lazily, after
            // CurrentUser has been replaced on the next line; comparing against the property would
            // filter out the new user instead.
            var previousUser = CurrentUser;
            UserList = UserList.Where(user => user != previousUser);
            // Builds the replacement from the typed name and the new password but keeps the old
            // group; the setter writes the name back into usernameBox.
            CurrentUser = new UserDefinition(username, CurrentUser.GroupName, password);

            if (CurrentUser != null)
                (Parent as Window).DialogResult = true;
        }

        private void cancelButton_Click(object sender, RoutedEventArgs e)
        {
            (Parent as Window).DialogResult = false;
        }

        /// <summary>
        /// Validates in a fixed order and reports only the first failure: length, then a name
        /// clash, then a password mismatch. Any failure disables OK, and OK is enabled and the
        /// message collapsed only when all three pass.
        /// </summary>
        private void CheckTextBoxes(object sender, KeyEventArgs e)
        {
            string ResultMessage = "";

            string username = usernameBox.Text.Trim();
            string password = passwordBox.Password;
            string confirmPassword = passwordConfirmBox.Password;

            var sameUser = UserList.FirstOrDefault(definition => definition.Name == username);

            // Each of the three fields needs at least 6 characters; e.g. a 5-character password
            // shows the length message even when the name is free.
            if (usernameBox.Text.Length < 6 || passwordBox.Password.Length < 6 || passwordConfirmBox.Password.Length < 6)
            {
                ResultMessage = "Available length for ID/password are 6-12 characters.";
            }
            else if (!CurrentUser.Name.Equals(username) && sameUser != null)
            {
                ResultMessage = "Please select a different Username.";
            }
            else if (password != confirmPassword)
            {
                ResultMessage = "Passwords are not identical!";
            }
            else
            {
                okButton.IsEnabled = true;
            }

            // An empty message means no check failed, so the error text is hidden.
            if (!string.IsNullOrEmpty(ResultMessage))
            {
                wrongLoginTextBlock.Text = ResultMessage;
                okButton.IsEnabled = false;
                wrongLoginTextBlock.Visibility = Visibility.Visible;
            }
            else
            {
                wrongLoginTextBlock.Visibility = Visibility.Collapsed;
            }


        }


        /// <summary>
        /// Maps the key to a character and marks the event handled unless that character is an
        /// ASCII letter or digit; e.g. Shift+1 yields '!' and is blocked. Keys that map to '\0',
        /// such as any key with Ctrl or Alt held or one missing from KeyToChar's table, are blocked
        /// the same way.
        /// </summary>
        private void usernameBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (!Regex.IsMatch(KeyToChar(e.Key).ToString(), "[a-zA-Z0-9]+$") == true)
            {
                e.Handled = true;
            }
        }

        /// <summary>
        /// Derives the character a key would type from the key and the current modifier state,
        /// returning '\0' when Ctrl or Alt is held or when the key is not in the table.
        /// </summary>
        private char KeyToChar(Key key)
        {
            if (Keyboard.IsKeyDown(Key.LeftAlt) || Keyboard.IsKeyDown(Key.RightAlt) ||
                Keyboard.IsKeyDown(Key.LeftCtrl) || Keyboard.IsKeyDown(Key.RightCtrl))
                return '\0';

            bool capslock = Console.CapsLock;
            bool shift = Keyboard.IsKeyDown(Key.LeftShift) || Keyboard.IsKeyDown(Key.RightShift);

            // Case is caps lock XOR shift, e.g. Shift+A with caps lock on returns 'a'.
            bool ucase = (capslock && !shift) || (!capslock && (shift));

            switch (key)
            {
                case Key.Return:
                    return '\n';
                case Key.A:
                    return ucase ? 'A' : 'a';
                case Key.B:
                    return ucase ? 'B' : 'b';
                case Key.C:
                    return ucase ? 'C' : 'c';
                case Key.D:
                    return ucase ? 'D' : 'd';
                case Key.E:
                    return ucase ? 'E' : 'e';
                case Key.F:
                    return ucase ? 'F' : 'f';
                case Key.G:
                    return ucase ? 'G' : 'g';
                case Key.H:
                    return ucase ? 'H' : 'h';
                case Key.I:
                    return ucase ? 'I' : 'i';
                case Key.J:
                    return ucase ? 'J' : 'j';
                case Key.K:
                    return ucase ? 'K' : 'k';
                case Key.L:
                    return ucase ? 'L' : 'l';
                case Key.M:
                    return ucase ? 'M' : 'm';
                case Key.N:
                    return ucase ? 'N' : 'n';
                case Key.O:
                    return ucase ? 'O' : 'o';
                case Key.P:
                    return ucase ? 'P' : 'p';
                case Key.Q:
                    return ucase ? 'Q' : 'q';
                case Key.R:
                    return ucase ? 'R' : 'r';
                case Key.S:
                    return ucase ? 'S' : 's';
                case Key.T:
                    return ucase ? 'T' : 't';
                case Key.U:
                    return ucase ? 'U' : 'u';
                case Key.V:
                    return ucase ? 'V' : 'v';
                case Key.W:
                    return ucase ? 'W' : 'w';
                case Key.X:
                    return ucase ? 'X' : 'x';
                case Key.Y:
                    return ucase ? 'Y' : 'y';
                case Key.Z:
                    return ucase ? 'Z' : 'z';

                // Digit and symbol keys depend only on shift, not on caps lock, and use fixed
                // shifted symbols such as Shift+2 giving '@', whatever keyboard layout is active.
                case Key.D0:
                    return shift ? ')' : '0';
                case Key.D1:
                    return shift ? '!' : '1';
                case Key.D2:
                    return shift ? '@' : '2';
                case Key.D3:
                    return shift ? '#' : '3';
                case Key.D4:
                    return shift ? '$' : '4';
                case Key.D5:
                    return shift ? '%' : '5';
                case Key.D6:
                    return shift ? '^' : '6';
                case Key.D7:
                    return shift ? '&' : '7';
                case Key.D8:
                    return shift ? '*' : '8';
                case Key.D9:
                    return shift ? '(' : '9';

                case Key.OemPlus:
                    return shift ? '+' : '=';
                case Key.OemMinus:
                    return shift ? '_' : '-';
                case Key.Oem2:
                    return shift ? '?' : '/';
                case Key.OemComma:
                    return shift ? '<' : ',';
                case Key.OemPeriod:
                    return shift ? '>' : '.';
                case Key.Oem4:
                    return shift ? '{' : '[';
                case Key.Oem7:
                    return shift ? '"' : '\'';
                case Key.Oem1:
                    return shift ? ':' : ';';
                case Key.Oem3:
                    return shift ? '~' : '`';
                case Key.Oem5:
                    return shift ? '|' : '\\';
                case Key.Oem6:
                    return shift ? '}' : ']';


                case Key.Tab:
                    return '\t';
                case Key.Space:
                    return ' ';

                // Numeric keypad keys return their digit or operator regardless of shift or
                // NumLock.
                case Key.NumPad0:
                    return '0';
                case Key.NumPad1:
                    return '1';
                case Key.NumPad2:
                    return '2';
                case Key.NumPad3:
                    return '3';
                case Key.NumPad4:
                    return '4';
                case Key.NumPad5:
                    return '5';
                case Key.NumPad6:
                    return '6';
                case Key.NumPad7:
                    return '7';
                case Key.NumPad8:
                    return '8';
                case Key.NumPad9:
                    return '9';
                case Key.Subtract:
                    return '-';
                case Key.Add:
                    return '+';
                case Key.Decimal:
                    return '.';
                case Key.Divide:
                    return '/';
                case Key.Multiply:
                    return '*';
            }
            // Any other key, including Back, Delete and the arrow keys, yields '\0'.
            return '\0';
        }
    }
}
