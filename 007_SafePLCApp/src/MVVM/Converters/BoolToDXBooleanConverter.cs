/*
 * Converts a bool into the DevExpress DefaultBoolean value for one-way WPF bindings: true becomes
 * True and false becomes False. Converting back is not supported.
 */
using System;
using System.Windows.Data;
using DevExpress.Utils;

namespace SafePLCApp.MVVM.Converters
{
    public class BoolToDXBooleanConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            return (bool)value ? DefaultBoolean.True : DefaultBoolean.False;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotSupportedException();
        }
    }
}
