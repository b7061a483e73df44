using System;
using System.Globalization;
using System.Linq;
using System.Windows;
using System.Windows.Data;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Converter Bool values to a Visibilty value for elements of the "Browser Tree elements" style.
    /// Responsible for determine if the element will be shown in the browser or not. 
    /// </summary>
    class BrowserItemToVisibilityConverter : IMultiValueConverter
    {
        public object Convert(object[] values, Type targetType, object parameter, System.Globalization.CultureInfo culture)         
        {
            if (values == null || !values.Any())
            {
                return DependencyProperty.UnsetValue;
            }

            // values[0] means manually expanded, values[1] means can expand (defaults to true when
            // missing or not a bool), and values[2] means last node or show all parents (defaults
            // to false).
            bool isManualExpanded = values[0] is bool && (bool)values[0];
            bool canExpand = values.Length <= 1 || !(values[1] is bool) || ((bool)values[1]);
            bool isLastNodeOrShowAllParents = values.Length > 2 && values[2] is bool && ((bool)values[2]);

            // Hidden only when the item cannot expand, or when it is both manually expanded and
            // flagged as last node or show-all-parents.
            if (canExpand)
            {
                if (!isManualExpanded || !isLastNodeOrShowAllParents)
                {
                    return Visibility.Visible;
                }
            }
            return Visibility.Collapsed;
        }
       
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
