/*
 * A connection's WPF control that mirrors its child items onto a single segment adorner. When the
 * DataContext becomes a ConnectionVM, or items are added, it subscribes to PropertyChanged on each
 * ConItemVM that is not a rubberband. Each change to selection, highlight or visibility calls
 * UpdtSegment. UpdtSegment creates the adorner lazily in the adorner layer, adds highlighted or
 * selected items, and removes items, or the whole adorner once it is empty. IsFiltered changes are
 * copied to the DataContext when it is IFilterable.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Collections.Specialized;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.View.Canvas
{
    class ConnectionV : Control
    {
        /// <summary>
        /// Created only when a highlighted or selected item must be shown and an adorner layer
        /// exists; set back to null after it empties and is taken off the layer, so the next
        /// selection builds a fresh one.
        /// </summary>
        SegmentAdorner _segmentAdorner = null;

        /// <summary>
        /// Defaults to true; every change is pushed to the DataContext when that implements
        /// IFilterable.
        /// </summary>
        public static readonly DependencyProperty IsFilteredProperty = DependencyProperty.Register("IsFiltered", typeof(bool), typeof(ConnectionV),
            new FrameworkPropertyMetadata(true, OnFilteredStateChanged));
        public bool IsFiltered
        {
            get { return (bool)GetValue(IsFilteredProperty); }
            set { SetValue(IsFilteredProperty, value); }
        }

        static void OnFilteredStateChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            if ((bool)e.NewValue == (bool)e.OldValue)
            {
                return;
            }
            FrameworkElement element = d as FrameworkElement;
            if (element == null)
            {
                return;
            }

            // A DataContext that is not IFilterable is ignored and keeps its own filter state.
            IFilterable vm = element.DataContext as IFilterable;
            if (vm == null)
            {
                return;
            }

            vm.IsFiltered = (bool)e.NewValue;
        }

        public ConnectionV()
        {
            // Hooked on DataContext changes, so the items of each newly assigned ConnectionVM get
            // subscribed and shown.
            DataContextChanged += OnDataContextChanged;
        }

        /// <summary>
        /// A null item stands for the whole connection and clears the adorner. A rubberband or
        /// hidden item is removed. A highlighted or selected item is added, creating the adorner if
        /// needed. Any other item is removed. Example: select an item and it is added; deselect it
        /// and it is removed; if no item is left, the adorner leaves the layer and the field is
        /// nulled.
        /// </summary>
        protected void UpdtSegment(ConItemVM itemVM)
        {
            // Rubberband or invisible items are taken off even if they are selected or
            // highlighted.
            if (itemVM == null || itemVM.IsRubberband || !itemVM.IsVisible)
            {
                // operate on whole connection
                // i.e. remove all
                if (_segmentAdorner != null)
                {
                    if (itemVM != null)
                    {
                        _segmentAdorner.RemoveItem(itemVM);
                    }
                    else
                    {
                        _segmentAdorner.Clear();
                    }

                    if (_segmentAdorner.IsEmpty)
                    {
                        // The layer is looked up again because it may differ from, or no longer be
                        // present as, the one the adorner was added to; the field is cleared
                        // either way.
                        AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                        if (layer != null)
                        {
                            layer.Remove(_segmentAdorner);
                        }
                        _segmentAdorner = null;
                    }
                }
            }
            else if (itemVM.IsHighlighted || itemVM.IsSelected)
            {
                if (_segmentAdorner == null)
                {
                    // Without an adorner layer nothing is created, and the item is silently not
                    // shown.
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                    if (layer != null)
                    {
                        _segmentAdorner = new SegmentAdorner(this);
                        layer.Add(_segmentAdorner);
                    }
                }
                if (_segmentAdorner != null)
                {
                    _segmentAdorner.AddItem(itemVM);
                }
            }
            else if (_segmentAdorner != null)
            {
                if (itemVM != null)
                {
                    _segmentAdorner.RemoveItem(itemVM);
                }
                else
                {
                    _segmentAdorner.Clear();
                }

                if (_segmentAdorner.IsEmpty)
                {
                    AdornerLayer layer = AdornerLayer.GetAdornerLayer(this);
                    if (layer != null)
                    {
                        layer.Remove(_segmentAdorner);
                    }
                    _segmentAdorner = null;
                }
            }
        }

        private void OnDataContextChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            ConnectionVM connection = DataContext as ConnectionVM;
            if (connection != null)
            {
                connection.ChildrenVM.CollectionChanged += OnChildrenVMCollectionChanged;

                // Items already selected or highlighted when the connection is assigned are shown
                // at once.
                IEnumerable<ConItemVM> conItems = connection.ChildrenVM.OfType<ConItemVM>();
                foreach (ConItemVM itemVM in conItems)
                {
                    if (!itemVM.IsRubberband)
                    {
                        itemVM.PropertyChanged += OnConItemPropertyChanged;
                        UpdtSegment(itemVM);
                    }
                }
            }
        }

        private void OnChildrenVMCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // Only Add and Remove change subscriptions; Replace, Move and Reset leave them as they
            // are.
            if (e.Action == NotifyCollectionChangedAction.Add && e.NewItems != null)
            {
                IEnumerable<ConItemVM> conItems = e.NewItems.OfType<ConItemVM>();
                foreach (ConItemVM itemVM in conItems)
                {
                    if (!itemVM.IsRubberband)
                    {
                        itemVM.PropertyChanged += OnConItemPropertyChanged;
                    }
                }
                // Passing null clears the adorner fully; segments come back only when an item's
                // selection, highlight or visibility next changes.
                UpdtSegment(null);
            }
            else if (e.Action == NotifyCollectionChangedAction.Remove && e.OldItems != null)
            {
                IEnumerable<ConItemVM> conItems = e.OldItems.OfType<ConItemVM>();
                foreach (ConItemVM itemVM in conItems)
                {
                    if (!itemVM.IsRubberband)
                    {
                        // Detaching removed items keeps them from reaching this view's adorner
                        // later.
                        itemVM.PropertyChanged -= OnConItemPropertyChanged;
                    }
                }
                UpdtSegment(null);
            }
        }

        private void OnConItemPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // Only the three properties that decide adornment trigger an update; the sender is
            // always a ConItemVM, since only those are subscribed here.
            if (e.PropertyName == "IsSelected" ||
                e.PropertyName == "IsHighlighted" ||
                e.PropertyName == "IsVisible")
            {
                UpdtSegment((ConItemVM)sender);
            }
        }
    }
}
