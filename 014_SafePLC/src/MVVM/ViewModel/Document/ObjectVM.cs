/*
 * Abstract base view model for every node of a document tree. It wraps one ObjectM and mirrors
 * that model's children as ObjectVM children, and it keeps the two trees in step in two ways:
 * through the attach and detach methods, and through the ChildrenVM change handler, which pushes
 * each collection change into the model. Construction registers the object in a
 * model-to-view-model map and then builds child view models recursively through CreateInstance, a
 * factory that chooses by exact model type. On top of that tree it provides ancestor and
 * descendant queries, object paths, browser filtering and expansion, context menus, user rights
 * that combine an object's own rights with its parent's, renaming inside undo batches, and
 * deletion from the leaves up. Undoable fields are reported to the undo framework before they
 * change, and OnPropertyChanged turns selection changes into updates of the root document's
 * selection set.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.Core.Observers;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows.Data;
using System.Windows.Media;
using SafePLC.Core.Utilities.UserRights;
using RelayCommand = GalaSoft.MvvmLight.Command.RelayCommand;


namespace SafePLC.MVVM.ViewModel.Document
{
    /// <summary>
    /// Subclasses must supply Icon and DefaultNameIDS; most other behaviour comes from virtual
    /// members and hooks whose base versions return neutral defaults or only forward the call to
    /// the children.
    /// </summary>
    internal abstract class ObjectVM : ViewModelUndo, IBrowserItemVM, IHasHelp, IDraggable, Base.IObjectVM, Base.ISelectionObj, Base.IDeletableObj, IIdentifiable,
        Model.TreeViewScheme.ITreeViewPropertyHolder
    {
        #region Constructors and initialization

        /// <summary>
        /// The order matters here. The object registers itself in the map before its children are
        /// built, and the model is stored first because CreateVMObjectsAsChildren reads
        /// Model.ChildrenM. The ChildrenVM handler is subscribed only after the children exist, so
        /// the initial attaches are not pushed back into a model that already holds those children.
        /// </summary>
        protected ObjectVM(ObjectM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
        {
            // A null map is allowed; PreviewObjectForDragTemplate passes null. With a map,
            // Dictionary.Add throws if the same model is already registered, so one map can wrap
            // each model only once.
            if (modelToViewModelMap != null)
                modelToViewModelMap.Add(model, this);
            _model = model;
            _isPreview = isPreview;

            CloseCommand = new RelayCommand(OnCloseCommand);

            BrowserItemToViewCommand = new RelayCommand(BringToView);
            // The rename toggle can execute only while IsRenamingAllowed is true.
            SwitchToEditingMode = new RelayCommand(() => IsEditingName = !IsEditingName, () => IsRenamingAllowed);
            // Raising BrowserNameToEdit makes an inline edit box bound to it show the current name
            // again, which discards the typed text.
            CancelEditingMode = new RelayCommand(() => { IsEditingName = false; RaisePropertyChanged("BrowserNameToEdit"); });

            // Children that LogicalElementM models describe are skipped for previews, so a preview
            // tree holds only the other kinds of child.
            CreateVMObjectsAsChildren(Model.ChildrenM, modelToViewModelMap, isPreview);
            ChildrenVM.CollectionChanged += EventChildrenCollectionChanged;
        }
        #endregion

        #region INotifyPropertyChanged properties

        #region Model
        /// <summary>
        /// Set once in the constructor; the view model never switches to another model.
        /// </summary>
        private readonly ObjectM _model;
        public ObjectM Model { get { return _model; } }
        #endregion

        #region ParentVM
        /// <summary>
        /// Changed only from inside this class, when children are attached or detached.
        /// </summary>
        private ObjectVM _parentVM;
        public ObjectVM ParentVM
        {
            get { return _parentVM; }

            private set
            {
                // Clearing the parent also clears the model's parent link. Setting a non-null
                // parent leaves the model alone here, because AttachChild links the models itself.
                if (_parentVM == value)    // nothing to do
                    return;
                if (value == null)
                    Model.ParentM = null;
                // The undo framework receives the old and new values before the field changes.
                Undo.OnChangingField(this, "_parentVM", _parentVM, value);
                _parentVM = value;
                RaisePropertyChanged("ParentVM");
            }
        }
        #endregion

        #region IsExpanded
        /// <summary>
        /// New objects start expanded in the browser.
        /// </summary>
        private bool _isExpanded = true;
        public bool IsExpanded
        {
            get { return _isExpanded; }

            set
            {
                if (_isExpanded == value)
                    return;
                Undo.OnChangingField(this, "_isExpanded", _isExpanded, value);
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        #endregion

        #region CanHitTest
        /// <summary>
        /// Hit testing, tolerant selection and document selection-set membership are all off by
        /// default; subclasses switch them on by overriding.
        /// </summary>
        public virtual bool CanHitTest
        {
            get { return false; }
        }
        #endregion

        #region UseTolerantSelect
        public virtual bool UseTolerantSelect
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IsDocSelSetFriendly
        /// <summary>
        /// OnPropertyChanged reads this flag to decide whether selecting the object also updates
        /// the document's selection set.
        /// </summary>
        public virtual bool IsDocSelSetFriendly
        {
            get
            {
                return false;
            }
        }
        #endregion

        #region IsHighlighted
        /// <summary>
        /// Highlighting is not recorded for undo, unlike selection.
        /// </summary>
        private bool _isHighlighted = false;
        public virtual bool IsHighlighted
        {
            get
            {
                return _isHighlighted;
            }
            set
            {
                if (_isHighlighted == value)
                    return;

                _isHighlighted = value;
                // The nearest SheetVM ancestor keeps the set of highlighted objects. Without such
                // an ancestor only the flag changes.
                var sheetVM = GetFirstAncestorAs<SheetVM>();
                if (sheetVM != null)
                {
                    if (_isHighlighted)
                        sheetVM.AddToHighlightSet(this);
                    else
                        sheetVM.RemoveFromHighlightSet(this);
                }

                RaisePropertyChanged("IsHighlighted");
            }
        }
        #endregion

        #region IsSelected
        /// <summary>
        /// Selecting an object here only records the change for undo and raises the notification;
        /// the document selection set is updated in OnPropertyChanged.
        /// </summary>
        protected bool _isSelected = false;
        public virtual bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                if (_isSelected == value)
                    return;
                Undo.OnChangingField(this, "_isSelected", _isSelected, value, false, false);

                _isSelected = value;
                RaisePropertyChanged("IsSelected");
            }
        }
        #endregion

        #region LogicalSelection
        /// <summary>
        /// Objects return null unless an override supplies another selection to act on.
        /// </summary>
        public virtual ISelectionObj LogicalSelection
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IsRenamingAllowed
        /// <summary>
        /// False until a subclass enables it. The rename commands, the PropertyGridName setter,
        /// BrowserNameToEdit and Rename all check it.
        /// </summary>
        private bool _isRenamingAllowed;
        public bool IsRenamingAllowed
        {
            get
            {
                return _isRenamingAllowed;
            }
            protected set
            {
                if (_isRenamingAllowed == value)
                    return;

                Undo.OnChangingField(this, "_isRenamingAllowed", _isRenamingAllowed, value);
                _isRenamingAllowed = value;
                RaisePropertyChanged("IsRenamingAllowed");
            }
        }
        #endregion

        #region IsPreview
        /// <summary>
        /// Fixed at construction and passed on to every child that CreateInstance builds.
        /// </summary>
        private readonly bool _isPreview;
        public bool IsPreview
        {
            get { return _isPreview; }
        }
        #endregion

        #endregion

        #region Collections of VM children
        /// <summary>
        /// Undo-aware collection of child view models. Its changes are mirrored into
        /// Model.ChildrenM by EventChildrenCollectionChanged.
        /// </summary>
        private readonly UndoObservableCollection<ObjectVM> _childrenVM = new UndoObservableCollection<ObjectVM>();
        public UndoObservableCollection<ObjectVM> ChildrenVM { get { return _childrenVM; } }

        /// <summary>
        /// Same instance as ChildrenVM, exposed for callers that only enumerate it.
        /// </summary>
        public IEnumerable<ObjectVM> ChildrenVMReadOnly { get { return _childrenVM; } }

        /// <summary>
        /// The base returns a snapshot of the direct children only. Overrides can add objects
        /// reached in other ways, and CollectAllDirectAndIndirectDescendants recurses through
        /// whatever is returned.
        /// </summary>
        public virtual List<ObjectVM> DirectAndIndirectDescendants { get { return ChildrenVM.ToList(); } }

        #endregion

        #region IsAlive
        /// <summary>
        /// Recorded for undo but raises no change notification.
        /// </summary>
        private bool _isAlive = true;
        public bool IsAlive
        {
            get { return _isAlive; }
            set
            {
                if (value == _isAlive)
                    return;
                Undo.OnChangingField(this, "_isAlive", _isAlive, value);
                _isAlive = value;
            }
        }
        #endregion

        #region Event handling
        /// <summary>
        /// Translates each view-model collection change into the same change on the model, using
        /// the models behind the affected items and the same indexes.
        /// </summary>
        private void EventChildrenCollectionChanged(object sender, System.Collections.Specialized.NotifyCollectionChangedEventArgs e)
        {
            // Returns at once while undo or redo is running, so changes replayed by the undo
            // framework reach neither the model nor OnChildrenChanged.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            // A null item list stays null instead of becoming empty. For example, a Move from
            // index 3 to 1 gives one model in both lists, with old index 3 and new index 1.
            List<ObjectM> oldItemsM = e.OldItems == null ? null : e.OldItems.Cast<ObjectVM>().Select(objectVM => objectVM.Model).ToList();
            List<ObjectM> newItemsM = e.NewItems == null ? null : e.NewItems.Cast<ObjectVM>().Select(objectVM => objectVM.Model).ToList();
            Model.UpdateChildrenCollection(e.Action,
                newItemsM,
                e.NewStartingIndex,
                oldItemsM,
                e.OldStartingIndex);

            // Subclasses receive the affected view models, not the models.
            OnChildrenChanged(e.Action, e.OldItems == null ? null : e.OldItems.Cast<ObjectVM>(), e.NewItems == null ? null : e.NewItems.Cast<ObjectVM>());
        }
        #endregion

        #region Icons and default names
        #region Icon
        /// <summary>
        /// Falls back to 16 when there is no icon.
        /// </summary>
        public virtual double IconSize
        {
            get { return Icon == null ? 16 : Icon.Width; }
        }
        public abstract ImageSource Icon { get; }
        #endregion

        #region DefaultNameIDS
        public abstract string DefaultNameIDS { get; }
        #endregion
        #endregion

        #region IsInBadState
        /// <summary>
        /// The setter does no equality check, so every assignment, even of the same value, records
        /// an undo entry and raises a notification; RefreshState assigns on every call.
        /// </summary>
        private bool _isInBadState;
        public virtual bool IsInBadState
        {
            get { return _isInBadState; }
            set
            {
                Undo.OnChangingField(this, "_isInBadState", _isInBadState, value);
                _isInBadState = value;
                RaisePropertyChanged("IsInBadState");
            }
        }
        #endregion

        #region Commands

        #region CloseCommand
        public ICommand CloseCommand { get; private set; }
        #endregion

        #region BrowserItemToViewCommand
        public ICommand BrowserItemToViewCommand { private set; get; }
        #endregion

        #region SwitchToEditingMode
        public ICommand SwitchToEditingMode { get; private set; }
        #endregion

        #region CancelEditingMode
        public ICommand CancelEditingMode { get; private set; }
        #endregion
        #endregion

        #region ToString()
        /// <summary>
        /// Gives the runtime type name, a colon and FullName, so a nested object prints as its type
        /// followed by the ancestor names joined with "-&gt;".
        /// </summary>
        public override string ToString()
        {
            return GetType().Name + ": " + FullName;
        }
        #endregion

        #region Implementation of Interfaces

        #region INamedObj
        /// <summary>
        /// The identity comes from the model, and the user-rights lookups key on it.
        /// </summary>
        public Guid Id
        {
            get { return Model.Id; }
        }

        /// <summary>
        /// A blank model name is shown as the localized text of DefaultNameIDS.
        /// </summary>
        public virtual string Name
        {
            get
            {
                if (HasDefaultName)
                {
                    return LocalizationMgr.GetString(DefaultNameIDS, true);
                }
                return Model.Name;
            }

            set
            {
                // Both comparisons matter. Assigning the displayed default name to an unnamed
                // object does nothing, and so does assigning the model's own name. A name refused
                // by CanHaveNewName is dropped without a message, and no undo batch is opened
                // here; Rename and BrowserNameToEdit wrap the assignment themselves.
                if (Name == value)
                    return;
                if (Model.Name == value)
                    return;
                string errMsg;
                if (!CanHaveNewName(value, out errMsg))
                    return;
                Model.Name = value;

                // Every property derived from the name is re-raised, not only Name.
                RaiseAllNamesProperties();
            }
        }

        public virtual string BrowserName
        {
            get { return Name; }
        }

        /// <summary>
        /// Null, empty and whitespace-only model names all count as the default name.
        /// </summary>
        public bool HasDefaultName
        {
            get { return String.IsNullOrWhiteSpace(Model.Name); }
        }

        /// <summary>
        /// The raw model name, which is blank when the default name is shown.
        /// </summary>
        public virtual string UserName
        {
            get
            {
                return Model.Name;
            }
        }

        /// <summary>
        /// The property-grid entry for the name. Unlike the Name setter, it warns the user when a
        /// name is refused, and it ignores edits while renaming is not allowed.
        /// </summary>
        [LocalizedCategory("IDS_Name")]
        [LocalizedDisplayName("IDS_Name")]
        public virtual string PropertyGridName
        {
            get { return Name; }
            set
            {
                if (!IsRenamingAllowed)
                    return;
                string errMsg;
                if (!CanHaveNewName(value, out errMsg))
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                        errMsg,
                        LocalizationMgr.GetString("IDS_Warning"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }
                Name = value;
            }
        }
        #endregion

        #endregion

        #region User rights
        /// <summary>
        /// Each read evaluates the rights of MainVM.CurrentUser again, walking the parent chain;
        /// nothing is cached.
        /// </summary>
        public bool CanRead
        {
            get
            {
                return GetCanRead(MainVM.CurrentUser);
            }
        }

        public bool CanWrite
        {
            get
            {
                return GetCanWrite(MainVM.CurrentUser);
            }
        }

        public bool CanLink
        {
            get
            {
                return GetCanLink(MainVM.CurrentUser);
            }
        }

        /// <summary>
        /// True for a root, or when the parent is readable.
        /// </summary>
        public virtual bool IsCanReadMutable
        {
            get
            {
                return ParentVM == null || ParentVM.CanRead;
            }
        }

        /// <summary>
        /// Needs a writable parent (or none) and read access to this object.
        /// </summary>
        public virtual bool IsCanWriteMutable
        {
            get
            {
                return (
                    (ParentVM == null || ParentVM.CanWrite) &&
                    CanRead);
            }
        }

        /// <summary>
        /// Needs a linkable parent (or none) and write access to this object.
        /// </summary>
        public virtual bool IsCanLinkMutable
        {
            get
            {
                return (
                    (ParentVM == null || ParentVM.CanLink) &&
                    CanWrite);
            }
        }

        public virtual bool CanChangeMyProperties
        {
            get
            {
                return CanWrite;
            }
        }

        public virtual bool CanBeDeletedByUser
        {
            get { return CanWrite; }
        }
        #endregion

        #region SupportedChildTypes
        /// <summary>
        /// Null or an empty array lets CheckChildForAttach accept children of any type.
        /// </summary>
        public virtual Type[] SupportedChildTypes { get { return null; } }
        #endregion

        #region Children for the Browser
        /// <summary>
        /// Created lazily on first access. It binds to ChildrenVM through this object, so the view
        /// follows later changes to that collection.
        /// </summary>
        private CollectionViewSource _childrenForBrowser;
        public virtual System.ComponentModel.ICollectionView ChildrenForBrowser
        {
            get
            {
                if (_childrenForBrowser == null)
                {
                    _childrenForBrowser = new CollectionViewSource();
                    Binding binding = new Binding("ChildrenVM") { Source = this };
                    BindingOperations.SetBinding(_childrenForBrowser, CollectionViewSource.SourceProperty, binding);
                    // Hides children whose exact runtime type is listed in
                    // Constants.BrowserIgnoredVMTypes, then applies the optional extra filter.
                    _childrenForBrowser.View.Filter = o => !Constants.BrowserIgnoredVMTypes.Contains(o.GetType())
                        && (_childrenForBrowserFilter == null || _childrenForBrowserFilter(o));
                }
                return _childrenForBrowser.View;
            }
        }

        private Func<object, bool> _childrenForBrowserFilter;

        /// <summary>
        /// An extra filter of the children shown in the browser (the PMT structure hides the
        /// children of the objects it places in its folders); null shows them all.
        /// </summary>
        public Func<object, bool> ChildrenForBrowserFilter
        {
            // The view is refreshed only if it already exists; otherwise the new filter takes
            // effect when the view is first created.
            get { return _childrenForBrowserFilter; }
            set
            {
                _childrenForBrowserFilter = value;
                if (_childrenForBrowser != null && _childrenForBrowser.View != null)
                    _childrenForBrowser.View.Refresh();
            }
        }

        /// <summary>
        /// In global network mode the document itself is the root; otherwise its logical tree is.
        /// Null when the object is not under a DocumentVM.
        /// </summary>
        public IBrowserItemVM BrowserRoot
        {
            get
            {
                DocumentVM rootDocumentVM = RootDocument;
                if (rootDocumentVM == null)
                    return null;
                return rootDocumentVM.IsGlobalNetworkMode ? (IBrowserItemVM)rootDocumentVM : rootDocumentVM.LogicalTreeVM;
            }
        }

        public virtual bool IsVisibleInBrowser
        {
            get { return true; }
        }

        /// <summary>
        /// Stored on the model, so it belongs to the model's state. Each assignment re-raises the
        /// property and rebuilds the context menus, whose show and hide entries depend on it.
        /// </summary>
        public virtual bool IsHiddenInBrowserByFilter
        {
            get { return Model.IsHiddenInBrowserByFilter; }
            set { Model.IsHiddenInBrowserByFilter = value; OnHiddenInBrowserByFilterChanged(); }
        }

        public virtual string LibraryIdForBrowser
        {
            get { return null; }
        }
        #endregion

        /// <summary>
        /// The property tree sheets that show properties of this object; they are told when the
        /// object's children or parent change.
        /// </summary>
        public List<SafePLC.MVVM.ViewModel.TreeViewScheme.ITreeViewSheet> LinkedTreeViewSheets { get; } = new List<SafePLC.MVVM.ViewModel.TreeViewScheme.ITreeViewSheet>();

        /// <summary>
        /// The elements whose properties a property tree sheet shows for this object: the object
        /// itself, its children, or everything under its master device.
        /// </summary>
        public virtual IEnumerable<ElementObjectVM> GetPropertyHolders(TreeViewBrowserSelectionStrategy strategy)
        {
            // ThisObjects gives this object only if it is an ElementObjectVM, ThisObjectsChildren
            // gives a snapshot of the direct ElementObjectVM children, and any other strategy goes
            // through the master device.
            switch (strategy)
            {
                case TreeViewBrowserSelectionStrategy.ThisObjects:
                    return this is ElementObjectVM ? new[] { (ElementObjectVM)this } : Enumerable.Empty<ElementObjectVM>();
                case TreeViewBrowserSelectionStrategy.ThisObjectsChildren:
                    return ChildrenVMReadOnly.OfType<ElementObjectVM>().ToList();
                default:
                    // The logical device above this object is looked up; its RootAsMasterDevice is
                    // used when set, else the device itself. The result is that master followed by
                    // all of its ElementObjectVM descendants, and it is empty when no device is
                    // found.
                    var device = Core.Utilities.TreeViewHelpers.TreeViewExtensions.GetParentLogicalDevice(this);
                    var master = device != null ? (device.RootAsMasterDevice ?? device) : null;
                    return master == null
                        ? Enumerable.Empty<ElementObjectVM>()
                        : new ElementObjectVM[] { master }.Concat(master.GetAllDescendantsAs<ElementObjectVM>()).ToList();
            }
        }

        /// <summary>
        /// These six methods forward to the tree-view helpers, which notify the sheets in
        /// LinkedTreeViewSheets. The child and detach hooks call them only when at least one sheet
        /// is linked.
        /// </summary>
        public void OnPropertyOwnerChildAttached(ObjectVM attachedChild)
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyOwnerChildAttached(this, attachedChild);
        }

        public void OnPropertyOwnerChildDetached(ObjectVM detachedChild)
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyOwnerChildDetached(this, detachedChild);
        }

        public void OnPropertyOwnerDetached(ObjectVM oldParent)
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyOwnerDetached(this, oldParent);
        }

        public void OnPropertyOwnerAttachedToParent()
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyOwnerAttachedToParent(this);
        }

        public void OnPropertyOwnerDeleted()
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyOwnerDeleted(this);
        }

        public void OnPropertyParametersUpdated()
        {
            Core.Utilities.TreeViewHelpers.TreeViewExtensions.NotifyTreeViewSheetsPropertyParametersUpdated(this);
        }

        #region ContextMenu

        /// <summary>
        /// Both menus are built again on every read; UpdateContextMenu raises both properties so
        /// that bindings read them again.
        /// </summary>
        public IEnumerable<IContextMenuItemVM> ContextMenuForView
        {
            get
            {
                return GetContextMenu(isForBrowser: false, deleteAllSelected: true).ToArray();                
            }
        }

        public IEnumerable<IContextMenuItemVM> ContextMenuForBrowser
        {
            get
            {
                return GetContextMenu(isForBrowser: true, deleteAllSelected: true).ToArray();
            }
        }
        #endregion

        #region FullName
        /// <summary>
        /// Built recursively from the root down. A null Name is replaced by the type name, so each
        /// level still shows something; for example, a child named Leaf under Root gives
        /// "Root-&gt;Leaf".
        /// </summary>
        public string FullName
        {
            get
            {
                string fullName = "";
                if (ParentVM != null)
                    fullName += ParentVM.FullName + "->";
                fullName += Name ?? GetType().Name;
                return fullName;
            }
        }
        #endregion

        #region RootDocument
        /// <summary>
        /// Null when the topmost object reached by GetRoot is not a DocumentVM.
        /// </summary>
        public DocumentVM RootDocument
        {
            // If there is no root - it is not part of the an document VM.

            get { return GetRoot() as DocumentVM; }
        }
        #endregion

        #region IDraggable members
        public virtual string KeyToDragDataTemplate { get { return null; } }
        /// <summary>
        /// Every read clones the model and builds a fresh preview view model with no parent and no
        /// map, so repeated reads give distinct objects. The preview flag makes the constructor
        /// skip logical element children.
        /// </summary>
        public virtual object PreviewObjectForDragTemplate
        {
            get
            {
                var cloner = new CloneMgr(null, true);
                var modelClone = (ObjectM)cloner.Clone(this.Model);
                var modelCloneVM = CreateInstance(modelClone, null, null, true);
                return modelCloneVM;
            }
        }
        #endregion

        #region Other members

        #region CanBeDeleted
        /// <summary>
        /// DoDelete refuses objects that override this to return false.
        /// </summary>
        public virtual bool CanBeDeleted
        {
            get { return true; }
        }
        #endregion

        #region ObjectToDelete
        /// <summary>
        /// Lets an override name another object to delete in place of this one.
        /// </summary>
        public virtual IDeletableObj ObjectToDelete
        {
            get { return this; }
        }
        #endregion

        #region IsVisualObject
        public virtual bool IsVisualObject
        {
            get { return false; }
        }
        #endregion

        #region IsLogicalObject
        public virtual bool IsLogicalObject
        {
            get { return false; }
        }
        #endregion

        #region IsFolder
        public bool IsFolder
        {
            get { return false; }
        }
        #endregion

        #endregion

        #region IHasHelp members

        public virtual string HelpKeyword
        {
            get { return null; }
        }

        /// <summary>
        /// If this object is (single) selected in Browser (and no more objects are selected) return its help keyword.
        /// </summary>
        public string HelpKeywordOfSelectedItem
        {
            // Looks at the document's selection set, not at this object. A keyword is returned
            // only when exactly one item is selected and it implements IHasHelp.
            get
            {
                var document = RootDocument;
                if (document != null && document.SelectionSet != null && document.SelectionSet.Count == 1)
                {
                    var selObj = document.SelectionSet.First() as IHasHelp;
                    if (selObj != null)
                        return selObj.HelpKeyword;
                }
                return null;
            }
        }
        #endregion

        #region RaiseAllNamesProperties
        /// <summary>
        /// BrowserNameToEdit is included so that an open inline edit box also refreshes.
        /// </summary>
        public virtual void RaiseAllNamesProperties()
        {
            RaisePropertyChanged("Name");
            RaisePropertyChanged("BrowserName");
            RaisePropertyChanged("FullName");
            RaisePropertyChanged("PropertyGridName");
            RaisePropertyChanged("UserName");
            RaisePropertyChanged("BrowserNameToEdit");
        }
        #endregion

        #region CanHaveNewName
        /// <summary>
        /// Accepts any name with an empty message; overrides put the naming rules here.
        /// </summary>
        public virtual bool CanHaveNewName(string newName, out string errorMessage)
        {
            errorMessage = "";
            return true;
        }
        #endregion

        #region RightsChecking
        /// <summary>
        /// A null user means no restriction. Otherwise read needs read on every ancestor as well as
        /// this object's own flag; for example, a parent with read denied makes its child
        /// unreadable even when the child's own flag allows it.
        /// </summary>
        public virtual bool GetCanRead(User user)
        {
            if (user == null)
                return true;
            bool parentRight = ParentVM == null || ParentVM.GetCanRead(user);  // Basic obj.(Document) parent is null
            return parentRight && user.GetCanRead(Id);
        }

        /// <summary>
        /// Write first needs read on this object, then write on the parent, which in turn checks
        /// the parent's read, and finally this object's own write flag.
        /// </summary>
        public virtual bool GetCanWrite(User user)
        {
            if (user == null)
                return true;
            if (!GetCanRead(user))
                return false;
            bool parentRight = ParentVM == null || ParentVM.GetCanWrite(user);  // Basic obj.(Document) parent is null
            return parentRight && user.GetCanWrite(Id);
        }

        /// <summary>
        /// Link needs write, so it needs read, together with link on the parent and this object's
        /// own link flag.
        /// </summary>
        public virtual bool GetCanLink(User user)
        {
            if (user == null)
                return true;
            if (!GetCanWrite(user))
                return false;
            bool parentRight = ParentVM == null || ParentVM.GetCanLink(user);  // Basic obj.(Document) parent is null
            return parentRight && user.GetCanLink(Id);
        }

        /// <summary>
        /// The right is stored in the user, keyed by Id. Notifications are raised only for the
        /// current user. Read also affects write and link, because both depend on it.
        /// </summary>
        public virtual void SetCanRead(User user, bool value)
        {
            user.SetCanRead(Id, value);
            if (user == MainVM.CurrentUser)
            {
                RaisePropertyChanged("CanRead");
                RaisePropertyChanged("CanWrite");
                RaisePropertyChanged("CanLink");
            }
        }

        /// <summary>
        /// Write also changes link, so both are re-raised; OnPropertyChanged then passes them on to
        /// the children.
        /// </summary>
        public virtual void SetCanWrite(User user, bool value)
        {
            user.SetCanWrite(Id, value);
            if (user == MainVM.CurrentUser)
            {
                RaisePropertyChanged("CanWrite");
                RaisePropertyChanged("CanLink");
            }
        }

        public virtual void SetCanLink(User user, bool value)
        {
            user.SetCanLink(Id, value);
            if (user == MainVM.CurrentUser)
                RaisePropertyChanged("CanLink");
        }
        #endregion

        #region MakeSingleSelected
        /// <summary>
        /// Does nothing outside a document. Setting IsSelected then adds the object to the emptied
        /// selection set through OnPropertyChanged, but only if IsDocSelSetFriendly is true.
        /// </summary>
        public void MakeSingleSelected()
        {
            var document = RootDocument;
            if (document != null)
            {
                document.ClearSelSet();
                IsSelected = true;
            }
        }
        #endregion

        #region BrowserExpandTo
        /// <summary>
        /// A depth-first search over the filtered browser children. Each object on the path to the
        /// target is expanded as the search returns, so the whole chain ends up open. Items hidden
        /// by the browser filter are never searched.
        /// </summary>
        public virtual bool BrowserExpandTo(IBrowserItemVM toItem)
        {
            if (toItem == this)
                return true;

            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
            {
                if (child.BrowserExpandTo(toItem))
                {
                    IsExpanded = true;
                    return true;
                }
            }

            return false;
        }
        #endregion

        #region IsAnyDescendantsInBrowserSelected
        /// <summary>
        /// Only children visible in the browser are searched, so selected items under a filtered
        /// child are missed.
        /// </summary>
        public bool IsAnyDescendantsInBrowserSelected()
        {
            if (IsSelected)
                return true;

            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
                if (child.IsAnyDescendantsInBrowserSelected())
                    return true;

            return false;
        }
        #endregion

        #region GetSelectedBrowserDescendants
        /// <summary>
        /// Filled list with all selected browser items. If returnLogicalChildren parameter is false it doesn't return
        /// items that are children in LogicalTree but has a parent Visual element
        /// </summary>
        /// <param name="result">Containter where result will be stored.</param>
        /// <param name="returnLogicalChildren">True if traversal over LogicalTreeVM should continue and include items everywhere.
        /// False if traversal should stop at VisualChildItemVM and VisualConnectorVM.</param>
        public void GetSelectedBrowserDescendants(IList<IBrowserItemVM> result, bool returnLogicalChildren = true)
        {
            // With returnLogicalChildren false, selected LogicalItemVM objects marked
            // IsLogicalChild are left out, but the traversal still continues into their children.
            if (IsSelected)
            {
                if (returnLogicalChildren)
                {
                    result.Add(this);
                }
                else
                {
                    // We want only instances of LogicalDeviceVM from Logical tree. Others are unwanted here
                    if (!(this is LogicalItemVM logicalItemVM && logicalItemVM.IsLogicalChild))
                    {
                        result.Add(this);
                    }
                }
            }

            // Children hidden by the browser filter are skipped together with their whole
            // subtrees.
            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
                child.GetSelectedBrowserDescendants(result, returnLogicalChildren);
        }
        #endregion

        #region IsDescendantOf
        /// <summary>
        /// Strictly a descendant: an object is not a descendant of itself. Only ParentVM links are
        /// followed, not sheet owners as in GetRoot.
        /// </summary>
        public bool IsDescendantOf(ObjectVM item)
        {
            ObjectVM curParentVM0 = this;
            while (curParentVM0.ParentVM != null)
            {
                if (curParentVM0.ParentVM == item)
                    return true;
                curParentVM0 = curParentVM0.ParentVM;
            }
            return false;
        }
        #endregion

        #region GetAllDescendants

        /// <summary>
        /// A pre-order walk. The predicate decides only what is collected; the walk goes into every
        /// subtree, whether or not the child matched.
        /// </summary>
        public void GetAllDescendants(IList<ObjectVM> childrenOut,
                                      Predicate<ObjectVM> match)
        {
            if (ChildrenVM != null)
            {
                foreach (ObjectVM child in ChildrenVM)
                {
                    if (match(child))
                        childrenOut.Add(child);
                    child.GetAllDescendants(childrenOut, match);
                }
            }
        }

        /// <summary>
        /// The type test is "is", so subclasses of T are included.
        /// </summary>
        public IEnumerable<T> GetAllDescendantsAs<T>()
            where T : ObjectVM
        {
            List<ObjectVM> objects = new List<ObjectVM>();
            GetAllDescendants(objects, obj => obj is T);
            return objects.Cast<T>();
        }

        /// <summary>
        /// A lazy depth-first iterator. Descendants of a child that does not match are still
        /// visited. A nested result is tested again at each level above it, so the predicate can
        /// run several times per node and should have no side effects.
        /// </summary>
        public IEnumerable<ObjectVM> GetDescendants(Predicate<ObjectVM> match = null)
        {
            foreach (ObjectVM childVM in ChildrenVM)
            {
                if (match == null || match(childVM))
                    yield return childVM;
                foreach (ObjectVM desc in childVM.GetDescendants(match))
                    if (match == null || match(desc))
                        yield return desc;
            }
        }

        /// <summary>
        /// When match predicate is true for particular child - skip checking deeper.
        /// </summary>
        public IList<ObjectVM> GetAllDescendantsShallow(Predicate<ObjectVM> predicate,
                                                        IList<ObjectVM> list = null)
        {
            // One list is shared down the recursion and returned, so callers may pass their own
            // list to append to.
            if (list == null)
                list = new List<ObjectVM>();
            if (ChildrenVMReadOnly != null)
            {
                foreach (ObjectVM child in ChildrenVMReadOnly)
                {
                    // A match stops the descent: a matched child's subtree is never searched, so
                    // matches nested inside a match are not returned.
                    if (predicate(child))
                        list.Add(child);
                    else
                        child.GetAllDescendantsShallow(predicate, list);
                }
            }
            return list;
        }

        /// <summary>
        /// Pre-order, so a child is returned before anything below it. A null predicate gives the
        /// first direct child, or null when there are no children.
        /// </summary>
        public ObjectVM GetFirstDescendant(Predicate<ObjectVM> predicate = null)
        {
            foreach (ObjectVM child in ChildrenVMReadOnly)
            {
                if (predicate == null || predicate(child))
                    return child;
                ObjectVM gcon = child.GetFirstDescendant(predicate);
                if (gcon != null)
                    return gcon;
            }
            return null;
        }
        #endregion

        #region DoDelete
        /// <summary>
        /// A root is reported as deleted without any change, and a non-deletable object returns
        /// false. Otherwise the order is BeforeDelete, the children from the leaves up, detaching
        /// from the parent, then OnDeleted. The result is true even if a child refused deletion.
        /// </summary>
        public bool DoDelete()
        {
            if (ParentVM == null)
                return true;
            if (!CanBeDeleted)
                return false;

            bool ret = true;
            BeforeDelete();

            // Delete children first
            if (ChildrenVM != null)
            {
                // kopija liste je potrebna - ChildrenVM u sebi menja svoje clanove kroz brisanje
                var childrenAll = ChildrenVM.ToList();
                // Each child's DoDelete removes it from this collection through DetachChild.
                childrenAll.ForEach(obj => obj.DoDelete());
            }

            if (ParentVM != null)
                ParentVM.DetachChild(this);
            OnDeleted();

            return ret;
        }
        #endregion

        #region DetachChild
        /// <summary>
        /// Returns false if the object is not a direct child. The order is: the child's
        /// BeforeDetach, removal from the collection (which the handler mirrors into the model),
        /// this object's OnChildDetached, clearing the child's parent (which also clears the
        /// model's parent), and finally the child's OnDetached with this object as its old parent.
        /// </summary>
        public bool DetachChild(ObjectVM childVM)
        {
            if (!ChildrenVM.Contains(childVM))
                return false;

            childVM.BeforeDetach();
            ChildrenVM.Remove(childVM);
            OnChildDetached(childVM);
            childVM.ParentVM = null;
            childVM.OnDetached(this);
            return true;
        }

        /// <summary>
        /// The same sequence ends in OnDetachedWithoutComment, which does nothing in this class, so
        /// in the base this path does not notify linked tree-view sheets of the child's detachment.
        /// </summary>
        public bool DetachChildWithoutComment(ObjectVM childVM)
        {
            if (!ChildrenVM.Contains(childVM))
                return false;

            childVM.BeforeDetach();
            ChildrenVM.Remove(childVM);
            OnChildDetached(childVM);
            childVM.ParentVM = null;
            childVM.OnDetachedWithoutComment(this);
            return true;
        }
        #endregion

        #region MoveChildBeforeChild
        /// <summary>
        /// The _isModifying flags ignore nested move requests that involve either child while a
        /// move is under way. ObservableCollection.Move removes the item before inserting it, which
        /// shapes the index arithmetic below.
        /// </summary>
        public void MoveChildBeforeChild(ObjectVM movedChild,
                                         ObjectVM targetChild)
        {
            if (movedChild._isModifying)
                return;
            if (targetChild._isModifying)
                return;


            int movedChildIndex = ChildrenVM.IndexOf(movedChild);
            int targetChildIndex = ChildrenVM.IndexOf(targetChild);
            if (movedChildIndex >= 0 &&
                targetChildIndex >= 0 &&
                movedChildIndex != targetChildIndex)
            {
                // Moving up uses the target index as it is. For example, in [A,B,C,D], putting D
                // (3) before B (1) is Move(3,1), which gives [A,D,B,C].
                bool moveUp = targetChildIndex < movedChildIndex;

                if (moveUp)
                {
                    Undo.NewUndoCommand("IDS_Undo_Move_Child_Before_Child");
                    movedChild._isModifying = targetChild._isModifying = true;
                    ChildrenVM.Move(movedChildIndex, targetChildIndex);
                    movedChild._isModifying = targetChild._isModifying = false;
                    // The moved child is reported dirty to the visual update dispatcher so that
                    // its view is redrawn.
                    VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
                }
                else
                {
                    // Moving down uses the target index minus one, because removing the moved
                    // child shifts the target left. For example, A (0) before C (2) is Move(0,1),
                    // which gives [B,A,C,D]. A child already directly before the target causes no
                    // move and no undo entry.
                    if (movedChildIndex != targetChildIndex - 1)
                    {
                        Undo.NewUndoCommand("IDS_Undo_Move_Child_Before_Child");
                        movedChild._isModifying = targetChild._isModifying = true;
                        ChildrenVM.Move(movedChildIndex, targetChildIndex - 1);
                        movedChild._isModifying = targetChild._isModifying = false;
                        VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
                    }
                }
            }
        }
        #endregion

        #region MoveChildAfterChild
        public void MoveChildAfterChild(ObjectVM movedChild,
                                        ObjectVM targetChild)
        {
            if (movedChild._isModifying)
                return;
            if (targetChild._isModifying)
                return;

            int movedChildIndex = ChildrenVM.IndexOf(movedChild);
            int targetChildIndex = ChildrenVM.IndexOf(targetChild);
            if (movedChildIndex >= 0 &&
                targetChildIndex >= 0 &&
                movedChildIndex != targetChildIndex)
            {
                // Moving up inserts after the target. For example, in [A,B,C,D], putting D (3)
                // after A (0) is Move(3,1), which gives [A,D,B,C]; a child already directly after
                // the target is left as it is.
                bool moveUp = targetChildIndex < movedChildIndex;

                if (moveUp)
                {
                    if (movedChildIndex != targetChildIndex + 1)
                    {
                        Undo.NewUndoCommand("IDS_Undo_Move_Child_After_Child");
                        movedChild._isModifying = targetChild._isModifying = true;
                        ChildrenVM.Move(movedChildIndex, targetChildIndex + 1);
                        movedChild._isModifying = targetChild._isModifying = false;
                        VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
                    }
                }
                else
                {
                    // Moving down uses the target index itself. For example, A (0) after C (2) is
                    // Move(0,2), which gives [B,C,A,D].
                    Undo.NewUndoCommand("IDS_Undo_Move_Child_After_Child");
                    movedChild._isModifying = targetChild._isModifying = true;
                    ChildrenVM.Move(movedChildIndex, targetChildIndex);
                    movedChild._isModifying = targetChild._isModifying = false;
                    VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
                }
            }
        }
        #endregion

        #region CanMoveUp
        /// <summary>
        /// False for a root, for the first child, and for an object that its parent does not list
        /// (index -1).
        /// </summary>
        public bool CanMoveUp()
        {
            if (ParentVM == null)
                return false;
            return ParentVM.GetIndexOfChild(this) > 0;
        }
        #endregion

        #region CanMoveDown
        public bool CanMoveDown()
        {
            if (ParentVM == null)
                return false;
            int childIndex = ParentVM.GetIndexOfChild(this);
            // The index must exist and be below the last position; for three children, only
            // indexes 0 and 1 can move down.
            return childIndex >= 0 && childIndex < ParentVM.ChildrenVMReadOnly.Count() - 1;
        }
        #endregion

        #region MoveChildUp
        /// <summary>
        /// Does nothing for the first child or one not found. Each move opens its own undo command,
        /// but unlike the before and after moves it sends no dirty event.
        /// </summary>
        public void MoveChildUp(ObjectVM child)
        {
            int childIndex = ChildrenVM.IndexOf(child);
            if (childIndex > 0)
            {
                Undo.NewUndoCommand("IDS_Undo_Move_Child_Up");
                ChildrenVM.Move(childIndex, childIndex - 1);
            }
        }
        #endregion

        #region MoveChildDown
        public void MoveChildDown(ObjectVM child)
        {
            int childIndex = ChildrenVM.IndexOf(child);
            // The bound is checked against Count so that the last child stays in place.
            if (childIndex >= 0 && childIndex + 1 < ChildrenVM.Count)
            {
                Undo.NewUndoCommand("IDS_Undo_Move_Child_Down");
                ChildrenVM.Move(childIndex, childIndex + 1);
            }
        }
        #endregion

        #region GetIndexOfChild
        public int GetIndexOfChild(ObjectVM child)
        {
            return ChildrenVM.IndexOf(child);
        }
        #endregion

        #region OnChildRequestClose
        /// <summary>
        /// Called by a child's CloseCommand; the base ignores the request.
        /// </summary>
        public virtual void OnChildRequestClose(ObjectVM child)
        {

        }
        #endregion

        #region GetRoot
        /// <summary>
        /// Climbs ParentVM links. When it reaches a SheetVM without a parent but with an Owner, it
        /// jumps to the owner's parent, so a sheet owned by another object still reaches that
        /// object's document.
        /// </summary>
        public ObjectVM GetRoot()
        {
            ObjectVM curVM = this;
            while (curVM.ParentVM != null ||
                  (curVM is SheetVM && ((SheetVM)curVM).Owner != null))
                curVM = curVM.ParentVM ?? ((SheetVM)curVM).Owner.ParentVM;

            return curVM;
        }
        #endregion

        #region BringToView
        /// <summary>
        /// Target of BrowserItemToViewCommand; the base does nothing.
        /// </summary>
        public virtual void BringToView()
        {
        }
        #endregion

        #region SelectAllChildren
        /// <summary>
        /// Selects the direct children only. Each assignment goes through the IsSelected setter, so
        /// it is recorded for undo and may update the selection set.
        /// </summary>
        public void SelectAllChildren()
        {
            foreach (ObjectVM child in ChildrenVM)
                child.IsSelected = true;
        }
        #endregion

        #region GetFirstAncestorAs

        /// <summary>
        /// Traverse upwards to parent - finding first type assignable from T
        /// </summary>
        public T GetFirstAncestorAs<T>(bool orThis = false, Predicate<T> match = null)
            where T : ObjectVM
        {
            // With orThis the object checks itself first. An ancestor of type T that the predicate
            // rejects is passed over and the search goes on upward. The nearest match wins; the
            // result is null if none is found.
            Type tType = typeof(T);
            if (orThis)
                if ((GetType() == tType) || tType.IsAssignableFrom(GetType()))
                    if (match == null || match((T)this))
                        return (T)this;
            for (ObjectVM parent = ParentVM; parent != null; parent = parent.ParentVM)
            {
                if ((parent.GetType() == tType) || tType.IsInstanceOfType(parent))
                    if (match == null || match((T)parent))
                        return (T)parent;
            }
            return default(T);
        }
        #endregion

        #region GetLastAncestorAs
        /// <summary>
        /// Traverse upwards to parent - finding last type assignable from T
        /// </summary>
        /// <param name="orThis">If this is of type T - must it be first that was found.</param>
        public T GetLastAncestorAs<T>(bool orThis = false)
            where T : ObjectVM
        {
            // Starts at the nearest T (or this object) and climbs while the parent is also a T,
            // returning the top of that unbroken run. For example, in the chain Leaf, G1(T),
            // G2(T), H, G3(T), the result is G2, not G3, because H breaks the run.
            Type tType = typeof(T);
            for (ObjectVM parent = GetFirstAncestorAs<T>(orThis); parent != null; parent = parent.ParentVM)
            {
                if ((parent.ParentVM == null) ||
                    (!((parent.ParentVM.GetType() == tType) || tType.IsAssignableFrom(parent.ParentVM.GetType()))))
                    return parent as T;
            }
            return null;
        }
        #endregion

        #region ResolveViewModelReferences
        /// <summary>
        /// The base only passes the map down the tree; overrides can use it to look up the view
        /// models of related models.
        /// </summary>
        public virtual void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
        {
            foreach (ObjectVM child in ChildrenVM)
                child.ResolveViewModelReferences(modelToViewModelMap);
        }
        #endregion

        #region RefreshState

        /// <summary>
        /// Recursively applies IsInBadState property of all of this element's children to this element's IsInBadState property.
        /// </summary>
        public virtual void RefreshState(bool iterateOverChildren = true)
        {
            // Only direct ElementObjectVM children are checked. It does not refresh those children
            // first, so their flags must already be current. With iterateOverChildren false the
            // flag is simply cleared.
            if (iterateOverChildren)
            {
                if (ChildrenVM.Any(t => t is Base.ElementObjectVM && (t as Base.ElementObjectVM).IsInBadState))
                {
                    IsInBadState = true;
                    return;
                }
            }

            IsInBadState = false;
        }

        #endregion

        #region OnLoaded
        /// <summary>
        /// The base forwards to the children, so the call reaches the whole subtree as long as
        /// overrides call it.
        /// </summary>
        public virtual void OnLoaded()
        {
            foreach (ObjectVM child in ChildrenVM)
                child.OnLoaded();
        }
        #endregion

        #region OnCapturedByNewDevice
        public virtual void OnCapturedByNewDevice()
        {
            foreach (ObjectVM child in ChildrenVM)
                child.OnCapturedByNewDevice();
        }
        #endregion

        #region OnLanguageChanged
        /// <summary>
        /// Children are updated first, then this object's name properties are re-raised, because
        /// default names are localized text.
        /// </summary>
        public virtual void OnLanguageChanged()
        {
            foreach (ObjectVM child in ChildrenVM)
                child.OnLanguageChanged();
            RaiseAllNamesProperties();
        }
        #endregion

        #region GetDescendantByModel
        /// <summary>
        /// Checks all direct children before descending into any of them, then searches
        /// depth-first. The object itself is never compared, and the result is null if nothing
        /// matches.
        /// </summary>
        public virtual ObjectVM GetDescendantByModel(ObjectM model)
        {
            foreach (ObjectVM child in ChildrenVM)
            {
                if (child.Model == model)
                    return child;
            }
            foreach (ObjectVM child in ChildrenVM)
            {
                ObjectVM childVM = child.GetDescendantByModel(model);
                if (childVM != null)
                    return childVM;
            }
            return null;
        }
        #endregion

        #region ExpandBrowserToMe
        public void ExpandBrowserToMe()
        {
            BrowserRoot.BrowserExpandTo(this);
        }
        #endregion

        #region OnCurrentUserChanged
        /// <summary>
        /// The menus are rebuilt because the permissions entry depends on whether an administrator
        /// is logged in.
        /// </summary>
        public virtual void OnCurrentUserChanged(User newUser)
        {
            foreach (ObjectVM child in ChildrenVMReadOnly)
                child.OnCurrentUserChanged(newUser);
            UpdateContextMenu();
        }
        #endregion

        #region CanDropToFunctionalSheet
        public virtual bool CanDropToFunctionalSheet(object sheetOwner)
        {
            return false;
        }
        #endregion

        #region IsItemMyVisualChild
        public virtual bool IsItemMyVisualChild(IBrowserItemVM item)
        {
            return false;
        }
        #endregion

        #region OnHiddenInBrowserByFilterChanged
        public virtual void OnHiddenInBrowserByFilterChanged()
        {
            RaisePropertyChanged("IsHiddenInBrowserByFilter");
            UpdateContextMenu();
        }
        #endregion

        #region CollectAllDirectAndIndirectDescendants
        /// <summary>
        /// Recurses through DirectAndIndirectDescendants. The Contains check keeps an object from
        /// being added twice when overrides reach it by several paths. An object already present is
        /// still recursed into, and the Contains test is linear, so large trees cost quadratic
        /// time.
        /// </summary>
        public List<ObjectVM> CollectAllDirectAndIndirectDescendants(List<ObjectVM> result = null)
        {
            result = result ?? new List<ObjectVM>();

            foreach (var child in DirectAndIndirectDescendants)
            {
                if (!result.Contains(child))
                    result.Add(child);

                child.CollectAllDirectAndIndirectDescendants(result);
            }

            return result;
        }
        #endregion

        #region Migrate
        /// <summary>
        /// Preflight for AfterMigrate.
        /// </summary>
        public void Migrate()
        {
            // If BeforeMigrate returns false the migration is skipped silently. If DoMigrate
            // returns false an error is shown and AfterMigrate is not run.
            if (!BeforeMigrate())
                return;

            if (!DoMigrate())
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowError("Migration failed!");
                return;
            }

            AfterMigrate();
        }
        #endregion

        #region GetObjectPath
        /// <summary>
        /// Builds a path from the root, such as "this.Children[0].Children[2]" for the third child
        /// of the root's first child. A root gives "this", and ".ERROR" marks an object that its
        /// parent does not list.
        /// </summary>
        public virtual string GetObjectPath()
        {
            if (ParentVM == null)
                return "this";
            string str = ParentVM.GetObjectPath();
            if (ParentVM.ChildrenVM.Contains(this))
                str += ".Children[" + ParentVM.ChildrenVM.IndexOf(this) + "]";
            else
                str += ".ERROR";
            return str;
        }
        #endregion

        #region getObjectForObjectPath
        /// <summary>
        /// The reverse of GetObjectPath, read relative to this object, so it is meant to be called
        /// on the root the path came from. Malformed text, a non-numeric or out-of-range index, or
        /// an ".ERROR" segment all give null.
        /// </summary>
        public ObjectVM getObjectForObjectPath(string objectPath)
        {
            if (string.IsNullOrEmpty(objectPath))
                return null;
            if (objectPath == "this")
                return this;
            else if (objectPath.StartsWith("this."))
                return getObjectForObjectPath(objectPath.Substring("this.".Length));
            string childrenStartStr = "Children[";
            if (objectPath.StartsWith(childrenStartStr))
            {
                // The search for "]" starts after "Children[", which is 9 characters. In
                // "Children[0].Children[2]" it finds index 10, so the number parsed is "0".
                int idx = objectPath.IndexOf(']', childrenStartStr.Length);
                if (idx == -1)
                    return null;

                // parse number
                string childIndexStr = objectPath.Substring(childrenStartStr.Length, (idx - childrenStartStr.Length));
                int childIndex = 0;
                if (!Int32.TryParse(childIndexStr, out childIndex))
                    return null;

                // go to child
                if (childIndex >= 0 && childIndex < ChildrenVM.Count)
                {
                    ObjectVM childObj = ChildrenVM[childIndex];
                    // The offset idx + 2 skips both the "]" and the "." that follows it; in the
                    // example above the rest of the path is "Children[2]", which is resolved from
                    // child 0.
                    if (objectPath.Length > idx + 2)
                        return childObj.getObjectForObjectPath(objectPath.Substring(idx + 2));
                    return childObj;
                }

            }
            return null;
        }

        #endregion

        #region UpdateContextMenu
        /// <summary>
        /// Raising the two menu properties makes bindings call GetContextMenu again.
        /// </summary>
        public void UpdateContextMenu()
        {
            RaisePropertyChanged("ContextMenuForBrowser");
            RaisePropertyChanged("ContextMenuForView");
        }
        #endregion

        #region CanAttachChild

        /// <summary>
        /// Keep in sync with CheckChildForAttach().
        /// </summary>
        /// <param name="childVM">Child to check for.</param>
        /// <returns>The value false if childVM can't be attached, true otherwise.</returns>
        public bool CanAttachChild(ObjectVM childVM)
        {
            return CheckChildForAttach(childVM) == null;
        }
        #endregion

        #region CheckChildForAttach
        /// <summary>
        /// Keep in sync with CanAttachChild().
        /// </summary>
        /// <param name="childVM">Child to check for.</param>
        /// <returns>The reason why childVM can't be attached. Null if it can be attached.</returns>
        public virtual string CheckChildForAttach(ObjectVM childVM)
        {
            // The write check is skipped while a document is opening, and for lockable objects
            // whose model is being created from a stored object. Title items and visual connectors
            // are exempt from it.
            if (!DocumentVM.IsOpening && !(this is ILockableObjectVM && Model.IsCreatingFromStoredObject))
            {
                if (!CanWrite && !(childVM is VisualTitleItemVM) && !(childVM is VisualConnectorVM))
                {
                    return LocalizationMgr.GetStringFormat("IDS_Error_Impossible_Attach_Child_Due_To_ReadOnly", Name);
                }
            }

            // An object already in ChildrenVM is refused with a message that names both objects.
            if (ChildrenVM.Contains(childVM))
                return LocalizationMgr.GetStringFormat("IDS_Error_Object_Already_Contains_Child", Name, childVM.Name);

            // The type test uses IsInstanceOfType, so subclasses of a listed type are accepted.
            if (SupportedChildTypes != null && SupportedChildTypes.Any() && !SupportedChildTypes.Any(type => type.IsInstanceOfType(childVM)))
            {
                StringBuilder allTypes = new StringBuilder();
                foreach (Type t in SupportedChildTypes)
                    allTypes.Append(t.ToString() + ", ");
                // Removes the trailing ", " left after the last type name.
                allTypes.Remove(allTypes.Length - 2, 2);
                return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_Types_Of_Children", Name,
                                                         allTypes.ToString());
            }

            return null;
        }
        #endregion

        #region AttachChild
        /// <summary>
        ///  If the child was not already attached to the model, index can be used to specify the order
        /// </summary>
        public bool AttachChild(ObjectVM childVM,
                                bool showErrorMsg = false,
                                int? index = null,
                                bool replaceMode = false)
        {
            // Validation is skipped while a document is opening and in replace mode; in those
            // cases the child is always attached.
            if (!DocumentVM.IsOpening && !replaceMode)
            {
                string msg = CheckChildForAttach(childVM);
                if (msg != null)
                {
                    if (showErrorMsg)
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                            msg,
                            "IDS_Error_Adding_item",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                    return false;
                }
            }

            // The model may already contain the child, for example when the constructor builds
            // view models for existing model children, so it is attached only if missing.
            if (!Model.ChildrenM.Contains(childVM.Model))
            {
                Model.AttachChild(childVM.Model, index);
            }

            childVM.ParentVM = this;
            // With an index the child is inserted at that position; without one it is appended
            // unless already present.
            if (index != null)
            {
                ChildrenVM.Insert((int)index, childVM);
            }
            else
            {
                if (!ChildrenVM.Contains(childVM))
                    ChildrenVM.Add(childVM);
            }

            // The parent's hook runs before the child's. The child's OnAttachedToParent clears the
            // model's IsCreatingFromStoredObject flag.
            OnChildAttached(childVM);
            childVM.OnAttachedToParent();

            #region PSC: Provera broja rezervisanih kompaktnih uredjaja

            // These checks run after the child is attached, so the document tree they inspect
            // includes the new child. A refused child is detached again, except while a document
            // is opened: its stored tree is kept as it is.
            if (RootDocument != null)
            {
                // Only master devices are counted.

                var result = RootDocument.CollectAllDirectAndIndirectDescendants();
                // Gathers every master LogicalDeviceVM in the document, including the one that may
                // have just been attached.
                var masterDevices = result.OfType<LogicalDeviceVM>().Where(o => o.IsMaster);

                // The check applies only when there are exactly four masters and replace mode is
                // off. It counts how many masters have one of six listed DefaultNameIDS values,
                // and only a count of four refuses the attach; for example, four masters with
                // three of them listed pass.
                if (masterDevices.Count() == 4 && !replaceMode)
                {
                    int numberOfCompactDev = 0;
                    for (int i = 0; i < masterDevices.Count(); i++)
                    {
                        if (masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-FB1" ||
                            masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-SDM1-FB1" ||
                            masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-SDM2-FB1" ||
                            masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-FB2" ||
                            masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-SDM1-FB2" ||
                            masterDevices.ElementAt(i).DefaultNameIDS == "PSC1-C-10-SDM2-FB2")
                            numberOfCompactDev += 1;
                    }

                    if (numberOfCompactDev == 4)
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                            LocalizationMgr.GetString("IDS_SMMC_CompactDevice_Check"),
                            "IDS_Error_Adding_item",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                        // While a document is opening the child stays attached, but false is still
                        // returned.
                        if (!DocumentVM.IsOpening)
                            DetachChild(childVM);
                        return false;
                    }
                }
            }

            #endregion

            #region PSC: Provera redosleda na osama
            // Runs only when the child's exact type is LogicalDeviceVM, not a subclass. The whole
            // document is inspected, so attaching any such device can be refused because of how
            // the existing slaves are ordered.
            if (childVM.GetType() == typeof(LogicalDeviceVM) && RootDocument != null)
            {
                var result = RootDocument.CollectAllDirectAndIndirectDescendants();
                var slaveDevices = result.OfType<LogicalDeviceVM>().Where(o => o.IsSlave);
                // Slaves that have the IDP_LogDevAddr property are sorted by that value in
                // ascending order. The unboxing cast requires the stored value to be an int.
                IOrderedEnumerable<LogicalDeviceVM> refDef = slaveDevices.Where(o => o.HasDynamicProperty("IDP_LogDevAddr")).OrderBy(o => (int)o["IDP_LogDevAddr"]);
                // With more than six such slaves, the seventh (index 6) is tested. For example,
                // with addresses 1 to 8 it is the slave with address 7. A match on one of the
                // eight listed names refuses the attach.
                if (refDef.Count() > 6 && !replaceMode)
                {
                    if (refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-21-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-22-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-23-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-24-SDM2-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-121-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-122-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-123-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-124-SDM2-2")
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_Axis_On_Wrong_Position"), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Warning);
                        if (!DocumentVM.IsOpening)
                            DetachChild(childVM);
                        return false;
                    }
                }
            }
            #endregion

            return true;
        }
        #endregion

        #region AttachChildWithPositionCheck
        /// <summary>
        /// Key difference from "AttachChild" is that here we look if child we want to remove is on the same position as the item
        /// that will replace him in the list of children, and if it is then do not block his replacement. THIS IS A SPECIAL METHOD ONLY FOR ADDING PREASSEMBLED AXES TO IRC STATIONS
        /// </summary>
        /// 
        public bool AttachChildWithPositionCheck(ObjectVM childVM, 
                                ObjectVM oldChildVM,
                                bool showErrorMsg = false, 
                                int? index = null, 
                                bool replaceMode = false)
        {
            // Validation matches AttachChild, but the compact-device count check is not made in
            // this method.
            if (!DocumentVM.IsOpening && !replaceMode)
            {
                string msg = CheckChildForAttach(childVM);
                if (msg != null)
                {
                    if (showErrorMsg)
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                            msg,
                            "IDS_Error_Adding_item",
                            MessageBoxButton.OK,
                            MessageBoxImage.Warning);
                    }
                    return false;
                }
            }

            if (!Model.ChildrenM.Contains(childVM.Model))
            {
                Model.AttachChild(childVM.Model, index);
            }

            childVM.ParentVM = this;
            if (index != null)
            {
                ChildrenVM.Insert((int)index, childVM);
            }
            else
            {
                if (!ChildrenVM.Contains(childVM))
                    ChildrenVM.Add(childVM);
            }

            OnChildAttached(childVM);
            childVM.OnAttachedToParent();

            #region PSC: Provera redosleda na osama
            // The same check of the seventh slave by address. Unlike AttachChild, a refusal here
            // leaves the child attached and only returns false.
            if (childVM.GetType() == typeof(LogicalDeviceVM) && RootDocument != null)
            {
                var result = RootDocument.CollectAllDirectAndIndirectDescendants();
                var slaveDevices = result.OfType<LogicalDeviceVM>().Where(o => o.IsSlave);
                IOrderedEnumerable<LogicalDeviceVM> refDef = slaveDevices.Where(o => o.HasDynamicProperty("IDP_LogDevAddr")).OrderBy(o => (int)o["IDP_LogDevAddr"]);
                if (refDef.Count() > 6 && !replaceMode)
                {
                    if (refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-21-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-22-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-23-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-24-SDM2-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-121-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-122-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-123-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-124-SDM2-2")
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_Axis_On_Wrong_Position"), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Warning);
                        return false;
                    }
                }
                else if (refDef.Count() > 6 && replaceMode != false)
                {
                    if (refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-21-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-22-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-23-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSC1-E-24-SDM2-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-121-SDM1" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-122-SDM1-2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-123-SDM2" ||
                        refDef.ElementAt(6).DefaultNameIDS == "PSCBR-E-124-SDM2-2")
                    {
                        int numberOfMembers = 0;
                        for (int i = 0; i < refDef.Count(); i++)
                        {
                            if (refDef.ElementAt(i).DefaultNameIDS == "PSC1-E-21-SDM1" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSC1-E-22-SDM1-2" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSC1-E-23-SDM2" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSC1-E-24-SDM2-2" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSCBR-E-121-SDM1" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSCBR-E-122-SDM1-2" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSCBR-E-123-SDM2" ||
                                refDef.ElementAt(i).DefaultNameIDS == "PSCBR-E-124-SDM2-2")
                                numberOfMembers++;
                        }
                        if(numberOfMembers != (refDef.Count()))
                        {
                            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Warning_Axis_On_Wrong_Position"), "IDS_Moduladdress_Changing", MessageBoxButton.OK, MessageBoxImage.Warning);
                            return false;
                        }
                    }
                } 
            }
            #endregion

            return true;
        }

        #endregion

        #region AttachChildWithoutResourcesCheck
        /// <summary>
        /// Key difference from "AttachChild" is that here we don't check the analog modules sizes AT ALL THIS IMPLEMENTATION WILL ALWAYS RETURN TRUE - IS ONLY USED WHEN REPLACING MODULES IN SDM
        /// </summary>
        public bool AttachChildWithoutResourcesCheck(ObjectVM childVM,
                                bool showErrorMsg = false,
                                int? index = null,
                                bool replaceMode = false)
        {

            // No CheckChildForAttach and no document-wide device checks. Otherwise the steps match
            // AttachChild: the model is linked if needed, the parent is set, the child is inserted
            // or appended, and the hooks run.
            if (!Model.ChildrenM.Contains(childVM.Model))
            {
                Model.AttachChild(childVM.Model, index);
            }

            childVM.ParentVM = this;
            if (index != null)
            {
                ChildrenVM.Insert((int)index, childVM);
            }
            else
            {
                if (!ChildrenVM.Contains(childVM))
                    ChildrenVM.Add(childVM);
            }

            OnChildAttached(childVM);
            childVM.OnAttachedToParent();

            return true;
        }
        #endregion

        #region OnChildAttached
        /// <summary>
        /// Linked tree-view sheets are told only when there is at least one, which saves the helper
        /// call otherwise.
        /// </summary>
        protected virtual void OnChildAttached(ObjectVM attachedChild)
        {
            if (LinkedTreeViewSheets.Count > 0)
                OnPropertyOwnerChildAttached(attachedChild);
        }
        #endregion

        #region OnChildDetached
        protected virtual void OnChildDetached(ObjectVM detachedChild)
        {
            if (LinkedTreeViewSheets.Count > 0)
                OnPropertyOwnerChildDetached(detachedChild);
        }
        #endregion

        #region BeforeDetach
        /// <summary>
        /// Runs on the child before it leaves its parent's collection, while ParentVM is still set.
        /// </summary>
        protected virtual void BeforeDetach()
        {
        }
        #endregion

        #region OnDetached
        /// <summary>
        /// Runs after the parent link is cleared, so the old parent arrives as a parameter.
        /// </summary>
        protected virtual void OnDetached(ObjectVM oldParent)
        {
            if (LinkedTreeViewSheets.Count > 0)
                OnPropertyOwnerDetached(oldParent);
        }
        #endregion

        #region OnDetachedWithoutComment
        protected virtual void OnDetachedWithoutComment(ObjectVM oldParent)
        {
        }
        #endregion

        #region OnAttachedToParent
        /// <summary>
        /// Clearing this flag ends the exemption that CheckChildForAttach grants to lockable
        /// objects being restored from a stored object.
        /// </summary>
        protected virtual void OnAttachedToParent()
        {
            Model.IsCreatingFromStoredObject = false;
        }
        #endregion

        #region BeforeDelete

        /// <summary>
        /// The flag stays true during the whole of DoDelete, so hooks run for children and
        /// detaching can test IsDeletingMe.
        /// </summary>
        protected virtual void BeforeDelete()
        {
            _isDeletingMe = true;
        }
        #endregion

        #region OnDeleted

        protected virtual void OnDeleted()
        {
            _isDeletingMe = false;
        }
        #endregion

        #region OnPropertyChanged
        protected override void OnPropertyChanged(string propertyName)
        {
            base.OnPropertyChanged(propertyName);

            // VisualUpdateDispatcher can do Undo operation for us (by register our custom Undo actions).
            // Don't need to do them manually (certainly - when prop doesn't need to be backed
            // up by CollectPropertyValues) - and at the same time would cause unwanted operation
            // repetition.
            if (UndoRoot.Current.IsUndoingOrRedoing)
                return;

            // Only selection and rights changes need more work here.
            switch (propertyName)
            {
                case "IsSelected":
                    // Only objects that opt in through IsDocSelSetFriendly update the document's
                    // selection set and property grid. The browser is expanded to the object even
                    // when it is being deselected.
                    if (IsDocSelSetFriendly)
                    {
                        var document = RootDocument;
                        if (document != null)
                        {
                            ExpandBrowserToMe();
                            if (IsSelected)
                                document.AddToSelSet(this);
                            else
                                document.RemoveFromSelSet(this);
                            document.UpdatePropertyGrid();
                        }
                    }
                    break;

                // A rights change re-raises every property derived from it. It also raises the
                // same property on each direct child, and the child's own override does the same,
                // so the change reaches the whole subtree.
                case "CanRead":
                case "CanWrite":
                case "CanLink":
                    RaisePropertyChanged("IsCanReadMutable");
                    RaisePropertyChanged("IsCanWriteMutable");
                    RaisePropertyChanged("IsCanLinkMutable");
                    RaisePropertyChanged("CanChangeMyProperties");
                    RaisePropertyChanged("CanBeDeletedByUser");
                    // Losing read access deselects the object; that change comes back through the
                    // IsSelected case and removes the object from the selection set.
                    if (propertyName == "CanRead" && IsSelected)
                        IsSelected = false;
                    foreach (ObjectVM child in ChildrenVMReadOnly)
                        child.RaisePropertyChanged(propertyName);
                    break;
            }
        }
        #endregion

        #region GetContextMenu
        /// <summary>
        /// Built lazily in a fixed order: delete, rename, permissions (only for administrators),
        /// show or hide this item, hide all of this type, show all of this type, and global search.
        /// Both callers in this class pass deleteAllSelected as true.
        /// </summary>
        protected virtual IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
        {
            if (deleteAllSelected)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), Commands.DeleteSelectedObjectsCommand, SafePLC.Core.Branding.Icon_Delete_16);
            else
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), Commands.DeleteObjectCommand, SafePLC.Core.Branding.Icon_Delete_16) { CommandParameter = this };

            // In the browser, rename switches to inline editing; elsewhere it opens the dialog
            // through Rename. Both can execute only while renaming is allowed.
            if (isForBrowser)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Rename"), new RelayCommand(StartEditingNameInBrowser, CanStartEditingNameInBrowser));
            else
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Rename"), new RelayCommand(RenameThis, CanRenameThis));

            if (SafePlcApi.Current.MainVM.IsAdminLoggedIn)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Change_Permissions_For_Selection"), Commands.ShowSmallUserRightsDialogCommand, SafePLC.Core.Branding.Icon_User_Lock_16);

            if (IsHiddenInBrowserByFilter)
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_Item_In_Browser"), Commands.ShowItemInBrowserCommand) { CommandParameter = this };
            else
                yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Hide_Item_In_Browser"), Commands.HideItemInBrowserCommand) { CommandParameter = this };

            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Hide_All_Of_This_Type_In_Browser"), Commands.HideAllItemsOfTypeInBrowserCommand) { CommandParameter = this };
            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_All_Of_This_Type_In_Browser"), Commands.ShowAllItemsOfTypeInBrowserCommand) { CommandParameter = this };

            yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Global_Search"), Commands.GlobalSearchCommand) { CommandParameter = this };
        }

        private void StartEditingNameInBrowser()
        {
            IsEditingName = true;
        }

        private bool CanStartEditingNameInBrowser()
        {
            return IsRenamingAllowed;
        }

        private void RenameThis()
        {
            Rename(this);
        }

        private bool CanRenameThis()
        {
            return IsRenamingAllowed;
        }
        #endregion

        #region OnChildrenChanged
        /// <summary>
        /// The parameterless hook runs on every change; a Move also calls OnChildrenMoved with the
        /// moved items.
        /// </summary>
        protected virtual void OnChildrenChanged(System.Collections.Specialized.NotifyCollectionChangedAction action,
                                                 IEnumerable<ObjectVM> oldItems,
                                                 IEnumerable<ObjectVM> newItems)
        {
            OnChildrenChanged();    // to be able to react on generic action - like at Model assignment
            if (action == System.Collections.Specialized.NotifyCollectionChangedAction.Move)
                OnChildrenMoved(newItems);
        }

        protected virtual void OnChildrenChanged()
        {
        }

        protected virtual void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
        {
        }
        #endregion

        #region RaisePropertyChangingPublic
        /// <summary>
        /// Suppressed while a document is opening. newValue is passed by ref straight to the base
        /// RaisePropertyChanging.
        /// </summary>
        public void RaisePropertyChangingPublic(string key,
                                                object originalValue,
                                                ref object newValue)
        {
            if (DocumentVM.IsOpening)
                return;

            RaisePropertyChanging(key, originalValue, ref newValue);
        }
        #endregion

        #region Rename

        /// <summary>
        /// All kinds of REAL RENAMEs come trough here (except the ones from Browser)
        /// </summary>
        protected virtual void Rename(ObjectVM objToRename)
        {
            if (!objToRename.IsRenamingAllowed)
                return;
            if (objToRename != null)
            {
                // The prompt starts from this object's PropertyGridName; the only caller in this
                // class passes the object itself.
                string namePreChange = PropertyGridName;
                string newName = namePreChange;
                // The prompt repeats until the user cancels (null), leaves the name unchanged, or
                // enters an accepted name. A refused name shows a warning and is offered again for
                // editing.
                while (true)
                {
                    newName = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Rename", "IDS_New_Name", newName);

                    if (newName == null || (newName == namePreChange))
                        break;
                    string errMsg;
                    if (objToRename.CanHaveNewName(newName, out errMsg))
                    {
                        // The name change is wrapped in its own undo batch; the terminal
                        // re-sorting below runs after the batch has closed.
                        Undo.BeginCommandBatch(LocalizationMgr.GetString("IDS_Undo_Rename_Object"));

                        objToRename.Name = newName;

                        Undo.EndCommandBatch(null);

                        #region Possibility to sort terminals by alphabet
                        // For each child of the first scheme whose browser name is the localized
                        // functional scheme title, the VisualTerminalInVM children are removed and
                        // appended again in ascending order of their logical terminal's browser
                        // name. Other children keep their order in front; for example, [B,X,A,C]
                        // with X not a terminal becomes [X,A,B,C].
                        if ((RootDocument != null) && (RootDocument.Schemes.Count > 0))
                        {
                            //All terminals in .Children collection on Functional scheme will be sorted 
                            foreach (var child in RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Functional_Scheme")).ElementAt(0).ChildrenVM)
                            {
                                var li2 = new List<VisualTerminalInVM>();
                                List<string> sortList = new List<string>();
                                var allDesc1 = child.ChildrenVM.OfType<VisualTerminalInVM>();
                                li2.AddRange(allDesc1);
                                for (int i = 0; i < li2.Count; i++)
                                {
                                    sortList.Add(li2.ElementAt(i).LogicalTerminalInVM.BrowserName);
                                }

                                // Null names sort first. Other names use string.CompareTo, which
                                // compares by the current culture.
                                sortList.Sort(delegate (string x, string y)
                                {
                                    if (x == null && y == null) return 0;
                                    else if (x == null) return -1;
                                    else if (y == null) return 1;
                                    else return x.CompareTo(y);
                                });

                                for (int i = 0; i < li2.Count; i++)
                                {
                                    child.ChildrenVM.Remove(li2.ElementAt(i));
                                }
                                for (int i = 0; i < sortList.Count; i++)
                                {
                                    // Each placed terminal is removed from li2, so terminals with
                                    // the same name are each placed once.
                                    var terminal = li2.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                                    li2.Remove(terminal);
                                    child.ChildrenVM.Add(terminal);
                                }
                            }

                            //All terminals in .Children collection on Groups scheme will be sorted 
                            foreach (var child in RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Groups")).ElementAt(0).ChildrenVM)
                            {
                                // The same re-sort for the first scheme titled with the localized
                                // groups name.
                                var li2 = new List<VisualTerminalInVM>();
                                List<string> sortList = new List<string>();
                                var allDesc1 = child.ChildrenVM.OfType<VisualTerminalInVM>();
                                li2.AddRange(allDesc1);
                                for (int i = 0; i < li2.Count; i++)
                                {
                                    sortList.Add(li2.ElementAt(i).LogicalTerminalInVM.BrowserName);
                                }

                                sortList.Sort(delegate (string x, string y)
                                {
                                    if (x == null && y == null) return 0;
                                    else if (x == null) return -1;
                                    else if (y == null) return 1;
                                    else return x.CompareTo(y);
                                });

                                for (int i = 0; i < li2.Count; i++)
                                {
                                    child.ChildrenVM.Remove(li2.ElementAt(i));
                                }
                                for (int i = 0; i < sortList.Count; i++)
                                {
                                    var terminal = li2.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                                    li2.Remove(terminal);
                                    child.ChildrenVM.Add(terminal);
                                }
                            }
                        }
                        #endregion
                    }
                    else
                    {
                        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                       errMsg,
                       LocalizationMgr.GetString("IDS_Warning"),
                       MessageBoxButton.OK,
                       MessageBoxImage.Warning);
                        // Goes back to the prompt with the refused name still in it.
                        continue;
                    }
                    break;
                }
            }
        }
        #endregion

        #region Migration methods

        #region BeforeMigrate
        /// <summary>
        /// Returning false cancels Migrate without any message.
        /// </summary>
        protected virtual bool BeforeMigrate()
        {
            return true;
        }
        #endregion

        #region DoMigrate
        /// <summary>
        /// Returning false makes Migrate report an error and skip AfterMigrate.
        /// </summary>
        protected virtual bool DoMigrate()
        {
            return true;
        }
        #endregion

        #region AfterMigrate
        /// <summary>
        /// At the end of Migrate - to be overriden.
        /// </summary>
        protected virtual void AfterMigrate()
        {
        }
        #endregion
        #endregion

        #region CreateVMObjectsAsChildren
        /// <summary>
        /// To be called from objects' constructors - to bring up to VM children
        /// </summary>
        private void CreateVMObjectsAsChildren(IEnumerable<ObjectM> objectsM,
                                               Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap,
                                               bool isPreview)
        {
            // Called only from the constructor, after the map registration and before the
            // collection handler is attached.
            foreach (ObjectM childM in objectsM)
            {
                if (isPreview && childM is LogicalElementM)
                    continue;

                // A view model already in the map is reused; otherwise CreateInstance builds one,
                // which recursively builds its own children.
                var objVM = modelToViewModelMap != null && modelToViewModelMap.ContainsKey(childM) ?
                        modelToViewModelMap[childM] :
                        CreateInstance(childM, this, modelToViewModelMap, isPreview);

                var objVM1 = objVM as ObjectVM;
                if (objVM1 != null)
                {
                    // The child is placed at its model index only when that index lies within the
                    // current count. For example, with model children [a,b] built in order, a has
                    // index 0 and count 0, and b has index 1 and count 1, so both are appended.
                    int childIndex = -1;
                    if (childM.ParentM != null)
                        childIndex = childM.ParentM.GetIndexOfChild(childM);
                    if (childIndex >= 0 &&
                        childIndex < ChildrenVM.Count())
                    {
                        AttachChild(objVM1, false, childIndex);
                    }
                    else
                        AttachChild(objVM1);
                }
            }
        }
        #endregion

        #region CloseCommand
        /// <summary>
        /// Closing is delegated to the parent's OnChildRequestClose; a root ignores it.
        /// </summary>
        protected virtual void OnCloseCommand()
        {
            if (ParentVM != null)
                ParentVM.OnChildRequestClose(this);
        }
        #endregion

        #region DeleteObjects

        /// <summary>
        /// To be called from DocumentVM. objectsToDelete is not allowed to contain odd objects.
        /// </summary>
        public static bool DeleteObjects(IList<IDeletableObj> objectsToDelete,
                                         DocumentVM doc)
        {
            // An empty list returns false; any other list ends with true.
            if (!objectsToDelete.Any())
                return false;

            // Peripheral handling below applies only while the active scheme is a functional one.
            bool isFunctionalScheme = doc.ActiveSchemeVM == null ? false : doc.ActiveSchemeVM.SchemeType == SchemeTypeM.Functional;

            // Iterates over a snapshot array, so the loop is not affected if the list changes
            // while objects are being deleted.
            foreach (IDeletableObj obj in objectsToDelete.ToArray())    // kopija se pravi jer se u petlji mogu praviti menjati lista objekata koje treba obrisati
            {
                bool doDeleteLater = false;
                if (isFunctionalScheme)
                {
                    HashSet<LogicalElementVM> peripheralObjectsVMs = new HashSet<LogicalElementVM>();

                    var objAsLogEl = obj as LogicalElementVM;
                    // A peripheral logical element that has a functional visual element on a sheet
                    // is not passed to DoDelete in this method; only its functional visual child
                    // is removed below.
                    if (objAsLogEl != null && objAsLogEl.IsPeripheral)
                    {
                        VisualElementVM visEl = objAsLogEl.GetVisualElementForSchemeType(SchemeTypeM.Functional);

                        if (visEl != null && visEl.ParentSheetVM != null)
                        {
                            peripheralObjectsVMs.Add(objAsLogEl);
                            doDeleteLater = true;
                        }
                    }
                    else
                    {
                        // For a sheet, the peripheral logical elements behind its visual elements
                        // are collected; the sheet itself is still deleted afterwards.
                        var objAsSheet = obj as SheetVM;
                        if (objAsSheet != null)
                        {
                            foreach (VisualElementVM visEl in objAsSheet.ChildrenVMReadOnly.OfType<VisualElementVM>().Where(vis => vis.LogicalElementVM != null && vis.LogicalElementVM.IsPeripheral))
                                peripheralObjectsVMs.Add(visEl.LogicalElementVM);
                        }
                    }

                    #region Obrisati odmah svaki VisualChildItemVM koji referencira peripheralnog na tom sheet-u

                    // For each collected element, the delete-on-sheet event is raised and the
                    // functional-scheme visual child is detached from its sheet. The set is
                    // rebuilt for each object in the list.
                    if (peripheralObjectsVMs.Any())
                    {
                        foreach (var logEl in peripheralObjectsVMs)
                        {
                            var listVisCI =
                                logEl.GetVisualChildForSchemeType(SchemeTypeM.Functional);

                            if (listVisCI != null && listVisCI.ParentSheetVM != null)
                            {
                                VisualUpdateDispatcher.Singleton.RaiseEvent(listVisCI,
                                                                            VisualUpdateDispatcher.
                                                                                EventDeleteOnSheet);
                                listVisCI.ParentSheetVM.DetachChild(listVisCI);
                            }
                        }
                    }
                    #endregion
                }
                if (!doDeleteLater)
                    obj.DoDelete();
            }

            // Legacy PSC dynamic peripherals: Remove unconnected peripherals 
            var mastersVM = doc.LogicalTreeVM.RealMasterDevicesVM;
            var unconnectedPeriphs = new List<LogicalElementVM>();
            foreach (LogicalDeviceVM master in mastersVM)
            {
                var supportedPeripheralsTypes = master.GetSupportedPeripheralChildren();

                unconnectedPeriphs.AddRange(master.ChildrenVMReadOnly.OfType<LogicalElementVM>().Where(element => element.IsPeripheral && !supportedPeripheralsTypes.Contains(element.InstanceLogicalType)));
            }
            if (unconnectedPeriphs.Count > 0)
            {

                StringBuilder peripheralsName = new StringBuilder();
                foreach (LogicalElementVM element in unconnectedPeriphs)
                {
                    peripheralsName.AppendLine(element.Name);
                }
                var buttonChecked = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(LocalizationMgr.GetString("IDS_Peripherals_Cannot_Connect_So_Delete") + "\n\n" + peripheralsName, "IDS_Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning);
                if (buttonChecked == MessageBoxResult.Yes)
                {
                    foreach (LogicalElementVM element in unconnectedPeriphs)
                    {
                        element.DoDelete();
                    }
                }
            }

            // When neither a master nor a complex device is active, the first real master, if
            // there is one, becomes the only selection.
            if (doc.ActiveMasterDevice == null && doc.ActiveComplexDevice == null)
                doc.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault()?.MakeSingleSelected();

            return true;
        }
        #endregion

        #region CreateInstance
        /// <summary>
        /// This method compose the proper instance of an ObjectVM with appropriate ObjectM model - (could not
        /// be done in the constructors) - in the process reseting the proper parent
        /// </summary>
        public static ObjectVM CreateInstance(ObjectM model,
                                                ObjectVM parentVM = null,
                                                Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap = null,
                                                bool isPreview = false)
        {
            // Chooses by exact runtime type, so a subclass of a listed model matches nothing and
            // reaches the exception. Some constructors take no preview flag, so those view models
            // are never previews.
            Type modelType = model.GetType();

            if (modelType == typeof(SchemeM))
                return new SchemeVM((SchemeM)model, modelToViewModelMap);

            if (modelType == typeof(SheetM))
                return new SheetVM((SheetM)model, modelToViewModelMap);

            if (modelType == typeof(VisualConnectorM))
                return new VisualConnectorVM((VisualConnectorM)model, modelToViewModelMap);

            if (modelType == typeof(VisualItemM))
                return new VisualItemVM((VisualItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(VisualChildItemM))
                return new VisualChildItemVM((VisualChildItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(SafePLC.MVVM.Model.Document.VisualTextItemM))
                return new VisualTextItemVM((SafePLC.MVVM.Model.Document.VisualTextItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(VisualTitleItemM))
                return new VisualTitleItemVM((VisualTitleItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalTreeM))
                return new LogicalTreeVM((LogicalTreeM)model, modelToViewModelMap);

            if (modelType == typeof(VisualTreeM))
                return new VisualTreeVM((VisualTreeM)model, modelToViewModelMap);

            if (modelType == typeof(LogicalItemM))
                return new LogicalItemVM((LogicalItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalDeviceM))
                return new LogicalDeviceVM((LogicalDeviceM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalTitleM))
                return new LogicalTitleVM((LogicalTitleM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalConnectorM))
                return new LogicalConnectorVM((LogicalConnectorM)model, modelToViewModelMap);

            if (modelType == typeof(NetworkM))
                return new NetworkVM((NetworkM)model, modelToViewModelMap);

            if (modelType == typeof(LogicalTerminalInM))
                return new LogicalTerminalInVM((LogicalTerminalInM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalTerminalOutM))
                return new LogicalTerminalOutVM((LogicalTerminalOutM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(VisualTerminalInM))
                return new VisualTerminalInVM((VisualTerminalInM)model, modelToViewModelMap);

            if (modelType == typeof(VisualTerminalOutM))
                return new VisualTerminalOutVM((VisualTerminalOutM)model, modelToViewModelMap);

            if (modelType == typeof(LogicalGroupM))
                return new LogicalGroupVM((LogicalGroupM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(VisualGroupM))
                return new VisualGroupVM((VisualGroupM)model, modelToViewModelMap);

            if (modelType == typeof(LogicalGroupInterfaceM))
                return new LogicalGroupInterfaceVM((LogicalGroupInterfaceM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(ConnectionManagerM))
                return new ConnectionManagerVM((ConnectionManagerM)model, modelToViewModelMap);

            if (modelType == typeof(LogicalSDBusGroupM))
                return new LogicalSDBusGroupVM((LogicalSDBusGroupM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(LogicalEncoderCombItemM))
                return new LogicalEncoderCombItemVM((LogicalEncoderCombItemM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(SafePLC.MVVM.Model.Document.Export.ExportElementM))
                return new Document.Export.ExportElementVM((SafePLC.MVVM.Model.Document.Export.ExportElementM)model, modelToViewModelMap, isPreview);

            if (modelType == typeof(ExportTreeM))
                return new ExportTreeVM((ExportTreeM)model, modelToViewModelMap);

            // Thrown for any model type not listed above.
            throw new Exception("Model class has not assigned ViewModel class!");
        }
        #endregion

        #region EditingNameJustEnded
        public bool EditingNameJustEnded { get; set; }
        #endregion

        #region IsEditingName
        /// <summary>
        /// The setter does no equality check and raises a notification on every assignment.
        /// </summary>
        private bool _isEditingName;
        public bool IsEditingName
        {
            get { return _isEditingName; }

            set
            {
                _isEditingName = value;
                RaisePropertyChanged("IsEditingName");
            }
        }
        #endregion

        #region _isModifying
        /// <summary>
        /// Set on both children only while MoveChildBeforeChild or MoveChildAfterChild runs Move.
        /// </summary>
        private bool _isModifying = false;
        #endregion

        /// <summary>
        /// True only between BeforeDelete and OnDeleted.
        /// </summary>
        private bool _isDeletingMe = false;
        public virtual bool IsDeletingMe
        {
            get { return _isDeletingMe; }
        }

        public virtual bool HasAddToFunctionalIcon
        {
            get
            {
                return false;
            }
        }

        /// <summary>
        /// The getter shows the property-grid name. The setter performs an inline rename in the
        /// browser.
        /// </summary>
        public string BrowserNameToEdit
        {
            get
            {
                return PropertyGridName;
            }

            set
            {
                // Editing mode ends first, so every path through the setter, including the early
                // returns, closes the edit box.
                IsEditingName = false;
                if (!IsRenamingAllowed)
                    return;

                // Blank text is ignored, so an inline edit cannot clear the name back to the
                // default.
                if (string.IsNullOrWhiteSpace(value))
                    return;

                // A value equal to the displayed name, the raw model name or Name changes nothing
                // and records no undo entry.
                if (value == PropertyGridName)
                    return;

                if (value == UserName)
                    return;

                if (value == Name)
                    return;

                string errMsg;
                if (!CanHaveNewName(value, out errMsg))
                {
                    SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                        errMsg,
                        LocalizationMgr.GetString("IDS_Warning"),
                        MessageBoxButton.OK,
                        MessageBoxImage.Warning);
                    return;
                }

                // As in Rename, the assignment is grouped into one undo batch, and the terminal
                // re-sorting follows outside it.
                Undo.BeginCommandBatch(LocalizationMgr.GetString("IDS_Undo_Rename_Object"));

                Name = value;

                Undo.EndCommandBatch(null);

                #region Possibility to sort terminals by alphabet
                if ((RootDocument != null) && (RootDocument.Schemes.Count > 0))
                {
                    //All terminals in .Children collection on Functional scheme will be sorted 
                    foreach (var child in RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Functional_Scheme")).ElementAt(0).ChildrenVM)
                    {
                        // The same re-sort of input terminals by logical browser name as in
                        // Rename, here for the first functional scheme.
                        var li2 = new List<VisualTerminalInVM>();
                        List<string> sortList = new List<string>();
                        var allDesc1 = child.ChildrenVM.OfType<VisualTerminalInVM>();
                        li2.AddRange(allDesc1);
                        for (int i = 0; i < li2.Count; i++)
                        {
                            sortList.Add(li2.ElementAt(i).LogicalTerminalInVM.BrowserName);
                        }

                        sortList.Sort(delegate (string x, string y)
                        {
                            if (x == null && y == null) return 0;
                            else if (x == null) return -1;
                            else if (y == null) return 1;
                            else return x.CompareTo(y);
                        });

                        for (int i = 0; i < li2.Count; i++)
                        {
                            child.ChildrenVM.Remove(li2.ElementAt(i));
                        }
                        for (int i = 0; i < sortList.Count; i++)
                        {
                            var terminal = li2.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                            li2.Remove(terminal);
                            child.ChildrenVM.Add(terminal);
                        }
                    }

                    //All terminals in .Children collection on Groups scheme will be sorted 
                    foreach (var child in RootDocument.Schemes.Where(o => o.BrowserName == LocalizationMgr.GetString("IDS_Groups")).ElementAt(0).ChildrenVM)
                    {
                        // The same re-sort for the first groups scheme.
                        var li2 = new List<VisualTerminalInVM>();
                        List<string> sortList = new List<string>();
                        var allDesc1 = child.ChildrenVM.OfType<VisualTerminalInVM>();
                        li2.AddRange(allDesc1);
                        for (int i = 0; i < li2.Count; i++)
                        {
                            sortList.Add(li2.ElementAt(i).LogicalTerminalInVM.BrowserName);
                        }

                        sortList.Sort(delegate (string x, string y)
                        {
                            if (x == null && y == null) return 0;
                            else if (x == null) return -1;
                            else if (y == null) return 1;
                            else return x.CompareTo(y);
                        });

                        for (int i = 0; i < li2.Count; i++)
                        {
                            child.ChildrenVM.Remove(li2.ElementAt(i));
                        }
                        for (int i = 0; i < sortList.Count; i++)
                        {
                            var terminal = li2.First(o => o.LogicalTerminalInVM.BrowserName == sortList.ElementAt(i));
                            li2.Remove(terminal);
                            child.ChildrenVM.Add(terminal);
                        }
                    }
                }
                #endregion
            }
        }

    /// <summary>
    /// Defaults to false; subclasses override it to accept drops.
    /// </summary>
    public virtual bool CanDropToFastChannelSheet(object sheetOwner)
    {
      return false; // Method for derived classes.
    }

    public virtual bool HasAddToFastChannelIcon { get { return false; } }  

    /// <summary>
    /// A plain flag with no logic in this class.
    /// </summary>
    public bool IsReplacing{ get; set; }
    }
}
