/*
 * A serializable table cell category holding one string value whose setter reports changes to the
 * undo framework.
 */
using System;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model.Library.Categories
{
    [DataContract]
    class TableViewCellCategory : BaseCategory
    {
        #region Public Properties...............................................

        public String Value
        {
            get
            {
                return _value;
            }

            set
            {
                // Assigning an equal string returns early, so nothing is reported to undo for a
                // change that changes nothing.
                if (_value == value) return;

                Undo.OnChangingField(this, "_value", _value, value);
                _value = value;
            }
        }

        #endregion // Public Properties

        #region Data............................................................

        [DataMember]
        String _value;

        #endregion // Data
    }
}
