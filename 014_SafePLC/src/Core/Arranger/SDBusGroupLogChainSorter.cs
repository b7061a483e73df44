using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// LogChainSorter of an SD bus group sheet: the elements of the group stand in one row and
    /// take its order from left to right.
    /// </summary>
    internal class SDBusGroupLogChainSorter : NetworkLogChainSorter
    {
        public SDBusGroupLogChainSorter(SheetVM sheet) : base(sheet) { }

        public override bool Sort()
        {
            var items = GetSortableItems();
            if (items.Count == 0)
                return false;

            return SortInParents(items, (item1, item2) => item1.AbsLeft.CompareTo(item2.AbsLeft));
        }
    }
}
