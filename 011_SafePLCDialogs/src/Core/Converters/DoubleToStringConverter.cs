/*
 * Converts doubles to text and back in the current thread culture, and also acts as a markup
 * extension so XAML can use it inline without a resource entry.
 */
using System;
using System.Windows.Data;
using System.Windows.Markup;

namespace SafePLCDialogs.Core.Converters
{
    public class DoubleToStringConverter : MarkupExtension, IValueConverter
    {
        private static DoubleToStringConverter _instance;

        /// <summary>
        /// Every XAML use shares one lazily created instance.
        /// </summary>
        public override object ProvideValue(IServiceProvider serviceProvider) => _instance ?? (_instance = new DoubleToStringConverter());

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            if (!(value is double))
            {
                return null;
            }

            // The binding's culture argument is ignored in favor of CurrentCulture, here and in
            // ConvertBack.
            return ((double)value).ToString(System.Globalization.CultureInfo.CurrentCulture);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // Empty, null or non-string input is treated as 0.
            if (string.IsNullOrEmpty(value as string))
            {
                value = "0";
            }

            // A failed parse leaves result at 0, and Float style excludes thousands separators, so
            // under en-US the text "1,000" also becomes 0.
            double.TryParse(value as string, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.CurrentCulture, out var result);
            return result;
        }
    }
}
