/*
 * Records one undo step as a map from changed object to property name to UndoBaseChange, merging
 * repeated changes to the same property into one entry. Undo and Redo replay the stored changes
 * backward or forward. They then raise the deferred property notifications and collection-changed
 * methods through reflection, and set the document and compilation dirty flags again if a recorded
 * change set them. MergeChangeSet folds another set into this one. ChangeCount tracks the sum of
 * GetChangeCount over the stored changes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using SafePLC.MVVM.Model.Base.Objects;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document.Selection.Base;
using SafePLC.MVVM.ViewModel.Document.Networks;
using SmartMotionXUI.Messages;
using System.ComponentModel;
using SafePLCBase.MVVM.ViewModel.ProjectExplorer;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.MVVM.ViewModel;

namespace SafePLC.Core.UndoFw
{
    internal class ChangeSet
    {
        private string _description;
        private bool _isCommandBatch;
        /// <summary>
        /// Keyed first by instance, using its Equals and GetHashCode, then by property name. Empty
        /// checks only this map, not the pending notifications.
        /// </summary>
        private Dictionary<object, Dictionary<string, UndoBaseChange>> _objects = new Dictionary<object, Dictionary<string, UndoBaseChange>>();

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
            set { _isCommandBatch = value; }
        }

        /// <summary>
        /// Duplicates collapse because a note equals another when the instance is the same
        /// reference and the property name matches.
        /// </summary>
        private HashSet<RaisePropertyChangedEventNote> _raisePropertyChangedEventNotes = new HashSet<RaisePropertyChangedEventNote>();

        public HashSet<RaisePropertyChangedEventNote> RaisePropertyChangedEventNotes { get { return _raisePropertyChangedEventNotes; } }

        public HashSet<object> RaiseObservableCollectionChanged { get { return _raiseObservableCollectionChanged; } }

        /// <summary>
        /// AddChange subtracts a property's old count before merging and adds the merged count
        /// back; for example, old 2 and merged 3 raise the total by 1.
        /// </summary>
        private int _changeCount;
        /// <summary>
        /// Remembered so Undo and Redo can set the same dirty flags again.
        /// </summary>
        private bool _makeDocumentDirty;
        private bool _makeCompilationDirty;
        private HashSet<object> _raiseObservableCollectionChanged = new HashSet<object>();
        public int ChangeCount { get { return _changeCount; } }

        public bool Empty
        {
            get { return _objects.Count == 0; }
        }


        /// <summary>
        /// Add change to changeList
        /// </summary>
        /// <param name="instance">object which proeprty changed</param>
        /// <param name="propertyName">name of property</param>
        /// <param name="undoChange">change description</param>
        /// <returns>true if something has been changed</returns>
        internal bool AddChange(object instance, string propertyName, UndoBaseChange undoChange, bool makeDocumentDirty, bool makeCompilationDirty)
        {
            if (_objects == null)
                return false;

            if (_objects.ContainsKey(instance))
            {
                Dictionary<string, UndoBaseChange> properties = _objects[instance];
                if (properties.ContainsKey(propertyName))
                {
                    _changeCount -= properties[propertyName].GetChangeCount();
                    if (!properties[propertyName].Merge(undoChange))
                    {
                        properties.Remove(propertyName);
                        if (properties.Count == 0)  // remove this instance from dictionary, otherwise it will be added as empty dictionary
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
                Dictionary<string, UndoBaseChange> properties = new Dictionary<string, UndoBaseChange>();
                properties.Add(propertyName, undoChange);
                _objects.Add(instance, properties);
                _changeCount += undoChange.GetChangeCount();
            }
            if (makeDocumentDirty)
            {
                // Sets both the global flag and this set's flag to true; nothing here resets
                // either to false.
                _makeDocumentDirty = SafePlcApi.Current.Main.Document.IsDocumentDirty = true;
            }
            if (makeCompilationDirty)
            {
                _makeCompilationDirty = SafePlcApi.Current.Main.Document.IsCompilationDirty = true;
                // When the document is a DocumentVM, its active master device is also marked for
                // recompilation.
                if (SafePlcApi.Current.Main.Document is SafePLC.MVVM.ViewModel.Document.DocumentVM &&
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice != null)
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice.IsCompilationDirty = true;
            }
            return true;
        }

        internal void Undo()
        {
            if (_objects == null)
                return;

            // Applies every property change in dictionary order before any notification is raised.
            foreach (KeyValuePair<object, Dictionary<string, UndoBaseChange>> kvInstance in _objects)
                foreach (KeyValuePair<string, UndoBaseChange> kvPropInfo in kvInstance.Value)
                    kvPropInfo.Value.Undo(kvInstance.Key, kvPropInfo.Key);

            CallRaisePropertyChanged();
            CallRaiseObservableCollectionChanged();

            // Undo sets the dirty flags to true just as Redo does, rather than restoring earlier
            // values.
            if (_makeDocumentDirty)
                SafePlcApi.Current.Main.Document.IsDocumentDirty = true;
            if (_makeCompilationDirty)
            {
                SafePlcApi.Current.Main.Document.IsCompilationDirty = true;
                if (SafePlcApi.Current.Main.Document is SafePLC.MVVM.ViewModel.Document.DocumentVM &&
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice != null)
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice.IsCompilationDirty = true;
            }
        }

        internal void Redo()
        {
            if (_objects == null)
                return;

            foreach (KeyValuePair<object, Dictionary<string, UndoBaseChange>> kvInstance in _objects)
                foreach (KeyValuePair<string, UndoBaseChange> kvPropInfo in kvInstance.Value)
                    kvPropInfo.Value.Redo(kvInstance.Key, kvPropInfo.Key);

            CallRaisePropertyChanged();
            CallRaiseObservableCollectionChanged();

            if (_makeDocumentDirty)
                SafePlcApi.Current.Main.Document.IsDocumentDirty = true;
            if (_makeCompilationDirty)
            {
                SafePlcApi.Current.Main.Document.IsCompilationDirty = true;
                if (SafePlcApi.Current.Main.Document is SafePLC.MVVM.ViewModel.Document.DocumentVM &&
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice != null)
                    ((SafePLC.MVVM.ViewModel.Document.DocumentVM)SafePlcApi.Current.Main.Document).ActiveMasterDevice.IsCompilationDirty = true;
            }
        }

        private void CallRaisePropertyChanged()
        {
            // Walks the notes in reverse of the set's enumeration order. Each instance with a
            // RaisePropertyChangedForUndoProperty property gets the property name assigned to it,
            // and instances without one are skipped.
            foreach (RaisePropertyChangedEventNote propertyNote in RaisePropertyChangedEventNotes.Reverse())
            {
                PropertyInfo prop = propertyNote.Instance.GetType().GetProperty("RaisePropertyChangedForUndoProperty");
                if (prop != null)
                    prop.SetValue(propertyNote.Instance, propertyNote.PropertyName, null);
            }
        }

        private void CallRaiseObservableCollectionChanged()
        {
            foreach (object instance in RaiseObservableCollectionChanged)
            {
                // Each registered instance is expected to have a public parameterless method of
                // this name.
                instance.GetType().GetMethod("RaiseObservableCollectionChanged").Invoke(instance, new Object[] {});
            }
        }

        /// <summary>
        /// Adds changes with both dirty arguments false, so the global flags are left alone and the
        /// other set's remembered flags are ORed in instead. Notes and collection instances are
        /// unioned. A null set is ignored.
        /// </summary>
        internal void MergeChangeSet(ChangeSet changeSet)
        {
            if (changeSet == null)
                return;
            foreach (KeyValuePair<object, Dictionary<string, UndoBaseChange>> kv1 in changeSet._objects)
                foreach (KeyValuePair<string, UndoBaseChange> kv2 in kv1.Value)
                    AddChange(kv1.Key, kv2.Key, kv2.Value, false, false);

            foreach (RaisePropertyChangedEventNote note in changeSet.RaisePropertyChangedEventNotes)
                _raisePropertyChangedEventNotes.Add(note);

            foreach (object instance in changeSet.RaiseObservableCollectionChanged)
                _raiseObservableCollectionChanged.Add(instance);
            
            if (changeSet._makeDocumentDirty)
                _makeDocumentDirty = true;
            if (changeSet._makeCompilationDirty)
                _makeCompilationDirty = true;
        }
    }
}
