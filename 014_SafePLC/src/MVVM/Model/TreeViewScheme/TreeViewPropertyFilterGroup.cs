/*
 * Base for filter groups shown in the tree view. Update turns caller arguments into filter entries
 * through the subclass's ConvertToFilters and passes them through SelectedFilters into Filters. On
 * the first call it seeds the shared selected-name list from the selected entries; on later calls
 * it sets each entry's IsSelected from that list. ItemSelectionChangedCommand toggles a name in
 * the list and reports to the owner through the callback. Subclass Filter methods keep the input
 * items whose names are in the list.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using System.Runtime.CompilerServices;
using DevExpress.Mvvm;

namespace SafePLC.MVVM.Model.TreeViewScheme
{
    abstract class TreeViewPropertyFilterGroup<T> : ITreeViewPropertyFilterGroup, ITreeViewFiltrableGroup<T>, INotifyPropertyChanged
    {
        private readonly Action<ITreeViewPropertyFilter> _filterSelectionChangedCallback;
        /// <summary>
        /// Null until the first Update or subclass Filter call seeds it. The selection command
        /// reads it without a null check, so one of those must run first.
        /// </summary>
        protected List<string> _selectedItemNames;
        private IEnumerable<ITreeViewPropertyFilter> _filters;
        private bool _isUsed;

        public abstract string Name { get; }

        public abstract IEnumerable<T> Filter(IEnumerable<T> input);

        public abstract IEnumerable<ITreeViewPropertyFilter> ConvertToFilters(object[] arguments);

        public DelegateCommand<ITreeViewPropertyFilter> ItemSelectionChangedCommand { get; private set; }

        public IEnumerable<ITreeViewPropertyFilter> Filters
        {
            get
            {
                return _filters;
            }
            set
            {
                // The hook may drop entries, so Filters can hold fewer items than ConvertToFilters
                // produced.
                _filters = SelectedFilters(value);
                NotifyPropertyChanged("Filters");
            }
        }

        public bool IsUsed
        {
            get
            {
                return _isUsed;
            }
            set
            {
                _isUsed = value;
                NotifyPropertyChanged("IsUsed");
            }
        }

        public TreeViewPropertyFilterGroup(Action<ITreeViewPropertyFilter> filterSelectionChangedCallback)
        {
            _filterSelectionChangedCallback = filterSelectionChangedCallback;
            ItemSelectionChangedCommand = new DelegateCommand<ITreeViewPropertyFilter>(OnItemSelectionChangedCommand);
            IsUsed = true;
        }

        protected virtual IEnumerable<ITreeViewPropertyFilter> SelectedFilters(IEnumerable<ITreeViewPropertyFilter> value)
        {
            return value;
        }

        public void Update(params object[] arguments)
        {
            var filters = ConvertToFilters(arguments);
            Filters = new ObservableCollection<ITreeViewPropertyFilter>(filters);

            if (_selectedItemNames == null)
            {
                // ConvertToFilters may return a deferred sequence, so this second enumeration can
                // run it again. The selection is seeded only once; later Updates keep the earlier
                // choices by name.
                _selectedItemNames = filters?.Where(f => f.IsSelected)
                                            .Select(d => d.Name)
                                            .ToList()
                                     ?? new List<string>();
            }
            else
            {
                foreach (var filter in Filters)
                {
                    filter.IsSelected = _selectedItemNames.Contains(filter.Name);
                }
            }
        }

        private void OnItemSelectionChangedCommand(ITreeViewPropertyFilter filter)
        {
            // Toggles by name. With ["A","B"], a filter named "A" gives ["B"], and a second toggle
            // gives ["B","A"]. Entries that share a name toggle together.
            if (!_selectedItemNames.Contains(filter.Name))
            {
                _selectedItemNames.Add(filter.Name);
            }
            else
            {
                _selectedItemNames.Remove(filter.Name);
            }

            _filterSelectionChangedCallback?.Invoke(filter);
        }

        public event PropertyChangedEventHandler PropertyChanged;
        protected virtual void NotifyPropertyChanged([CallerMemberName] string propertyName = null)
        {
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
        }
    }
}
