/*
 * Places the library text item IDE_Text_All on the active sheet as an undoable step named
 * IDS_Undo_Add_Text, then opens the first resulting VisualTextItemVM for editing. It is enabled
 * only when a main view model and a writable active sheet exist and ActionMode is None.
 */
using SafePLC.Core.Commands;
using SafePLC.MVVM.ViewModel.Document;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Commands
{
    sealed class AddTextCommand : UndoBaseCommand
    {
        #region Constructors

        public AddTextCommand() : base("IDS_Undo_Add_Text")
        {
        }

        #endregion

        #region Overriden Methods

        public override bool CanExecute(object parameter)
        {
            return MainVM != null && ActiveSheet != null && MainVM.ActionMode == ActionModes.None && ActiveSheet.CanWrite;
        }

        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument == null)
                return false;

            var p = (PointReference)parameter;
            // Without a parameter or a point value, the text is placed at (0,0).
            Point point = p != null && p.Point != null ? p.Point.Value : new Point();

            var items = ActiveSheet.DoLibraryDrop("IDE_Text_All", point);
            // A null drop result, or one with no text item, skips editing; the command still
            // reports success.
            var visualTextItemVM = items != null ? items.OfType<VisualTextItemVM>().FirstOrDefault() : null;
            if (visualTextItemVM != null)
            {
                visualTextItemVM.IsEditing = true;
            }

            return true;
        }

        #endregion
    }
}
