/*
 * Visual representation of an element: it owns its VisualData and keeps an optional link to a
 * logical element and a drop target. Property lookup falls back from its own data to the logical
 * element's, so shared properties only need to live on the logical side. VisualData's Owner is
 * kept pointing at this object in the constructor, in the setter and after cloning.
 */
using System.Runtime.Serialization;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Document.Properties;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    internal abstract class VisualElementM : ElementObjectM
    {
        [DataMember] private VisualData _visualData;
        [DataMember] private LogicalElementM _logicalElementM;
        [DataMember] private SchemeTypeM _dropTarget;
        
        protected VisualElementM(int version, ElementData elementData, VisualData visualData)
            : base(version, elementData)
        {
            _visualData = visualData;
            //  visual data should have ParentElement - the same instance as this VisualElementM
            _visualData.Owner = this;
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            VisualElementM clone = (VisualElementM)base.Clone(mgr);

            clone._logicalElementM = (LogicalElementM)mgr.Clone(_logicalElementM);
            clone._visualData = (VisualData)mgr.Clone(_visualData);
            // The cloned visual data is pointed at the clone, not at the original element.
            if (clone._visualData != null) clone._visualData.Owner = clone;

            return clone;
        }
        
        /// <summary>
        /// Owner is set after the undoable assignment; a null value is stored without an owner
        /// update.
        /// </summary>
        public VisualData VisualData { get { return _visualData; } set { this.Undoable_SetField(ref _visualData, value); if (_visualData != null) _visualData.Owner = this; } }
        
        public LogicalElementM LogicalElementM
        {
            get { return _logicalElementM; }
            set
            {
                if (_logicalElementM == value) return;
                this.Undoable_SetField(ref _logicalElementM, value);
                // A new logical element gets this visual added to its list; its duplicate check
                // stops the callback loop.
                if (_logicalElementM != null)  _logicalElementM.AddVisualChild(this);
            }
        }

        public SchemeTypeM DropTarget
        {
            get { return _dropTarget; }
            set
            {
                if (_dropTarget == value) return;
                this.Undoable_SetField(ref _dropTarget, value);
            }
        }
        
        public SheetM ParentSheetM { get { return this.GetFirstAncestorAs<SheetM>(false); } }

        #region dynamically generated properties

        /// <summary>
        /// The element's own properties win over the logical element's; a null key returns null
        /// before either is asked.
        /// </summary>
        public override BaseProperty Property(string key)
        {
            if (key == null) return null;
            BaseProperty prop = base.Property(key);
            if ((prop == null) && (LogicalElementM != null)) prop = LogicalElementM.Property(key);
            return prop;
        }

        #endregion

    }
}
