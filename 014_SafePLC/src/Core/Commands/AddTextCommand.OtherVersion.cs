/*
 * Drops the library entry IDE_Text_All onto the active sheet as an undoable step named
 * IDS_Undo_Add_Text, then switches the first text item created into editing. It is enabled only
 * when there is a main view model, a writable active sheet, and ActionMode is Normal.
 */
using SafePLC.MVVM.Model;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Commands
{
    internal sealed class AddTextCommand : UndoBaseCommand
    {
        public AddTextCommand() : base("IDS_Undo_Add_Text") {}

        public override bool CanExecute(object parameter)
        {
            return MainVM != null
                    && ActiveSheet != null
                    && MainVM.ActionMode == ActionModeM.Normal
                    && ActiveSheet.CanWrite;
        }

        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument == null) return false;
            var pt = (PointReference)parameter;

            // A null parameter, or one whose Point has no value, places the text at (0,0).
            Point aPoint = (pt != null && pt.Point.HasValue) ? pt.Point.Value : new Point();

            var results = ActiveSheet.DoLibraryDrop("IDE_Text_All", aPoint, true, null);

            // If the drop returns null or no VisualTextItemVM, editing is skipped and true is
            // still returned.
            var newText = results?.OfType<MVVM.ViewModel.Document.VisualTextItemVM>().FirstOrDefault();
            if (newText != null)
            {
                newText.IsEditing = true;
            }
            return true;
        }
    }
}
