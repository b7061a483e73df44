/*
 * Leaves any action mode by setting it to None and clearing the object waiting to be dropped by a
 * click. When pasting mode is left while a sheet is active, the selection is first cleared, the
 * sheet itself is selected and the clipboard is reset.
 */
namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Command that sets <see cref="MVVM.ViewModel.MainVM.ActionMode"/> to None.
    /// </summary>
    internal sealed class CancelActionModeCommand : BaseCommand
    {
        #region Overrides
        protected override bool OnExecute(object parameter)
        {
            if (MainVM.ActionMode == ActionModes.PastingMode && MainVM.IsAnyActiveSheet())
            {
                ActiveDocument.ClearSelSet();
                ActiveDocument.ActiveSchemeVM.ActiveSheetVM.IsSelected = true;
                ClipboardHelper.ResetClipboard(ActiveDocument);
            }
            MainVM.ActionMode = ActionModes.None;
            MainVM.ObjectToDropByClick = null;

            return true;
        }
        #endregion
    }
}
