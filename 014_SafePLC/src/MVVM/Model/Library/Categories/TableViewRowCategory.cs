/*
 * Serializable row category owning a getter-only, undo-aware collection of cell categories that is
 * created with the object.
 */
namespace SafePLC.MVVM.Model.Library.Categories
{
    using System.Runtime.Serialization;
    using SafePLC.Core.UndoFw;

    [DataContract(IsReference = false)]
    internal class TableViewRowCategory : BaseCategory
    {
        public UndoObservableCollection<TableViewCellCategory> CellCategories => _cellCategories;

        [DataMember]
        private UndoObservableCollection<TableViewCellCategory> _cellCategories = new UndoObservableCollection<TableViewCellCategory>(false, false);
    }
}
