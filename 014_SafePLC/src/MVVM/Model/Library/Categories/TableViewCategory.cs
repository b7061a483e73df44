/*
 * Serializable table category owning a getter-only, undo-aware collection of row categories,
 * created with both constructor flags false.
 */
namespace SafePLC.MVVM.Model.Library.Categories
{
    using System.Runtime.Serialization;
    using SafePLC.Core.UndoFw;

    [DataContract(IsReference = false)]
    internal class TableViewCategory : BaseCategory
    {
        public UndoObservableCollection<TableViewRowCategory> RowCategories => _rowCategories;

        [DataMember]
        private UndoObservableCollection<TableViewRowCategory> _rowCategories = new UndoObservableCollection<TableViewRowCategory>(false, false);
    }
}
