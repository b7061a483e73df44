/*
 * A dictionary that records each of its collection notifications as an undo change, with itself as
 * the target. The two flags set at construction say whether that change marks the document dirty
 * and needs recompilation. Each recorded change also registers the dictionary through
 * AddRaiseObservableCollectionChanged before listeners are told.
 */
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Linq;

namespace SafePLC.Core.UndoFw
{
    class UndoObservableDictionary<TKey, TValue> : ObservableDictionary<TKey, TValue>
    {
        private readonly bool _makeDocumentDirty;
        private readonly bool _makeCompilationDirty;

        #region Constructors

        public UndoObservableDictionary()
            : this(true, true)
        {
        }

        public UndoObservableDictionary(bool makeDocumentDirty = true, bool makeCompilationDirty = true)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        public UndoObservableDictionary(IDictionary<TKey, TValue> dictionary, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
            : base(dictionary)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        public UndoObservableDictionary(IEqualityComparer<TKey> comparer, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
            : base(comparer)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        public UndoObservableDictionary(IDictionary<TKey, TValue> dictionary, IEqualityComparer<TKey> comparer, bool makeDocumentDirty = true, bool makeCompilationDirty = true)
            : base(dictionary, comparer)
        {
            _makeDocumentDirty = makeDocumentDirty;
            _makeCompilationDirty = makeCompilationDirty;
        }

        #endregion

        public bool MakeCompilationDirty
        {
            get { return _makeCompilationDirty; }
        }

        #region methods

        /// <summary>
        /// Calls the base method directly and skips the override below, so this Reset reaches
        /// listeners without being recorded, even during undo or redo.
        /// </summary>
        public void RaiseObservableCollectionChanged()
        {
            base.OnCollectionChanged(new NotifyCollectionChangedEventArgs(NotifyCollectionChangedAction.Reset));
        }

        /// <summary>
        /// This hides the base Clear, so a call through a base-typed reference still runs the base
        /// version. Here entries are removed one at a time from the end through Remove, rather than
        /// in one bulk clear. On an empty dictionary the loop does not run.
        /// </summary>
        public new void Clear()
        {
            while (Count > 0)
                Remove(this.Last().Key);
        }

        #endregion

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            // During undo or redo the notification is dropped entirely: it is neither recorded nor
            // passed to the base. RaiseObservableCollectionChanged is then the only way to reach
            // listeners.
            if (!UndoRoot.Current.IsUndoingOrRedoing)
            {
                UndoRoot.Current.AddChange(this, "UndoObservableDictionary", new UndoObservableDictionaryChange<TKey, TValue>(this, e), _makeDocumentDirty, _makeCompilationDirty);

                UndoRoot.Current.AddRaiseObservableCollectionChanged(this);

                base.OnCollectionChanged(e);
            }
        }
    }
}
