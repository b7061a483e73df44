/*
 * Attribute with no fields of its own. Cloning reuses BaseObjAttrib's shallow copy and parent
 * remapping and only casts the result, which keeps the runtime type.
 */
using System.Windows;
using SafePLC.Core;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Allow to build connection manually.
    /// </summary>
    [DataContract]
    class ManualConnectionAttrib : BaseObjAttrib
    {
        #region Methods

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            return (ManualConnectionAttrib)base.Clone(mgr);
        }
        #endregion // Methods

        #region Construction
        #endregion // Construction
    }
}
