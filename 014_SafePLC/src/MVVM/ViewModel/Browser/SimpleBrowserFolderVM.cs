/*
 * Presents one folder node of the device browser tree, whose children are its sub-folders followed
 * by a filtered view of its logical children. Selection is mirrored into the parent device and
 * into the document's selection set, and expansion, visibility and name changes are recorded
 * through the undo framework before fields are assigned. Inline renaming runs through
 * IsEditingName and BrowserNameToEdit, and the rename command wraps the change in one undo batch.
 * Expand-to, selection and scheme queries recurse through child items. Tree view sheets are
 * notified and given property holders taken from this folder, its sub-folders or the whole device.
 */
using GalaSoft.MvvmLight.Command;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.View;
using SafePLC.MVVM.ViewModel.ContextMenu;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace SafePLC.MVVM.ViewModel.Browser
{
    internal class SimpleBrowserFolderVM : ViewModelUndo, IBrowserItemVM, IHasHelp, ISelectionObj, Model.TreeViewScheme.ITreeViewPropertyHolder
    {
        #region fields
        private bool _isSelected;

        private string _ownName;

        /// <summary>
        /// Resource key that BrowserName localizes whenever the folder has no own name.
        /// </summary>
        private readonly string _IDSName;
        private readonly ImageSource _icon;
        /// <summary>
        /// Zero means no explicit size was given, and IconSize then falls back to the icon's width.
        /// </summary>
        private readonly int _iconSize;

        private readonly LogicalDeviceVM _parentDeviceVM;
        private readonly UndoObservableCollection<ObjectVM> _logicalChildren;
        private readonly UndoObservableCollection<SimpleBrowserFolderVM> _foldersChildren;

        /// <summary>
        /// Logical type names a LogicalElementVM child must have to be shown under this folder.
        /// </summary>
        private IEnumerable<string> _childrenFilterLogicalTypes;

        private SchemeTypeM[] _allowedSchemes;
        private readonly IEnumerable<ContextMenuItemVM> _contextMenuItems;

        /// <summary>
        /// Held only for the inline edit box; unlike the other state fields, it is not recorded in
        /// undo.
        /// </summary>
        private bool _isEditingName;
        #endregion fields

        public ICommand SwitchToEditingMode { get; private set; }
        public ICommand CancelEditingMode { get; private set; }

        public SimpleBrowserFolderVM(LogicalDeviceVM parentDeviceVM, string IDS_Name, string ownName, ImageSource icon, int? iconSize,
            UndoObservableCollection<SimpleBrowserFolderVM> foldersChildren,
            UndoObservableCollection<ObjectVM> logicalChildren, IEnumerable<string> childrenFilterLogicalTypes, SchemeTypeM[] allowedSchemes,
            ContextMenuItemVM[] contextMenuItems = null, int index = 0)
        {
            _parentDeviceVM = parentDeviceVM;
            _childrenFilterLogicalTypes = childrenFilterLogicalTypes;

            _logicalChildren = logicalChildren;
            _foldersChildren = foldersChildren;

            _allowedSchemes = allowedSchemes;

            _index = index;

            // Sub-folders are added before logical children, so they always come first in the
            // browser; a null collection adds no container and so adds no children.
            if (foldersChildren != null)
            {
                _childrenForBrowser.Add(new CollectionContainer { Collection = _foldersChildren });
            }
            if (logicalChildren != null)
            {
                // The filtered view is built once, here, so the composite keeps this view instance
                // for the folder's whole lifetime.
                _childrenForBrowser.Add(new CollectionContainer { Collection = FilteredLogicalChildren });
            }

            _IDSName = IDS_Name;
            _ownName = ownName;
            _icon = icon;
            // A null size leaves _iconSize at 0, which IconSize reads as "use Icon.Width".
            if (iconSize != null)
            {
                _iconSize = iconSize.Value;
            }

            BrowserItemToViewCommand = new RelayCommand(BringToView);
            SwitchToEditingMode = new RelayCommand(() => { IsEditingName = !IsEditingName; });
            // Leaving edit mode without committing raises BrowserNameToEdit, so the edit box text
            // is reloaded from the current BrowserName.
            CancelEditingMode = new RelayCommand(() =>
            {
                IsEditingName = false;
                // set selection editing box's text.
                RaisePropertyChanged("BrowserNameToEdit");
            });

            // Capacity is the caller's items plus one for Rename, which is always appended last;
            // for example, two items passed in give a capacity of 3 with Rename third.
            var ctxManuItems = new List<ContextMenuItemVM>((contextMenuItems == null ? 0 : contextMenuItems.Length) + 1);
            if (contextMenuItems != null) { ctxManuItems.AddRange(contextMenuItems); }
            ctxManuItems.Add(new ContextMenuItemVM(LocalizationMgr.GetString("IDS_Rename"),
                new RelayCommand(() => { IsEditingName = true; })));
            _contextMenuItems = ctxManuItems;
        }

        #region browser item properties

        private bool _isExpanded = true;
        private bool _isVisible = true;
        public ICommand BrowserItemToViewCommand { get; private set; }
        private readonly int _index;
        public int Index
        {
            get { return _index; }
        }

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Returning on an equal value means no undo entry and no repeated selection-set or
                // property-grid updates.
                if (_isSelected == value)
                {
                    return;
                }

                // Before the change is recorded, the master root expands every ancestor so the
                // newly selected folder can be seen in the tree.
                if (value && ParentDeviceVM != null)
                {
                    LogicalDeviceVM masterRoot = ParentDeviceVM.RootAsMasterDevice;
                    if (masterRoot != null)
                    {
                        masterRoot.BrowserExpandTo(this);
                    }
                }

                // The old and new values go to undo before assignment, so undoing a selection
                // restores the previous flag.
                Undo.OnChangingField(this, "_isSelected", _isSelected, value);
                _isSelected = value;
                RaisePropertyChanged("IsSelected");

                // select folder in logical object's FolderOfOwner
                var parentDeviceVM = ParentDeviceVM;
                if (parentDeviceVM != null)
                {
                    // notify logical object about being selected
                    if (_isSelected)
                    {
                        // The device is told only about selection; deselection has no device
                        // callback.
                        parentDeviceVM.OnFolderIsSelected(this);
                    }

                    DocumentVM parentDocument = parentDeviceVM.ParentDocumentVM;
                    if (parentDocument != null)
                    {
                        if (_isSelected)
                        {
                            parentDocument.AddToSelSet(this);
                        }
                        else
                        {
                            parentDocument.RemoveFromSelSet(this);
                        }
                        // The property grid is refreshed on both selection and deselection, after
                        // the selection set has changed.
                        parentDocument.UpdatePropertyGrid();
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get { return _isExpanded; }
            set
            {
                if (_isExpanded == value)
                {
                    return;
                }

                Undo.OnChangingField(this, "_isExpanded", _isExpanded, value, true);
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }

        public bool IsVisibleInBrowser
        {
            get { return _isVisible; }
            set
            {
                if (_isVisible == value)
                {
                    return;
                }

                // This is the only setter here that passes discardCommand: true to the undo
                // recorder.
                Undo.OnChangingField(this, "_isVisible", _isVisible, value, true, discardCommand: true);
                _isVisible = value;
                RaisePropertyChanged("IsVisibleInBrowser");
            }
        }

        public string OwnName
        {
            get { return _ownName; }
            // There is no equality check, so assigning the same name still records undo and
            // notifies. BrowserName is the property raised because it is derived from OwnName.
            private set
            {
                Undo.OnChangingField(this, "_ownName", _ownName, value, true);
                _ownName = value;
                RaisePropertyChanged("BrowserName");

                // notify logic device that folders were changed
                if (ParentDeviceVM != null)
                {
                    ParentDeviceVM.OnFolderNameChanged(this);
                }
            }
        }

        /// <summary>
        /// Folders are never hidden by the browser filter: the getter is constant and the setter
        /// ignores its value.
        /// </summary>
        public bool IsHiddenInBrowserByFilter
        {
            get { return false; }
            set { }
        }

        // IBrowserItemVM Interface
        public string IDSName
        {
            get { return _IDSName; }
        }
        // IBrowserItemVM Interface
        public ImageSource Icon
        {
            get { return _icon; }
        }
        public double IconSize
        {
            // For example, _iconSize 0 with a 16-wide icon gives 16; _iconSize 24 gives 24;
            // _iconSize 0 with no icon gives 0.
            get { return _iconSize == 0 && Icon != null ? Icon.Width : _iconSize; }
        }

        public LogicalDeviceVM ParentDeviceVM
        {
            get { return _parentDeviceVM; }
        }

        /// <summary>
        /// The folder stands for a master device in the PMT export structure.
        /// </summary>
        public bool IsMaster { get; set; }

        /// <summary>
        /// The property holders of a master folder: the elements of its device.
        /// </summary>
        public IEnumerable<ElementObjectVM> GetAllPropertyHoldersForMaster()
        {
            // Without a parent device, the result is empty; otherwise it is every LogicalElementVM
            // descendant of the device.
            return ParentDeviceVM == null
                ? Enumerable.Empty<ElementObjectVM>()
                : ParentDeviceVM.GetAllDescendantsAs<LogicalElementVM>().Cast<ElementObjectVM>();
        }

        /// <summary>
        /// The property holders under this folder and its sub-folders (PMT export structure).
        /// </summary>
        public IEnumerable<ElementObjectVM> GetAllPropertyHoldersForPmt()
        {
            // Depth-first: this folder's own element children come first, then each sub-folder's
            // result in folder order.
            return LogicalChildren.OfType<ElementObjectVM>()
                .Concat(FoldersChildren.SelectMany(folder => folder.GetAllPropertyHoldersForPmt()));
        }

        public List<TreeViewScheme.ITreeViewSheet> LinkedTreeViewSheets { get; } = new List<TreeViewScheme.ITreeViewSheet>();

        /// <summary>
        /// A folder's property holders: its own elements, everything under it, or (for a master
        /// folder) everything of its device.
        /// </summary>
        public IEnumerable<ElementObjectVM> GetPropertyHolders(TreeViewBrowserSelectionStrategy strategy)
        {
            // Any strategy other than the two named cases, including the master case, uses all
            // elements of the parent device.
            switch (strategy)
            {
                case TreeViewBrowserSelectionStrategy.ThisObjects:
                    // Each branch builds a list, so callers get a snapshot that later collection
                    // changes do not alter.
                    return LogicalChildren.OfType<ElementObjectVM>().ToList();
                case TreeViewBrowserSelectionStrategy.ThisObjectsChildren:
                    return GetAllPropertyHoldersForPmt().ToList();
                default:
                    return GetAllPropertyHoldersForMaster().ToList();
            }
        }

        /// <summary>
        /// This and the following handlers forward to the tree view sheet helpers with this folder
        /// as the property owner.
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

        public UndoObservableCollection<ObjectVM> LogicalChildren
        {
            get { return _logicalChildren; }
        }

        public System.Collections.ObjectModel.ObservableCollection<SimpleBrowserFolderVM> FoldersChildren
        {
            get { return _foldersChildren; }
        }

        private readonly CompositeCollection _childrenForBrowser = new CompositeCollection();
        public ICollectionView ChildrenForBrowser
        {
            // A new CollectionViewSource is made on every read, so each access returns a fresh
            // view over the same composite built in the constructor.
            get
            {
                var cvs = new CollectionViewSource { Source = _childrenForBrowser };
                return cvs.View;
            }
        }
        public IBrowserItemVM BrowserRoot
        {
            get
            {
                if (ParentDeviceVM == null)
                {
                    return null;
                }
                return ParentDeviceVM.BrowserRoot;
            }
        }
        public IEnumerable<IContextMenuItemVM> ContextMenuForBrowser
        {
            // The stored items are copied into a new array on every read.
            get { return GetContextMenu().ToArray(); }
        }

        public IEnumerable<string> ChildrenFilterLogicalTypes
        {
            get { return _childrenFilterLogicalTypes; }
            set
            {
                // The change is recorded in undo, but no change notification is raised here.
                Undo.OnChangingField(this, "_childrenFilterLogicalTypes", _childrenFilterLogicalTypes, value, true, true);
                _childrenFilterLogicalTypes = value;
            }
        }
        public SchemeTypeM[] AllowedSchemes
        {
            get { return _allowedSchemes; }
        }

        public string BrowserName
        {
            // For example, OwnName "Inputs" gives "Inputs"; a null or empty OwnName gives the
            // localized text of _IDSName.
            get { return !String.IsNullOrEmpty(OwnName) ? OwnName : LocalizationMgr.GetString(_IDSName); }
        }
        #endregion browser item properties

        /// <summary>
        /// Only two kinds of logical child pass the filter: a LogicalElementVM whose
        /// InstanceLogicalType is in ChildrenFilterLogicalTypes, and a SheetVM owned by this
        /// folder's parent device. Anything else in LogicalChildren is hidden.
        /// </summary>
        private ICollectionView FilteredLogicalChildren
        {
            get
            {
                var cvs = new CollectionViewSource { Source = LogicalChildren };
                var logChildrenCVS = cvs.View;
                logChildrenCVS.Filter = o => (o is LogicalElementVM && IsLogInstanceLogicalTypeInChildrenTypes(((LogicalElementVM)o).InstanceLogicalType))
                    || ((o is SheetVM) && ((o as SheetVM).Owner == ParentDeviceVM))
                    ;
                return logChildrenCVS;
            }
        }

        public void OnLanguageChanged()
        {
            // Sub-folders are refreshed recursively; logical children get no notification from
            // here.
            RaisePropertyChanged("BrowserName");

            if (FoldersChildren != null)
            {
                foreach (var innerBrFolder in FoldersChildren)
                {
                    innerBrFolder.OnLanguageChanged();
                }
            }
        }

        /// <summary>
        /// This folder's own selection is left as it is. Each descendant is cleared through its
        /// IsSelected setter, so every change is recorded in undo and removed from the document
        /// selection set.
        /// </summary>
        public void DeselectSubFolders()
        {
            if (FoldersChildren != null)
            {
                foreach (var innerBrFolder in FoldersChildren)
                {
                    innerBrFolder.IsSelected = false;
                    innerBrFolder.DeselectSubFolders();
                }
            }
        }

        // IBrowserItemVM Interface
        public bool BrowserExpandTo(IBrowserItemVM toItem)
        {
            // Depth-first search: when a child path reaches toItem, each folder on that path sets
            // IsExpanded as the recursion unwinds. If nothing is found, all expansion states stay
            // unchanged.
            if (toItem == this)
            {
                return true;
            }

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

        // IBrowserItemVM Interface
        public bool IsAnyDescendantsInBrowserSelected()
        {
            // Returns on the first selected item found, checking this folder before its children.
            if (IsSelected)
            {
                return true;
            }
            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
            {
                if (child.IsAnyDescendantsInBrowserSelected())
                {
                    return true;
                }
            }
            return false;
        }

        // IBrowserItemVM Interface
        public void GetSelectedBrowserDescendants(IList<IBrowserItemVM> result, bool returnLogicalChildren = true)
        {
            // Pre-order collection into a list the caller supplies; returnLogicalChildren is only
            // passed on to the children.
            if (IsSelected)
            {
                result.Add(this);
            }
            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
            {
                child.GetSelectedBrowserDescendants(result, returnLogicalChildren);
            }
        }

        public bool CanDropToFunctionalSheet(object sheetOwner)
        {
            return false;
        }

        public bool CanDropToFastChannelSheet(object sheetOwner)
        {
            return false;
        }

        /// <summary>
        /// Only sub-folders are searched, not logical children. A selected folder counts only if
        /// its own AllowedSchemes contains the scheme; for example, a selected folder with a null
        /// AllowedSchemes is skipped and the search goes on into its sub-folders.
        /// </summary>
        public bool IsMeOrMySubFolderSelectedAndHasAllowedScheme(SchemeTypeM allowedSchemeTypeM)
        {
            if (IsSelected && AllowedSchemes != null && AllowedSchemes.Contains(allowedSchemeTypeM))
            {
                return true;
            }

            if (FoldersChildren != null &&
                FoldersChildren.Any(folderChild => folderChild.IsMeOrMySubFolderSelectedAndHasAllowedScheme(allowedSchemeTypeM)))
            {
                return true;
            }

            return false;
        }

        public bool IsItemMyVisualChild(IBrowserItemVM item)
        {
            return false;
        }

        #region browser item private methods

        /// <summary>
        /// Does nothing without a parent device or without allowed schemes. If the active scheme is
        /// not allowed, each allowed scheme is tried in order until SetActiveScheme succeeds. Then
        /// the first sheet owned by the device is brought to view, unless the active sheet already
        /// belongs to the device.
        /// </summary>
        private void BringToView()
        {
            if (ParentDeviceVM == null)
            {
                // nothing to do
                return;
            }

            if (AllowedSchemes != null && AllowedSchemes.Length > 0)
            {
                // change scheme to the first available allowed scheme
                if (!AllowedSchemes.Contains(ParentDeviceVM.ParentDocumentVM.ActiveSchemeVM.SchemeType))
                {
                    foreach (var allowedSchemeType in AllowedSchemes)
                    {
                        if (ParentDeviceVM.ParentDocumentVM.SetActiveScheme(allowedSchemeType))
                        {
                            break;
                        }
                    }
                }

                // bring sheet with appropriate device to view
                var sheets = ParentDeviceVM.ParentDocumentVM.ActiveSchemeVM.ChildrenVMReadOnly.OfType<SheetVM>().Where(s => s.Owner == ParentDeviceVM);
                if (sheets.Any() && !sheets.Contains(ParentDeviceVM.ParentDocumentVM.ActiveSchemeVM.ActiveSheetVM))
                {
                    sheets.First().BringToView();
                }
            }
        }

        private IEnumerable<IContextMenuItemVM> GetContextMenu()
        {
            return _contextMenuItems;
        }

        private void Rename()
        {
            // A null result or an unchanged name leaves everything as it was; otherwise a new undo
            // command is opened before OwnName records its change.
            var resultingName = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Rename", "IDS_New_Name", BrowserName);

            // check if name changed
            if (resultingName != null && resultingName != BrowserName)
            {
                // begin single command
                Undo.NewUndoCommand("IDS_Undo_Rename_Browser_Folder");

                // set new name
                OwnName = resultingName;
            }
        }

        public bool HasAddToFunctionalIcon
        {
            get { return false; }
        }

        public bool HasAddToFastChannelIcon
        {
            get { return false; }
        }

        public bool IsInBadState
        {
            get { return false; }
        }

        public bool EditingNameJustEnded { get; set; }

        public bool IsEditingName
        {
            get { return _isEditingName; }
            set
            {
                // There is no equality check and no undo recording; every assignment raises the
                // notification.
                _isEditingName = value;
                RaisePropertyChanged("IsEditingName");
            }
        }

        /// <summary>
        /// The setter always leaves edit mode first. It ignores blank text and text equal to
        /// OwnName. While OwnName is empty, it also ignores text equal to the localized default, so
        /// accepting the default does not turn it into an own name. For example, with no own name
        /// and a default of "Inputs", "Inputs" is ignored and "Safety IO" becomes the own name.
        /// </summary>
        public string BrowserNameToEdit
        {
            get { return BrowserName; }
            set
            {
                IsEditingName = false;
                if (String.IsNullOrWhiteSpace(value)) { return; }
                if (value == OwnName) { return; }
                // do not change the name if the current name was set by the resource file
                if (String.IsNullOrWhiteSpace(OwnName) && value == LocalizationMgr.GetString(_IDSName)) { return; }

                // BrowserName is read before OwnName changes, so the undo description holds the
                // old name followed by the new one.
                Undo.BeginCommandBatch(LocalizationMgr.GetStringFormat("IDS_Undo_Rename_Folder_In_Browser", BrowserName, value));
                OwnName = value;                
                Undo.EndCommandBatch();
            }
        }
        #endregion browser item private methods

        public bool IsVisualObject
        {
            get { return false; }
        }
        public bool IsFolder
        {
            get { return true; }
        }

        #region logical object logic
        /// <summary>
        /// A null filter or an empty type gives false, so a folder with no filter shows no
        /// LogicalElementVM children, only sheets owned by its device.
        /// </summary>
        private bool IsLogInstanceLogicalTypeInChildrenTypes(string logInstanceLogicalType)
        {
            if (ChildrenFilterLogicalTypes == null || string.IsNullOrEmpty(logInstanceLogicalType))
            {
                return false;
            }

            return ChildrenFilterLogicalTypes.Contains(logInstanceLogicalType);
        }
        #endregion logical object logic

        #region hit test stuff
        public bool CanHitTest { get { return false; } }
        #endregion hit test stuff

        #region Help

        /// <summary>
        /// Null unless a derived class overrides it.
        /// </summary>
        public virtual string HelpKeyword
        {
            get { return null; }
        }
        /// <summary>
        /// A keyword is returned only when exactly one object is selected and it implements
        /// IHasHelp; with two selected items, for example, the result is null.
        /// </summary>
        public string HelpKeywordOfSelectedItem
        {
            get
            {
                var doc = _parentDeviceVM.RootDocument;
                if (doc != null && doc.SelectionSet != null && doc.SelectionSet.Count == 1)
                {
                    var helpObj = doc.SelectionSet.First() as IHasHelp;
                    if (helpObj != null)
                    {
                        return helpObj.HelpKeyword;
                    }
                }
                return null;
            }
        }
        #endregion

        #region ISelectionObj
        /// <summary>
        /// These selection members return constants, except IsHighlighted, which simply stores its
        /// value.
        /// </summary>
        public bool UseTolerantSelect { get { return false; } }
        public bool IsHighlighted { get; set; }
        public bool IsLogicalObject { get { return false; } }
        public ISelectionObj LogicalSelection { get { return null; } }
        #endregion ISelectionObj

        #region IBrowserItemVM
        public string LibraryIdForBrowser { get { return null; } }
        #endregion

    }
}
