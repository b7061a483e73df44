/*
 * Formats a bound diagnosis value as text for WPF display and shows the value -1 as a dash. The
 * value must be a boxed long, because unboxing through the cast needs that exact type.
 */
using System;
using System.Windows;
using System.Windows.Data;

namespace SafePLC.MVVM.Converters
{
    internal class DiagnosisValueToStringConverter : IValueConverter
    {
        private const string NotValidString = "-";

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if ((long)value != -1L)
            {
                return value.ToString();
            }
            return NotValidString;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }
    }
}
