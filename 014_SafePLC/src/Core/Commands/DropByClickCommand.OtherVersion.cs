using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// This command handles addition of DFB to the document by double click
    /// </summary>
    internal sealed class DropByClickCommand : BaseCommand
    {
        /// <summary>
        /// If in Accordance with the working mode returns true and
        /// if the parameter is ObjectVM
        /// </summary>
        /// <param name="parameter"></param>
        /// <returns></returns>
        public override bool CanExecute(object parameter)
        {
            var args = (DropByClickEventArgs)parameter;
            // A null parameter passes the cast and fails the null check; a parameter of any other
            // type throws.
            return new ViewModelLocator().MainVM.ActionMode == ActionMode.Normal && args != null && args.DraggableObj is ObjectVM;
        }

        protected override bool OnExecute(object parameter)
        {
            var args = (DropByClickEventArgs)parameter;
            var activeSheetVM = MainVM.DocVM.ActiveSchemeVM.ActiveSheetVM;

            // CanExecute accepts any ObjectVM, but only an ElementObjectVM can be dropped; others
            // return false here.
            if (args == null || !(args.DraggableObj is ElementObjectVM))
                return false;

            var dfbId = ((ElementObjectVM)args.DraggableObj).ModelAsElementObjectM.GetDefinition().Id;
            var coll = activeSheetVM.DoLibraryDrop(dfbId, args.Position, true);
            if (coll != null)
            {
                // The first created text item enters edit mode so its text can be typed at once.
                var textItem = coll.OfType<VisualTextItemVM>().FirstOrDefault();
                if (textItem != null)
                {
                    textItem.IsEditing = true;
                }
            }
            // Cleared after a drop whether or not DoLibraryDrop returned items.
            new ViewModelLocator().MainVM.ObjectToDropByClick = null;
            return true;
        }
    }
}
