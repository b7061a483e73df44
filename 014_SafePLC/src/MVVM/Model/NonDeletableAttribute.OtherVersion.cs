/*
 * Marker attribute with no state. Clone delegates to the base shallow copy with parent remapping
 * and casts back.
 */
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class NonDeletableAttribute : BaseObjAttrib
    {
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            NonDeletableAttribute clone = (NonDeletableAttribute)base.Clone(mgr);
            return clone;
        }
    }
}
