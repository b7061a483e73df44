/*
 * Yields true only when both the first and the second bound values are true. Converting back hands
 * the value to the first source and null to the second.
 */
using System;
using System.Globalization;
using System.Windows.Data;

namespace SafePLCApp.MVVM.Converters
{
    public class PrintPreviewSchemeSelectionMultiConverter : IMultiValueConverter
    {

        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            return (bool)values[0] && (bool)values[1];
        }

        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            return new object[] { value, null };
        }
    }
}
