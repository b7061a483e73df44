using System;
using System.Collections.ObjectModel;
using System.Globalization;
using System.Linq;
using System.Printing;
using System.Windows.Data;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Converts the Bindable collectionview for the Propertygrid property
    /// </summary>
    public class PageSizeCollectionToSortedCollectionConverter : IValueConverter
    {
        /// <summary>
        /// Converts the collection to a sorted collection. (Filter only PageMediaSizes not containing rotated)
        /// </summary>
        /// <param name="value">The collection of <see cref="PageMediaSize"/></param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns>The sorted collection</returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            // Names with "Rotated" are dropped, so only one orientation of each size is listed.
            // Sorting is by the enum's numeric order, not alphabetical. A size with a null name
            // is kept and sorted first.
            return new ReadOnlyCollection<PageMediaSize>((((ReadOnlyCollection<PageMediaSize>)value).Where(
                 t => !t.PageMediaSizeName.ToString().Contains("Rotated")).OrderBy(x => x.PageMediaSizeName)).ToList());
        }
        /// <summary>
        /// Not implemented
        /// </summary>
        /// <param name="value">Not used</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">Not used</param>
        /// <param name="culture">Not used</param>
        /// <returns><see cref="NotImplementedException"/></returns>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
