/*
 * Models one folder node in the export browser tree, which groups subfolders and export elements
 * under a device. The constructor merges the subfolder collection and a filtered view of the
 * logical children into one composite list. The recursive tree methods (expand-to, selection
 * gathering, active-user refresh) walk that list through ChildrenForBrowser. A selection change is
 * recorded for undo and then passed on to the parent device, the document's selection set and the
 * property grid. Renaming runs through the editing-mode commands and BrowserNameToEdit, and the
 * active-user flag is computed bottom-up as the OR of the children's flags.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows.Media;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.ViewModel.Document.Export
{
    internal class ExportBrowserFolderVM : ViewModelUndo, IBrowserExportItemVM, ISelectionObj
    {
        #region ExportFoldersEditing

        /// <summary>
        /// Toggles IsEditingName on each execution, while CancelEditingMode below always turns it
        /// off.
        /// </summary>
        public System.Windows.Input.ICommand SwitchToEditingMode { get; private set; }
        /// <summary>
        /// Besides leaving edit mode, cancelling re-raises BrowserNameToEdit so a bound edit box
        /// drops the typed text and shows the current name again.
        /// </summary>
        public System.Windows.Input.ICommand CancelEditingMode { get; private set; }
        #endregion

        #region IBrowserExportItemVM

        private bool _isSelected;
        public System.Windows.Input.ICommand BrowserItemToViewCommand { get; private set; }

        /// <summary>
        /// Folders start expanded and visible; both flags are undo-recorded when they change.
        /// </summary>
        private bool _isExpanded = true;

        private bool _isVisible = true;

        /// <summary>
        /// User-given name, which may be null or empty; BrowserName then falls back to the
        /// localized text of _IDSName.
        /// </summary>
        private string _ownName;
        private readonly string _IDSName;
        private readonly ImageSource _icon;
        /// <summary>
        /// Stays 0 when no size is passed to the constructor, and IconSize reads 0 as "use the
        /// icon's own width".
        /// </summary>
        private readonly int _iconSize;
        private readonly LogicalDeviceVM _parentDeviceVM;
        private readonly UndoObservableCollection<ObjectVM> _logicalChildren;
        private readonly UndoObservableCollection<ExportBrowserFolderVM> _foldersChildren;
        /// <summary>
        /// Holds the subfolders followed by the filtered logical children, and is filled once in
        /// the constructor. Items added to either wrapped collection still show, because the
        /// containers hold the collections rather than copies of their items.
        /// </summary>
        private readonly System.Windows.Data.CompositeCollection _childrenForBrowser = new System.Windows.Data.CompositeCollection();
        /// <summary>
        /// Folder path that an ExportElementVM's BrowserFolderPath must equal exactly for the
        /// element to appear under this folder.
        /// </summary>
        private string _childrenFilter;
        private readonly IEnumerable<ContextMenu.ContextMenuItemVM> _contextMenuItems;
        private bool _isEditingName;
        private readonly int _index;
        /// <summary>
        /// Cached result of the last active-user refresh for this folder's subtree.
        /// </summary>
        private bool _isAnyUserActiveForAnyProperty;
        public ExportBrowserFolderVM(LogicalDeviceVM parentDeviceVM, string IDS_Name, string ownName, ImageSource icon, int? iconSize, UndoObservableCollection<ExportBrowserFolderVM> foldersChildren, UndoObservableCollection<ObjectVM> logicalChildren, string childrenFilter, ContextMenu.ContextMenuItemVM[] contextMenuItems = null, int index = 0)
        {
            _parentDeviceVM = parentDeviceVM;
            _childrenFilter = childrenFilter;
            _logicalChildren = logicalChildren;
            _foldersChildren = foldersChildren;
            _index = index;
            // Subfolders are added first so they are listed above the elements. A null collection
            // is skipped, so a leaf folder can pass null for either collection.
            if (foldersChildren != null)
                _childrenForBrowser.Add(new System.Windows.Data.CollectionContainer { Collection = _foldersChildren });
            if (logicalChildren != null)
                _childrenForBrowser.Add(new System.Windows.Data.CollectionContainer { Collection = FilteredLogicalChildren });
            // This runs through the parent device's export tree, so it does nothing when there is
            // no parent device or no export tree yet.
            RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();

            _IDSName = IDS_Name;
            _ownName = ownName;
            _icon = icon;
            // A null iconSize leaves _iconSize at 0, so IconSize falls back to the icon width.
            if (iconSize != null)
                _iconSize = (int)iconSize;

            BrowserItemToViewCommand = new GalaSoft.MvvmLight.Command.RelayCommand(BringToView);
            SwitchToEditingMode = new GalaSoft.MvvmLight.Command.RelayCommand(() => IsEditingName = !IsEditingName);
            CancelEditingMode = new GalaSoft.MvvmLight.Command.RelayCommand(() =>
            {
                IsEditingName = false; RaisePropertyChanged("BrowserNameToEdit");
            });

            // The capacity is the caller's item count plus one, because Rename is always appended
            // as the last entry. For example, two caller items give capacity 3, with Rename third.
            var contextMenu = new List<ContextMenu.ContextMenuItemVM>((contextMenuItems == null ? 0 : contextMenuItems.Length) + 1);
            if (contextMenuItems != null)
                contextMenu.AddRange(contextMenuItems);
            contextMenu.Add(new ContextMenu.ContextMenuItemVM(Core.LocalizationMgr.GetString("IDS_Rename", true),
                                                              new GalaSoft.MvvmLight.Command.RelayCommand(() => IsEditingName = true)));
            _contextMenuItems = contextMenu;
        }

        public System.ComponentModel.ICollectionView ChildrenForBrowser
        {
            get
            {
                // Each read wraps the composite in a new CollectionViewSource, so every caller
                // gets its own view. The recursive methods enumerate this view to reach both
                // subfolders and the filtered elements.
                var itemSource = new System.Windows.Data.CollectionViewSource { Source = _childrenForBrowser };
                return itemSource.View;
            }
        }

        public int Index { get { return _index; } }
        public bool IsSelected
        {
            get { return _isSelected; }

            set
            {
                // An unchanged value returns early, so setting the same value again neither
                // records undo nor touches the document selection.
                if (_isSelected == value) return;
                // Expansion happens before the field changes: the master device opens the browser
                // down to this folder so the newly selected node is visible.
                if (value &&  ParentDeviceVM != null)
                {
                    LogicalDeviceVM masterDevice = ParentDeviceVM.RootAsMasterDevice;
                    if (masterDevice != null)
                        masterDevice.BrowserExpandTo(this);
                }
                // The old and new values are recorded for undo before the field is assigned.
                Undo.OnChangingField(this, "_isSelected", _isSelected, value);
                _isSelected = value;
                RaisePropertyChanged("IsSelected");

                if (ParentDeviceVM != null)
                {
                    var wholeDevVM = ParentDeviceVM;

                    // Only selection calls the device's folder-selection hook, and it passes null;
                    // deselection skips that call.
                    if (_isSelected)
                    {
                        wholeDevVM.OnFolderIsSelected(null);
                    }

                    var docVM = wholeDevVM.ParentDocumentVM;
                    if (docVM != null)
                    {
                        // The document selection set and property grid are kept in step with this
                        // flag, so selecting several folders adds each one to the set.
                        if (_isSelected)
                            docVM.AddToSelSet(this);
                        else
                            docVM.RemoveFromSelSet(this);
                        docVM.UpdatePropertyGrid();
                    }
                }
            }
        }

        public bool IsExpanded
        {
            get
            {
                return _isExpanded;
            }
            set
            {
                if (_isExpanded == value)
                    return;

                Undo.OnChangingField(this, "_isExpanded", _isExpanded, value, true, true);
                _isExpanded = value;
                RaisePropertyChanged("IsExpanded");
            }
        }
        public bool IsVisibleInBrowser
        {
            get
            {
                return _isVisible;
            }
            set
            {
                if (_isVisible == value)
                    return;

                Undo.OnChangingField(this, "_isVisible", _isVisible, value, true, true);
                _isVisible = value;
                RaisePropertyChanged("IsVisibleInBrowser");
            }
        }

        public string OwnName
        {
            get
            {
                return _ownName;
            }
            // The setter is private, so only the rename paths change the name. It raises
            // BrowserName because that is the displayed text, and it has no equality check, so
            // each assignment records undo.
            private set
            {
                Undo.OnChangingField(this, "_ownName", _ownName, value, true, true);
                _ownName = value;
                RaisePropertyChanged("BrowserName");
            }
        }
        public bool IsHiddenInBrowserByFilter { get { return false; } set { } }
        public string IDSName { get { return _IDSName; } }
        public ImageSource Icon { get { return _icon; } }

        // returns icon's width if IconSize is unknown
        public double IconSize
        {
            get
            {
                // For example, a _iconSize of 0 with an icon 24 units wide returns 24, and with no
                // icon it returns 0.
                if (_iconSize == 0 && Icon != null)
                    return Icon.Width;
                return _iconSize;
            }
        }

        public LogicalDeviceVM ParentDeviceVM { get { return _parentDeviceVM; } }
        public UndoObservableCollection<ObjectVM> LogicalChildren { get { return _logicalChildren; } }
        public System.Collections.ObjectModel.ObservableCollection<ExportBrowserFolderVM> FoldersChildren { get { return _foldersChildren; } }

        public IBrowserItemVM BrowserRoot
        {
            get
            {
                return ParentDeviceVM == null ? null : ParentDeviceVM.BrowserRoot;
            }
        }

        public IEnumerable<ContextMenu.IContextMenuItemVM> ContextMenuForBrowser
        {
            get
            {
                // ToArray hands the menu a snapshot of the list built in the constructor.
                return GetContextMenu().ToArray();
            }
        }

        public string ChildrenFilter
        {
            get
            {
                return _childrenFilter;
            }
            // The change is recorded for undo but raises no notification and does not refresh the
            // filtered view. The filter reads the field only when the view next evaluates its
            // items.
            set
            {
                Undo.OnChangingField(this, "_childrenFilter", _childrenFilter, value, true, true);
                _childrenFilter = value;
            }
        }

        public bool IsAnyUserActiveForAnyProperty
        {
            get
            {
                return _isAnyUserActiveForAnyProperty;
            }
            set
            {
                if (_isAnyUserActiveForAnyProperty == value)
                    return;

                Undo.OnChangingField(this, "_isAnyUserActiveForAnyProperty", _isAnyUserActiveForAnyProperty, value, true);
                _isAnyUserActiveForAnyProperty = value;
                RaisePropertyChanged("IsAnyUserActiveForAnyProperty");
            }
        }

        private System.ComponentModel.ICollectionView FilteredLogicalChildren
        {
            get
            {
                var itemSource = new System.Windows.Data.CollectionViewSource { Source = LogicalChildren };

                System.ComponentModel.ICollectionView retVal = itemSource.View;
                // Delegate for determining whether the object
                // is included in the view.
                retVal.Filter = o => o is ExportElementVM && ((ExportElementVM)o).BrowserFolderPath == _childrenFilter;

                return retVal;
            }
        }

        public string BrowserName
        {
            // A null or empty OwnName shows the localized default, which is why OnLanguageChanged
            // only needs to re-raise BrowserName.
            get { return string.IsNullOrEmpty(OwnName) ? Core.LocalizationMgr.GetString(_IDSName, true) : OwnName; }
        }
        #endregion

        #region IBrowserItemVM Members

        public bool CanHitTest { get { return false; } }

        public bool UseTolerantSelect { get { return false; } }

        public bool IsHighlighted { get; set; }

        public ISelectionObj LogicalSelection
        {
            get
            {
                return null;
            }
        }
        #endregion

        #region IBrowserItemVM-Only Members

        public string LibraryIdForBrowser { get { return null; } }

        #endregion

        #region IBrowserFunctionVM-Only Members

        public bool HasAddToFunctionalIcon { get { return false; } }

        public bool HasAddToFastChannelIcon { get { return false; } }

        public bool IsInBadState { get { return false; } }
        #endregion

        #region Renaming

        public bool EditingNameJustEnded { get; set; }
        public bool IsEditingName
        {
            get
            {
                return _isEditingName;
            }

            set
            {
                // There is no equality check, so every set raises IsEditingName, including when
                // the value is set to false repeatedly.
                _isEditingName = value;
                RaisePropertyChanged("IsEditingName");
            }
        }
        public string BrowserNameToEdit
        {
            get
            {
                return BrowserName;
            }
            set
            {
                // Edit mode closes first, so every commit ends editing, including commits that are
                // then ignored.
                IsEditingName = false;
                if (string.IsNullOrWhiteSpace(value))
                    return; // cancelled by user

                if (value == OwnName)
                    return; // no change

                // Keeping OwnName empty here means the folder keeps following the localized
                // default when the language changes.
                if (string.IsNullOrWhiteSpace(OwnName) && value == Core.LocalizationMgr.GetString(_IDSName, true))
                {
                    // no change, empty name replaced with default
                    return;
                }
                // The undo description is formatted with the old BrowserName, read before OwnName
                // changes, and the batch makes the rename a single undo step.
                Core.UndoFw.Undo.BeginCommandBatch(Core.LocalizationMgr.GetStringFormat("IDS_Undo_Rename_Folder_In_Browser", BrowserName, value));
                // rename it
                OwnName = value;
                Core.UndoFw.Undo.EndCommandBatch();
            }
        }
        #endregion
        public bool IsVisualObject
        {
            get { return false; }
        }
        public bool IsFolder
        {
            get
            {
                return true;
            }
        }

        public virtual string HelpKeyword
        {
            get
            {
                return null;
            }
        }
        public string HelpKeywordOfSelectedItem
        {
            get
            {
                // A keyword is returned only when exactly one item is selected and that item
                // implements IHasHelp; otherwise the result is null.
                var doc = _parentDeviceVM.RootDocument;
                if ((doc != null) && (doc.SelectionSet != null) && (doc.SelectionSet.Count == 1))
                {
                    var help = System.Linq.Enumerable.First(doc.SelectionSet) as Core.Interfaces.IHasHelp;
                    if (help != null)
                        return help.HelpKeyword;
                }

                return null;
            }
        }
        public bool IsLogicalObject
        {
            get { return false; }
        }

        public int CheckmarkIconSize { get { return 16; } }

        #region Localization

        public void OnLanguageChanged()
        {
            // Only subfolders are notified recursively; elements in the composite list are not
            // visited here.
            RaisePropertyChanged("BrowserName");

            if (FoldersChildren != null)
                foreach (var folderChild in FoldersChildren)
                    folderChild.OnLanguageChanged();

        }
        #endregion

        /// <summary>
        /// Clears selection depth-first through the setter, so each subfolder is also removed from
        /// the document selection set. This folder's own selection is left unchanged.
        /// </summary>
        public void DeselectSubFolders()
        {
            if (FoldersChildren != null)
            {
                foreach (var folder in FoldersChildren)
                {
                    folder.IsSelected = false;
                    folder.DeselectSubFolders();
                }
            }
        }

        /// <summary>
        /// Runs a depth-first search that stops at the first match and expands each folder on the
        /// way back up. For example, a search from the root that finds the item under folder A
        /// expands A and then the root.
        /// </summary>
        public bool BrowserExpandTo(IBrowserItemVM toItem)
        {
            if (toItem == this)
                return true;

            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
                if (child.BrowserExpandTo(toItem))
                {
                    IsExpanded = true;
                    return true;
                }

            return false;
        }

        /// <summary>
        /// Returns as soon as this node or any descendant reports a selection.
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

        /// <summary>
        /// Collects selected items in pre-order, this folder before its children. A null list is
        /// ignored, and the flag is only passed on to descendants.
        /// </summary>
        public void GetSelectedBrowserDescendants(IList<IBrowserItemVM> result, bool returnLogicalChildren = true)
        {
            if (result == null)
                return;

            if (IsSelected)
                result.Add(this);

            foreach (var child in ChildrenForBrowser.OfType<IBrowserItemVM>())
                child.GetSelectedBrowserDescendants(result, returnLogicalChildren);
        }

        public bool CanDropToFunctionalSheet(object sheetOwner)
        {
            return false;
        }

        public bool CanDropToFastChannelSheet(object sheetOwner)
        {
            return false;
        }

        public bool IsItemMyVisualChild(IBrowserItemVM item)
        {
            return false;
        }

        public bool RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren()
        {
            // this folder contains ExportElements, each with active users; if any of them has active users, this folder also shows an active icon
            bool isAnyUserActiveForAnyProperty = false;

            // The loop does not break, so every child refreshes its own flag even after an active
            // child has been found.
            foreach (var exportBrowserItem in ChildrenForBrowser.OfType<IBrowserExportItemVM>())
                if (exportBrowserItem.RefreshIsAnyUserActiveForAnyPropertyOnSelfAndChildren())
                    // one of our children has active users, so we should also show an active icon
                    isAnyUserActiveForAnyProperty = true;

            // Assigning through the property records undo and notifies only when the value
            // changes, and the result is returned so the parent folder can OR it.
            return IsAnyUserActiveForAnyProperty = isAnyUserActiveForAnyProperty;
        }

        /// <summary>
        /// Delegates to the parent device's export tree, so the refresh covers the whole tree
        /// rather than just this folder's branch.
        /// </summary>
        public void RefreshIsAnyUserActiveForAnyPropertyOnWholeTree()
        {
            var deviceVM = ParentDeviceVM;
            var exportTreeVM = deviceVM == null ? null : deviceVM.ExportTreeVM;

            if (exportTreeVM != null)
                exportTreeVM.RefreshIsAnyUserActiveForAnyPropertyOnWholeTree();
        }

        #region ExportFoldersEditing

        /// <summary>
        /// The dialog returns null on cancel; a cancelled dialog or an unchanged name leaves the
        /// folder as it is. Otherwise one undo command wraps the new name.
        /// </summary>
        private void Rename()
        {
            var newName = SafePlcApi.Current.SimpleDialogProvider.ShowEditBox("IDS_Rename", "IDS_New_Name", BrowserName);
            if (newName != null && newName != BrowserName)
            {
                Core.UndoFw.Undo.NewUndoCommand("IDS_Undo_Rename_Browser_Folder");
                OwnName = newName;
            }
        }

        #endregion

        private void BringToView()
        {
            var parentDevice = ParentDeviceVM;
        }

        private IEnumerable<ContextMenu.IContextMenuItemVM> GetContextMenu()
        {
            return _contextMenuItems;
        }
    }
}
