/*
 * Holds the filter selection for a view model: filter groups come lazily from the library's root
 * folder, and every filter of every group starts out selected, with each change to the selected
 * collection reported as a PropertyChanged for SelectedFilters.
 */
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using SafePLC.MVVM.Model;
using GalaSoft.MvvmLight;

namespace SafePLC.Core
{
	class FilterSettings : ViewModelBase
	{
		private ObservableCollection<Filter> _selectedFilters;
		public List<FilterGroup> FilterGroups
		{
			get
			{
				if (_filterGroups == null)
				{
					var siLibrary = SafePlcApi.Current.LibraryProvider.LibrarySystem;
					// Only a found root is cached; otherwise an empty list is returned uncached so
					// a later read retries.
					if (siLibrary != null && siLibrary.RootObject != null)
						_filterGroups = ((LibraryFolder)siLibrary.RootObject).FilterGroups ?? new List<FilterGroup>();
					else
						return new List<FilterGroup>();
				}

				return _filterGroups;
			}
		}

		public ObservableCollection<Filter> SelectedFilters
		{
			get { return _selectedFilters ?? (_selectedFilters = new ObservableCollection<Filter>()); }
			set { }
		}

		private List<FilterGroup> _filterGroups;
		public FilterSettings()
		{
			SelectedFilters.CollectionChanged += SelectedFiltersOnCollectionChanged;
			
			FilterGroups.ForEach(fg => fg.Filters.ForEach(f => { SelectedFilters.Add(f);}));
		}

		private void SelectedFiltersOnCollectionChanged(object sender, NotifyCollectionChangedEventArgs notifyCollectionChangedEventArgs)
		{
			RaisePropertyChanged("SelectedFilters");
		}
	}
}
