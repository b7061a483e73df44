/*
 * Runs the active document's AddTitleItemCommand with a null argument, and returns false without
 * doing anything when no document is active.
 */
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;
namespace SafePLC.Core.Commands
{
    internal sealed class AddTitleCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            var aDoc = ActiveDocument;
            if (aDoc == null) return false;
            aDoc.AddTitleItemCommand.Execute(null);
            return true;
        }
    }
}
