using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.UndoFw
{
    /// <summary>
    /// Identifies one property on one object. Equals compares Instance by reference, because both
    /// operands are typed object. A null Instance or PropertyName makes GetHashCode throw.
    /// </summary>
    class RaisePropertyChangedEventNote
    {
        public object Instance { get; set; }
		public string PropertyName { get; set; }

        public RaisePropertyChangedEventNote(object instance, string propertyName)
		{
            Instance = instance;
			PropertyName = propertyName;
		}

        public override bool Equals(object obj)
        {
            RaisePropertyChangedEventNote raisePropertyChangedEvent = obj as RaisePropertyChangedEventNote;
			if (raisePropertyChangedEvent == null)
            {
                return false;
            }
			return Instance == raisePropertyChangedEvent.Instance && PropertyName == raisePropertyChangedEvent.PropertyName;
        }

        public override int GetHashCode()
        {
            return CombineHashCodes(Instance.GetHashCode(), PropertyName.GetHashCode());
        }

		/// <summary>
        /// Based on .NET 4.0 System.Web.Util.HashCodeCombiner.CombineHashCodes()
        /// </summary>
        internal static int CombineHashCodes(int h1, int h2)
        {
            // Computes h1 * 33 XOR h2, with overflow wrapping. For example, h1 = 1 and h2 = 2 give
            // 33 ^ 2 = 35.
            return (((h1 << 5) + h1) ^ h2);
        }
    }

    /// <summary>
    /// ChangeSet corresponds to a single undo or redo operations.
    /// </summary>
    /// <remarks>
    /// The ChangeSet always capture the current state of objects. 
    /// If object is changed more then once within one ChangeSet only the first change is referenced
    /// by this changeset. All other changes to the same property are merged into the first change.
    /// Therefore ChangeSet can be viewed as an array of all changed objects with associated property
    /// change. If property is changed more times then once, then only the last change will be recorded.
    /// Each operation is completely described by 3 attributes:
    ///		Instance - the changed object
    ///		PropertyName - the property name to be changed
    ///		Change - the snapshop of information required to change the value
    /// </remarks>
    class ChangeSet
    {
        private string _description;
		private bool _isCommandBatch;
		/// <summary>
		/// Holds the sum of GetChangeCount over every change currently stored in _objects.
		/// </summary>
		private int _changeCount;
		private bool _makeDocumentDirty;
		private bool _makeCompilationDirty;

		/// <summary>
		/// Instances are keyed by their own Equals and GetHashCode, unlike
		/// RaisePropertyChangedEventNote, which uses references.
		/// </summary>
		private Dictionary<object, Dictionary<string, UndoBaseChange>> _objects 
            = new Dictionary<object, Dictionary<string, UndoBaseChange>>();
		private HashSet<RaisePropertyChangedEventNote> _raisePropertyChangedEventNotes = new HashSet<RaisePropertyChangedEventNote>();
		private HashSet<Object> _raiseObservableCollectionChanged = new HashSet<Object>();

        public ChangeSet(string description, bool isCommandBatch)
		{
			_description = description;
            _isCommandBatch = isCommandBatch;
			_changeCount = 0;
		}

		public string Description
		{
			get { return _description; }
		}

        public bool IsCommandBatch
        {
            get { return _isCommandBatch; }
            set
            {
                _isCommandBatch = value;
            }
        }

		public HashSet<RaisePropertyChangedEventNote> RaisePropertyChangedEventNotes
        {
			get { return _raisePropertyChangedEventNotes;  }
        }

		public HashSet<Object> RaiseObservableCollectionChanged
        {
			get { return _raiseObservableCollectionChanged; }
        }

		public int ChangeCount
		{
			get { return _changeCount; }
		}

		public bool Empty
		{
			get { return _objects.Count == 0; }
		}

		/// <summary>
		/// Adds new property change information into the changeset and maintains the property change merge updates.
		/// </summary>
        /// <remarks>Function returns false if change being added happens to modify property
        /// back to initial undo value and therefore it doesn't have to be recorded at all.</remarks>
        /// <param name="instance"></param>
        /// <param name="propertyName"></param>
        /// <param name="undoChange"></param>
        /// <param name="makeDocumentDirty"></param>
        /// <param name="makeCompilationDirty"></param>
        /// <returns></returns>
		internal bool AddChange(object instance, string propertyName, UndoBaseChange undoChange, bool makeDocumentDirty, bool makeCompilationDirty)
		{
            // The old count is removed before Merge and re-added only if the merge keeps the
            // change. false is returned only when the instance has no changes left. In that case
            // the dirty flags are not touched.
            if (_objects.ContainsKey(instance))
            {
                Dictionary<string, UndoBaseChange> properties = _objects[instance];
                if (properties.ContainsKey(propertyName))
				{
                    _changeCount -= properties[propertyName].GetChangeCount();
                    if (!properties[propertyName].Merge(undoChange))
                    {
                        properties.Remove(propertyName);
					    if (properties.Count == 0)
					    {
						    _objects.Remove(instance);
						    return false;
					    }
                    }
                    else
                    {
                        _changeCount += properties[propertyName].GetChangeCount();
                    }
				}
				else
				{
					properties.Add(propertyName, undoChange);
					_changeCount += undoChange.GetChangeCount();
				}
            }
            else
            {
                var properties = new Dictionary<string, UndoBaseChange>();
                properties.Add(propertyName, undoChange);
                _objects.Add(instance, properties);
                _changeCount += undoChange.GetChangeCount();
            }

			// The flags are stored in this set as well, so Undo and Redo can repeat them.
			if (makeDocumentDirty)
				_makeDocumentDirty = true;
			if (makeCompilationDirty)
				_makeCompilationDirty = true;
			MarkDocument(makeDocumentDirty, makeCompilationDirty);

            return true;
        }

		/// <summary>
		/// Marks the open document dirty and/or for recompilation. Kept apart so that changes which
		/// mark nothing (collections made with both flags off) never reach the document, and
		/// the undo framework also works where no document is open.
		/// </summary>
		private static void MarkDocument(bool documentDirty, bool compilationDirty)
		{
			if (!documentDirty && !compilationDirty)
				return;
			MarkOpenDocument(documentDirty, compilationDirty);
		}

		private static void MarkOpenDocument(bool documentDirty, bool compilationDirty)
		{
			if (documentDirty)
				SafePlcApi.Current.Main.Document.IsDocumentDirty = true;
			if (compilationDirty)
				SafePlcApi.Current.Main.Document.IsCompilationDirty = true;
		}

		/// <summary>
		/// Undo of the change.
		/// </summary>
		/// <remarks>
		/// Since assigning each value may have side effect including side effect onto objects that are 
		/// not part of the change set, the undo operation use 3 phase undo. In the first phase values 
		/// of all changed properties are assigned, in the second phase all objects with observable 
		/// collections are modified and finally the PropertChanged notification is called. 
		/// Since this approach also cause that each property change is called only once it makes it 
		/// more efficient.
		/// </remarks>
		internal void Undo()
		{
            // All values are assigned before any notification is raised, so handlers never see a
            // half-restored state.
            foreach (var obj in _objects)
            {
                foreach (var prop in obj.Value)
                {
                    prop.Value.Undo(obj.Key, prop.Key);
                }
            }

            CallRaisePropertyChanged();
			CallRaiseObservableCollectionChanged();

            // Undo marks the document dirty, never clean, because the restored state still differs
            // from the saved one.
            MarkDocument(_makeDocumentDirty, _makeCompilationDirty);
		}

		internal void Redo()
		{
			foreach (var obj in _objects)
			{
				foreach (var prop in obj.Value)
				{
					prop.Value.Redo(obj.Key, prop.Key);
				}
			}

			CallRaisePropertyChanged();
			CallRaiseObservableCollectionChanged();

            MarkDocument(_makeDocumentDirty, _makeCompilationDirty);
		}

		/// <summary>
		/// Calls the RaisePropertyChanged for objects which parameter has changed. This function also marks
		/// latest changes as unmodified prior for notification which has side effect of avoiding repetitive
		/// undo/redo calls when more undo-able changes are fired in the PropertyChanged event.
		/// </summary>
		private void CallRaisePropertyChanged()
		{
            // Objects without a public "RaisePropertyChangedForUndoProperty" property are skipped.
            // Setting that property passes the property name to raise.
            foreach (var changed in RaisePropertyChangedEventNotes.Reverse())
            {
                PropertyInfo propertyInfo = changed.Instance.GetType().GetProperty("RaisePropertyChangedForUndoProperty");
                if (propertyInfo != null)
                {
                    propertyInfo.SetValue(changed.Instance, changed.PropertyName, null);
                }
            }
        }

        /// <summary>
        /// Every object in this set must expose a public parameterless
        /// RaiseObservableCollectionChanged method.
        /// </summary>
        private void CallRaiseObservableCollectionChanged()
        {
			foreach (var collection in RaiseObservableCollectionChanged)
            {
				MethodInfo methodInfo = collection.GetType().GetMethod("RaiseObservableCollectionChanged");
				methodInfo.Invoke(collection, new object[0]);
            }
        }

        /// <summary>
        /// Merges undo changeset into this changeset. This is used for grouping changeset.
		/// Note that any of the merged changesets may be discarded by the change set group.
        /// </summary>
        internal void MergeChangeSet(ChangeSet changeSet)
        {
            foreach (var obj in changeSet._objects)
            {
                foreach (var prop in obj.Value)
                {
                    AddChange(obj.Key, prop.Key, prop.Value, false, false);
                }
            }

            // The HashSet drops notes already present.
            foreach (var changed in changeSet.RaisePropertyChangedEventNotes)
            {
                _raisePropertyChangedEventNotes.Add(changed);
            }

			foreach (var changed in changeSet.RaiseObservableCollectionChanged)
            {
				_raiseObservableCollectionChanged.Add(changed);
            }

			if (changeSet._makeDocumentDirty)
			{
				_makeDocumentDirty = true;
			}

			if (changeSet._makeCompilationDirty)
			{
				_makeCompilationDirty = true;
			}
        }

    }
}
