using System;
using System.Globalization;
using System.Windows.Data;
using SafePLC.Core;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Two-way binding between the presentation enum and a bool, where true means Hierarchy.
    /// </summary>
    public class DataViewPresentationToBooleanConverterTwoWay : IValueConverter
    {
        /// <summary>
        /// Converts from a SafePLC.Core.TreeViewDataViewPresentation enum to a Boolean.
        /// </summary>
        /// <param name="value">The value that is produced by the binding target.</param>
        /// <param name="targetType">The Type of data the target property is expecting.</param>
        /// <param name="parameter">The optional parameter.</param>
        /// <param name="culture">The specified culture.</param>
        /// <returns>The value to be passed to the target dependency property.</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Throws if the value is not the enum type; any value other than Hierarchy maps to
            // false.
            return (TreeViewDataViewPresentation)value == TreeViewDataViewPresentation.Hierarchy;
        }
        
        /// <summary>
        /// Converts from a Boolean to a (SafePLC.Core.TreeViewDataViewPresentation) enum.
        /// </summary>
        /// <param name="value">The value produced by the converter.</param>
        /// <param name="targetType">The Type of data the converter is supposed to produce.</param>
        /// <param name="parameter">The optional parameter.</param>
        /// <param name="culture">The specified culture.</param>
        /// <returns>The binding source's property value.</returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Relies on the enum values: true casts 1 and false casts 0, so it assumes Hierarchy
            // is 1 for the round trip to work.
            return (TreeViewDataViewPresentation)((bool)value ? 1 : 0);
        }
    }
}
