/*
 * Attribute with no state of its own. Cloning defers to BaseObjAttrib and casts, which works
 * because MemberwiseClone keeps the runtime type.
 */
using System.Runtime.Serialization;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class LockedObjAttribute : BaseObjAttrib
    {
        
        #region IRCloneable implementation

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            return (LockedObjAttribute) base.Clone(mgr);
        }

        #endregion
    }
}
