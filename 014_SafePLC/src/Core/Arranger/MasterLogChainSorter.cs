using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// LogChainSorter of the global network sheet: the masters stand one below the other, the
    /// slaves and complex units of a master in its row.
    /// </summary>
    internal class MasterLogChainSorter : NetworkLogChainSorter
    {
        public MasterLogChainSorter(SheetVM sheet) : base(sheet) { }

        public override bool Sort()
        {
            var items = GetSortableItems();
            if (items.Count == 0)
                return false;

            bool sorted = SortInParents(items.FindAll(obj => obj.IsMaster), (item1, item2) => item1.AbsTop.CompareTo(item2.AbsTop));
            sorted |= SortInParents(items.FindAll(obj => obj.IsSlave || obj.IsComplex), (item1, item2) => item1.AbsLeft.CompareTo(item2.AbsLeft));
            return sorted;
        }
    }
}
