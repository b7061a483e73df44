/*
 * Pastes clipboard content onto the active sheet at its cursor position as one undo step labelled
 * IDS_Undo_Paste_Items, bound to Ctrl+V. It is enabled only when the base allows it, a sheet is
 * active and writable, and ClipboardHelper accepts that sheet. Executing resets the action mode,
 * clears the selection and returns whatever ClipboardHelper.PlaceFromClipboard reports.
 */
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Windows.Input;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Paste Document Library Objects from clipboard to active sheet
    /// </summary>
    class PasteCommand : UndoBaseCommand
    {
        public PasteCommand() : base("IDS_Undo_Paste_Items")
        {
            KeyGesture ks = new KeyGesture(Key.V, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+V");
            this.Gesture = ks;
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;

            // The null check comes first because the next check reads the sheet's properties.
            if (this.ActiveSheet == null)
                return false;

            if (!this.ActiveSheet.CanWrite || !ClipboardHelper.CanPasteTo(this.ActiveSheet))
                return false;

            return true;
        }
        protected override bool OnExecute(object parameter)
        {
            var vml = new ViewModelLocator();
            vml.MainVM.ActionMode = ActionModes.None;

            // pri vkladani by se fokus elementu mel ztratit tak, aby element nebyl ani vybrany
            ActiveDocument.ClearSelSet(null);

            ClipboardHelper helper = new ClipboardHelper();
            helper.ActiveSheet = ActiveSheet;

            return helper.PlaceFromClipboard(this.ActiveSheet.CursorPos);
        }
    }
}
