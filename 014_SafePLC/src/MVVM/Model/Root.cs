/*
 * Base of the model hierarchy: it raises property-change notifications, records field changes with
 * the undo framework and carries an optional collection of custom attributes. SetField is the
 * shared setter: an unchanged value is ignored; otherwise the undo system gets the old and new
 * values before the field is written and the change is announced. Cloning copies memberwise,
 * registers the original-to-clone pair with the clone manager, then rebuilds the attribute
 * collection from cloned attributes.
 */
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.UndoFw;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    [KnownType(typeof(NetworkIdAttrib))]
    [KnownType(typeof(NonDeletableAttribute))]
    [KnownType(typeof(LockedObjAttribute))]
    [KnownType(typeof(ManualConnectionAttrib))]
    internal class Root : INotifyPropertyChanged, ICloneableObj, IAttribContainer
    {
        /// <summary>
        /// Null until the first attribute is added; Attribs then reports an empty sequence.
        /// </summary>
        [DataMember] private UndoObservableCollection<IObjAttrib> _customAttribs;

        public event PropertyChangedEventHandler PropertyChanged;

        #region IAttribContainer Members

        public IEnumerable<IObjAttrib> Attribs { get { return _customAttribs ?? Enumerable.Empty<IObjAttrib>(); } }
        /// <summary>
        /// The field name, not the property name, is what undo and the change event receive.
        /// </summary>
        private UndoObservableCollection<IObjAttrib> CustomAttribs { get { return _customAttribs; } set { SetField(ref _customAttribs, value, "_customAttribs"); } }

        public void AddAttrib(IObjAttrib attrib)
        {
            // Created lazily through SetField, so creating the collection is recorded for undo;
            // the attribute's Parent is set before it is added.
            if (CustomAttribs == null) CustomAttribs = new UndoObservableCollection<IObjAttrib>(true, false);
            attrib.Parent = this;
            CustomAttribs.Add(attrib);
        }

        public void RemoveAttrib(IObjAttrib attrib)
        {
            // The removed attribute keeps its Parent.
            if (CustomAttribs != null) CustomAttribs.Remove(attrib);
        }

        #endregion

        protected virtual void OnPropertyChanged(string propertyName)
        {
            if (PropertyChanged != null) PropertyChanged(this, new PropertyChangedEventArgs(propertyName));
        }

        protected bool SetField<T>(ref T field, T value, string propertyName, bool notify = true)
        {
            // Default equality, so reference types compare with their own Equals.
            if (EqualityComparer<T>.Default.Equals(field, value)) return false;
            Undo.OnChangingField(this, propertyName, field, value, true, false);
            field = value;
            if (notify) OnPropertyChanged(propertyName);
            return true;
        }

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            Root clone = (Root)base.MemberwiseClone();
            // The pair is registered before the attributes are cloned, so the manager already
            // knows it while they are.
            mgr.AddMap(this, clone);

            if (_customAttribs != null)
            {
                clone._customAttribs = new UndoObservableCollection<IObjAttrib>(true, false);
                foreach (IObjAttrib attr in _customAttribs)
                {
                    IObjAttrib cloneAttr = (IObjAttrib)mgr.Clone(attr);
                    // Attributes the manager returns as null are left out of the clone.
                    if (cloneAttr != null) clone._customAttribs.Add(cloneAttr);
                }
            }
            else clone._customAttribs = null;

            return clone;
        }
    }
}
