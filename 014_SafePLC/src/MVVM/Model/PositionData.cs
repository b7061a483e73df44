/*
 * Stores a child element's position in its parent as four nullable coordinates, either fractions
 * (relative) or plain offsets (absolute), and passes every property change to the undo framework.
 */
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model {
    /// <summary>
    /// Each of the four coordinates is serialized; null means that coordinate has not been given in
    /// that form.
    /// </summary>
    [DataContract(IsReference = false)]
    internal class PositionData : ICloneableObj {
        [DataMember]
        private double? _relativeX = null;
        [DataMember]
        private double? _relativeY = null;
        [DataMember]
        private double? _absoluteX = null;
        [DataMember]
        private double? _absoluteY = null;

        public PositionData() {
        }

        /// <summary>
        /// Assigns the fields directly, so values passed to the constructor are not recorded for
        /// undo.
        /// </summary>
        public PositionData(double? relativeX, double? relativeY, double? absoluteX, double? absoluteY) {
            this._relativeX = relativeX;
            this._relativeY = relativeY;
            this._absoluteX = absoluteX;
            this._absoluteY = absoluteY;
        }

        public double? RelativeX {
            get {
                return _relativeX;
            }

            // Assigning the current value returns early and makes no undo entry; otherwise the old
            // and new values are passed to Undo.OnChangingField under the field's name before the
            // field changes. The other three setters follow the same pattern.
            set {
                if(_relativeX == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_relativeX", _relativeX, value);
                    _relativeX = value;
                }
            }
        }

        public double? RelativeY {
            get {
                return _relativeY;
            }

            set {
                if(_relativeY == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_relativeY", _relativeY, value);
                    _relativeY = value;
                }
            }
        }

        public double? AbsoluteX {
            get {
                return _absoluteX;
            }

            set {
                if(_absoluteX == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_absoluteX", _absoluteX, value);
                    _absoluteX = value;
                }
            }
        }

        public double? AbsoluteY {
            get {
                return _absoluteY;
            }

            set {
                if(_absoluteY == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_absoluteY", _absoluteY, value);
                    _absoluteY = value;
                }
            }
        }

        /// <summary>
        /// MemberwiseClone copies all four nullable doubles, which are value types, so the clone
        /// shares no state with the original; the original and clone pair is registered with mgr.
        /// </summary>
        public virtual ICloneableObj Clone(CloneMgr mgr) {
            PositionData clone = (PositionData)this.MemberwiseClone();
            mgr.AddMap(this, clone);
            return clone;
        }
    }
}
