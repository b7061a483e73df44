/*
 * Replays one collection-change notification onto a second list so it follows its source: adds
 * skip items already present, moves and replaces are dropped when their indices are out of range,
 * removals go by equality, and a reset empties the list.
 */
using System.Collections.Generic;
using System.Collections.Specialized;

namespace SafePLC.Core.Utilities
{
    internal static class CollectionUtils
    {
        public static void UpdateListCollection<T>(IList<T> output, NotifyCollectionChangedAction action, IList<T> newItems, int newStartingIndex, IList<T> oldItems, int oldStartingIndex)
        {
            if (action == NotifyCollectionChangedAction.Add && newItems != null)
            {
                foreach (var item in newItems)
                {
                    if (!output.Contains(item))
                    {
                        // An in-range index inserts there, anything else, such as -1 or Count,
                        // appends; several items at one index land in reverse, so A then B added
                        // at 1 of [x, y] give [x, B, A, y].
                        if (newStartingIndex >= 0 && newStartingIndex < output.Count)
                            output.Insert(newStartingIndex, item);

                        else
                            output.Add(item);
                    }
                }
            }
            else if (action == NotifyCollectionChangedAction.Move)
            {
                if (oldStartingIndex < 0 || oldStartingIndex >= output.Count || newStartingIndex < 0 || newStartingIndex >= output.Count)
                    return;

                // The check is by reference: when the item already sits at the target index, the
                // move counts as applied and isn't done twice.
                if ((object)output[newStartingIndex] == (object)newItems[0]) //Move-evts sind immer einzeln -> Move bedeutet nächstes zj nach rechts verschieben ->denn last ist das Object was verschoben werden soll
                    return;

                // Remove then insert: moving index 0 to 2 in [a, b, c] gives [b, c, a].
                var tmp = output[oldStartingIndex];
                output.RemoveAt(oldStartingIndex);
                output.Insert(newStartingIndex, tmp);
            }
            else if (action == NotifyCollectionChangedAction.Remove)
            {
                foreach (var item in oldItems)
                    output.Remove(item);
            }
            else if (action == NotifyCollectionChangedAction.Replace)
            {
                if (oldStartingIndex < 0 || oldStartingIndex >= output.Count)
                    return;

                output[oldStartingIndex] = newItems[0];
            }
            else if (action == NotifyCollectionChangedAction.Reset)
            {
                output.Clear();
            }
        }
    }
}
