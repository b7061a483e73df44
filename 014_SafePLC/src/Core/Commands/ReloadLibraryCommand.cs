using SafePLC.Core.UndoFw;

namespace SafePLC.Core.Commands
{
    /// <summary>
    /// Loads the library of the open document again from disk (after the library files were
    /// changed outside the program) and rebuilds the library pane.
    /// </summary>
    internal sealed class ReloadLibraryCommand : BaseCommand
    {
        protected override bool OnExecute(object parameter)
        {
            string error = string.Empty;
            bool loaded = SafePlcApi.Current.LibraryProvider.ReloadLibrary(ref error);
            if (!string.IsNullOrEmpty(error))
                SafePlcApi.Current.SimpleDialogProvider.ShowMessageBox(error);
            if (!loaded)
                return false;

            MainVM.LibraryVM.OnLibrarySystemChanged();
            // Undo steps may hold library objects of the old load.
            UndoRoot.Current.Clear();
            return true;
        }
    }
}
