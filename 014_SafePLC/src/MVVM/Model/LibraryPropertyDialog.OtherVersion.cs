using SafePLC.Core;
using SafePLC;

using SafePLC.MVVM.ViewModel.Document.Base;

using GalaSoft.MvvmLight.Command;
using SafePLC.MVVM.Model.Compilation.Code;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.View;

namespace SafePLC.MVVM.Model {
    /// <summary>
    /// A TextBox display with a button to open a dialog.
    /// </summary>
    internal class LibraryPropertyDialog : LibraryPropertyString {
    }
}
