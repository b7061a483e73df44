/*
 * Stores a property's value before and after an edit and writes one or the other back through
 * reflection by property name; Merge folds a later edit into this one.
 */
using System;
using System.Reflection;

namespace SafePLC.Core.UndoFw
{
	internal class UndoPropertyChange : UndoBaseChange
	{
		private object _oldValue;
		private object _newValue;

		public UndoPropertyChange(object oldValue, object newValue)
		{
			this._oldValue = oldValue;
			this._newValue = newValue;
		}

		public override void Undo(object instance, string propertyName)
		{
			PropertyInfo info = instance.GetType().GetProperty(propertyName);
			info.SetValue(instance, _oldValue, null);
		}

		public override void Redo(object instance, string propertyName)
		{
			PropertyInfo info = instance.GetType().GetProperty(propertyName);
			info.SetValue(instance, _newValue, null);
		}

		public override bool Merge(UndoBaseChange newUndoChange)
		{
			UndoPropertyChange pc = newUndoChange as UndoPropertyChange;
			if (pc == null)
				throw new InvalidOperationException("Cannot merge because not equal types!");

			// Keeps the earliest old value and the latest new value. If the latest value equals
			// the original, for example 1→2 then 2→1, returning false signals that the edits
			// cancel.
			if (Equals(_oldValue, pc._newValue))
				return false;
			_newValue = pc._newValue;
			return true;
		}

		public override int GetChangeCount()
		{
			return 1;
		}
	}
}
