using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;

namespace SafePLC.Core
{
    /// <summary>
    /// Observable collection that can remove a set of items in one call (used by the model
    /// migrations on loaded connection lists). Each item is removed on its own, so every removal
    /// raises its own change and can be undone.
    /// </summary>
    class SuspendableObservableCollection<T> : ObservableCollection<T>
    {
        public SuspendableObservableCollection()
        {
        }

        public SuspendableObservableCollection(IEnumerable<T> collection)
            : base(collection)
        {
        }

        /// <summary>
        /// Removes every given item that the collection holds.
        /// </summary>
        public void RemoveRange(IEnumerable<T> items)
        {
            foreach (T item in items.ToList())
                Remove(item);
        }
    }
}
