using System.Linq;
using GalaSoft.MvvmLight;
using SafePLC.Core.Interfaces;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.ViewModel
{
    /// <summary>
    /// View model of the undo framework (MUF): undo and redo of the current undo root, and the names
    /// of the changes on top of both stacks (shown on the debug page).
    /// </summary>
    internal class MufViewModel : ViewModelBase, IMufVM
    {
        public MufViewModel()
        {
            UndoRoot.Current.TopOfUndoStackChanged += (s, e) => RaisePropertyChanged("TopOfUndoStack");
            UndoRoot.Current.TopOfRedoStackChanged += (s, e) => RaisePropertyChanged("TopOfRedoStack");
        }

        public string TopOfUndoStack
        {
            get { return UndoRoot.Current.UndoStackTop?.Description; }
        }

        public string TopOfRedoStack
        {
            get { return UndoRoot.Current.RedoStack.FirstOrDefault()?.Description; }
        }

        public bool CanUndoExecute()
        {
            return UndoRoot.Current.CanUndo;
        }

        public void UndoExecute()
        {
            UndoRoot.Current.Undo();
        }

        public bool CanRedoExecute()
        {
            return UndoRoot.Current.CanRedo;
        }

        public void RedoExecute()
        {
            UndoRoot.Current.Redo();
        }
    }
}
