/*
 * View model base for the pieces of a drawn connection, wrapping a Root model and tracking
 * visibility, highlight and selection. Assigning Model attaches the model's PropertyChanged to the
 * abstract OnModelPropertyChanged that subclasses implement. Flag changes go through SetField and,
 * only on a real change, update the sheet's highlight set or the document's selection set. A
 * selection change then also reaches the owning ConnectionVM's branch and, for connections tied to
 * a network, that network. Deletion is passed to the owning connection model.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SafePLC.Core;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    internal abstract class ConItemVM : INotifyPropertyChanged, ISelectionObj, IDeletableObj
    {
        #region Fields

        private bool _isVisible = true;

        private Root _model = null;
        #endregion

        #region Constructor

        #region Public Methods

        #endregion

        #region Protected Methods

        /// <param name="model">This must be ConXyzM model object.</param>
        protected ConItemVM(Root model = null)
        {
            // Assigned through the property rather than the field, so a non-null model gets its
            // change handler attached here.
            Model = model;

            _highlighted = false;
            _selected = false;
        }
        #endregion

        #endregion

        #region Public Events

        #region Object properties which should be publicly accessible from any class

        public event PropertyChangedEventHandler PropertyChanged;
        #endregion

        #endregion

        // for ISelectionObj
        #region Public Properties

        #region Public Properties

        public ConnectionVM Parent
        {
            get { return _parent; }
            set { _parent = value; }
        }

        public virtual bool IsValid
        {
            get { return Model != null; }
        }

        #region Properties

        public Root Model
        {
            get { return _model; }
            set
            {
                // Reassigning the same instance returns early, which keeps the handler from being
                // attached twice.
                if (_model == value)
                    return;
                if (_model != null)
                    _model.PropertyChanged -= OnModelPropertyChanged;

                _model = value;
                if (_model != null)
                    _model.PropertyChanged += OnModelPropertyChanged;
            }
        }

        public virtual bool IsRubberband => false;
        #endregion

        /// <summary>
        /// Rubberband segments and items of a preview connection cannot be hovered or selected;
        /// everything else passes, a null model included.
        /// </summary>
        public bool CanHitTest
        {
            get
            {
                if (_model is RubberbandSegmentM)
                    return false;

                IConItem conItem = _model as IConItem;
                if (conItem != null && conItem.ConnectionM != null && conItem.ConnectionM.IsPreview)
                    return false;  // Preview ConXyz can not be selected.

                return true;
            }
        }
        #endregion

        // for ISelectionObj

        public bool UseTolerantSelect => true;

        public virtual bool IsHighlighted
        {
            get { return _highlighted; }
            set
            {
                // Only switching highlight on is refused for items that cannot be hit-tested;
                // switching it off always goes through.
                if (!CanHitTest && value)
                    return;

                if (SetField(ref _highlighted, value, nameof(IsHighlighted)))
                {
                    // Without a parent connection or its manager, the flag still changes and
                    // notifies, but no sheet highlight set is updated.
                    if (_parent == null || _parent.ConnectionManagerVM == null)
                        return;

                    var rootDoc = _parent.ConnectionManagerVM.ParentVM as SheetVM;
                    if (_highlighted)
                        rootDoc.AddToHighlightSet(this);
                    else
                        rootDoc.RemoveFromHighlightSet(this);
                }
            }
        }

        public virtual bool IsSelected
        {
            get { return _selected;}
        set
            {
                // Both selecting and deselecting are ignored here, so a non-hit-testable item
                // keeps whatever flag it had.
                if (!CanHitTest)
                    return;

                if (SetField(ref _selected, value, nameof(IsSelected)))
                {
                    // Items not attached to a connection manager use the main document's selection
                    // set instead.
                    DocumentVM rootDoc = _parent != null && _parent.ConnectionManagerVM != null ? _parent.ConnectionManagerVM.RootDocument : MainVM.Singleton.DocVM;

                    if (_selected)
                        rootDoc.AddToSelSet(this);
                    else
                        rootDoc.RemoveFromSelSet(this);

                    if (_parent != null)
                    {
                        // Reads the virtual getter, so an override such as a junction that reports
                        // its segments' state decides whether the network lookup runs.
                        if (this.IsSelected)
                        {
                            // Only connections carrying a NetworkIdAttrib are tied to a network;
                            // the first such attribute supplies the id to match.
                            var connParents =_parent.ModelAsConnectionM.Attribs.OfType<NetworkIdAttrib>().FirstOrDefault();
                            if (connParents != null)
                            {
                                var parentConnection = _parent.ConnectedElements.FirstOrDefault(obj => obj.LogicalElementVM != null);
                                if (parentConnection != null)
                                {
                                    // A master end is itself the device; otherwise the device is
                                    // the parent of the connected logical element.
                                    var parentDev = parentConnection.IsMaster
                                        ? (LogicalDeviceVM)parentConnection.LogicalElementVM
                                        : parentConnection.LogicalElementVM.ParentDeviceVM;

                                    var network = parentDev.NetworkChildren.FirstOrDefault(net => net.Id ==connParents.NetworkId);
                                    // When the device has no child network with that id, the top
                                    // level of the logical tree is searched.
                                    if (network == null)
                                    {
                                        network = parentDev.RootDocument.LogicalTreeVM.ChildrenVMReadOnly.OfType<NetworkVM>().FirstOrDefault(net => net.Id == connParents.NetworkId);
                                    }
                                    if (network != null)
                                    {
                                        network.IsSelected = true;
                                    }
                                }
                            }
                        }
                        // The branch follows both select and deselect, unless the item has no
                        // model or automatic connection selection is suspended.
                        if (IsValid && !VisualItemVM.SuspendConnectionAutoSelection)
                            _parent.SelectBranchOf(this, value);
                    }
                }

            }
        }

        public ISelectionObj LogicalSelection => null;

        public bool IsVisible
        {
            get { return _isVisible; }

            set
            {
                // IsSelected is cleared only when the item goes from visible to hidden.
                if (SetField(ref _isVisible, value, nameof(IsVisible)) && !_isVisible)
                    IsSelected = false;
            }
        }

        #region IDeleltableObj properties

        /// <summary>
        /// False on network-scheme sheets, when the parent connection cannot be deleted, or when
        /// the item is read-only; an item without a parent depends on IsReadOnly alone.
        /// </summary>
        public virtual bool CanBeDeletedByUser
        {
            get
            {
                if (Parent != null)
                {
                    if (Parent.ConnectionManagerVM != null)
                    {
                        var doc = Parent.ConnectionManagerVM.GetFirstAncestorAs<SheetVM>();
                        if (doc != null && doc.SchemeType == SchemeTypeM.Network)
                        {
                            return false;
                        }
                    }
                    if (!Parent.CanBeDeletedByUser)
                        return false;
                }
                if (IsReadOnly)
                    return false;
                return true;
            }
        }

        public bool CanBeDeleted => true;

        public string Name => LocalizationMgr.GetString("IDS_Connection", true);


        public IDeletableObj ObjectToDelete => this;
        #endregion

        public virtual bool IsReadOnly
        {
            get
            {
                if (Parent != null && Parent.IsReadOnly)
                    return true;
                if (Model.Attribs.Any(obj => obj is LockedObjAttribute))
                    return true;
                return false;
            }
        }
        /// <summary>
        /// Hands the model to its connection model as a one-element list; other models are left
        /// untouched, and the result is true in every case.
        /// </summary>
        public bool DoDelete()
        {
            IConItem conItem = Model as IConItem;
            if (conItem != null && conItem.ConnectionM != null)
            {
                List<IConItem> toDelete = new List<IConItem>();
                toDelete.Add(conItem);

                conItem.ConnectionM.Delete(toDelete);
            }
            return true;
        }

        #endregion

        #region Public Methods

        #region Public Event Invocators

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }
        #endregion

        #endregion

        #region Events

        #region Event invocators

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }
        #endregion

        #endregion

        #region Private Methods

        #region Private Methods

        /// <summary>
        /// Compares with the default equality comparer and returns whether the value changed;
        /// callers run their side effects only on true. Example: setting IsSelected to true twice
        /// adds the item to the selection set once.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            field = value;
            OnPropertyChanged(propertyName);
            return true;
        }
        #endregion

        #endregion

        #region Protected and internal methods

        protected abstract void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e);
        #endregion


        #region Fields


        private bool _highlighted, _selected;

        //parent connection within which this vm will be
        private ConnectionVM _parent;

        #endregion
    }
}
