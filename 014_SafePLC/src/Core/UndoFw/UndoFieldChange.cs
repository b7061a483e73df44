/*
 * Records one field's old and new values and writes either back by reflection, looking the field
 * up by name among non-public instance fields. Merge folds a later field change into this one, and
 * each change counts as one.
 */
using System;
using System.Reflection;

namespace SafePLC.Core.UndoFw
{
    class UndoFieldChange : UndoBaseChange
    {
        object _oldValue;
        object _newValue;

        public UndoFieldChange(object oldValue, object newValue)
        {
            this._oldValue = oldValue;
            this._newValue = newValue;
        }

        public override void Undo(object instance, string propertyName)
        {
            // A private field declared in a base class is not returned when looking up a derived
            // type, so the loop climbs the base types. If no type has the field, nothing is set.
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(propertyName,BindingFlags.NonPublic | BindingFlags.Instance);
                if (fi != null)
                {
                    fi.SetValue(instance, _oldValue);
                    return;
                }
            }
        }

        public override void Redo(object instance, string propertyName)
        {
            for (Type t = instance.GetType(); t != null; t = t.BaseType)
            {
                FieldInfo fi = t.GetField(propertyName, BindingFlags.NonPublic | BindingFlags.Instance);
                if (fi != null)
                {
                    fi.SetValue(instance, _newValue);
                    return;
                }
            }
        }

        public override bool Merge(UndoBaseChange newUndoChange)
        {
            UndoFieldChange newFieldChange = newUndoChange as UndoFieldChange;

            if (newFieldChange == null)
            {
                throw new InvalidOperationException("Cannot merge because not equal types!");
            }


            // A change from 1 to 2 followed by 2 to 1 would restore the start, so false is
            // returned and nothing is updated. A change from 1 to 2 followed by 2 to 3 becomes 1
            // to 3.
            if (object.Equals(this._oldValue, newFieldChange._newValue))
            {
                return false;

            }

            this._newValue = newFieldChange._newValue;
            return true;
        }

        public override int GetChangeCount()
        {
            return 1;
        }
    }
}
