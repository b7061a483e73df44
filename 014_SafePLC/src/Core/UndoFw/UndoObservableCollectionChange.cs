/*
 * Records edits to an UndoObservableCollection as a list of collection-changed events. Undo
 * replays them backwards and Redo replays them forwards against the same collection. Merge appends
 * a later record's events, first cancelling adjacent pairs that reverse each other, and reports
 * whether anything is left. Reset events cannot be replayed and throw.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SafePLC.Core.UndoFw
{
	internal class UndoObservableCollectionChange<T> : UndoBaseChange
	{
		private List<NotifyCollectionChangedEventArgs> _changes = new List<NotifyCollectionChangedEventArgs>();
		private UndoObservableCollection<T> _collection;

		public UndoObservableCollectionChange(UndoObservableCollection<T> collection, NotifyCollectionChangedEventArgs change)
		{
			this._collection = collection;
			this._changes.Add(change);
		}

		public override void Undo(object instance, string propertyName)
		{
			// Walks the events newest first so each one is reversed against the state it produced.
			foreach (NotifyCollectionChangedEventArgs change in Enumerable.Reverse(this._changes))
			{
				switch (change.Action)
				{
					case NotifyCollectionChangedAction.Add:
						// Remove takes out the first equal element, not necessarily the one at
						// NewStartingIndex.
						foreach (T item in change.NewItems)
							_collection.Remove(item);
						break;
					case NotifyCollectionChangedAction.Remove:
						int index = change.OldStartingIndex;
						foreach (T item in change.OldItems)
							_collection.Insert(index, item);
						break;
					case NotifyCollectionChangedAction.Move:
						// Move is called via reflection with the indices swapped, sending the item
						// from NewStartingIndex back to OldStartingIndex.
						_collection.GetType().GetMethod("Move").Invoke(_collection, new object[] { change.NewStartingIndex, change.OldStartingIndex });
						break;
					case NotifyCollectionChangedAction.Replace:
						// Only the first replaced item is restored.
						_collection[change.NewStartingIndex] = (T)change.OldItems[0];
						break;
					case NotifyCollectionChangedAction.Reset:
					default:
						throw new NotSupportedException("Undoing collection resets is not supported via the CollectionChanged event. The collection is already null, so the Undo system has no way to capture the set of elements that were previously in the collection.");
				}
			}
		}

		public override void Redo(object instance, string propertyName)
		{
			foreach (NotifyCollectionChangedEventArgs change in _changes)
			{
				switch (change.Action)
				{
					case NotifyCollectionChangedAction.Add:
						int index = change.NewStartingIndex;
						foreach (T item in change.NewItems)
							_collection.Insert(index, item);
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (T item in change.OldItems)
							_collection.Remove(item);
						break;
					case NotifyCollectionChangedAction.Move:
						_collection.GetType().GetMethod("Move").Invoke(_collection, new object[] { change.OldStartingIndex, change.NewStartingIndex });
						break;
					case NotifyCollectionChangedAction.Replace:
						_collection[change.NewStartingIndex] = (T)change.NewItems[0];
						break;
					case NotifyCollectionChangedAction.Reset:
					default:
						throw new NotSupportedException("Redoing collection resets is not supported via the CollectionChanged event. The collection is already null, so the Undo system has no way to capture the set of elements that were previously in the collection.");
				}
			}
		}

		public override bool Merge(UndoBaseChange newUndoChange)
		{
			UndoObservableCollectionChange<T> other = newUndoChange as UndoObservableCollectionChange<T>;

			if (other == null)
				throw new InvalidOperationException("Cannot merge because not equal types!");

			// Example: this record ends with 'remove X at 2' and the other begins with 'add X at
			// 2'. Both events are dropped and the loop checks the next pair, stopping at the first
			// pair that does not cancel or when either list runs out.
			while (true)
			{
				NotifyCollectionChangedEventArgs oldChange = _changes.LastOrDefault();
				NotifyCollectionChangedEventArgs newChange = other._changes.FirstOrDefault();
				if (oldChange == null || newChange == null || !CanChangesBeEliminated(oldChange, newChange))
					break;

				_changes.Remove(oldChange);
				other._changes.Remove(newChange);
			}

			_changes.AddRange(other._changes);
			// False when every event cancelled out, leaving a record that changes nothing.
			return _changes.Any();
		}

		public override int GetChangeCount()
		{
			return _changes.Count;
		}

		private bool CanChangesBeEliminated(NotifyCollectionChangedEventArgs oldChange, NotifyCollectionChangedEventArgs newChange)
		{
			// Items are compared with ==, which for object operands is reference equality, so two
			// boxed copies of an equal value type do not cancel; the indices must also match.
			if (oldChange.OldItems != null && newChange.NewItems != null && oldChange.OldItems.Count == 1 && newChange.NewItems.Count == 1 && 
				    ((oldChange.Action == NotifyCollectionChangedAction.Remove && newChange.Action == NotifyCollectionChangedAction.Add) || 
				    (oldChange.Action == NotifyCollectionChangedAction.Add && newChange.Action == NotifyCollectionChangedAction.Remove)) && 
				    (oldChange.OldItems[0] == newChange.NewItems[0] && oldChange.OldStartingIndex == newChange.NewStartingIndex))
			{
				return true;
			}
			else
				return false;
		}
	}
}
