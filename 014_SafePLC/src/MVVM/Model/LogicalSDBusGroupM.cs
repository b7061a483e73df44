/*
 * Models a logical bus group that owns one sheet. The sheet is created with the group and handed
 * to the clone manager when the group is cloned.
 */
using System.Runtime.Serialization;
using System.Xml.Serialization;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LogicalSDBusGroupM : LogicalItemM
    {
        [DataMember(IsRequired = true)]
        SheetM _sheet;

        public LogicalSDBusGroupM(int version, ElementData elementData, string instanceLogicalType) :
            base(version, elementData, instanceLogicalType)
        {
            // The sheet records this group as its owner.
            _sheet = new SheetM() { Owner = this };
        }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            var clone = (LogicalSDBusGroupM)base.Clone(mgr);
            clone._sheet = (SheetM)mgr.Clone(this._sheet);

            return clone;
        }

        public SheetM SheetM
        {
            get { return _sheet; }
        }

        /// <summary>
        /// Stops at the first failure. The sheet is resolved only when it has no parent yet.
        /// </summary>
        public override bool SetReferencesToLibraryObjects()
        {
            if (!base.SetReferencesToLibraryObjects())
                return false;

            //Sheet might have setted parent earlier
            if (this.SheetM != null && this.SheetM.ParentM == null && this.SheetM.SetReferencesToLibraryObjects() == false)
                return false;

            return true;
        }
    }
}
