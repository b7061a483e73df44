using System;
using System.Windows.Data;

namespace SafePLCApp.MVVM.Converters
{
    /// <summary>
    /// Negates a bool both ways (a pane's Closed against its diagnosis or restore item being shown).
    /// </summary>
    public class InvertedBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return !(value is bool && (bool)value);
        }
    }
}
