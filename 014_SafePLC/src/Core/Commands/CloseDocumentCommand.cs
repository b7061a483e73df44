/*
 * Decides whether the active document may close: outside testing mode, a dirty document prompts
 * Yes/No/Cancel, and closing proceeds unless the user cancels or the requested save fails.
 */
using System.Windows;

namespace SafePLC.Core.Commands
{
    internal sealed class CloseDocumentCommand : BaseCommand
    {
        protected override bool OnPreExecute(object parameter)
        {
            return true;
        }

        protected override bool OnExecute(object parameter)
        {
            if (ActiveDocument != null && ActiveDocument.IsDocumentDirty && !MainVM.IsTestingMode)
            {
                MessageBoxResult result = SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(
                    LocalizationMgr.GetString("IDS_Save_Changes"),
                    LocalizationMgr.GetString("IDS_Application_Title"),
                    MessageBoxButton.YesNoCancel);
                if (result == MessageBoxResult.Cancel)
                    return false;
                // Yes closes only after a successful save, while No falls through to true and
                // discards the changes.
                if (result == MessageBoxResult.Yes && !Commands.SaveDocumentCommand.TryExecute())
                    return false;
            }
            return true;
        }

        protected override void OnPostExecute(object parameter, bool isAborted)
        {
        }
    }
}
