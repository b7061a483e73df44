/*
 * Filter group with a single "selected for export" filter. When that filter is checked, only
 * properties whose IsSelectedForExport is true are kept. The filter starts unchecked, so input
 * passes through unchanged until it is selected.
 */
using System.Collections.Generic;
using System.Linq;
using Core = SafePLC.Core;

namespace SafePLC.MVVM.Model.TreeViewScheme.FilterGroups
{
    class TreeViewPropertyFilterGroupByExportPropertySelection : TreeViewPropertyFilterGroup<ITreeViewBaseProperty>
    {
        public TreeViewPropertyFilterGroupByExportPropertySelection(System.Action<ITreeViewPropertyFilter> filterSelectionChangedCallback)
            : base(filterSelectionChangedCallback)
        {
            this.IsUsed = true;
        }

        private ITreeViewPropertyFilter _filter;
        public override string Name => Core.LocalizationMgr.GetString("IDS_Export_Filter", true);

        public override IEnumerable<ITreeViewPropertyFilter> ConvertToFilters(object[] arguments)
        {
            // This is an iterator body. A new filter is created, and replaces _filter, each time
            // the sequence is enumerated, not when ConvertToFilters is called.
            _filter = new TreeViewPropertyFilter(Core.LocalizationMgr.GetString("IDS_Export_Selected_For_Export", true), false);
            yield return (_filter);
        }

        public override IEnumerable<ITreeViewBaseProperty> Filter(IEnumerable<ITreeViewBaseProperty> input)
        {
            if (_filter == null)
            {
                return input;
            }

            if (!_filter.IsSelected || !this.IsUsed)
            {
                return input;
            }

            return input.Where(p => p.IsSelectedForExport);
        }
    }
}
