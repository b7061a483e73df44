/*
 * Looks up a boolean in a string-keyed dictionary bound as the value, using the converter
 * parameter as the key, so one dictionary can drive several ribbon button bindings.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Data;
using System.Windows;

namespace SafePLC.MVVM.Converters
{
    public class IsDiRibbonButtonVisibleConverter : IValueConverter
    {
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Make sure the key is used and the dictionary is as expected
            if (String.IsNullOrEmpty(parameter as string) || !(value is Dictionary<string, bool>))
                return DependencyProperty.UnsetValue;

            String key = parameter as String;
            Dictionary<String, Boolean> considerations = value as Dictionary<String, Boolean>;

            // A missing key yields UnsetValue, so the binding falls back to its default instead of
            // the indexer throwing.
            if (!considerations.ContainsKey(key))
                return DependencyProperty.UnsetValue;

            return considerations[key];
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
