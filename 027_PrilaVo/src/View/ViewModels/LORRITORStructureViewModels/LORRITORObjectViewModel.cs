/*
 * Base of the selectable import tree. Each node holds a weak reference to its parent, a data
 * collector and an IsSelected flag. Selection is pushed down to all nested elements, and a parent
 * is deselected once none of its children remain selected. The generic layers add the model and a
 * data collector entry built on first access from Model and GetSettings.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using PrilaVo.View.Services.Collector;
using PrilaVo.View.Services.Collector.Interfaces;
using Prism.Mvvm;
using SafePLC.LORRITOR.Import;

namespace PrilaVo.View.ViewModels.LORRITORStructureViewModels
{
    public abstract class LORRITORObjectViewModel : BindableBase
    {
        /// <summary>
        /// Weak, so a child does not keep its parent alive; Parent yields null once the target is
        /// collected.
        /// </summary>
        private readonly WeakReference _parentReference;

        private bool _isSelected;

        public abstract string Name { get; }

        protected LORRITORObjectViewModel(LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
        {
            InitializeParentReference(parent, out _parentReference);
            DataCollector = lorritorDataCollector;
        }

        /// <summary>
        /// Order on set: store the value, tell the parent if this node was deselected, push the
        /// value to the children, run the OnSelectionChanged hook, then notify. Example:
        /// deselecting the last selected module of a slot deselects the slot, which deselects its
        /// device the same way. Selecting a child never selects its parent.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            set
            {
                _isSelected = value;
                UpdateParentElement();
                UpdateNestedElements();

                OnSelectionChanged(_isSelected);
                RaisePropertyChanged();
            }
        }

        protected LORRITORObjectViewModel Parent => _parentReference?.Target as LORRITORObjectViewModel;

        protected IESIDataCollector DataCollector { get; }

        protected abstract IEnumerable<LORRITORObjectViewModel> GetNestedElements();

        protected virtual void OnSelectionChanged(bool isSelected)
        {
        }

        /// <summary>
        /// Only clears the parent. There is no counterpart that selects a parent when a child
        /// becomes selected.
        /// </summary>
        protected void OnNestedElementUnselected()
        {
            if (!GetNestedElements().Any(x => x.IsSelected))
            {
                IsSelected = false;
            }
        }

        /// <summary>
        /// Starts at the direct parent, not at this node, and walks up until an ancestor of type T
        /// is found or the root is passed, then returns null.
        /// </summary>
        protected T FindParentViewModel<T>() where T: LORRITORObjectViewModel
        {
            var parent = Parent;
            while (true)
            {
                if (parent is T)
                {
                    return parent as T;
                }

                if (parent == null)
                {
                    return null;
                }

                parent = parent.Parent;
            }
        }

        #region Initialize

        private static void InitializeParentReference(LORRITORObjectViewModel parent, out WeakReference parentReference)
        {
            parentReference = new WeakReference(parent);
        }

        #endregion

        private void UpdateParentElement()
        {
            if (!IsSelected)
            {
                Parent?.OnNestedElementUnselected();
            }
        }

        private void UpdateNestedElements()
        {
            // Only children whose state differs are set, so the recursion does not reassign
            // unchanged nodes; ToList takes a snapshot before assigning.
            GetNestedElements().Where(element => element.IsSelected != IsSelected).ToList().ForEach(x => x.IsSelected = IsSelected);
        }
    }

    public abstract class LORRITORObjectViewModel<TModel> : LORRITORObjectViewModel
    {
        protected LORRITORObjectViewModel(TModel model, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(parent, lorritorDataCollector)
        {
            Model = model;
        }

        internal TModel Model { get; }
    }

    public abstract class LORRITORObjectViewModel<TModel, TSettings> : LORRITORObjectViewModel<TModel>
    {
        private IDataCollectorEntry<TModel, TSettings> _dataCollectorEntry;

        protected LORRITORObjectViewModel(TModel model, LORRITORObjectViewModel parent, IESIDataCollector lorritorDataCollector)
            : base(model, parent, lorritorDataCollector)
        {
        }

        /// <summary>
        /// Created on first access and cached, so GetSettings runs once per node.
        /// </summary>
        public IDataCollectorEntry<TModel, TSettings> DataCollectorEntry => _dataCollectorEntry ?? (_dataCollectorEntry = DataCollectorEntry<TModel, TSettings>.Create(Model, GetSettings()));

        protected abstract TSettings GetSettings();
    }
}
