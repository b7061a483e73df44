/*
 * Shows ints as text and parses edited text back to int for two-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SafePLCDialogs.Core.Converters
{
    public class IntToStringConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Any non-int, including null, displays as an empty string.
            if (!(value is int))
            {
                return string.Empty;
            }

            return value.ToString();
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (int.TryParse(value as string, out var result))
            {
                return result;
            }

            // Unparsable text returns UnsetValue, which the binding treats as no value, so the
            // source keeps its old int.
            return DependencyProperty.UnsetValue;
        }
    }
}
