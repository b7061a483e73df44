/*
 * Keeps undo change sets newest first in a linked list and caps their total change count by
 * dropping the oldest sets on Push. The top set's count is read live, so later growth of it shows
 * at once; the counts of the sets beneath it are summed in _changeCountExceptTop, which Push and
 * Pop adjust as sets move into or out of the top place.
 */
using System.Collections.Generic;
using System.Linq;

namespace SafePLC.Core.UndoFw
{
    internal class LimitedStack
    {
        private LinkedList<ChangeSet> _linkedList = new LinkedList<ChangeSet>();
        private int _changeCountLimit = int.MaxValue;

        public ChangeSet Top
        {
            get { return _linkedList.FirstOrDefault(); }
        }
        public IEnumerable<ChangeSet> Content
        {
            get { return _linkedList; }
        }
        public int ChangeCountLimit { get { return _changeCountLimit; } set { _changeCountLimit = value; } }

        private int _changeCountExceptTop;

        public int ChangeCount { get { return Top == null ? 0 : Top.ChangeCount + _changeCountExceptTop; } }

        public void Clear()
        {
            _linkedList.Clear();
            _changeCountExceptTop = 0;
        }

        public ChangeSet Pop()
        {
            if (Top == null)
                return Top;

            var retobj = Top;

            _linkedList.RemoveFirst();

            if (Top != null)
                _changeCountExceptTop -= Top.ChangeCount;

            return retobj;
        }

        public void Push(ChangeSet changeSet)
        {
            if (changeSet == null)
                return;

            // With limit 10 and counts 3 on top of 4 (total 7), pushing 5 drops the 4, giving 3 +
            // 5 = 8. A set bigger than the limit empties the stack but is still pushed.
            while (changeSet.ChangeCount + ChangeCount > _changeCountLimit && Top != null)
            {
                if (_linkedList.LastOrDefault() != Top)
                    _changeCountExceptTop -= _linkedList.LastOrDefault().ChangeCount;
                _linkedList.RemoveLast();
            }
            if (Top != null)
                _changeCountExceptTop += Top.ChangeCount;
            _linkedList.AddFirst(changeSet);
        }
    }
}
