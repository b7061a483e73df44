/*
 * Wraps an ObjectM model in a WPF view-model node and keeps a tree of such nodes in step with the
 * model's own child tree. The constructor registers the node in a model-to-view-model map and then
 * builds child nodes recursively through CreateInstance and AttachChild. After that, every change
 * to ChildrenVM is forwarded to the model by the collection-changed handler, except while an undo
 * or redo is replaying. Field changes are reported to Undo before they are assigned, so they can
 * be reverted. Rights, selection, naming, browser display and context menus are worked out from
 * the parent chain and the current user. The static members delete objects in bulk and map each
 * model type to its view-model type.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Linq;
using System.Text;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Observers;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Export;
using System.Windows.Data;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.Model.Document.Export;

namespace SafePLC.MVVM.ViewModel.Document
{
  /// <summary>
  /// Each instance owns one model for its lifetime. The parent link and the children list are only
  /// changed together, through AttachChild and DetachChild.
  /// </summary>
  internal abstract class ObjectVM : ViewModelUndo, IBrowserItemVM, IHasHelp, IDraggable,
    IObjectVM, ISelectionObj, IDeletableObj
  {
    public bool EditingNameJustEnded { get; set; }

    #region Fields
    /// <summary>
    /// Set once in the constructor. Id, name, browser-filter state and the model-side child list
    /// are all read through it.
    /// </summary>
    private readonly SafePLC.MVVM.Model.ObjectM _model;
    /// <summary>
    /// Only written through the private ParentVM setter, which records the old value with Undo
    /// before replacing it.
    /// </summary>
    private ObjectVM _parentVM = null;
    /// <summary>
    /// Undo-aware child list. Its CollectionChanged event is what pushes child additions, removals
    /// and moves into the model.
    /// </summary>
    private readonly UndoObservableCollection<ObjectVM> _childrenVM = new UndoObservableCollection<ObjectVM>();
    /// <summary>
    /// Created lazily on the first read of ChildrenForBrowser and reused after that.
    /// </summary>
    private CollectionViewSource _childrenForBrowser;

    /// <summary>
    /// Starts true, so a newly built node shows expanded in the browser.
    /// </summary>
    private bool _isExpanded = true;
    protected bool _isSelected = false;
    private bool _isRenamingAllowed;
    private readonly bool _isPreview = false;
    private bool _isEditingName;
    /// <summary>
    /// Only changed through IsAlive, which records the change with Undo.
    /// </summary>
    bool _isAlive = true;
    /// <summary>
    /// Set on both children for the duration of a ChildrenVM.Move in MoveChildBeforeChild and
    /// MoveChildAfterChild. A nested move request for the same pair arriving during that time is
    /// ignored.
    /// </summary>
    private bool _isModifying = false;

    private bool _isHighlighted;

    /// <summary>
    /// True from BeforeDelete until OnDeleted, so overrides can tell through IsDeletingMe that a
    /// deletion is in progress.
    /// </summary>
    private bool _isDeletingMe = false;

    /// <summary>
    /// Written by RefreshState and exposed through IsInBadState.
    /// </summary>
    private bool _isInBadState = false;

    #endregion


    /// <summary>
    /// The map entry is added before the children are built. A child model that is already in the
    /// map then reuses its existing view-model instead of getting a new one. Dictionary.Add throws
    /// if the same model is registered twice.
    /// </summary>
    protected ObjectVM(ObjectM model, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview = false)
    {
      if (modelToViewModelMap != null)
        modelToViewModelMap.Add(model, this);

      _model = model;
      _isPreview = isPreview;

      CloseCommand = new RelayCommand(OnRequestClose);
      BrowserItemToViewCommand = new RelayCommand(BringToView);

      // Toggles inline name editing. The command can only execute while IsRenamingAllowed is true.
      SwitchToEditingMode = new RelayCommand(
        () => { IsEditingName = !IsEditingName; },
        () => IsRenamingAllowed);

      // Leaves edit mode and re-raises BrowserNameToEdit, so a bound edit box rereads the current
      // name and drops the text that was typed.
      CancelEditingMode = new RelayCommand(
        () =>
        {
          IsEditingName = false;
          RaisePropertyChanged("BrowserNameToEdit");
        });

      // Children are built before the handler below is subscribed. The initial Add calls therefore
      // do not reach Model.UpdateChildrenCollection or OnChildrenChanged, since the model already
      // holds these children.
      CreateVMObjectsAsChildren(Model.ChildrenM, modelToViewModelMap, isPreview);

      ChildrenVM.CollectionChanged += EventChildrenCollectionChanged;
    }

    #region Public Members

    #region Properties

    /// <summary>
    /// May be null, in which case IconSize falls back to 16.
    /// </summary>
    public abstract ImageSource Icon { get; }
    /// <summary>
    /// Localization key that Name uses whenever the model name is blank.
    /// </summary>
    public abstract string DefaultNameIDS { get; }

    public SafePLC.MVVM.Model.ObjectM Model
    {
      get { return _model; }
    }
    public ObjectVM ParentVM
    {
      get { return _parentVM; }
      private set
      { // Allow set only by the local method AttachChild or DetachChild,
        // that's why is the private

        if (_parentVM == value) return;

        // When detaching, the model's parent link is cleared together with the view-model's, so
        // both trees agree.
        if (value == null)
          Model.ParentM = null; // It would be set into NULL in AttachChild if this is detaching.

        // The old value is recorded before the assignment, so an undo restores the previous
        // parent.
        Undo.OnChangingField(this, "_parentVM", _parentVM, value);
        _parentVM = value;
        RaisePropertyChanged("ParentVM");
      }
    }

    public ICommand CloseCommand { get; private set; }
    public ICommand BrowserItemToViewCommand { get; private set; }
    public ICommand SwitchToEditingMode { get; private set; }
    public ICommand CancelEditingMode { get; private set; }

    /// <summary>
    /// Every real change is recorded with Undo, so expanding and collapsing can be reverted.
    /// </summary>
    public bool IsExpanded
    {
      get { return _isExpanded; }
      set
      {
        if (_isExpanded == value)
          return;

        Undo.OnChangingField(this, "_isExpanded", _isExpanded, value, true, false);
        _isExpanded = value;
        RaisePropertyChanged("IsExpanded");
      }
    }

    public virtual bool CanHitTest { get { return false; } }
    public virtual bool UseTolerantSelect { get { return false; } }
    public virtual bool IsDocSelSetFriendly { get { return false; } }
    /// <summary>
    /// This change is not recorded with Undo. It keeps the highlight set of the nearest SheetVM
    /// ancestor in step with the flag. Without a sheet ancestor, only the flag changes.
    /// </summary>
    public virtual bool IsHighlighted
    {
      get { return _isHighlighted; }
      set
      {
        if (_isHighlighted == value) return;
        _isHighlighted = value;

        var sheet = GetFirstAncestorAs<SheetVM>();
        if (sheet != null)
          if (_isHighlighted)
            sheet.AddToHighlightSet(this);
          else
            sheet.RemoveFromHighlightSet(this);

        RaisePropertyChanged("IsHighlighted");
      }
    }
    /// <summary>
    /// Raising IsSelected is what OnPropertyChanged turns into document selection-set updates for
    /// objects that report IsDocSelSetFriendly.
    /// </summary>
    public virtual bool IsSelected
    {
      get { return _isSelected; }
      set
      {
        if (_isSelected == value) return;
        Undo.OnChangingField(this, "_isSelected", _isSelected, value, false, false);
        _isSelected = value;
        RaisePropertyChanged("IsSelected");
      }
    }

    public virtual ISelectionObj LogicalSelection { get { return null; } }

    /// <summary>
    /// Gates SwitchToEditingMode, both Rename context-menu items, PropertyGridName and
    /// BrowserNameToEdit.
    /// </summary>
    public bool IsRenamingAllowed
    {
      get { return _isRenamingAllowed; }
      protected set
      {
        if (_isRenamingAllowed == value) return;

        Undo.OnChangingField(this, "_isRenamingAllowed", _isRenamingAllowed, value);
        _isRenamingAllowed = value;
        RaisePropertyChanged("IsRenamingAllowed");
      }
    }
    public bool IsPreview { get { return _isPreview; } }

    public UndoObservableCollection<ObjectVM> ChildrenVM { get { return _childrenVM; } }
    /// <summary>
    /// The same instance as ChildrenVM, handed out as a plain enumeration.
    /// </summary>
    public IEnumerable<ObjectVM> ChildrenVMReadOnly { get { return _childrenVM; } }
    /// <summary>
    /// By default this is only the direct children. Overrides can add indirect items, and
    /// CollectAllDirectAndIndirectDescendants walks whatever is returned.
    /// </summary>
    public virtual List<ObjectVM> DirectAndIndirectDescendants { get { return ChildrenVM.ToList(); } }

    /// <summary>
    /// Records the change with Undo but raises no PropertyChanged.
    /// </summary>
    public bool IsAlive
    {
      get { return _isAlive; }
      set
      {
        if (value == _isAlive)
          return;

        Undo.OnChangingField(this, "_isAlive", _isAlive, value);
        _isAlive = value;
      } // Settable only by Undo;
    }

    /// <summary>
    /// Maps the changed view-models to their models and passes the action and both starting indices
    /// to the model, so its child list mirrors this one. For example, Move(3,1) arrives as a Move
    /// action with the moved child in NewItems, NewStartingIndex 1 and OldStartingIndex 3. While
    /// UndoRoot is undoing or redoing, nothing is forwarded either to the model or to
    /// OnChildrenChanged.
    /// </summary>
    void EventChildrenCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
    {
      if (!UndoRoot.Current.IsUndoingOrRedoing)
      {
        List<ObjectM> oldItems =
          e.OldItems == null ? null : e.OldItems.Cast<ObjectVM>().Select(objectVM => objectVM.Model).ToList<ObjectM>();

        List<ObjectM> newItems =
          e.NewItems == null ? null : e.NewItems.Cast<ObjectVM>().Select(objectVM => objectVM.Model).ToList<ObjectM>();

        Model.UpdateChildrenCollection(e.Action, newItems, e.NewStartingIndex, oldItems, e.OldStartingIndex);

        OnChildrenChanged(e.Action,
          e.OldItems == null ? null : e.OldItems.Cast<ObjectVM>(),
          e.NewItems == null ? null : e.NewItems.Cast<ObjectVM>());
      }
    }

    /// <summary>
    /// Uses the icon's own width, or 16 when there is no icon.
    /// </summary>
    public virtual double IconSize { get { return Icon == null ? 16 : Icon.Width; } }

    /// <summary>
    /// The setter has no equality check. Every assignment, including one with the same value,
    /// records an undo entry and raises IsInBadState.
    /// </summary>
    public virtual bool IsInBadState
    {
      get
      {
        return _isInBadState;
      }
      set
      {
        Undo.OnChangingField(this, "_isInBadState", _isInBadState, value);
        _isInBadState = value;
        RaisePropertyChanged("IsInBadState");
      }
    }
    #endregion

    /// <summary>
    /// Produces text such as "SheetVM: Root-&gt;Sheet1", built from FullName.
    /// </summary>
    public override string ToString()
    { return GetType().Name + ": " + FullName; }

    #region Interface IObjectVM
    public Guid Id { get { return Model.Id; } }

    /// <summary>
    /// A model name that is null, empty or whitespace is shown as the localized default name. A
    /// non-blank model name is shown as it is.
    /// </summary>
    public virtual string Name
    {
      get
      { // Should be defined by derived members.
        if (HasDefaultName)
          return LocalizationMgr.GetString(DefaultNameIDS);

        return Model.Name;
      }
      set
      {
        // Compared with the displayed Name, which may be the localized default. Assigning that
        // default text therefore does not store it in the model.
        if (Name == value)
          return;

        if (Model.Name == value) // To be sure that Text in textbox will be refreshed.
          return;

        string errorMessage;

        // A name that CanHaveNewName rejects is dropped without a message. Callers that need to
        // show the reason check CanHaveNewName first.
        if (!CanHaveNewName(value, out errorMessage))
          return;

        Model.Name = value;
        RaiseAllNamesProperties(); // important for proper refreshing the property grig if rename is called
        // for not selected item.
      }
    }
    public virtual string BrowserName { get { return Name; } }
    /// <summary>
    /// True for a null, empty or whitespace model name.
    /// </summary>
    public bool HasDefaultName { get { return string.IsNullOrWhiteSpace(Model.Name); } }

    public bool IsReplacing{ get; set; }

    /// <summary>
    /// The raw model name, which may be blank while Name shows the default.
    /// </summary>
    public virtual string UserName { get { return Model.Name; } }

    [LocalizedCategory("IDS_Name")]
    [LocalizedDisplayName("IDS_Name")]
    public virtual string PropertyGridName
    {
      get { return Name; }

      set
      { // For properties - rename
        if (!IsRenamingAllowed)
          return;

        string errorMessage;

        if (!CanHaveNewName(value, out errorMessage))
        {
          SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
            errorMessage, LocalizationMgr.GetString("IDS_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
          return;
        }

        Name = value;
      }
    }
    /// <summary>
    /// All three rights are evaluated against MainVM.CurrentUser on every read. None of them is
    /// cached.
    /// </summary>
    public bool CanRead { get { return GetCanRead(MainVM.CurrentUser); } }
    public bool CanWrite { get { return GetCanWrite(MainVM.CurrentUser); } }
    public bool CanLink { get { return GetCanLink(MainVM.CurrentUser); } }

    /// <summary>
    /// True at the root, or when the parent is readable.
    /// </summary>
    public virtual bool IsCanReadMutable
    {
      get { return ParentVM == null || ParentVM.CanRead; }
    }
    /// <summary>
    /// Write can be changed only when the parent is writable (or there is none) and this object is
    /// readable.
    /// </summary>
    public virtual bool IsCanWriteMutable
    {
      get { return (ParentVM == null || ParentVM.CanWrite) && CanRead; }
    }
    /// <summary>
    /// Link can be changed only when the parent allows linking (or there is none) and this object
    /// is writable.
    /// </summary>
    public virtual bool IsCanLinkMutable
    {
      get { return (ParentVM == null || ParentVM.CanLink) && CanWrite; }
    }
    public virtual bool CanChangeMyProperties
    {
      get { return CanWrite; }
    }
    public virtual bool CanBeDeletedByUser
    {
      get { return CanWrite; }
    }
    /// <summary>
    /// Null or an empty array means CheckChildForAttach applies no type restriction.
    /// </summary>
    public virtual Type[] SupportedChildTypes { get { return null; } }
    /// <summary>
    /// A CollectionViewSource bound to ChildrenVM, so the view follows collection changes. The
    /// filter compares each child's exact runtime type with Constants.BrowserIgnoredVMTypes, so a
    /// subclass of an ignored type is still shown.
    /// </summary>
    public virtual ICollectionView ChildrenForBrowser
    {
      get
      {
          if (_childrenForBrowser == null)
          {
            _childrenForBrowser = new CollectionViewSource();

            BindingOperations.SetBinding(_childrenForBrowser, CollectionViewSource.SourceProperty,
              new Binding("ChildrenVM")
              {
                Source = this
              });

            _childrenForBrowser.View.Filter = ((o) => 
              !Constants.BrowserIgnoredVMTypes.Contains(
              o.GetType() 
              ));
          }

        return _childrenForBrowser.View;
      }
    }
    /// <summary>
    /// Returns the document itself in global network mode and its LogicalTreeVM otherwise. Returns
    /// null when the root is not a DocumentVM.
    /// </summary>
    public IBrowserItemVM BrowserRoot
    { get { DocumentVM doc = RootDocument; return doc != null ? (doc.IsGlobalNetworkMode? (IBrowserItemVM)doc: doc.LogicalTreeVM) : null; } }

    public virtual bool IsVisibleInBrowser { get { return true; } }
    /// <summary>
    /// The flag is stored on the model. The setter always calls OnHiddenInBrowserByFilterChanged,
    /// even when the value does not change.
    /// </summary>
    public virtual bool IsHiddenInBrowserByFilter
    {
      get { return Model.IsHiddenInBrowserByFilter; }
      set { Model.IsHiddenInBrowserByFilter = value; OnHiddenInBrowserByFilterChanged(); }
    }

    public virtual string LibraryIdForBrowser { get { return null; } }

    /// <summary>
    /// Each read runs GetContextMenu again, so new item view-models and RelayCommands are built
    /// every time.
    /// </summary>
    public IEnumerable<IContextMenuItemVM> ContextMenuForView { get { return GetContextMenu(false, true).ToArray(); } }
    public IEnumerable<IContextMenuItemVM> ContextMenuForBrowser { get { return GetContextMenu(true, true).ToArray(); } }
    #endregion

    #region Interface IProjectDocItemVM
    /// <summary>
    /// Joins ancestor names with "-&gt;", for example "Project-&gt;Sheet1-&gt;Item". A null Name is
    /// replaced by the runtime type name.
    /// </summary>
    public string FullName
    { get{
      string name = "";

      if (ParentVM != null)
        name = name + ParentVM.FullName + "->";

      name = name + ((Name == null) ? GetType().Name : Name);

      return name; }
    }

    public DocumentVM RootDocument { get { return GetRoot() as DocumentVM; } }

    public virtual string KeyToDragDataTemplate { get { return null; } }
    /// <summary>
    /// Each read clones the model with CloneMgr and builds a new unparented view-model, with a null
    /// map and isPreview set to true. As a preview, its LogicalElementM children are skipped during
    /// construction.
    /// </summary>
    public virtual object PreviewObjectForDragTemplate
    { get { var cloneMgr = new CloneMgr(null,true); return CreateInstance((ObjectM)cloneMgr.Clone(Model), null, null,true); } }
 
    /// <summary>
    /// DoDelete returns false without doing anything while this is false.
    /// </summary>
    public virtual bool CanBeDeleted { get { return true; } }
    public virtual IDeletableObj ObjectToDelete { get { return this; } }

    public virtual bool IsVisualObject { get { return false; } }
    public virtual bool IsLogicalObject { get { return false; } }
    public bool IsFolder { get { return false; } }

    public virtual string HelpKeyword { get { return null; } }

    

    /// <summary>
    /// Returns a keyword only when exactly one object is selected in the root document and that
    /// object implements IHasHelp. This object's own HelpKeyword is not used here.
    /// </summary>
    public string HelpKeywordOfSelectedItem
    {
      get
      {
        if (RootDocument != null)
          if (RootDocument.SelectionSet != null)
            if (RootDocument.SelectionSet.Count == 1)
            {
              IHasHelp selobj = RootDocument.SelectionSet.First() as IHasHelp;
              
              if (selobj != null)
                return selobj.HelpKeyword;
            }

        return null;
      }
    }

    /// <summary>
    /// Raises every name-derived property, so bindings such as the property grid refresh even for
    /// an object that is not selected.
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

    /// <summary>
    /// The default accepts any name with an empty message. Overrides that return false supply the
    /// message shown by PropertyGridName, BrowserNameToEdit and Rename.
    /// </summary>
    public virtual bool CanHaveNewName(string newName, out string errorMessage)
    {
      errorMessage = "";
      return true;
    }

    /// <summary>
    /// A null user means no restriction. Otherwise the check recurses up the parent chain, so a
    /// read right denied on any ancestor hides all of its descendants. For example, if the parent
    /// is denied, the child is false even when user.GetCanRead(child Id) is true.
    /// </summary>
    public virtual bool GetCanRead(User user)
    {
      if (user == null) return true;
      return (ParentVM == null || ParentVM.GetCanRead(user)) && user.GetCanRead(Id);
    }
    /// <summary>
    /// Write needs read on this object, and write on this object and on every ancestor.
    /// </summary>
    public virtual bool GetCanWrite(User user)
    {
      if (user == null) return true;
      if (!GetCanRead(user)) return false;
      return (ParentVM == null || ParentVM.GetCanWrite(user)) && user.GetCanWrite(Id);
    }
    /// <summary>
    /// Link needs write on this object, and link on this object and on every ancestor.
    /// </summary>
    public virtual bool GetCanLink(User user)
    {
      if (user == null) return true;
      if (!GetCanWrite(user)) return false;
      return (ParentVM == null || ParentVM.GetCanLink(user)) && user.GetCanLink(Id);
    }

    /// <summary>
    /// Stores the right on the user, keyed by Id. Notifications are raised only for the current
    /// user. Through OnPropertyChanged they also reach the derived flags and all descendants.
    /// </summary>
    public virtual void SetCanRead(User user, bool value)
    {
      if (user == null) return;
      user.SetCanRead(Id, value);

      if (user == MainVM.CurrentUser)
      {
        RaisePropertyChanged("CanRead");
        RaisePropertyChanged("CanWrite");
        RaisePropertyChanged("CanLink");
      }
    }
    /// <summary>
    /// CanLink is raised as well, because GetCanLink depends on write.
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

    /// <summary>
    /// Clears the document selection and selects only this object. Does nothing when the root is
    /// not a DocumentVM.
    /// </summary>
    public void MakeSingleSelected()
    {
      DocumentVM doc = RootDocument;
      if (doc != null)
      {
        doc.ClearSelSet();
        IsSelected = true;
      }
    }
    /// <summary>
    /// Depth-first search through the filtered browser children. On the way back up, each ancestor
    /// of the target gets IsExpanded = true. The target itself is not expanded, and children of
    /// ignored types are not searched.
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
    /// <summary>
    /// Counts this node as well, and looks only through browser-visible children.
    /// </summary>
    public bool IsAnyDescendantsInBrowserSelected()
    {
      if (IsSelected)
        return true;

      foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
      {
        if (child.IsAnyDescendantsInBrowserSelected())
          return true;
      }

      return false;
    }

    /// <summary>
    /// Preorder walk, so a parent is added before its selected children. With returnLogicalChildren
    /// false, a LogicalItemVM whose IsLogicalChild is true is left out, but its own children are
    /// still visited.
    /// </summary>
    public void GetSelectedBrowserDescendants(IList<IBrowserItemVM> result, bool returnLogicalChildren = true)
    {
      if (IsSelected)
      {
        if(returnLogicalChildren)
          result.Add(this); // Add parent first, for example parent device, and if onl one device whas sel (its terminal was in scheme) - use it in first case
        else
        {
          var logItemVM = this as LogicalItemVM;

          if(logItemVM==null || (!logItemVM.IsLogicalChild))
            result.Add(this);
        }
      }
         
      foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
        child.GetSelectedBrowserDescendants(result, returnLogicalChildren);
    }

    /// <summary>
    /// Strict check: returns false when item is this object. Only ParentVM links are followed, not
    /// a sheet's Owner.
    /// </summary>
    public bool IsDescendantOf(ObjectVM item)
    {
      var root = this;

      while (root.ParentVM != null)
      {
        if (root.ParentVM == item)
          return true;

        root = root.ParentVM;
      }

      return false;
    }

    /// <summary>
    /// Preorder, depth-first. Matches are appended to the caller's list, and children of
    /// non-matching nodes are still searched.
    /// </summary>
    public void GetAllDescendants(IList<ObjectVM> childrenOut, Predicate<ObjectVM> match)
    {
      if (ChildrenVM == null)
        return;

      foreach (var child in ChildrenVM)
      {
        if (match(child))
          childrenOut.Add(child);

        child.GetAllDescendants(childrenOut, match);
      }
    }
    public IEnumerable<T> GetAllDescendantsAs<T>() where T : ObjectVM
    {
      var ch = new List<ObjectVM>();

      GetAllDescendants(ch, (obj) => obj is T);

      return ch.Cast<T>();
    }
    /// <summary>
    /// Lazy walk. Every level filters the results of the level below again, so a node at depth d is
    /// tested d times, but it is yielded only once and only when match holds.
    /// </summary>
    public IEnumerable<ObjectVM> GetDescendants(Predicate<ObjectVM> match = null)
    {
      foreach (ObjectVM child in ChildrenVM)
      {
        if (match == null || match(child))
          yield return child;

        foreach (ObjectVM grandChild in child.GetDescendants(match))
        {
          if (match == null || match(grandChild))
            yield return grandChild;
        }
      }
    }

    /// <summary>
    /// Returns all descendants, excluding all travers of <i>item</i> that returns true, and itself
    /// </summary>
    public IList<ObjectVM> GetAllDescendantsShallow(Predicate<ObjectVM> predicate, IList<ObjectVM> list = null)
    {
      // A child for which the predicate holds is added and its subtree is skipped. Otherwise the
      // search goes on beneath it. For example, with a sheet predicate, sheets nested inside a
      // sheet are not returned.
      list = list ?? new List<ObjectVM>();
      if (ChildrenVMReadOnly == null)
        return list;

      foreach (var child in ChildrenVMReadOnly)
        if (predicate(child))
          list.Add(child);
        else
          child.GetAllDescendantsShallow(predicate, list);

      return list;
    }

    /// <summary>
    /// Depth-first preorder search. With a null predicate the first child is returned.
    /// </summary>
    public ObjectVM GetFirstDescendant(Predicate<ObjectVM> predicate = null)
    {
      foreach (ObjectVM child in ChildrenVMReadOnly)
      {
        if (predicate == null || predicate(child))
          return child;

        ObjectVM wantedChild = child.GetFirstDescendant(predicate);
        if (wantedChild != null)
          return wantedChild;
      }

      return null;
    }

    /// <summary>
    /// Call this method if you want to delete object, that was previously added to parent.
    /// If object was created, but not added to parent, you want to set is as "for deal remove",
    /// use otherwise.
    /// </summary>
    public bool DoDelete() // returns false is I/O can't be deleted (but children can), just for
    // for defender.
    { 
      // An object without a parent is treated as already deleted: the method returns true and runs
      // no hooks.
      if (ParentVM == null)
        return true;

      if (!CanBeDeleted)
        return false;

      bool isDone = true;

      // Sets _isDeletingMe, so overrides see IsDeletingMe as true while the children below are
      // being deleted.
      BeforeDelete();

      // For these two types, requirements tied to the connections of the first visual element are
      // released before anything is detached.
      if (this is LogicalTerminalOutVM || this is LogicalGroupInterfaceVM)
        ((LogicalElementVM)this).FreeRequirementsDefinedByConnection(((LogicalElementVM)this).VisualElementsVM.FirstOrDefault().ConnectedElementsByConnection);
      
      // Unless the device is being replaced, each connected "EncoderPeripheral" element that has
      // no visual elements left has its parent deleted as well.
      if (this is LogicalDeviceVM && !IsReplacing)
      {
        foreach (var logElement in ((LogicalDeviceVM)this).ConnectedElementsVM)
        {
          if (logElement.VisualElementsVM.Count() == 0 && logElement.InstanceLogicalType.Equals("EncoderPeripheral") && logElement.ParentVM != null)
        logElement.ParentVM.DoDelete();
        }
      }

      // A copy is iterated because each child's DoDelete detaches it from ChildrenVM, which
      // changes the collection.
      if (ChildrenVM != null) // Order is important, 1st children, then parent
        ChildrenVM.ToList().ForEach(obj => obj.DoDelete());

      if (ParentVM != null) // First, detach from parent - after this we send this as parameter, after detach important settings are removed (ie ParentVM)
        ParentVM.DetachChild(this);

      // Clears _isDeletingMe once the object is detached.
      OnDeleted();

      return isDone;
    }

    

    /// <summary>
    /// Returns false for null or for an object that is not a child. The order is: BeforeDetach
    /// while still attached, removal (which the handler forwards to the model), OnChildDetached,
    /// clearing of the parent links, and finally OnDetached with the old parent.
    /// </summary>
    public bool DetachChild(ObjectVM childVM)
    {
      if (childVM == null)
        return false;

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
    /// The moved child ends up directly before the target. With [A,B,C,D], moving D before B runs
    /// Move(3,1) and gives [A,D,B,C]. Moving A before D runs Move(0,2) and gives [B,C,A,D]. Moving
    /// A before B changes nothing, because A is already directly before B.
    /// </summary>
    public void MoveChildBeforeChild(ObjectVM movedChild, ObjectVM targetChild)
    {
      if (movedChild == null || targetChild == null)
        return;

      if (movedChild._isModifying || targetChild._isModifying)
        return;

      int movedChildIndex = ChildrenVM.IndexOf(movedChild);
      int targetChildIndex = ChildrenVM.IndexOf(targetChild);

      if (movedChildIndex < 0 || targetChildIndex < 0)
        return;

      if (movedChildIndex == targetChildIndex)
        return;

      if (movedChildIndex > targetChildIndex)
      {
        // Opens a named undo entry that the following move is recorded under.
        Undo.NewUndoCommand("IDS_Undo_Move_Child_Before_Child");
        movedChild._isModifying = targetChild._isModifying = true; // Set here, not in property,so will be send to root undo
        ChildrenVM.Move(movedChildIndex, targetChildIndex);
        movedChild._isModifying = targetChild._isModifying = false;

        // Marks the moved child dirty so its display is updated.
        VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
      }
      else if (movedChildIndex < targetChildIndex - 1)
      {
        Undo.NewUndoCommand("IDS_Undo_Move_Child_Before_Child");
        movedChild._isModifying = targetChild._isModifying = true; // Set here, not in property,so will be send to root undo
        ChildrenVM.Move(movedChildIndex, targetChildIndex - 1);
        movedChild._isModifying = targetChild._isModifying = false;

        VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
        return;
      }
    }
    /// <summary>
    /// The moved child ends up directly after the target. With [A,B,C,D], moving D after A runs
    /// Move(3,1) and gives [A,D,B,C]. Moving A after C runs Move(0,2) and gives [B,C,A,D]. Moving B
    /// after A changes nothing, because B is already directly after A.
    /// </summary>
    public void MoveChildAfterChild(ObjectVM movedChild, ObjectVM targetChild)
    {
      if (movedChild == null || targetChild == null)
        return;

      if (movedChild._isModifying || targetChild._isModifying)
        return;

      int movedChildIndex = ChildrenVM.IndexOf(movedChild);
      int targetChildIndex = ChildrenVM.IndexOf(targetChild);

      if (movedChildIndex < 0 || targetChildIndex < 0)
        return;

      if (movedChildIndex == targetChildIndex)
        return;

      if (movedChildIndex > targetChildIndex)
      {
        if (movedChildIndex != targetChildIndex + 1)
        {
          Undo.NewUndoCommand("IDS_Undo_Move_Child_After_Child");
          movedChild._isModifying = targetChild._isModifying = true; // Set here, not in property,so will be send to root undo
          ChildrenVM.Move(movedChildIndex, targetChildIndex + 1);
          movedChild._isModifying = targetChild._isModifying = false; // Set here, not in property,so will be send to root undo

          VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
        }
      }
      else
      {
        Undo.NewUndoCommand("IDS_Undo_Move_Child_After_Child");
        movedChild._isModifying = targetChild._isModifying = true; // Set here, not in property,so will be send to root undo
        ChildrenVM.Move(movedChildIndex, targetChildIndex);
        movedChild._isModifying = targetChild._isModifying = false; // Set here, not in property,so will be send to root undo

        VisualUpdateDispatcher.Singleton.RaiseEvent(movedChild, VisualUpdateDispatcher.EventDirty);
      }
    }
    public bool CanMoveUp()
    {
      if (ParentVM == null)
        return false;

      return ParentVM.GetIndexOfChild(this) > 0;
    }
    /// <summary>
    /// False when this object has no parent, is not in its parent's list, or is already the last
    /// child.
    /// </summary>
    public bool CanMoveDown()
    {
      if (ParentVM == null)
        return false;

      var index = ParentVM.GetIndexOfChild(this);

      return index >= 0 && index < ParentVM.ChildrenVMReadOnly.Count()-1;
    }
    /// <summary>
    /// IndexOf returns -1 for a non-child, so both a non-child and the first child are left in
    /// place.
    /// </summary>
    public void MoveChildUp(ObjectVM child)
    {
      var index = ChildrenVM.IndexOf(child);
      if (index > 0)
      {
        Undo.NewUndoCommand("IDS_Undo_Move_Child_Up");
        ChildrenVM.Move(index, index - 1);
      }
    }
    /// <summary>
    /// Does nothing for the last child or a non-child.
    /// </summary>
    public void MoveChildDown(ObjectVM child)
    {
      var index = ChildrenVM.IndexOf(child);
      if (index >= 0 && index+1 < ChildrenVM.Count)
      {
        Undo.NewUndoCommand("IDS_Undo_Move_Child_Down");
        ChildrenVM.Move(index, index + 1);
      }
    }
    public int GetIndexOfChild(ObjectVM child)
    {
      return ChildrenVM.IndexOf (child);
    }

    /// <summary>
    /// Called by a child's CloseCommand. The default does nothing.
    /// </summary>
    public virtual void OnChildRequestClose(ObjectVM child) { }

    /// <summary>
    /// Climbs ParentVM links. When a SheetVM has no parent but has an Owner, the climb goes on from
    /// the owner's ParentVM. For example, a sheet owned by X, where X's parent is P, continues at
    /// P.
    /// </summary>
    public ObjectVM GetRoot()
    {
      ObjectVM rootVM = this;
      
      while (rootVM.ParentVM != null || (rootVM is SheetVM && ((SheetVM)rootVM).Owner != null))
        rootVM = rootVM.ParentVM ?? ((SheetVM)rootVM).Owner.ParentVM;
      
      return rootVM;
    }

    public virtual void BringToView()
    {
    }

    #endregion

    /// <summary>
    /// Each assignment goes through IsSelected, so undo and the selection set are updated. Only
    /// direct children are selected.
    /// </summary>
    public void SelectAllChildren()
    {
      foreach (var child in ChildrenVM)
        child.IsSelected = true;
    }

    /// <summary>
    /// With orThis set, this object is tested first. Derived types count as matches, and match
    /// narrows the result further. Only ParentVM links are followed, nearest ancestor first.
    /// </summary>
    public T GetFirstAncestorAs<T>(bool orThis = false, Predicate<T> match = null) where T : ObjectVM
    { 
      Type desiredType = typeof(T); 
      
      if (orThis && (GetType() == desiredType || desiredType.IsAssignableFrom(GetType())) && (match == null || match((T)this)))
          return (T)this;

      for (var ancestor = ParentVM; ancestor != null; ancestor = ancestor.ParentVM)
        if ((ancestor.GetType() == desiredType || desiredType.IsInstanceOfType(ancestor)) && (match == null || match((T)ancestor)))
          return (T)ancestor;

      return null;
    }

    /// <summary>
    /// Returns the topmost node of the unbroken run of T ancestors that starts at the nearest one.
    /// For the chain Root(T)-&gt;X-&gt;Y(T)-&gt;Z(T)-&gt;this, it starts at Z, moves to Y, stops
    /// because X is not a T, and returns Y rather than Root.
    /// </summary>
    public T GetLastAncestorAs<T>(bool orThis = false) where T : ObjectVM
    {
      Type desiredType = typeof(T);

      // Go up until we found first ancestor
      var ancestor = (ObjectVM)GetFirstAncestorAs<T>(orThis);

      while (ancestor != null && (ancestor.GetType() == desiredType || desiredType.IsAssignableFrom(ancestor.GetType())))
      {
        if (ancestor.ParentVM == null ||
            !(ancestor.ParentVM.GetType() == desiredType || desiredType.IsAssignableFrom(ancestor.ParentVM.GetType())))
          return ancestor as T;

        ancestor = ancestor.ParentVM;
      }

      return null;
    }

    /// <summary>
    /// Passes the same map down the whole tree, so an override at any level can look up view-models
    /// by model.
    /// </summary>
    public virtual void ResolveViewModelReferences(Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap)
    {
      foreach (var child in ChildrenVM)
        child.ResolveViewModelReferences(modelToViewModelMap);
    }

    /// <summary>
    /// Bad only when a direct ElementObjectVM child is bad. Child states are not refreshed here,
    /// and with iterateOverChildren false the flag is always cleared.
    /// </summary>
    public virtual void RefreshState(bool iterateOverChildren = true)
    {
      if (iterateOverChildren)
        if (ChildrenVM.Any(t => t is ElementObjectVM && (t as ElementObjectVM).IsInBadState))
        {
          IsInBadState = true;
          return;
        }

      IsInBadState = false;
    }
    public virtual void OnLoaded() // Occurs only on main windows after loading of all objects is completed
      // (but clone is used - loading in this case doesn't exist)
      // Use it for background init which depends on actual state of all objects (for example indirect MapFileInput)
    {
      // The base only forwards the call to the children, depth-first.
      foreach (var child in ChildrenVM)
        child.OnLoaded();
    }
    public virtual void OnCapturedByNewDevice()
    {
      foreach (var child in ChildrenVM)
        child.OnCapturedByNewDevice();
    }

    /// <summary>
    /// Children are updated before this node's own name properties are raised.
    /// </summary>
    public virtual void OnLanguageChanged()
    {
      foreach (var child in ChildrenVM)
        child.OnLanguageChanged();

      RaiseAllNamesProperties(); // IMPORTANT: needed for for example logical scnemes that get names from dictionary...
    }

    /// <summary>
    /// All direct children are checked before any subtree, so a direct child wins over a deeper
    /// match. Models are compared by reference.
    /// </summary>
    public virtual ObjectVM GetDescendantByModel(ObjectM model)
    {
      foreach (var child in ChildrenVM)
        if (child.Model == model)
          return child;

      foreach (var child in ChildrenVM)
      {
        var wanted = child.GetDescendantByModel(model);
        if (wanted != null)
          return wanted;
      }

      return null;
    }
    
    /// <summary>
    /// Needs a DocumentVM at the root, because BrowserRoot is dereferenced without a null check.
    /// </summary>
    public void ExpandBrowserToMe()
    {
      BrowserRoot.BrowserExpandTo(this);
    }

    /// <summary>
    /// Children are updated first. The menus are then rebuilt, because their items depend on the
    /// current user's rights.
    /// </summary>
    public virtual void OnCurrentUserChanged(User newUser)
    {
      foreach (ObjectVM child in ChildrenVMReadOnly)
        child.OnCurrentUserChanged(newUser);

      UpdateContextMenu();
    }

    public virtual bool CanDropToFunctionalSheet(object sheetOwner)
    {
      return false; // Method for derived classes.
    }
    public virtual bool CanDropToFastChannelSheet(object sheetOwner)
    {
      return false; // Method for derived classes.
    }
    
    public virtual bool IsItemMyVisualChild(IBrowserItemVM item)
    {
      return false;
    }

    public virtual void OnHiddenInBrowserByFilterChanged()
    {
      RaisePropertyChanged("IsHiddenInBrowserByFilter");
      UpdateContextMenu();
    }
    /// <summary>
    /// Each object appears once, in the order it is first met. Because DirectAndIndirectDescendants
    /// is virtual, overrides that report indirect items extend the walk.
    /// </summary>
    public List<ObjectVM> CollectAllDirectAndIndirectDescendants(List<ObjectVM> result = null)
    {
      result = result ?? new List<ObjectVM>(); // First object is main project, which is not always ObjectVM

      foreach (var child in DirectAndIndirectDescendants)
      {
        if (!result.Contains(child))
          result.Add(child);

        child.CollectAllDirectAndIndirectDescendants(result);
      }

      return result;
    }

    #region Private, Protected, Internal Methods

    /// <summary>
    /// BeforeMigrate returning false stops the run without a message. DoMigrate returning false
    /// shows an error, and AfterMigrate is skipped.
    /// </summary>
    public void Migrate()
    {
      if (!BeforeMigrate())
        return;

      if (!DoMigrate())
      {
        SafePlcApi.Current.SimpleDialogProvider.ShowError("Migration failed!");
        return;
      }

      AfterMigrate();
    }

    /// <summary>
    /// Builds a path relative to the root. For example, the first child of the root's third child
    /// gets "this.Children[2].Children[0]". If the parent link is set but the parent's list lacks
    /// this object, the segment becomes ".ERROR".
    /// </summary>
    public virtual string GetObjectPath()
    {
      if (ParentVM == null)
        return "this";

      string path = ParentVM.GetObjectPath();

      if (ParentVM.ChildrenVM.Contains(this))
        path += ".Children[" + ParentVM.ChildrenVM.IndexOf(this).ToString() + "]";
      else
        path += ".ERROR";

      return path;
    }

    /// <summary>
    /// Resolves a path from GetObjectPath, starting at this object. For
    /// "this.Children[2].Children[0]", "this." is stripped, ']' is found at 10, child 2 is taken,
    /// and the rest after "]." is resolved on that child, giving its child 0. Malformed,
    /// out-of-range or ".ERROR" segments give null.
    /// </summary>
    public ObjectVM getObjectForObjectPath(string objectPath)
    {
      if (string.IsNullOrEmpty(objectPath))
        return null;
      if (objectPath == "this")
        return this;
      if (objectPath.StartsWith("this."))
        return getObjectForObjectPath(objectPath.Substring("this.".Length));

      string childrenString = "Children[";
      if (!objectPath.StartsWith(childrenString))
        return null;
      int index = objectPath.IndexOf(']', childrenString.Length);
      if (index == -1)
        return null;
      string str = objectPath.Substring(childrenString.Length, index - childrenString.Length);
      int result = 0;
      if (!int.TryParse(str, out result))
        return null;
      if (result < 0 || result >= ChildrenVM.Count)
        return null;

      ObjectVM child = ChildrenVM[result];

      if (objectPath.Length > index + 2)
        return child.getObjectForObjectPath(objectPath.Substring(index + 2));
      else
        return child;
    }
    /// <summary>
    /// Makes both menu bindings reread their properties, which rebuilds the items.
    /// </summary>
    public void UpdateContextMenu()
    {
      RaisePropertyChanged("ContextMenuForBrowser");
      RaisePropertyChanged("ContextMenuForView");
    }

    public bool CanAttachChild(ObjectVM childVM)
    {
      return CheckChildForAttach(childVM) == null;
    }
    /// <summary>
    /// Returns null when attaching is allowed, otherwise a localized reason. The read-only check is
    /// skipped while a document is opening, or while a lockable object is still being created from
    /// a stored object, and title and connector children are exempt from it. Subclasses of a
    /// supported type are accepted. The message lists the types with the trailing ", " removed.
    /// </summary>
    public virtual string CheckChildForAttach(ObjectVM childVM)
    // NOTE: ONLY FOR VIRTUAL. FOR USE IN THIS LEVEL OVERRIDE WITHOUT BASE FUNCTION CALL.
      // Can be overridden to return extra conditions.
    {
      if (!DocumentVM.IsOpening && !(this is ILockableObjectVM && Model.IsCreatingFromStoredObject))
      if (!CanWrite && !(childVM is VisualTitleItemVM) && !(childVM is VisualConnectorVM))
          return LocalizationMgr.GetStringFormat("IDS_Error_Impossible_Attach_Child_Due_To_ReadOnly", this.Name);

      if (ChildrenVM.Contains(childVM))
        return LocalizationMgr.GetStringFormat("IDS_Error_Object_Already_Contains_Child", this.Name,childVM.Name);

      if (SupportedChildTypes != null && SupportedChildTypes.Any() && !SupportedChildTypes.Any(type => type.IsInstanceOfType(childVM)))
      {
        var supported = new StringBuilder();

        foreach (var supportedType in SupportedChildTypes)
          supported.Append(supportedType.ToString() + ", ");

        supported.Remove(supported.Length - 2, 2);

        return LocalizationMgr.GetStringFormat("IDS_Error_Object_Can_Have_Types_Of_Children", Name, supported.ToString());
      }

      return null;
    }
    /// <summary>
    /// Validation is skipped while opening or in replace mode. The model is attached first (unless
    /// it already holds the child). The parent is set next, then the child is inserted at index or
    /// appended if not present. OnChildAttached and the child's OnAttachedToParent run last.
    /// </summary>
    public bool AttachChild(ObjectVM childVM, bool showErrorMsg = false, int? index = null, bool replaceMode = false)
    {
      // Note: index is not regular index of the items, after clear to
      // stream on the n-th index (nth position in the list after clear to stream).

      if (!DocumentVM.IsOpening && !replaceMode)
      {
        string error = CheckChildForAttach(childVM);
        if (error != null)
        {
          if (showErrorMsg)
            SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error, "IDS_Error_Adding_item", MessageBoxButton.OK, MessageBoxImage.Warning);
          return false;
        }
      }

      if (!Model.ChildrenM.Contains(childVM.Model))
        Model.AttachChild(childVM.Model, index);

      // The parent is set before the collection changes, so the collection-change handler and
      // OnChildrenChanged already see the link.
      childVM.ParentVM = this;

      if (index != null)
        ChildrenVM.Insert((int)index,childVM);
      else if (!ChildrenVM.Contains(childVM))
        ChildrenVM.Add(childVM);
       
      OnChildAttached(childVM);
      childVM.OnAttachedToParent ();

      return true;
    }
    
    protected virtual void OnChildAttached(ObjectVM attachedChild) { }
    protected virtual void OnChildDetached(ObjectVM detachedChild) { }

    protected virtual void BeforeDetach () { }
    protected virtual void OnDetached (ObjectVM oldParent) { }
    /// <summary>
    /// Clearing the flag ends the exemption that CheckChildForAttach gives lockable objects being
    /// created from stored objects.
    /// </summary>
    protected virtual void OnAttachedToParent () {
        Model.IsCreatingFromStoredObject = false; 
    }

    protected virtual void BeforeDelete() {
      _isDeletingMe = true;
    }
    protected virtual void OnDeleted() {
      _isDeletingMe = false;
    }

    

    /// <summary>
    /// Reacts to this object's own notifications, except during undo or redo. Selection changes of
    /// objects that report IsDocSelSetFriendly expand the browser, update the document selection
    /// set and refresh the property grid. A rights change re-raises the derived flags, deselects
    /// the object whenever CanRead is raised, and passes the same name to every child, which
    /// repeats this down the tree.
    /// </summary>
    protected override void OnPropertyChanged(string propertyName)
    {
      base.OnPropertyChanged(propertyName);

      if (UndoRoot.Current.IsUndoingOrRedoing)
        return;

      if (propertyName == "IsSelected")
      {
        if(IsDocSelSetFriendly && RootDocument != null)
        {
          ExpandBrowserToMe();
          if (IsSelected)  RootDocument.AddToSelSet(this);
          else             RootDocument.RemoveFromSelSet(this);
          
          RootDocument.UpdatePropertyGrid();
        }
      }
      else if (propertyName == "CanRead" || propertyName == "CanWrite" || propertyName == "CanLink")
      {
        RaisePropertyChanged("IsCanReadMutable");
        RaisePropertyChanged("IsCanWriteMutable");
        RaisePropertyChanged("IsCanLinkMutable");
        RaisePropertyChanged("CanChangeMyProperties");
        RaisePropertyChanged("CanBeDeletedByUser");

        if (propertyName == "CanRead" && IsSelected)
          IsSelected = false;

        foreach (ObjectVM child in ChildrenVMReadOnly)
          child.RaisePropertyChanged(propertyName);
      }
    }
    /// <summary>
    /// The first Delete item acts on the whole selection when deleteAllSelected is set, and on this
    /// object otherwise. Rename in the browser starts inline editing, while in a view it opens the
    /// Rename dialog.
    /// </summary>
    protected virtual IEnumerable<IContextMenuItemVM> GetContextMenu(bool isForBrowser, bool deleteAllSelected)
    {
      if (deleteAllSelected)
      {
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), Commands.DeleteSelectedObjectsCommand, Branding.Icon_Delete_16);
      }
      else
      {
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Delete"), Commands.DeleteObjectCommand, Branding.Icon_Delete_16) { CommandParameter = this };
      }

      if (isForBrowser)
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Rename"),
          new RelayCommand(() => { IsEditingName = true; }, () => IsRenamingAllowed));
      else
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Rename"),
          new RelayCommand(() => { Rename(this); }, () => IsRenamingAllowed));

      // Offers the opposite of the current browser-filter state.
      if (this.IsHiddenInBrowserByFilter)
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_Item_In_Browser"), Commands.ShowItemInBrowserCommand) { CommandParameter = this };
      else
        yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Hide_Item_In_Browser"), Commands.HideItemInBrowserCommand) { CommandParameter = this };

      yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Hide_All_Of_This_Type_In_Browser"), Commands.HideAllItemsOfTypeInBrowserCommand) { CommandParameter = this };
      yield return new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Show_All_Of_This_Type_In_Browser"), Commands.ShowAllItemsOfTypeInBrowserCommand) { CommandParameter = this };
    }


    /// <summary>
    /// Called from the collection-change handler. A Move also triggers OnChildrenMoved with the
    /// moved items.
    /// </summary>
    protected virtual void OnChildrenChanged(NotifyCollectionChangedAction action, IEnumerable<ObjectVM> oldItems, IEnumerable<ObjectVM> newItems)
    {
      OnChildrenChanged();

      if (action == NotifyCollectionChangedAction.Move)
        OnChildrenMoved(newItems);
    }
    protected virtual void OnChildrenChanged()
    { }
    protected virtual void OnChildrenMoved(IEnumerable<ObjectVM> newItems)
    { }

    /// <summary>
    /// Does nothing while a document is opening. Otherwise it raises the changing notification with
    /// newValue passed by reference.
    /// </summary>
    public void RaisePropertyChangingPublic(string key, object originalValue, ref object newValue)
    {
      if (DocumentVM.IsOpening)
        return;

      RaisePropertyChanging(key, originalValue, ref newValue);
    }

    /// <summary>
    /// Loops until the dialog is cancelled, the name is left unchanged, or a valid name is given. A
    /// rejected name shows a warning and reopens the box filled with the rejected text. The old
    /// name comes from this object's PropertyGridName.
    /// </summary>
    protected virtual void Rename(ObjectVM objToRename) // object as a parameter is needed becauem of modifying in derived members.
    {
      if (objToRename == null || !objToRename.IsRenamingAllowed)
        return;

      string oldName = PropertyGridName;
      string nameFromBox = oldName;

      while(true) { 
        nameFromBox = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Rename",
                                                            "IDS_New_Name",
                                                            nameFromBox);

        // ShowEditBox returns null on cancel.
        if (nameFromBox == null || nameFromBox == oldName) // cancelled or same name
          return;

        string errorMessage;

        if (objToRename.CanHaveNewName(nameFromBox, out errorMessage))
        {
          // The batch groups the rename into one undo step.
          Undo.BeginCommandBatch(LocalizationMgr.GetString("IDS_Undo_Rename_Object"));

          objToRename.Name = nameFromBox;

          Undo.EndCommandBatch();
          
          return;
        }

        SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorMessage, LocalizationMgr.GetString("IDS_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
      }
    }
    /// <summary>
    /// Returning false stops Migrate without any message.
    /// </summary>
    protected virtual bool BeforeMigrate()
    { return true; } // returns TRUE if we can start migration
    protected virtual bool DoMigrate()
    { return true; }
    protected virtual void AfterMigrate()
    { }
    #endregion

    /// <summary>
    /// A model already in the map reuses its view-model, otherwise CreateInstance builds one. Its
    /// index in the model parent decides the insert position only when it lies inside the list
    /// built so far. For example, building [M0,M1] in order gives index 0 against a count of 0,
    /// which appends.
    /// </summary>
    private void CreateVMObjectsAsChildren(IEnumerable<ObjectM> objectsM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
    {
      foreach (var childM in objectsM)
      {
          // This condition is needed for PREVIEW's in export sheet: LogicalTreeVM(FROM MODEL) that comes here could contain more LE that one, because
          // it comes from REAL DOCUMENT - and they are surely not according to scheme chosen in export sheet
          if (isPreview && childM is LogicalElementM)
            continue;

        ObjectVM childVM = ((modelToViewModelMap != null && modelToViewModelMap.ContainsKey(childM)) ? modelToViewModelMap[childM] : CreateInstance(childM, this, modelToViewModelMap, isPreview)) as ObjectVM; 
          
        if (childVM != null)
        {
          int index = -1;
          if (childM.ParentM != null)
            index = childM.ParentM.GetIndexOfChild(childM);

          if (index >= 0 && index < ChildrenVM.Count())
            AttachChild(childVM, false, index);
          else
            AttachChild(childVM);
        }
      }
    }

    /// <summary>
    /// Hands the close request to the parent, which decides what to do.
    /// </summary>
    private void OnRequestClose()
    {
      if (ParentVM != null)
        ParentVM.OnChildRequestClose(this);
    }

    /// <summary>
    /// Returns false only for an empty list. The list is copied before deletion starts. When a
    /// functional scheme is active, functional visuals of affected peripherals are removed from
    /// their sheets first, and a peripheral whose visual was removed this way is not passed to
    /// DoDelete. Afterwards, peripherals unsupported by their master device are offered for
    /// deletion, and the first master is selected if no device is active.
    /// </summary>
    public static bool DeleteObjects(IList<IDeletableObj> objectsToDelete, DocumentVM doc) // objects are deleted with doc deletion methods,
    // because some of the objects mist be deleted on more locations.
    {
      if (!objectsToDelete.Any())
        return false;

      // Evaluated once, before any object is deleted.
      bool isCurrentActiveSchemeFC = doc.ActiveSchemeVM != null && doc.ActiveSchemeVM.SchemeType == SchemeTypeM.Functional;
      
      foreach (var objectToDelete in objectsToDelete.ToArray())
      {
        var needToReloadFC = false;
        // Captured before deletion, for the reconnection step that follows it.
        var deviceParent = objectToDelete is LogicalDeviceVM ? ((LogicalDeviceVM)objectToDelete).ParentDeviceVM : null;

        if (isCurrentActiveSchemeFC)
        {
          HashSet<LogicalElementVM> logicalElementsVMDueToDelete = new HashSet<LogicalElementVM>();

          LogicalElementVM logElement = objectToDelete as LogicalElementVM;
          if (logElement != null && logElement.IsPeripheral)
          {
            var peripheralForFC = logElement.GetVisualElementForSchemeType(SchemeTypeM.Functional);
            if (peripheralForFC != null && peripheralForFC.ParentSheetVM != null)
            {
              logicalElementsVMDueToDelete.Add(logElement);
              needToReloadFC = true;
            }
          }
          else
          {
            // Sheet deletion still goes through DoDelete. Only its peripherals' functional visuals
            // are detached here.
            SheetVM sheetVM = objectToDelete as SheetVM;
            if (sheetVM != null)
              foreach (var visualItemWithPeripheral in sheetVM.ChildrenVMReadOnly.OfType<VisualElementVM>()
                .Where(vis => vis.LogicalElementVM != null && vis.LogicalElementVM.IsPeripheral))
                logicalElementsVMDueToDelete.Add(visualItemWithPeripheral.LogicalElementVM);
          }

          if (logicalElementsVMDueToDelete.Any())
            foreach (var lEVM in logicalElementsVMDueToDelete)
            {
              var visualElement = lEVM.GetVisualChildForSchemeType(SchemeTypeM.Functional);

              if (visualElement != null && visualElement.ParentSheetVM != null)
              {
                VisualUpdateDispatcher.Singleton.RaiseEvent(visualElement, VisualUpdateDispatcher.EventDeleteOnSheet);
                visualElement.ParentSheetVM.DetachChild(visualElement);
              }
            }
        }

       
        // LogicalTreeVM or VisualTreeVM is root element and we can't delete them, so we check for other classes here
        if (!needToReloadFC && objectToDelete.DoDelete())
          if (objectToDelete is LogicalElementVM)
            ((LogicalElementVM)objectToDelete).ReloadFC(doc);

        if (objectToDelete is LogicalDeviceVM && deviceParent != null)
          deviceParent.TryReconnectTiedToLogDevAddrResources();
      }

      #region Check for children (peripheral) that do not match according to protoid (suported types,..)
      // Because encoder has antother protoid, because encoder block was put on sheet...

      List<LogicalElementVM> wrongElementsVM = new List<LogicalElementVM>();

      // Checks every real master device for peripheral children whose InstanceLogicalType is not
      // in its supported list.
      foreach (var device in doc.LogicalTreeVM.RealMasterDevicesVM)
      {
        var supportedChildren = device.GetSupportedPeripheralChildren();

        wrongElementsVM.AddRange(
            device.ChildrenVMReadOnly.OfType<LogicalElementVM>().Where(
                element => element.IsPeripheral && !supportedChildren.Contains(element.InstanceLogicalType)
                )
          );
      }
      #endregion #region

      #region If wrong elements was found, ask and delete them

      if (wrongElementsVM.Count > 0)
      {
        var toDelete = new StringBuilder();

        foreach (var el in wrongElementsVM)
          toDelete.AppendLine(el.Name);

        // Elements are deleted only when the user answers Yes.
        if (SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(SafePLC.Core.LocalizationMgr.GetString("IDS_Peripherals_Cannot_Connect_So_Delete") + "\n\n" + toDelete, "IDS_Delete", MessageBoxButton.YesNo, MessageBoxImage.Warning) == MessageBoxResult.Yes)
          foreach (var el in wrongElementsVM)
            el.DoDelete();
      }
      #endregion #region

      // Selects the first real master device when neither a master nor a complex device is active.
      if (doc.ActiveMasterDevice == null && doc.ActiveComplexDevice == null)
      {
        LogicalDeviceVM master = doc.LogicalTreeVM.RealMasterDevicesVM.FirstOrDefault();
        if (master != null)
          master.MakeSingleSelected();
      }

      return true;
    }

    /// <summary>
    /// Picks the view-model class by exact model type, so a subclass of a listed model reaches the
    /// exception. NetworkVM, the visual terminals and VisualGroupVM always get false for their
    /// boolean argument, whatever isPreview is.
    /// </summary>
    public static ObjectVM CreateInstance(ObjectM model, ObjectVM parentVM, Dictionary<ICloneableObj, IObjectVM> modelToViewModelMap, bool isPreview)
    {
      Type modelType = model.GetType();

      if (modelType == typeof(SchemeM))
        return new SchemeVM((model as SchemeM), modelToViewModelMap);

      if (modelType == typeof(SheetM))
        return new SheetVM((model as SheetM), modelToViewModelMap);

      if (modelType == typeof(VisualConnectorM))
        return new VisualConnectorVM((model as VisualConnectorM), modelToViewModelMap);

      if (modelType == typeof(VisualItemM))
        return new VisualItemVM((model as VisualItemM), modelToViewModelMap, isPreview);

      if (modelType == typeof(VisualChildItemM))
        return new VisualChildItemVM((model as VisualChildItemM), modelToViewModelMap, isPreview);

      if (modelType == typeof(VisualTextItemM))
        return new VisualTextItemVM((model as VisualTextItemM), modelToViewModelMap, isPreview);

      if (modelType == typeof(VisualTitleItemM))
        return new VisualTitleItemVM((model as VisualTitleItemM), modelToViewModelMap,isPreview);

      if (modelType == typeof(LogicalTreeM))
        return new LogicalTreeVM((model as LogicalTreeM), modelToViewModelMap);

      if (modelType == typeof(VisualTreeM))
        return new VisualTreeVM((model as VisualTreeM), modelToViewModelMap);

      if (modelType == typeof(LogicalItemM))
        return new LogicalItemVM((model as LogicalItemM), modelToViewModelMap, isPreview);

      if (modelType == typeof(LogicalDeviceM))
        return new LogicalDeviceVM((model as LogicalDeviceM), modelToViewModelMap, isPreview);

      if (modelType == typeof(LogicalTitleM))
        return new LogicalTitleVM((model as LogicalTitleM), modelToViewModelMap, isPreview);

      if (modelType == typeof(LogicalConnectorM))
        return new LogicalConnectorVM((model as LogicalConnectorM), modelToViewModelMap);

      if (modelType == typeof(NetworkM))
        return new NetworkVM((model as NetworkM), modelToViewModelMap, false);

      if (modelType == typeof(LogicalTerminalInM))
        return new LogicalTerminalInVM((model as LogicalTerminalInM), modelToViewModelMap, isPreview);

      if (modelType == typeof(LogicalTerminalOutM))
        return new LogicalTerminalOutVM((model as LogicalTerminalOutM), modelToViewModelMap, isPreview);

      if (modelType == typeof(VisualTerminalInM))
        return new VisualTerminalInVM((model as VisualTerminalInM), modelToViewModelMap, false);

      if (modelType == typeof(VisualTerminalOutM))
        return new VisualTerminalOutVM((model as VisualTerminalOutM), modelToViewModelMap, false);

      if (modelType == typeof(LogicalGroupM))
        return new LogicalGroupVM((model as LogicalGroupM), modelToViewModelMap, isPreview);
      
      if (modelType == typeof(VisualGroupM))
        return new VisualGroupVM((model as VisualGroupM), modelToViewModelMap, false);

      if (modelType == typeof(LogicalGroupInterfaceM))
        return new LogicalGroupInterfaceVM((model as LogicalGroupInterfaceM), modelToViewModelMap, isPreview);

      if (modelType == typeof(ConnectionManagerM))
        return new ConnectionManagerVM((model as ConnectionManagerM), modelToViewModelMap);

      if (modelType == typeof(LogicalSDBusGroupM))
        return new LogicalSDBusGroupVM((model as LogicalSDBusGroupM), modelToViewModelMap, isPreview);

      if (modelType == typeof(LogicalEncoderCombItemM))
      {
        // For "ProfileBlock", the first visual is the primary one. A later visual with the same
        // LibraryName and no parent is removed from the model when the primary has a parent. If
        // several match, only the last one is removed.
        if ((model as LogicalEncoderCombItemM).InstanceLogicalType.Equals("ProfileBlock"))
        {
          VisualElementM primaryVis = null;
          VisualElementM remove = null;
          foreach (VisualElementM vis in (model as LogicalEncoderCombItemM).VisualElementsM)
          {
            if (primaryVis == null)
              primaryVis = vis;
            else if (vis.LibraryName.Equals(primaryVis.LibraryName) && primaryVis.ParentM != null && vis.ParentM == null) // not null becuase when visual item has null parent - it is not deleted.. (this is a bug for visual item, and in another cases)
              remove = vis;
          }

          if (remove != null)
            (model as LogicalEncoderCombItemM).RemoveVisualChild(remove);
        }
        return new LogicalEncoderCombItemVM((model as LogicalEncoderCombItemM), modelToViewModelMap, isPreview);
      }

      if (modelType == typeof(ExportElementM))
        return new ExportElementVM((model as ExportElementM), modelToViewModelMap, isPreview);

      if (modelType == typeof(ExportTreeM))
        return new ExportTreeVM((model as ExportTreeM), modelToViewModelMap);

      throw new Exception("Model class has not assigned ViewModel class!");
    }
    #endregion


 


    /// <summary>
    /// Not recorded with Undo and has no equality check, so every assignment raises IsEditingName.
    /// </summary>
    public bool IsEditingName
    {
      get { return _isEditingName; }
      set
      {
        _isEditingName = value;
        RaisePropertyChanged("IsEditingName");
      }
    }

    public virtual bool IsDeletingMe {  get { return _isDeletingMe; } }
    
    /// <summary>
    /// The setter always leaves edit mode first. It then ignores blank text and text equal to
    /// PropertyGridName, UserName or Name, so re-entering the localized default or the raw model
    /// name stores nothing. A rejected name shows a warning, and an accepted one is stored in a
    /// single undo batch.
    /// </summary>
    public string BrowserNameToEdit
    {
      get { return PropertyGridName; }
      set
      {
        IsEditingName = false;

        if (!IsRenamingAllowed)
          return;

        if (string.IsNullOrWhiteSpace(value))
          return;

        if (value == PropertyGridName)
          return;

        if (value == UserName)
          return;

        if (value == Name)
          return;

        string errorMessage;

        if (!CanHaveNewName(value, out errorMessage))
        {
          SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errorMessage, LocalizationMgr.GetString("IDS_Warning"), MessageBoxButton.OK, MessageBoxImage.Warning);
          return;
        }

        Undo.BeginCommandBatch(LocalizationMgr.GetString("IDS_Undo_Rename_Object"));
        Name = value;
        Undo.EndCommandBatch();
      }
    }

    /// <summary>
    /// Defaults to false.
    /// </summary>
    public virtual bool HasAddToFunctionalIcon { get { return false; } }
    public virtual bool HasAddToFastChannelIcon { get { return false; } }  
  }
}
