using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Input;
using System.Windows.Media;
using SafePLC.Core.Interfaces;

namespace SafePLC.MVVM.ViewModel.Browser
{
    public interface IBrowserItemVM : IHasHelp
    {
        string BrowserName { get; }
        ImageSource Icon { get; }

        /// <summary>
        /// Children come as an ICollectionView, so filtering and sorting apply in the view without
        /// changing the source.
        /// </summary>
        ICollectionView ChildrenForBrowser { get; }
        /// <summary>
        /// Top of the tree this item belongs to.
        /// </summary>
        IBrowserItemVM BrowserRoot { get; }

        bool IsSelected { get; set; }
        bool IsExpanded { get; set; }
        /// <summary>
        /// Read-only here. IsHiddenInBrowserByFilter is the settable filter state that feeds into
        /// it.
        /// </summary>
        bool IsVisibleInBrowser { get; }
        bool HasAddToFunctionalIcon { get; }
        bool HasAddToFastChannelIcon { get; }
        bool IsInBadState { get; }

        /// <summary>
        /// True for item that does NOT jump to Element Definition (means IBrowserItemVM was not 
        /// defined for visual scheme).
        /// It can jump to LibraryId if print_reports (File>new) or network attribs (in wiring scheme)
        /// are underlying this item. 
        /// If item has no LibraryId and no definition, than BrowserItemToView does nothing.
        /// </summary>
        /// <remarks>
        /// Type checking instead of cast
        /// </remarks>
        bool IsVisualObject { get; }

        bool IsLogicalObject { get; }


        /// <remarks>
        /// Folders (or groups) does not have definitions. No icon for folders, or change folder icon
        /// when expanded or collapsed. MW.BrowserItemToView does nothing.
        /// 
        /// Tooltip for folder: if user double-clicks on folder, 
        /// Lib editor will open with definition of the first item in that folder.
        /// </remarks>
        bool IsFolder { get; }


        /// <remarks>
        /// IsVisibleInBrowser==false when:
        /// - filter item contains text that doesn't fit any item name in browser;
        /// - print report in the document but not in the config scheme when filter is active;
        /// - print report in the document but not in the config scheme when print report 
        /// filter member is active - print reports are not present in dev scheme anymore)
        /// </remarks>
        bool IsHiddenInBrowserByFilter { get; set; }

        bool IsEditingName { get; set; }
        /// <summary>
        /// Text being edited while IsEditingName is true, kept apart from BrowserName.
        /// </summary>
        string BrowserNameToEdit { get; set; }

        /// <summary>
        /// To ignore accidental shownewfoldername bug right after clicking on a item.
        /// </summary>
        bool EditingNameJustEnded { get; set; }
        /// <summary>
        /// Library id used by BrowserItemToView when the item has no definition.
        /// </summary>
        string LibraryIdForBrowser { get; }

        ICommand BrowserItemToViewCommand { get; }
        ICommand SwitchToEditingMode { get; }
        ICommand CancelEditingMode { get; }

        /// <summary>
        /// Only called on document load (after parsing finished??)
        /// </summary>
        bool BrowserExpandTo(IBrowserItemVM toItem);

        bool IsAnyDescendantsInBrowserSelected();
        /// <summary>
        /// Fills the list passed in instead of returning a new one. returnLogicalChildren defaults
        /// to true.
        /// </summary>
        void GetSelectedBrowserDescendants(IList<IBrowserItemVM> result, bool returnLogicalChildren = true);

        /// <summary>
        /// sheetOwner is an object, the same type that ICanvas.GetSheetOwner returns.
        /// </summary>
        bool CanDropToFunctionalSheet(object sheetOwner);
        bool CanDropToFastChannelSheet(object sheetOwner);

        /// <summary>
        /// Tests whether the given item is one of this item's visual children.
        /// </summary>
        bool IsItemMyVisualChild(IBrowserItemVM item);
    }
}
