/*
 * Converts a SolidColorBrush into a boolean that says whether ColorUtils.IsBrightColor judges its
 * color bright, for one-way bindings.
 */
using System;
using System.Windows;
using System.Windows.Data;
using System.Windows.Media;

using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Converters
{
    class BrushToBoolIsBrightConverter : IValueConverter
    {        
        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            // A null value or a brush with no single Color, such as a gradient, returns
            // UnsetValue, so WPF uses the binding's fallback.
            if (value == null || !(value is SolidColorBrush))
            {
                return DependencyProperty.UnsetValue;
            }
            return ColorUtils.IsBrightColor(((SolidColorBrush)value).Color);
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new System.NotImplementedException();
        }        
    }
}
