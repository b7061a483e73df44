using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows.Data;
using SafePLC.Core;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Converter for Selected Filters.
    /// </summary>
    class SelectedFiltersToBoolConverterOneWay : IMultiValueConverter
    {
        /// <summary>
        /// Converts multiple values in a multivalue binding to one value
        /// (used to determine if a toolstrip button should be enabled)
        /// </summary>
        /// <param name="values">Object array containing the values to convert (SelectedFilters, FilterParameter, FilterKind)</param>
        /// <param name="targetType">Not used </param>
        /// <param name="parameter">Not used </param>
        /// <param name="culture">Not used </param>
        /// <returns>True if one of the selected filters has the specified parameter or no filter has it at all, false otherwise</returns>
        public object Convert(object[] values, Type targetType, object parameter, CultureInfo culture)
        {
            //if there are no (wrong) parameters, return true (button will be enabled, not filtered)
            if (!(values[0] is ICollection<Filter>) || !(values[1] is string))
            {
                // A missing or unresolved binding leaves the tool enabled rather than hiding it.
                return true;
            }

            //get values
            var filterParameter = (string)values[1];   //type (e.g. Switch)
            var selFilters = (ICollection<Filter>)values[0];
            // values[2] is cast without a check and throws if it is not a FilterKind.
            var filterKind = (FilterKind)values[2];     //kind (Drag/Drop, DblClk )

            //get filter settings (from model settings)
            var model = new ViewModelLocator().MainVM;
            // A new locator is created on each call; a null MainVM leaves the tool enabled like
            // missing settings do.
            var filterSettings = model?.FilterSettings;

            //get all filters
            if (filterSettings == null)
            {
                return true;
            }

            var allFilters = new List<Filter>();
            // Filters from every group are flattened, so a type is known if any group holds it.
            filterSettings.FilterGroups.ForEach(g => allFilters.AddRange(g.Filters));

            //if there is a filter of given type in all filters, but no filter selected show nothing (disable tools!)
            if (allFilters.Any(f => f.Types.Any(t => t.Kind == filterKind && t.Type == filterParameter))
                && !selFilters.Any(f => f.Types.Any(t => t.Kind == filterKind && t.Type == filterParameter)))
            {
                // Disabled only when some filter covers this kind and type but none of the
                // selected ones do. A type no filter covers stays enabled.
                return false;
            }

            //else show tools (are not filtered)
            return true;
        }

        /// <summary>
        /// Not implemented.
        /// </summary>
        /// <exception cref="NotImplementedException" />
        public object[] ConvertBack(object value, Type[] targetTypes, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
