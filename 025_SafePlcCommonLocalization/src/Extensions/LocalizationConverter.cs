/*
 * Binding converter that turns a localization key into its translation through the shared
 * localization manager; the conversion only runs one way.
 */
using System;
using System.Globalization;
using System.Windows.Data;
using SafePlc.Common.Localization.Manager;

namespace SafePlc.Common.Localization.Extensions
{
    public class LocalizationConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Null or any non-string value shows as empty text.
            if (value is not string localizationKey)
            {
                return string.Empty;
            }

            return localizationKey.L();
        }

        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture) => null;
    }
}
