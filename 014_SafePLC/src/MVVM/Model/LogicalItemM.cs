/*
 * Extends a logical element with two undoable scheme-placement flags, one for the functional
 * scheme and one for the fast channel scheme, and an undoable default name number. Every setter
 * returns early on an unchanged value and otherwise calls Undo.OnChangingField with the field
 * name, old and new values and two true flags before assigning, so the old value is still in the
 * field when the undo framework sees it.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.ResourceChecker;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalItemM : LogicalElementM
    {
        #region Fields

        [DataMember] private bool _isInFunctionalScheme;
        [DataMember] private bool _isInFastChannelScheme;

        #endregion Fields
        #region Methods

        public LogicalItemM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
        }

        #endregion Methods

        #region Properties

        public bool IsInFunctionalScheme
        {
            get { return _isInFunctionalScheme; }
            set
            {
                if (_isInFunctionalScheme == value) return;

                Undo.OnChangingField(this, "_isInFunctionalScheme", _isInFunctionalScheme, value, true, true);
                _isInFunctionalScheme = value;
            }
        }

        public bool IsInFastChannelScheme
        {
            get { return _isInFastChannelScheme; }
            set
            {
                if (_isInFastChannelScheme == value) return;

                Undo.OnChangingField(this, "_isInFastChannelScheme", _isInFastChannelScheme, value, true, true);
                _isInFastChannelScheme = value;
            }
        }

        /// <summary>
        /// Starts at 1; used with the item's name to build labels such as "Valve 2".
        /// </summary>
        [DataMember]
        private int _defaultNameNumber = 1;
        /// <summary>
        /// Group property labels built from name and number change when this changes, so a
        /// renumbered child gets a new label.
        /// </summary>
        public int DefaultNameNumber
        {
            get { return _defaultNameNumber; }
            set
            {
                if (_defaultNameNumber == value) return;

                Undo.OnChangingField(this, "_defaultNameNumber", _defaultNameNumber, value, true, true);
                _defaultNameNumber = value;
            }
        }
        #endregion Properties
    }
}
