/*
 * Presents a list of models, fetched through a delegate, as a bindable collection of view models.
 * The list is fetched at construction and again on Reinitialize. Each model goes through a factory
 * that also receives this collection; models for which the factory returns null are skipped. A
 * dictionary remembers which model produced each view model, so Remove also deletes that model
 * from the fetched list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Windows.Data;

namespace SafePLC.LibrarySlaveDeviceEditor.View
{
    public class LibraryViewModelCollection<TModel, TViewModel> : ICollection<TViewModel>, INotifyCollectionChanged
    {
        private readonly Func<IList<TModel>> _getModels;
        private readonly Func<TModel, ICollection<TViewModel>, TViewModel> _createViewModel;
        private readonly ObservableCollection<TViewModel> _collection;
        /// <summary>
        /// Holds entries only for view models built from models. Items added later through Add have
        /// no model and are removed from the view only.
        /// </summary>
        private readonly IDictionary<TViewModel, TModel> _itemsMapping;
        private ICollectionView _view;
        private IList<TModel> _models;

        /// <summary>
        /// Starts with an empty handler so it can be invoked without a null check.
        /// </summary>
        public event NotifyCollectionChangedEventHandler CollectionChanged = (e, s) => { };

        public LibraryViewModelCollection(
            Func<IList<TModel>> getModels,
            Func<TModel, ICollection<TViewModel>, TViewModel> createViewModel)
        {
            _getModels = getModels;
            _models = _getModels();
            _createViewModel = createViewModel;
            _itemsMapping = new Dictionary<TViewModel, TModel>();
            _collection = new ObservableCollection<TViewModel>();
            // Forwards the inner collection's events with the inner collection as sender, so bound
            // views see every add, remove and reset.
            _collection.CollectionChanged += (s, e) => CollectionChanged(s, e);
            InitializeInternalCollection();
        }

        /// <summary>
        /// Taken from WPF's default view for this collection on first access, then cached.
        /// </summary>
        public ICollectionView View => _view ?? (_view = CollectionViewSource.GetDefaultView(this));

        /// <summary>
        /// Clear raises one Reset event, then each new view model raises an Add. The old view
        /// models are dropped, not reused.
        /// </summary>
        public void Reinitialize()
        {
            _collection.Clear();
            _itemsMapping.Clear();
            _models = _getModels();
            InitializeInternalCollection();
        }

        public IEnumerator<TViewModel> GetEnumerator() => _collection.GetEnumerator();
        IEnumerator IEnumerable.GetEnumerator() => GetEnumerator();
        public void Add(TViewModel item) => _collection.Add(item);
        public void Clear() => _collection.Clear();
        public bool Contains(TViewModel item) => _collection.Contains(item);
        public void CopyTo(TViewModel[] array, int arrayIndex) => _collection.CopyTo(array, arrayIndex);

        /// <summary>
        /// Removes the model from the fetched list first, then the view model from the inner
        /// collection. The return value reflects only the second removal.
        /// </summary>
        public bool Remove(TViewModel item)
        {
            if (item is null)
            {
                return false;
            }

            if (_itemsMapping.TryGetValue(item, out var modelItem))
            {
                _models.Remove(modelItem);
            }
            return _collection.Remove(item);
        }

        private void InitializeInternalCollection()
        {
            foreach (var model in _models)
            {
                // Passing this collection lets each created item remove itself later and see its
                // siblings.
                var viewModel = _createViewModel(model, this);
                if (viewModel is null)
                {
                    continue;
                }

                _itemsMapping[viewModel] = model;
                _collection.Add(viewModel);
            }
        }

        public int Count => _collection.Count;
        public bool IsReadOnly => false;
    }
}
