/*
 * Exposes library objects through an IList where removing an item also removes the object's
 * backing model. Remove casts the item to the implementation type and calls its Remove before
 * dropping it from the list. Clear goes through Remove for each item. Reads pass straight to the
 * internal list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibraryProvider.LibraryObjects
{
    internal class LibraryObjectList<TInterface, TImplementation> : IList<TInterface>
        where TInterface : ILibraryObject
        where TImplementation : LibraryObject, TInterface
    {
        private readonly List<TInterface> _internalList;

        /// <summary>
        /// The given list is kept as is, not copied, so the caller and this wrapper share one list.
        /// </summary>
        public LibraryObjectList(List<TInterface> objects)
        {
            _internalList = objects;
        }

        public int Count => _internalList.Count;

        public bool IsReadOnly => false;

        public IEnumerator<TInterface> GetEnumerator()
        {
            return _internalList.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public void Add(TInterface item)
        {
            throw new NotImplementedException();
        }

        public void Clear()
        {
            // Iterates over a copy because Remove changes the internal list, and changing a List
            // while enumerating it throws InvalidOperationException.
            foreach (var item in this.ToList())
                Remove(item);
        }

        public bool Contains(TInterface item)
        {
            return _internalList.Contains(item);
        }

        public void CopyTo(TInterface[] array, int arrayIndex)
        {
            _internalList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// An item that is not a TImplementation makes the cast throw InvalidCastException before
        /// anything is changed.
        /// </summary>
        public bool Remove(TInterface item)
        {
            if (item == null)
                return false;

            ((TImplementation)item).Remove();
            // The model is removed before this check, so an item that is not in the list still has
            // its model removed, and false is returned.
            return _internalList.Remove(item);
        }

        public int IndexOf(TInterface item)
        {
            return _internalList.IndexOf(item);
        }

        public void Insert(int index, TInterface item)
        {
            throw new NotImplementedException();
        }

        public void RemoveAt(int index)
        {
            throw new NotImplementedException();
        }

        public TInterface this[int index]
        {
            get => _internalList[index];
            set => throw new NotImplementedException();
        }
    }
}
