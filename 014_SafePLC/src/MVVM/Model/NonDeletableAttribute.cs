/*
 * Stateless marker attribute. Clone reuses BaseObjAttrib's memberwise copy, whose runtime type
 * makes the cast to this class succeed.
 */
using System.Runtime.Serialization;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class NonDeletableAttribute : BaseObjAttrib
    {        
        #region IRCloneable implementation

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            return (NonDeletableAttribute) base.Clone(mgr);
        }

        #endregion
    }
}
