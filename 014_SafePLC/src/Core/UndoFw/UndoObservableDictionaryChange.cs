/*
 * Records edits to an ObservableDictionary as collection-changed events whose items are
 * KeyValuePair entries, replayed newest-first by Undo and oldest-first by Redo. Only Add and
 * Remove are handled; any other action, including Replace and Move, throws NotSupportedException.
 * Merge concatenates a later record after cancelling adjacent opposite single-entry pairs and
 * returns whether any events remain.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SafePLC.Core.UndoFw
{
	internal class UndoObservableDictionaryChange<TKey, TValue> : UndoBaseChange
	{
		private List<NotifyCollectionChangedEventArgs> _changes = new List<NotifyCollectionChangedEventArgs>();
		private ObservableDictionary<TKey, TValue> _collection;

		public UndoObservableDictionaryChange(ObservableDictionary<TKey, TValue> collection, NotifyCollectionChangedEventArgs change)
		{
			this._collection = collection;
			this._changes.Add(change);
		}

		public override void Undo(object instance, string propertyName)
		{
			// Reversed order so that, for example, 'add K then remove K' is undone by re-adding K
			// before removing it.
			foreach (NotifyCollectionChangedEventArgs change in Enumerable.Reverse(this._changes))
			{
				switch (change.Action)
				{
					case NotifyCollectionChangedAction.Add:
						foreach (KeyValuePair<TKey, TValue> item in change.NewItems)
							_collection.Remove(item.Key);
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (KeyValuePair<TKey, TValue> item in change.OldItems)
							_collection.Add(item.Key, item.Value);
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
						foreach (KeyValuePair<TKey, TValue> item in change.NewItems)
							_collection.Add(item.Key, item.Value);
						break;
					case NotifyCollectionChangedAction.Remove:
						foreach (KeyValuePair<TKey, TValue> item in change.OldItems)
							_collection.Remove(item.Key);
						break;
					case NotifyCollectionChangedAction.Reset:
					default:
						throw new NotSupportedException("Redoing collection resets is not supported via the CollectionChanged event. The collection is already null, so the Undo system has no way to capture the set of elements that were previously in the collection.");
				}
			}
		}

		public override bool Merge(UndoBaseChange undoChange)
		{
			UndoObservableDictionaryChange<TKey, TValue> other = undoChange as UndoObservableDictionaryChange<TKey, TValue>;

			if (other == null)
				throw new InvalidOperationException("Cannot merge because not equal types!");

			// Example: the record ends with 'remove (K,V)' and the other starts with 'add (K,V)'.
			// Both are discarded, and the loop repeats on the new last and first events until a
			// pair does not cancel or a list is empty.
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
			// False when the merged record holds no events.
			return _changes.Any();
		}

		public override int GetChangeCount()
		{
			return _changes.Count;
		}

		private bool CanChangesBeEliminated(NotifyCollectionChangedEventArgs oldChange, NotifyCollectionChangedEventArgs newChange)
		{
			if (oldChange.OldItems != null && newChange.NewItems != null && oldChange.OldItems.Count == 1 && newChange.NewItems.Count == 1 && 
				    ((oldChange.Action == NotifyCollectionChangedAction.Remove && newChange.Action == NotifyCollectionChangedAction.Add) || 
				    (oldChange.Action == NotifyCollectionChangedAction.Add && newChange.Action == NotifyCollectionChangedAction.Remove)) && 
				    Equals(oldChange.OldItems[0], newChange.NewItems[0]))
			{
				return true;
			}
			else
				return false;
		}
	}
}
