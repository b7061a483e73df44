/*
 * Logical item model that adds an axis number to LogicalItemM. The number is serialized with the
 * item and changed through an undo-recorded setter.
 */
using SafePLC.MVVM.ViewModel;
using System.Windows.Threading;
using SafePLC.MVVM.ViewModel.Dialogs.Network.Base;
using SafePLC.Core;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Editation.Base;
using SafePLC.MVVM.ViewModel.Editation;
using SafePLC.MVVM.ViewModel.Document.Base;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class LogicalEncoderCombItemM : LogicalItemM
    {
        #region Members to serialize
        /// <summary>
        /// Starts at -1 for new instances. Nothing checks the range of values assigned later.
        /// </summary>
        [DataMember]
        int _axisNumber = -1;
        #endregion

        public LogicalEncoderCombItemM(int version, ElementData elementData, string instanceLogicalType)
            : base(version, elementData, instanceLogicalType)
        {
        }

        #region Methods

        public int AxisNumber
        {
            get { return _axisNumber; }
            set
            {
                // Equal values return early, so no undo record is created for them.
                if (_axisNumber == value)
                    return;

                Undo.OnChangingField(this, "_axisNumber", _axisNumber, value, true, true);

                _axisNumber = value;
            }
        }

        #endregion // Methods
    }
}
