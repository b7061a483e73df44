/*
 * A serializable table category that owns an undo-aware collection of row categories. The
 * collection is created once and exposed without a setter, so callers change rows only by editing
 * it.
 */
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model.Library.Categories
{
    [DataContract]
    class TableViewCategory : BaseCategory
    {
        #region Public Properties...............................................

        public UndoObservableCollection<TableViewRowCategory> RowCategories { get { return this._rowCategories; } }

        #endregion // Public Properties

        #region Data............................................................

        [DataMember]
        UndoObservableCollection<TableViewRowCategory> _rowCategories = new UndoObservableCollection<TableViewRowCategory>();

        #endregion
    }
}
