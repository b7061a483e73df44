using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Arranger
{
    /// <summary>
    /// LogChainSorter of a network sheet: the bus groups, the slaves and the complex units each
    /// stand in a row, so each kind is ordered left to right under its logical parent.
    /// </summary>
    internal class NetworkLogChainSorter : LogChainSorter
    {
        public NetworkLogChainSorter(SheetVM sheet) : base(sheet) { }

        public override bool Sort()
        {
            var items = GetSortableItems();
            if (items.Count == 0)
                return false;

            Comparison<VisualItemVM> byLeft = (item1, item2) => item1.AbsLeft.CompareTo(item2.AbsLeft);
            bool sorted = SortInParents(items.Where(obj => obj.IsSDBusGroup), byLeft);
            sorted |= SortInParents(items.Where(obj => obj.IsSlave), byLeft);
            sorted |= SortInParents(items.Where(obj => obj.IsComplex), byLeft);
            return sorted;
        }

        /// <summary>
        /// Items of the sheet that stand for a logical element; terminals, connection ends and
        /// hidden items are left where they are.
        /// </summary>
        protected List<VisualItemVM> GetSortableItems()
        {
            return _sheet.GetAllDescendantsAs<VisualItemVM>()
                .Where(obj => obj.LogicalElementVM != null && !obj.IsTerminal && !obj.IsHidden && obj.LibraryId != "IDE_ConnectionEnd")
                .ToList();
        }

        /// <summary>
        /// Sorts the items with the comparison and gives their logical elements that order, each
        /// group under its own logical parent. True if any order changed.
        /// </summary>
        protected bool SortInParents(IEnumerable<VisualItemVM> items, Comparison<VisualItemVM> comparison)
        {
            bool sorted = false;
            foreach (var group in items.Where(obj => obj.LogicalElementVM.ParentVM != null).GroupBy(obj => obj.LogicalElementVM.ParentVM).ToList())
            {
                var groupItems = group.ToList();
                groupItems.Sort(comparison);
                sorted |= DeviceRestructure.SortLogElements(group.Key, groupItems.Select(obj => obj.LogicalElementVM).ToList());
            }
            return sorted;
        }
    }
}
