/*
 * Ctrl+V command that pastes clipboard content onto the active sheet at its cursor position,
 * recorded as one undo step. CanExecute requires a writable active sheet that ClipboardHelper can
 * paste to. OnExecute resets the action mode, clears the document selection and returns the result
 * of PlaceFromClipboard.
 */
using System.Text;
using System.Windows.Input;
using SafePLC.Core.Commands;
using SafePLC.Core.UndoFw;

namespace SafePLC.Core.Commands
{
    #region Paste
    internal class PasteCommand : UndoBaseCommand
    {
            public PasteCommand()
            : base("IDS_Undo_Paste_Items")
            {
                Gesture = new KeyGesture(Key.V, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl", true) + "+V");
            }
        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter)) return false;

            // The null check comes first because the next line reads the sheet's properties.
            if (ActiveSheet == null) return false;
            if (!ActiveSheet.CanWrite || !ClipboardHelper.CanPasteTo(ActiveSheet)) return false;
            return true;
        }
        protected override bool OnExecute(object parameter)
        {
            var vml = new MVVM.ViewModel.ViewModelLocator();
            vml.MainVM.ActionMode = ActionModes.None;
            ActiveDocument.ClearSelSet();

            ClipboardHelper helper = new ClipboardHelper() { ActiveSheet = ActiveSheet };
            return helper.PlaceFromClipboard(ActiveSheet.CursorPos);
        }
    }
    #endregion
}
