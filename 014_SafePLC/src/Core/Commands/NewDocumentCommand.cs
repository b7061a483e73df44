/*
 * Creates a new empty document. It closes the current one, reloads the library, and then installs
 * a fresh DocumentVM with undo recording switched off. It finishes by clearing the undo history
 * and forcing a garbage collection. Its script form restarts recording and writes the class name,
 * with an optional filename.
 */
using System;
using SafePLC.Core.UndoFw;
using System.Windows;
using System.Windows.Input;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Commands
{
    internal sealed class NewDocumentCommand : BaseCommand
    {
        public NewDocumentCommand()
        {
            Gesture = new KeyGesture(Key.N, ModifierKeys.Control, LocalizationMgr.GetString("IDS_Key_Ctrl") + "+N");
        }

        public override bool CanExecute(object parameter)
        {
            if (!base.CanExecute(parameter))
                return false;
            // Blocked while a JALSANOR topology is loaded, and also when the main view model does not
            // allow changes to the document.
            return MainVM.CanManipulateDocument && !SafePlcApi.isJALSANORTopologyLoaded;
        }

        public void WriteNewDocumentCommandToScript()
        {
            WriteCommnadToScript(null);
        }

        protected override bool OnExecute(object parameter)
        {
            // Returns false without changing anything if the current document could not be closed.
            if (!Commands.CloseDocumentCommand.TryExecute())
                return false;

            // Switching undo off keeps the path resets and the DocumentVM swap out of the undo
            // history. The saved value is restored on both the error return and the success path.
            bool undoEnabled = UndoRoot.Current.IsUndoEnabled;
            UndoRoot.Current.IsUndoEnabled = false;
            MainVM.CurrentFilePath = string.Empty;
            MainVM.LastExportedLibraryPath = string.Empty;

            string libErrors = "";
            // A non-empty libErrors means the load failed. The message is shown and false is
            // returned, while the old document has already been closed.
            SafePlcApi.Current.LibraryProvider.LoadLibrary(ref libErrors);
            if (!string.IsNullOrEmpty(libErrors))
            {
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(libErrors);
                UndoRoot.Current.IsUndoEnabled = undoEnabled;
                return false;
            }

            MainVM.DocVM = new DocumentVM(MainVM.LibraryVM);
            // Load localized strings
            SafePlcApi.Current.LocalizationMgr.ReloadLanguage();

            UndoRoot.Current.IsUndoEnabled = undoEnabled;
            // Clearing after re-enabling leaves the new document with an empty undo history.
            UndoRoot.Current.Clear();
            // Forces a full collection and waits for pending finalizers before reporting success,
            // so the discarded document's objects are reclaimed right away.
            GC.Collect();
            GC.WaitForPendingFinalizers();
            return true;
        }

        protected override void WriteCommnadToScript(object parameter)
        {
            RestartScriptRecording();
            // For example, "x.spl" produces "NewDocumentCommand;Filename=x.spl", while null, from
            // WriteNewDocumentCommandToScript, produces just "NewDocumentCommand".
            string cmd = GetType().Name;
            string pr = parameter as string;
            if (!string.IsNullOrEmpty(pr))
                cmd += ";Filename=" + pr;

            AddLineToScript(cmd);
        }
    }
}
