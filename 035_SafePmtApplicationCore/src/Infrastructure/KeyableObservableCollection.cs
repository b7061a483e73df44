/*
 * Keeps an observable list where no two items share a Key, compared with case-sensitive string
 * equality. Insert and replace check the key first, and the Add notification checks again after
 * insertion.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.Linq;
using SafePmt.Application.Core.Common;

namespace SafePmt.Application.Core.Infrastructure
{
    public class KeyableObservableCollection<T> : ObservableCollection<T> where T : IKeyable
    {
        public KeyableObservableCollection(List<T> list) : base(list)
        {
        }

        public KeyableObservableCollection(IEnumerable<T> collection) : base(collection)
        {
        }

        public T this[string key]
        {
            // Returns default when no item has the key, and throws if several do.
            get { return this.SingleOrDefault(r => r.Key == key); }
            // Never replaces: it checks that the key is unused, then appends value, which
            // InsertItem checks again by value's own Key.
            set
            {
                EnsureKey(key);
                Add(value);
            }
        }

        protected override void InsertItem(int index, T item)
        {
            EnsureKey(item.Key);
            base.InsertItem(index, item);
        }

        protected override void SetItem(int index, T item)
        {
            EnsureKey(item.Key);
            base.SetItem(index, item);
        }

        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (e.Action == NotifyCollectionChangedAction.Add)
                foreach (T item in e.NewItems)
                    if (this.Count(r => r.Key == item.Key) > 1)
                        throw new InvalidOperationException("Can't add item with same key.");

            base.OnCollectionChanged(e);
        }

        private void EnsureKey(string key)
        {
            if (this.Any(e => e.Key == key))
                throw new InvalidOperationException("Can't add item with same key.");
        }
    }
}
