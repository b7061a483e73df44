using System.Windows;
using SafePLC.Core;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Atribute that means that object is locked to editation, connecting and selection (when in locked container). If this 
    /// attribute is on Document root, project is locked only for uploading. Parameters of individual object locks can be changed, but
    /// also unlock task is different for non-safe device.
    /// </summary>
    [DataContract]
    class LockedObjAttribute : BaseObjAttrib
    {
        /// <summary>
        /// No state of its own. The override only narrows the type of the base clone, so the parent
        /// is remapped in BaseObjAttrib.Clone.
        /// </summary>
        public override ICloneableObj Clone(CloneMgr mgr)
        {
            LockedObjAttribute clone = (LockedObjAttribute)base.Clone(mgr);
            return clone;
        }
    }
}
