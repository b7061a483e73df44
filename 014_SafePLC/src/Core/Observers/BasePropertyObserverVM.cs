/*
 * Watches INotifyPropertyChanged objects and forwards selected property changes to a virtual hook.
 * RegisterObject admits an object only if its runtime type is assignable to an entry in
 * _validTypeList and it is not already observed, then subscribes to PropertyChanged. A change
 * reaches OnPropertyChanged only if its name is in _allProperties and it passes the filter in
 * OnObjPropertyChanged.
 */
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Document;
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel;

namespace SafePLC.Core.Observers
{
	internal class BasePropertyObserverVM
	{
		protected UndoObservableCollection<string> _allProperties = new UndoObservableCollection<string>();
		protected UndoObservableCollection<Type> _validTypeList = new UndoObservableCollection<Type>();
		protected UndoObservableCollection<INotifyPropertyChanged> _observeds = new UndoObservableCollection<INotifyPropertyChanged>();

		protected BasePropertyObserverVM()
		{
		}

		public void RegisterObject(INotifyPropertyChanged obj)
		{
			if (!OnCanAddObject(obj))
				return;
			this._observeds.Add(obj);
			obj.PropertyChanged += new PropertyChangedEventHandler(OnObjPropertyChanged);
			OnObjectAdded(obj);
		}

		public void UnregisterObject(INotifyPropertyChanged obj)
		{
			if (!this._observeds.Contains(obj))
				return;
			obj.PropertyChanged -= new PropertyChangedEventHandler(OnObjPropertyChanged);
			this._observeds.Remove(obj);
			OnObjectRemoved(obj);
		}

		public void UnregisterAll()
		{
			// Iterates a snapshot because UnregisterObject removes from _observeds while the loop
			// runs.
			this._observeds.ToList<INotifyPropertyChanged>().ForEach(obj => this.UnregisterObject(obj));
		}

		protected virtual bool OnCanAddObject(INotifyPropertyChanged obj)
		{
			// With an empty _validTypeList no object can be registered.
			if (!((IEnumerable<Type>)this._validTypeList).Any<Type>(new Func<Type, bool>(iter => iter.IsAssignableFrom(obj.GetType()))))
				return false;
			return !this._observeds.Contains(obj);
		}

		protected virtual void OnObjectAdded(INotifyPropertyChanged obj)
		{
		}

		protected virtual void OnObjectRemoved(INotifyPropertyChanged obj)
		{
		}

		protected virtual void OnPropertyChanged(object sender, string propertyName)
		{
		}

		private void OnObjPropertyChanged(object sender, PropertyChangedEventArgs e)
		{
			// Changes raised while a document opens or while undo/redo replays are dropped, unless
			// a DisablePropertyObserverFilter instance is still undisposed.
			if (!DisablePropertyObserverFilter.IsActive && (DocumentVM.IsOpening || UndoRoot.Current.IsUndoingOrRedoing))
				return;
			
			if (!this._allProperties.Contains(e.PropertyName))
				return;
			
			this.OnPropertyChanged(sender, e.PropertyName);
		}
	}
}
