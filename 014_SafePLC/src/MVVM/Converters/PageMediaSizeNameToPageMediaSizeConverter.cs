using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows;
using System.Windows.Data;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Converts between a <see cref="PageMediaSizeName"/> and the matching <see cref="PageMediaSize"/> of a collection.
    /// </summary>
    public class PageMediaSizeNameToPageMediaSizeConverter : IMultiValueConverter
    {

        #region IMultiValueConverter Members

        /// <summary>
        /// Converts <see cref="PageMediaSizeName"/> + collection of <see cref="PageMediaSize"/> --> <see cref="PageMediaSize"/>. 
        /// If no entry matches, the first entry of the collection is returned.
        /// </summary>
        /// <param name="values">values[0] = <see cref="PageMediaSizeName"/>, values[3] = collection of <see cref="PageMediaSize"/></param>
        /// <param name="targetType">not used</param>
        /// <param name="parameter">not used</param>
        /// <param name="culture">not used</param>
        /// <returns>The matching <see cref="PageMediaSize"/></returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            // values[3] is the collection; values[1] and values[2] are not read here. UnsetValue
            // arrives while that binding has not resolved yet, so it is passed on rather than
            // cast.
            if (values[3] == DependencyProperty.UnsetValue)
            {
                return DependencyProperty.UnsetValue;
            }

            //get the selected type
            var selectedtype = (PageMediaSizeName)values[0];

            // The cast throws if values[3] is anything other than a ReadOnlyCollection of
            // PageMediaSize.
            var paperprintsizecollection = (ReadOnlyCollection<PageMediaSize>)values[3];

            //lets find the right result
            foreach (var size in paperprintsizecollection)
            {
                // PageMediaSizeName is nullable on a PageMediaSize; entries without a name never
                // match.
                PageMediaSizeName? temp = size.PageMediaSizeName;
                if (temp != null && temp == selectedtype)
                {
                    // The first matching entry wins when names repeat.
                    return size;
                }
            }
            //return the first type:
            return paperprintsizecollection.FirstOrDefault();
        }
        /// <summary>
        /// Converts <see cref="PageMediaSize"/> --> <see cref="PageMediaSizeName"/> + width + height. 
        /// </summary>
        /// <param name="value"> The <see cref="PageMediaSize"/> value produced by the binding target.</param>
        /// <param name="targetTypes">not set / used</param>
        /// <param name="parameter">not set / used</param>
        /// <param name="culture">not set / used</param>
        /// <returns>The array of name, width and height of the <see cref="PageMediaSize"/>.</returns>
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            var op = (PageMediaSize)value;
            // The order name, width, height must match the order of the MultiBinding's bindings. A
            // missing width or height is sent back as 0.
            return new object[] { op.PageMediaSizeName, op.Width.GetValueOrDefault(), op.Height.GetValueOrDefault() };
        }

        #endregion
    }
}
