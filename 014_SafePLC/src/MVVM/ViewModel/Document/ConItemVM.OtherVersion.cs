using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using SafePLC.Core;
using SafePLC.MEF;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Base view-model for one piece of a connection line. It keeps hover highlight, selection and
    /// visibility, and reports whether the user may delete the piece.
    /// </summary>
    internal abstract class ConItemVM : INotifyPropertyChanged, ISelectionObj, IDeletableObj
    {
        #region Class members

        private Root _model;
        private bool _highlighted;
        private bool _isVisible = true;
        private bool _selected;
        private ConnectionVM _parent;

        #endregion //Class members

		#region Class constructor(s)

        protected ConItemVM(Root model = null)
        {
            Model = model;
            _highlighted = false;
            _selected = false;
        }

        #endregion //Class constructor(s)

        #region Properties

        public ConnectionVM Parent
        {
            get
            {
                return _parent;
            }

            set
            {
                _parent = value;
            }
        }

        public virtual bool IsValid
        {
            get
            {
                return Model != null;
            }
        }

        public Root Model
        {
            get
            {
                return _model;
            }

            set
            {
                // Returning early on the same model keeps the handler from being attached twice.
                if (_model == value)
                    return;

                // Detach from the old model first so it no longer pushes changes into this
                // view-model.
                if (_model != null)
                    _model.PropertyChanged -= OnModelPropertyChanged;

                _model = value;

                if (_model != null)
                    _model.PropertyChanged += OnModelPropertyChanged;
            }
        }

        public virtual bool IsRubberband
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// Rubberband segments and pieces of preview wires are not hit-testable, so they can never
        /// be highlighted or selected.
        /// </summary>
        public bool CanHitTest
        {
            get
            {
                // No hit test for rubberbands and preview wires.
                if (Model is RubberbandSegmentM)
                    return false;

                var iCon = Model as IConItem;
                if (iCon != null && iCon.ConnectionM != null && iCon.ConnectionM.IsPreview)
                    return false;              

                return true;
            }
        }
		
		public bool UseTolerantSelect => true;
		
        public virtual bool IsHighlighted
        {
            get
            {
                return _highlighted;
            }
            set
            {
                // Only switching the highlight on is refused, so an existing highlight can still
                // be cleared.
                if (!CanHitTest && value)
                    return;

                // The sheet's highlight set follows this flag and is only updated when the value
                // actually changes.
                if (SetField(ref _highlighted, value, nameof(IsHighlighted)))
                {
                    if (_parent == null || _parent.ConnectionManagerVM == null)
                        return;

                    var sheetVM = _parent.ConnectionManagerVM.ParentVM as SheetVM;

                    if (_highlighted)
                        sheetVM.AddToHighlightSet(this);
                    else
                        sheetVM.RemoveFromHighlightSet(this);
                }
            }
        }

        public virtual bool IsSelected
        {
            get
            {
                return _selected;
            }
            set
            {
                // Unlike highlighting, a non-hit-testable item ignores both selecting and
                // deselecting.
                if (!CanHitTest)
                    return;

                if (SetField(ref _selected, value, nameof(IsSelected)))
                {
					// Without a connection manager, the selection set of the main document is
					// used.
					var document = _parent != null && _parent.ConnectionManagerVM != null ? _parent.ConnectionManagerVM.RootDocument : MainVM.Singleton.DocVM;
					
                    if (_selected)
                        document.AddToSelSet(this);
                    else
                        document.RemoveFromSelSet(this);

                    // Auto-select branch if one end of connection is selected.
                    if (_parent != null)
                    {
						// Network selection is only added on select. Deselecting leaves the
						// network selected.
						if (IsSelected)
						{
							NetworkIdAttrib networkAttrib = _parent.ModelAsConnectionM.Attribs.OfType<NetworkIdAttrib>().FirstOrDefault();
							if (networkAttrib != null)
							{
								// The first connected element with a logical element decides the
								// device. A master device is used directly; otherwise its parent
								// device is used.
								VisualElementVM device = _parent.ConnectedElements.FirstOrDefault(obj => obj.LogicalElementVM != null);
								if (device != null)
								{
									LogicalDeviceVM logicalDevice = device.IsMaster ? (LogicalDeviceVM)device.LogicalElementVM : device.LogicalElementVM.ParentDeviceVM;
									NetworkVM network = logicalDevice.NetworkChildren.FirstOrDefault(net => net.Id == networkAttrib.NetworkId);
									// If the network is not among the device's own network
									// children, the whole logical tree is searched by id.
									if (network == null)
									{
										network = logicalDevice.RootDocument.LogicalTreeVM.ChildrenVMReadOnly.OfType<NetworkVM>().FirstOrDefault(net => net.Id == networkAttrib.NetworkId);
									}

									if (network != null)
									{
										network.IsSelected = true;
									}
								}
							}
						}

                        // The branch follows both select and deselect. It is skipped while
                        // auto-selection is suspended or when there is no model.
                        if (IsValid && !VisualItemVM.SuspendConnectionAutoSelection)
                            _parent.SelectBranchOf(this, value);
                    }
                }
            }
        }

        public ISelectionObj LogicalSelection => null;

        public bool IsVisible
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (SetField(ref _isVisible, value, nameof(IsVisible)))
                {
                    // A hidden item should not stay selected.
                    if (!_isVisible)
                        IsSelected = false;
                }
            }
        }

        /// <summary>
        /// Any of these vetoes deletion: the item lies on a network-scheme sheet, the parent
        /// connection refuses deletion, or the item is read-only.
        /// </summary>
        public virtual bool CanBeDeletedByUser
        {
            get
            {
                if (Parent != null)
                {
					if (Parent.ConnectionManagerVM?.GetFirstAncestorAs<SheetVM>()?.SchemeType == SchemeTypeM.Network)
					{
						return false;
					}

					if (!Parent.CanBeDeletedByUser)
                    {
                        return false;
                    }
                }

                if (IsReadOnly)
                {
                    return false;
                }

                return true;
            }
        }

        public bool CanBeDeleted => true;

        public string Name => LocalizationMgr.GetString("IDS_Connection");

        public IDeletableObj ObjectToDelete => this;

        public virtual bool IsReadOnly
        {
            get
            {
                // The item is read-only if its connection is read-only or its model carries a
                // LockedObjAttribute.
                if (Parent != null && Parent.IsReadOnly)
                {
                    return true;
                }

                if(Model.Attribs.Any(obj => obj is LockedObjAttribute))
                {
                    return true;
                }

                return false;
            }
        }
        #endregion //Properties

        #region Methods

        /// <summary>
        /// Only this single item is removed, through its connection model. The method reports
        /// success even when the model is not an IConItem and nothing is deleted.
        /// </summary>
        public bool DoDelete()
        {
            var iCon = Model as IConItem;

            if (iCon != null && iCon.ConnectionM != null)
            {
                var delList = new List<IConItem> { iCon };
                iCon.ConnectionM.Delete(delList);
            }

            return true;
        }

        public void RaisePropertyChanged(string propertyName)
        {
            OnPropertyChanged(propertyName);
        }

        protected abstract void OnModelPropertyChanged(object sender, PropertyChangedEventArgs e);

        #endregion //Methods

        #region INotifyPropertyChanged interface

        public event PropertyChangedEventHandler PropertyChanged;

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null)
                PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        /// <summary>
        /// Returns false when the value is unchanged, so callers skip their side effects and no
        /// notification is raised.
        /// </summary>
        protected bool SetField<T>(ref T field, T value, string propertyName)
        {
            if (EqualityComparer<T>.Default.Equals(field, value))
                return false;

            field = value;
            OnPropertyChanged(propertyName);

            return true;
        }

        #endregion //INotifyPropertyChanged interface

    }
}
