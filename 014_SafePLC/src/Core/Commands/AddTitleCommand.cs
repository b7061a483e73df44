/*
 * Runs the active document's AddTitleItemCommand; because of the as-cast, an active document that
 * is not a DocumentVM counts as none and false is returned.
 */
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Commands
{
    sealed class AddTitleCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            DocumentVM doc = ActiveDocument as DocumentVM;
            if (doc == null)
                return false;

            doc.AddTitleItemCommand.Execute(null);

            return true;
        }
    }
}
