/*
 * Holds where a schematic item is drawn and whether it is hidden, and works out the position from
 * the item's owner. For an owner that is not a child item, the absolute position is kept in
 * _absPos. For a VisualChildItemM with a VisualElementM parent, the position is the parent's
 * absolute position plus an offset derived from PositionData. Its relative values are fractions of
 * the space left after subtracting the child's size from the parent's. Reading the in-parent
 * positions converts older absolute coordinates into relative ones and clears the absolute ones,
 * through the undo-tracked setters.
 */
using SafePLC.Core.UndoFw;
using System.Windows;
using SafePLC.Core;
using System.Runtime.Serialization;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model {
    [DataContract(IsReference = false)]
    internal class VisualData : ICloneableObj {
        [DataMember]
        private Vector? _absPos = null;

        [DataMember]
        private PositionData _positionData = new PositionData();
        [DataMember]
        private ICloneableObj _owner = null;
        [DataMember]
        private bool _hidden = false;
        
        /// <summary>
        /// With no owner, AbsPos falls back to the stored _absPos and both in-parent properties
        /// read as the origin.
        /// </summary>
        public VisualData(ICloneableObj owner = null) {
            this._owner = owner;
            _hidden = false;
        }

        public Vector? AbsPosField {
            get {
                return _absPos;
            }

            set {
                if(_absPos == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_absPos", _absPos, value, true, false);
                    _absPos = value;
                }
            }
        }

        /// <summary>
        /// Because the getter is private, other code reaches positions only through the computed
        /// properties below.
        /// </summary>
        public PositionData PositionData {
            private get {
                return _positionData;
            }

            set {
                if(_positionData == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_positionData", _positionData, value);
                    _positionData = value;
                }
            }
        }

        public ICloneableObj Owner {
            get {
                return _owner;
            }

            set {
                if(_owner == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_owner", _owner, value, false);
                    _owner = value;
                }
            }
        }

        public bool IsHidden {
            get {
                return _hidden;
            }

            set {
                if(_hidden == value) {
                    return;
                } else {
                    Undo.OnChangingField(this, "_hidden", _hidden, value);
                    _hidden = value;
                }
            }
        }

        /// <summary>
        /// The clone gets its own PositionData through mgr, and its owner is cleared to null. The
        /// caller has to assign a new owner before the clone's child-relative positions give
        /// anything but the origin. The pair is registered with mgr before the nested PositionData
        /// is cloned.
        /// </summary>
        public virtual ICloneableObj Clone(CloneMgr mgr) {
            VisualData clone = (VisualData)this.MemberwiseClone();
            mgr.AddMap(this, clone);
            clone._owner = null;
            clone._positionData = (PositionData)mgr.Clone(this._positionData);
            return clone;
        }

        /// <summary>
        /// The absolute position of the element in the schematic. This value can be bound to.
        /// </summary>
        public Vector AbsPos {
            // A child's absolute position is its parent element's AbsPos plus its own offset in
            // the parent, so nested children resolve recursively up the parent chain.
            get {
                // If the child has a parent
                if(Owner is VisualChildItemM) {
                    VisualChildItemM asChild = Owner as VisualChildItemM;
                    // If the child is a connector then properly take into account the additional information contained in
                    // its relPos value that allows the connector to be centered on its position.
                    if(asChild is VisualConnectorM) {
                        // A connector whose parent is not a VisualElementM falls through to the
                        // origin below.
                        if(asChild.ParentM is VisualElementM) {
                            // This order of operation is important to keep the connection nice and snappy.
                            Vector relPos = ((asChild.ParentM as VisualElementM).VisualData.AbsPos + this.AbsPosInParent);
                            // Despite the names, these read the connector's own width and height,
                            // and half of each is added so the result is the connector's centre.
                            // Example: parent at (100, 50), offset (20, 0) and a 10 by 10
                            // connector give (125, 55).
                            double parentW = (double)asChild.Property("IDP_Width").Value;
                            double parentH = (double)asChild.Property("IDP_Height").Value;
                            relPos = relPos + new Vector(parentW / 2, parentH / 2);
                            return relPos;
                        }
                    } else if(asChild != null) {
                        return (asChild.ParentM as VisualElementM).VisualData.AbsPos + this.AbsPosInParent;
                    }
                } else if(AbsPosField.HasValue) {
                    return AbsPosField.Value;
                }
                return new Vector(0, 0);
            }

            // For a child, only the offset in the parent changes: the difference between the
            // requested and current position is added to AbsPosInParent, which keeps any connector
            // centring intact. Example: from current (125, 55), a request for (135, 55) moves the
            // offset from (20, 0) to (30, 0). A child without a VisualElementM parent ignores the
            // value.
            set {
                // If the child has a parent
                if(Owner is VisualChildItemM) {
                    if((Owner as VisualChildItemM).ParentM is VisualElementM) {
                        Vector delta = value - this.AbsPos;
                        AbsPosInParent = AbsPosInParent + delta;
                        return;
                    }
                } else {
                    AbsPosField = value;
                }
            }
        }

        /// <summary>
        /// Fractions of the free space in the parent: 0 is the start, and 1 leaves the child flush
        /// with the far side.
        /// </summary>
        public Vector RelPosInParent {
            get {
                // A ChildCategory owner gets its stored relative values unchanged, because the
                // conversion below needs a VisualChildItemM with a VisualElementM parent.
                if((Owner is VisualChildItemM || Owner is ChildCategory) && PositionData != null) {
                    double? relX = null, relY = null;
                    if(PositionData != null) {
                        if(PositionData.RelativeX != null) {
                            relX = PositionData.RelativeX.Value;
                        }
                        if(PositionData.RelativeY != null) {
                            relY = PositionData.RelativeY.Value;
                        }

                        VisualChildItemM asChild = Owner as VisualChildItemM;
                        if(asChild != null && asChild.ParentM is VisualElementM) {
                            if(!relX.HasValue || !relY.HasValue) {
                                if(Owner != null) {
                                    VisualElementM asParent = (Owner as VisualChildItemM).ParentM as VisualElementM;
                                    if(asParent != null) {
                                        // Example conversion: 40 in a 100-wide parent for a
                                        // 20-wide child gives 40 / (100 - 20) = 0.5. The relative
                                        // value is stored and the absolute one cleared, so this
                                        // getter changes state, and both changes are recorded for
                                        // undo.
                                        if(!relX.HasValue && PositionData.AbsoluteX != null) {
                                            double childW = (double)(Owner as VisualChildItemM).Property("IDP_Width").Value;
                                            double revisedLength = ((double)(asParent.Property("IDP_Width").Value)) - childW;
                                            relX = PositionData.RelativeX = PositionData.AbsoluteX.Value / revisedLength;
                                            PositionData.AbsoluteX = null;
                                        }
                                        if(!relY.HasValue && PositionData.AbsoluteY != null) {
                                            double childH = (double)(Owner as VisualChildItemM).Property("IDP_Height").Value;
                                            double revisedLength = ((double)(asParent.Property("IDP_Height").Value)) - childH;
                                            relY = PositionData.RelativeY = PositionData.AbsoluteY.Value / revisedLength;
                                            PositionData.AbsoluteY = null;
                                        }
                                    }
                                }
                            }
                        }
                    }
                    // A coordinate stored in neither form reads as 0.
                    return new Vector(relX != null ? relX.Value : 0, relY != null ? relY.Value : 0);
                }
                return new Vector(0, 0);
            }

            // Only a child with a VisualElementM parent takes the value, and a missing
            // PositionData is created first; every other owner ignores the assignment.
            set {
                if(Owner is VisualChildItemM) {
                    if((Owner as VisualChildItemM).ParentM is VisualElementM) {
                        if(PositionData == null) { PositionData = new PositionData(); }
                        PositionData.RelativeX = value.X;
                        PositionData.RelativeY = value.Y;
                        return;
                    }
                }
            }
        }

        /// <summary>
        /// Returns the x,y absolute position of the item relative to its parent. This is a computed value.
        /// The underlying relative x and y properties are used to compute this value.
        /// </summary>
        public Vector AbsPosInParent {
            // Scales the relative fractions by the free space: relative 0.25 with parent width 100
            // and child width 20 gives 0.25 * 80 = 20.
            get {
                if(Owner is VisualChildItemM) {
                    double? x = null;
                    double? y = null;
                    if(PositionData != null) {
                        VisualChildItemM asChild = Owner as VisualChildItemM;
                        if(asChild.ParentM is VisualElementM) {
                            VisualElementM asParent = asChild.ParentM as VisualElementM;
                            double childW = (double)(Owner as VisualChildItemM).Property("IDP_Width").Value;
                            double childH = (double)(Owner as VisualChildItemM).Property("IDP_Height").Value;
                            double elemW = (double)asParent.Property("IDP_Width").Value;
                            double elemH = (double)asParent.Property("IDP_Height").Value;
                            double revisedWidth = elemW - childW;
                            double revisedHeight = elemH - childH;
                            if(PositionData.RelativeX != null) {
                                x = revisedWidth * PositionData.RelativeX.Value;
                            } else if(PositionData.AbsoluteX != null) {
                                x = PositionData.AbsoluteX.Value;
                                PositionData.RelativeX = PositionData.AbsoluteX / revisedWidth;
                                PositionData.AbsoluteX = null;
                            }
                            if(PositionData.RelativeY != null) {
                                y = revisedHeight * PositionData.RelativeY.Value;
                            } else if(PositionData.AbsoluteY != null) {
                                y = PositionData.AbsoluteY.Value;
                                PositionData.RelativeY = PositionData.AbsoluteY / revisedHeight;
                                PositionData.AbsoluteY = null;
                            }
                        }
                    }
                    return new Vector(x != null ? x.Value : 0, y != null ? y.Value : 0);
                }
                return new Vector(0, 0);
            }

            // Divides by the free space and stores the result through RelPosInParent, so only
            // relative values are written; unlike that setter, nothing happens when PositionData
            // is null.
            set {
                if(Owner is VisualChildItemM && PositionData != null) {
                    VisualElementM asParent = (Owner as VisualChildItemM).ParentM as VisualElementM;
                    if(asParent != null) {
                        double childW = (double)(Owner as VisualChildItemM).Property("IDP_Width").Value;
                        double childH = (double)(Owner as VisualChildItemM).Property("IDP_Height").Value;
                        double elemW = (double)asParent.Property("IDP_Width").Value;
                        double elemH = (double)asParent.Property("IDP_Height").Value;
                        double revisedWidth = elemW - childW;
                        double revisedHeight = elemH - childH;
                        RelPosInParent = new Vector(value.X / revisedWidth, value.Y / revisedHeight);
                    }
                }
            }
        }

        /// <summary>
        /// Each helper replaces one coordinate and reads the other through the matching getter
        /// first, which may itself convert absolute values to relative ones.
        /// </summary>
        public void SetAbsPosX(double x) {
            AbsPos = new Vector(x, AbsPos.Y);
        }

        public void SetAbsPosY(double y) {
            AbsPos = new Vector(AbsPos.X, y);
        }

        public void SetRelPosInParentX(double x) {
            RelPosInParent = new Vector(x, RelPosInParent.Y);
        }

        public void SetRelPosInParentY(double y) {
            RelPosInParent = new Vector(RelPosInParent.X, y);
        }

        public void SetAbsPosInParentX(double x) {
            AbsPosInParent = new Vector(x, AbsPosInParent.Y);
        }

        public void SetAbsPosInParentY(double y) {
            AbsPosInParent = new Vector(AbsPosInParent.X, y);
        }
    }
}
