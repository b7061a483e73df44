using System.Collections.Generic;
using System.Collections.Specialized;

namespace SafePLC.Core.UndoFw
{
    /// <summary>
    /// Collection whose changes are recorded as undo steps, marking the document and compilation
    /// dirty according to the flags fixed at construction (the list counterpart of
    /// UndoObservableDictionary).
    /// </summary>
    class UndoObservableCollection<T> : SuspendableObservableCollection<T>
    {
        private readonly bool _makeDocumentDirty;
        private readonly bool _makeCompilationDirty;

        #region Constructors

        public UndoObservableCollection()
            : this(true, true)
        {
        }

        public UndoObservableCollection(bool makeDocumentDirty, bool makeCompilationDirty)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        public UndoObservableCollection(IEnumerable<T> collection, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
            : base(collection)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        #endregion

        #region methods

        /// <summary>
        /// Called by the undo root after an undo or redo, whose own changes were not announced.
        /// </summary>
        public void RaiseObservableCollectionChanged()
        {
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// Removes items one at a time, last first, so each removal is recorded for undo instead of
        /// a reset that could not be undone.
        /// </summary>
        protected override void ClearItems()
        {
            while (Count > 0)
                RemoveAt(Count - 1);
        }

        #endregion

        /// <summary>
        /// While an undo or redo is running, the notification is suppressed entirely, as in
        /// UndoObservableDictionary.
        /// </summary>
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (!UndoRoot.Current.IsUndoingOrRedoing)
            {
                UndoRoot.Current.AddChange(this, "UndoObservableCollection", new UndoObservableCollectionChange<T>(this, e), _makeDocumentDirty, _makeCompilationDirty);
                UndoRoot.Current.AddRaiseObservableCollectionChanged(this);

                base.OnCollectionChanged(e);
            }
        }
    }
}
