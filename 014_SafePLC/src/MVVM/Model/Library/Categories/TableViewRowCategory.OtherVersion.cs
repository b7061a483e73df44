/*
 * A serializable row category that owns an undo-aware collection of cell categories. The
 * collection is created with the object and exposed through a getter only, so cells are changed by
 * editing that collection.
 */
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model.Library.Categories
{
    [DataContract]
    class TableViewRowCategory : BaseCategory
    {
        #region Public Properties...............................................

        public UndoObservableCollection<TableViewCellCategory> CellCategories { get { return this._cellCategories; } }

        #endregion // Public Properties

        #region Data............................................................

        [DataMember]
        UndoObservableCollection<TableViewCellCategory> _cellCategories = new UndoObservableCollection<TableViewCellCategory>();
        #endregion // Data
    }
}
