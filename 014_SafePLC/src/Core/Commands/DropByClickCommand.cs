/*
 * Places a library element on the active sheet at the clicked position, but only while the main
 * view model is in no action mode. The clicked object's definition id drives DoLibraryDrop, and
 * the first created text item goes straight into editing. The pending drop-by-click object is then
 * cleared.
 */
using System.Linq;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
	internal sealed class DropByClickCommand : BaseCommand
	{
		public override bool CanExecute(object parameter)
		{
			var args = (DropByClickEventArgs)parameter;

			bool retVal = new ViewModelLocator().MainVM.ActionMode == ActionModes.None && args.DraggableObj is ObjectVM;

			return retVal;
		}

		protected override bool OnExecute(object parameter)
		{
			var args = (DropByClickEventArgs)parameter;
			SheetVM activeSheet = MainVM.DocVM.ActiveSchemeVM.ActiveSheetVM;

			if (args == null || !(args.DraggableObj is MVVM.ViewModel.Document.Base.ElementObjectVM))
			{
				return false;
			}
			string libId = (args.DraggableObj as MVVM.ViewModel.Document.Base.ElementObjectVM).ModelAsElementObjectM.GetDefinition().Id;
			var newItems = activeSheet.DoLibraryDrop(libId, args.Position, true);
			if (newItems != null)
			{
				var textItem = newItems.OfType<VisualTextItemVM>().FirstOrDefault();
				if (textItem != null)
				{
					textItem.IsEditing = true;
				}
			}

			// Cleared even when the drop created nothing.
			var mainVM = new ViewModelLocator().MainVM;
			mainVM.ObjectToDropByClick = null;

			return true;
		}
	}
}
