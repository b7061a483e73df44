/*
 * Maps a semicolon-terminated string of user GUIDs to a checkbox state for the one user whose GUID
 * arrives as the converter parameter, and maps the checkbox back to an updated string. Convert
 * stores the last list it saw in _usersString, and ConvertBack edits that stored copy, so
 * ConvertBack relies on Convert having run on the same instance first.
 */
using System;
using System.Linq;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Document.Export;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Converters
{
    public class ExportActiveUsersToCheckboxBoolConverter : System.Windows.Data.IValueConverter
    {
        private string _usersString = "";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            string activeUsers = (string)value;
            string userGuid = (string)parameter;

            if (activeUsers == null || userGuid == null)
            {
                return System.Windows.DependencyProperty.UnsetValue;
            }

            _usersString = activeUsers;
            // This is a substring test, not a token match: any GUID contained anywhere in the
            // string counts as selected.
            return activeUsers.Contains(userGuid);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            bool selected = (bool)value;
            string userGuid = (string)parameter;

            if (selected)
            {
                if (!_usersString.Contains(userGuid))
                {
                    // Checking a user appends the GUID plus ';', e.g. "a;" with parameter "b"
                    // becomes "a;b;".
                    return _usersString + userGuid + ";";
                }
                else
                {
                    return _usersString;
                }
            }
            else
            {
                if (_usersString.Contains((userGuid + ";")))
                {
                    // Unchecking removes the GUID together with its ';', e.g. "a;b;" without "a"
                    // becomes "b;".
                    return _usersString.Replace((userGuid + ";"), "");
                }
                else
                {
                    return _usersString;
                }
            }
        }
    }
}
