/*
 * Builds the filter selection for a view model: FilterGroups is read lazily from the root folder
 * of the library system, and the constructor puts every filter of every group into
 * SelectedFilters, whose changes are relayed as a PropertyChanged notification for that property.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using GalaSoft.MvvmLight;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;

namespace SafePLC.Core
{
    internal class FilterSettings : ViewModelBase
    {
        private ObservableCollection<Filter> _selectedFilters;
        private List<FilterGroup> _filterGroups;

        public List<FilterGroup> FilterGroups
        {
            get
            {
                // The list is cached only once a root object exists; while the library system or
                // its root is null, each read returns a fresh empty list and the next read tries
                // again.
                if (_filterGroups == null)
                {
                    ILibrarySystem librarySystem = SafePlcApi.Current.LibraryProvider.LibrarySystem;
                    if (librarySystem == null || librarySystem.RootObject == null)
                    {
                        return new List<FilterGroup>();
                    }
                    _filterGroups = ((LibraryFolder)(object)librarySystem.RootObject).FilterGroups ?? new List<FilterGroup>();
                }
                return _filterGroups;
            }
        }

        public ObservableCollection<Filter> SelectedFilters
        {
            get { return _selectedFilters ?? (_selectedFilters = new ObservableCollection<Filter>()); }
            set { }
        }

        public FilterSettings()
        {
            // Subscribing before the loop means each added filter raises its own SelectedFilters
            // notification.
            SelectedFilters.CollectionChanged += SelectedFiltersOnCollectionChanged;
            foreach (FilterGroup bg in FilterGroups)
            {
                bg.Filters.ForEach(f =>
                {
                    SelectedFilters.Add(f);
                });
            }
        }

        private void SelectedFiltersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
        {
            RaisePropertyChanged("SelectedFilters");
        }
    }
}
