/*
 * Abstract base for object attributes that each hold a reference to their owning IAttribContainer.
 * Parent changes are reported to Undo.OnChangingField with old and new values before assignment.
 * Disconnect removes the attribute through that owner. Clone makes a shallow copy and swaps in the
 * parent's counterpart from CloneMgr.
 */
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Base object class for all attachments using object model.
    /// </summary>
    [DataContract(IsReference = false)]
    abstract class BaseObjAttrib : IObjAttrib
    {
        [DataMember]
        private IAttribContainer _parent;

        public IAttribContainer Parent
        {
            get { return _parent; }
            set
            {
                // Reassigning the current parent exits before the undo call, so no undo step is
                // recorded for it.
                if (_parent == value)
                {
                    return;
                }

                Undo.OnChangingField(this, "_parent", _parent, value, true, false);
                _parent = value;
            }
        }

        public void Disconnect()
        {
            // With no parent there is nothing to detach, so Disconnect does nothing.
            if (_parent != null)
            {
                _parent.RemoveAttrib(this);
            }
        }

        #region IRCloneable implementation

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            // MemberwiseClone is shallow, so the clone first shares this object's parent. The next
            // lines register the original-to-clone pair and then replace the parent with whatever
            // the manager returns for it.
            BaseObjAttrib clone =(BaseObjAttrib) MemberwiseClone();
            mgr.AddMap(this, clone);
            clone._parent = (IAttribContainer)mgr.CloneOf(_parent);

            return clone;
        }
        #endregion
    }

}
