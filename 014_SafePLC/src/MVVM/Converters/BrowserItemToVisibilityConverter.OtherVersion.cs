/*
 * Turns up to three bound values into the Visibility of a browser tree item. The first is read as
 * parent expanded, the second as search mode and the third as exact match, and absent or non-bool
 * entries take fixed defaults.
 */
using System;
using System.Linq;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace SafePLC.MVVM.Converters
{
    class BrowserItemToVisibilityConverter : IMultiValueConverter
    {
        #region IMultiValueConverter Members

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            if (!values.Any()) return DependencyProperty.UnsetValue;

            bool parentIsExpanded = values[0] is bool && (bool)values[0];
            bool searchModeIsOn = values.Length <= 1 || !(values[1] is bool) || (bool)values[1];
            bool matchExact = values.Length > 2 && values[2] is bool && (bool)values[2];

            // Different behavior is needed based on whether search mode is on
            if (searchModeIsOn)
                if (!parentIsExpanded || !matchExact)
                    return Visibility.Visible;

            // Reached when search mode is off, or when the parent is expanded and the match is
            // exact, e.g. values {true, true, true}.
            return Visibility.Collapsed;
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion
    }
}
