/*
 * An undoable command that sets the browser-filter hidden flag on one item, on every document
 * descendant sharing the item's library id, or on every descendant, depending on Mode. The
 * constructor picks the undo name's resource key from the mode and the show flag.
 */
using System.Linq;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Browser;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands.BrowserCommands
{
    class ShowHideItemInBrowserCommand : UndoBaseCommand
    {
        #region SubTypes

        public enum Mode
        {
            OneItem,
            AllOfType,
            All
        }
        #endregion
        #region Fields
        private readonly bool _show;
        private readonly Mode _mode;
        #endregion
        #region Constructor
        public ShowHideItemInBrowserCommand(bool show, Mode mode):base("")
        {
            _show = show;
            _mode = mode;
            switch (_mode)
            {
                default:
                    break;
                case Mode.OneItem:
                    UndoName = _show ? "IDS_Show_Item_In_Browser" : "IDS_Hide_Item_In_Browser";
                    break;
                case Mode.AllOfType:
                    UndoName = _show ? "IDS_Show_All_Of_This_Type_In_Browser" : "IDS_Hide_All_Of_This_Type_In_Browser";
                    break;
                case Mode.All:
                    UndoName = _show ? "IDS_Show_All_Items_In_Browser" : "IDS_Hide_All_Items_In_Browser";
                    break;
            }
        }

        #endregion
        #region Overrides

        /// <summary>
        /// Mode.All needs only an active document. The other modes also need the parameter to be an
        /// IBrowserItemVM.
        /// </summary>
        public override bool CanExecute(object parameter)
        {
            if (ActiveDocument == null)
                return false;
            if (_mode == Mode.All)
                return true;
            if (parameter == null)
                return false;
            if (!(parameter is IBrowserItemVM))
                return false;
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument == null)
                return false;

            if (_mode == Mode.All)
            {
                foreach (ObjectVM desc in ActiveDocument.GetDescendants())
                {
                    desc.IsHiddenInBrowserByFilter = !_show;
                }
                return true;
            }

            IBrowserItemVM browserItem = parameter as IBrowserItemVM;
            if (browserItem == null)
                return false;

            switch (_mode)
            {
                case Mode.OneItem:
                    browserItem.IsHiddenInBrowserByFilter = !_show;
                    return true;
                case Mode.AllOfType:
                    // An item with a null or empty library id breaks out of the switch, so the
                    // command returns false and changes nothing.
                    if (string.IsNullOrEmpty(browserItem.LibraryIdForBrowser))
                        break;
                    // Descendants are matched by plain string equality of LibraryIdForBrowser with
                    // the parameter item's id.
                    foreach (ObjectVM desc in ActiveDocument.GetDescendants().Where(desc => desc.LibraryIdForBrowser == browserItem.LibraryIdForBrowser))
                    {
                        desc.IsHiddenInBrowserByFilter = !_show;
                    }
                    return true;
            }

            // Reached for an empty library id or for any mode not handled above.
            return false;
        }

        #endregion
    }
}
