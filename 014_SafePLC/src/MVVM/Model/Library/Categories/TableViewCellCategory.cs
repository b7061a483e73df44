/*
 * Serializable table cell category with one string value. The setter skips equal values; otherwise
 * it reports the old and new value to the undo framework before assigning.
 */
namespace SafePLC.MVVM.Model.Library.Categories
{
    using System.Runtime.Serialization;
    using SafePLC.Core.UndoFw;

    [DataContract(IsReference = false)]
    internal class TableViewCellCategory : BaseCategory
    {
        [DataMember]
        private string _value;
        public string Value
        {
            get => _value;
            set
            {
                if (_value == value)
                    return;
                Undo.OnChangingField(this, nameof(_value), _value, value, false, false);
                _value = value;
            }
        }
    }
}
