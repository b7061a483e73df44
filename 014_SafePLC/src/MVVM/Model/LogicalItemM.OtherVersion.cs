/*
 * Adds to a logical element an undoable flag marking it as placed in the functional scheme and an
 * undoable default name number. Each setter ignores an unchanged value and otherwise passes the
 * field name with the old and new values to the undo framework before assigning.
 */
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalItemM : LogicalElementM
    {
        public LogicalItemM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
        }

        public bool IsInFunctionalScheme
        {
            get
            {
                return _isInFunctionalScheme;
            }
            set
            {
                if(_isInFunctionalScheme == value)
                    return;
                Undo.OnChangingField(this, "_isInFunctionalScheme", _isInFunctionalScheme, value);
                _isInFunctionalScheme = value;
            }
        }
        
        /// <summary>
        /// Starts at 1 from the field initializer and is combined with the item's name in "name
        /// number" labels.
        /// </summary>
        public int DefaultNameNumber
        {
            get
            {
                return _defaultNameNumber;
            }
            set
            {
                if(_defaultNameNumber == value)
                    return;
                Undo.OnChangingField(this, "_defaultNameNumber", _defaultNameNumber, value);
                _defaultNameNumber = value;
            }
        }
        
        [DataMember]
        private bool _isInFunctionalScheme;

        /// <summary>
        /// The initializer runs only when the object is constructed, not during data contract
        /// deserialization, so a loaded item without this member holds 0.
        /// </summary>
        [DataMember]
        private int _defaultNameNumber = 1;
    }
}
