/*
 * Base class for attributes attached to an IAttribContainer. It keeps the owning container and
 * reports parent changes to Undo.OnChangingField before assigning them. Disconnect removes the
 * attribute through its parent's RemoveAttrib. Clone makes a shallow copy and replaces the parent
 * with its counterpart from the CloneMgr.
 */
using System.Windows;
using SafePLC.Core;
using System.Runtime.Serialization;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    abstract class BaseObjAttrib : IObjAttrib
    {
        #region Methods
        #endregion // Methods

        #region Construction
        #endregion // Construction

        #region Model
        [DataMember]
        IAttribContainer _parent;

        public IAttribContainer Parent
        {
            get { return _parent; }
            set
            {
                // Assigning the current parent again returns early, so a no-op assignment creates
                // no undo record.
                if (_parent == value)
                    return;

                Undo.OnChangingField(this, "_parent", _parent, value, true, false);

                _parent = value;
            }
        }
        #endregion

        public void Disconnect()
        {
            if (_parent != null)
                _parent.RemoveAttrib(this);
        }

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            // MemberwiseClone copies every field, including _parent, so the copy shares this
            // object's parent until the assignment below replaces it.
            BaseObjAttrib clone = (BaseObjAttrib)this.MemberwiseClone();
            mgr.AddMap(this, clone);

            clone._parent = (IAttribContainer)mgr.CloneOf(_parent);

            return clone;
        }
    }
}
