/*
 * Models a group interface item that is fixed as input or output when it is created. It can also
 * be linked to a visual connector, and changes to that link go through the undo system.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalGroupInterfaceM : LogicalItemM
    {
        #region Fields

        [DataMember]
        private readonly bool _isInput;
        [DataMember]
        private VisualConnectorM _groupVisualConnectorM;

        #endregion

        #region Constructors
        public LogicalGroupInterfaceM(int version, ElementData elementData, string instanceLogicalType,
            bool isInput)
            : base(version, elementData, instanceLogicalType)
        {
            _isInput = isInput;
        }
        #endregion
        #region Properties
        public bool IsInput
        {
            get { return _isInput; }
        }

        /// <summary>
        /// Setting the same connector again is ignored, so no undo entry is recorded.
        /// </summary>
        public VisualConnectorM GroupVisualConnectorM
        {
            get { return _groupVisualConnectorM; }
            set
            {
                if (value == _groupVisualConnectorM)
                    return;

                Undo.OnChangingField(this, "_groupVisualConnectorM", _groupVisualConnectorM, value);
                _groupVisualConnectorM = value;
            }
        }
        #endregion
        /// <summary>
        /// The connector goes through the manager's CloneOf rather than Clone.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var clone = (LogicalGroupInterfaceM)base.Clone(mgr);
            clone._groupVisualConnectorM = (VisualConnectorM)mgr.CloneOf(this._groupVisualConnectorM);

            return clone;
        }
    }
}
