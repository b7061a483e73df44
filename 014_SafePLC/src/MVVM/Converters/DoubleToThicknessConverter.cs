/*
 * WPF binding converter that turns a double into a Thickness, applied to all four sides or to the
 * single side named by the converter parameter.
 */
using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;

namespace SafePLC.MVVM.Converters
{

    internal class DoubleToThicknessConverter : IValueConverter
    {

        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Any value that is not a boxed double, including an int or null, becomes 0.
            double v = (value is double) ? ((double)value) : 0;

            if (parameter == null)
                return new Thickness(v);

            // The match is case-sensitive, so "left" or any unknown text falls to the default and
            // gives a uniform thickness.
            switch (parameter.ToString())
            {
                case "Left":
                    return new Thickness(v, 0, 0, 0);

                case "Top":
                    return new Thickness(0, v, 0, 0);

                case "Right":
                    return new Thickness(0, 0, v, 0);

                case "Bottom":
                    return new Thickness(0, 0, 0, v);

                default:
                    return new Thickness(v);
            }
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            var v = (value is Thickness) ? ((Thickness)value) : new Thickness();

            // Only Left is read back. A value bound with "Top", "Right" or "Bottom" therefore
            // returns 0.
            return v.Left;
        }

    }
}
