/*
 * Multi-binding converter that tells a filter checkbox whether it is checked, and on toggle adds
 * the filter to or removes it from MainVM's FilterSettings.SelectedFilters. Convert stores the
 * filter id in a field that ConvertBack reads. ConvertBack therefore acts on the id from the most
 * recent Convert call on the same converter instance.
 */
using System.Collections.Generic;
using System.Globalization;
using SafePLC.Core;
using System.Linq;
using System.Windows.Data;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Converters
{
    public class SelectedFiltersToBoolConverter : IMultiValueConverter
    {
        private string _filterId;

        public object Convert(object[] values, System.Type targetType, object parameter, CultureInfo culture)
        {
            // values[0] is expected to be the selected-filter collection and values[1] the filter
            // id. A non-string id makes the cast below throw InvalidCastException.
            var selectedFilters = values[0] as ICollection<Filter>;

            if (selectedFilters == null || values[1] == null)
                return null;

            _filterId = (string)values[1];

            var vmLocator = new ViewModelLocator();
            // A new locator is created on every call. A missing MainVM or FilterSettings leaves
            // the binding with null.
            var filterSettings = vmLocator.MainVM?.FilterSettings;
            if (filterSettings == null)
                return null;

            var allFilters = new List<Filter>();
            filterSettings.FilterGroups.ForEach(g => allFilters.AddRange(g.Filters));
            // An id absent from every group's filter list is taken as a group id and reported as
            // checked. When the groups hold no filters at all, every id takes this path.
            if (allFilters.All(f => f.Id != _filterId)) // groupid so return true
                return true;
          
            return selectedFilters.Any(v => v.Id == _filterId);
        }

        public object[] ConvertBack(object value, System.Type[] targetTypes, object parameter, CultureInfo culture)
        {
            if (string.IsNullOrEmpty(_filterId))
                return null;

            if (!(value is bool))
                return null;
            
            var status = (bool)value;
            var vmLocator = new ViewModelLocator();

            var filterSettings = vmLocator.MainVM?.FilterSettings;

            if (filterSettings == null)
                return null;

            var allFilters = new List<Filter>();

            filterSettings.FilterGroups.ForEach(g => allFilters.AddRange(g.Filters));

            var selectedFilters = filterSettings.SelectedFilters;

            if (selectedFilters == null)
                return null;

            // A filter is added only when checking and when it is not already selected, so a
            // repeated check never adds a duplicate.
            if (status && selectedFilters.All(v => v.Id != _filterId))
            {
                // Nothing is added if the id is not among the group filters, e.g. a group id whose
                // box is toggled.
                var filter = allFilters.FirstOrDefault(v => v.Id == _filterId);
                if (filter != null)
                    selectedFilters.Add(filter);
            }
            else if (!status && selectedFilters.Any(v => v.Id == _filterId))
                selectedFilters.Remove(allFilters.First(v => v.Id == _filterId));

            // The change is made directly on SelectedFilters. The returned pair of nulls carries
            // no values back to the bound sources.
            return new object[2];
        }
    }
}
