using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Exposes an undoable collection of child view models.
    /// </summary>
    internal interface IHasChildren
    {
        /// <summary>
        /// Returns children with data skim
        /// </summary>
        UndoObservableCollection<ObjectVM> ChildrenVM { get; }
    }
}
