/*
 * Starts an empty document. It closes the current one, reloads the library, builds a new
 * DocumentVM from MainVM.LibraryVM and reloads the language. Undo recording is off while it does
 * this, and the undo history is cleared afterwards. It also records the command as a fresh script
 * line.
 */
using SafePLC.Core.UndoFw;
using SafePLC.Core.GlobalObjects;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePlcBase;

namespace SafePLC.Core.Commands
{
    internal sealed class NewDocumentCommand : BaseCommand
    {
        public NewDocumentCommand()
        {
            // Binds Ctrl+N. The third argument is just the display text, built from the localized
            // name of the Ctrl key plus "+N".
            Gesture = new System.Windows.Input.KeyGesture(System.Windows.Input.Key.N, System.Windows.Input.ModifierKeys.Control,LocalizationMgr.GetString("IDS_Key_Ctrl", true)+"+N");    
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
            {
                return false;
            }

            return MainVM.CanManipulateDocument;
        }

        public void WriteNewDocumentCommandToScript()
        {
            WriteCommnadToScript(null);
        }

        protected override bool OnExecute(object parameter)
        {
            //попытка закрыть текущий документ
            if (!Commands.CloseDocumentCommand.TryExecute(null))
            {
                return false;
            }

            // The caller's undo setting is saved here. Every exit after this point has to restore
            // it, as the library-error branch does.
            bool isUndoEnabled = UndoRoot.Current.IsUndoEnabled;
            UndoRoot.Current.IsUndoEnabled = false;

            MainVM.CurrentFilePath = string.Empty;
            MainVM.LastExportedLibraryPath = string.Empty;
            
            string errMsg = "";
            // LoadLibrary signals failure by filling errMsg. Any text is shown to the user, and
            // the command returns false, after the old document has already been closed and both
            // paths cleared.
            SafePlcApi.Current.LibraryProvider.LoadLibrary(ref errMsg, null);
            if (!string.IsNullOrEmpty(errMsg))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(errMsg);
                UndoRoot.Current.IsUndoEnabled = isUndoEnabled;
                return false;
            }
              
            MainVM.DocVM = new DocumentVM(MainVM.LibraryVM);
            SafePlcApi.Current.LocalizationMgr.ReloadLanguage(null);

            UndoRoot.Current.IsUndoEnabled = isUndoEnabled;
	        // Undo is re-enabled before Clear, so the new document starts with an empty history,
	        // and the steps from the old document cannot be undone.
	        UndoRoot.Current.Clear();

            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            RestartScriptRecording();
            
            string strCommand = GetType().Name;
            string filename = parameter as string;
            if (!string.IsNullOrEmpty(filename))
            {
                // For example, parameter "a.spl" gives "NewDocumentCommand;Filename=a.spl". A null
                // or non-string parameter leaves just the class name.
                strCommand += ";Filename=" + filename;
            }

            AddLineToScript(strCommand);
        }
    }
}
