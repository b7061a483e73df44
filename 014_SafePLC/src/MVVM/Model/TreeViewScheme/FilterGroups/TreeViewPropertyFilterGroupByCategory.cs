/*
 * Filter group that shows one filter per property category and keeps only the categories whose
 * names are selected. On the first Filter call with no prior selection, every category name is
 * selected. Each Filter call rebuilds Filters from all categories passed in, not only the ones
 * kept. SelectedFilters then drops the filter named like the localized Name category, so that
 * category gets no filter entry in this group.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Core = SafePLC.Core;
using TreeViewHelpers = SafePLC.Core.Utilities.TreeViewHelpers;

namespace SafePLC.MVVM.Model.TreeViewScheme.FilterGroups
{
    class TreeViewPropertyFilterGroupByCategory : TreeViewPropertyFilterGroup<ITreeViewSchemePropertyCategory>
    {
        private readonly string _nameCategoryName = Core.LocalizationMgr.GetString("IDS_Name", true);
        public override string Name => Core.LocalizationMgr.GetString("IDS_Filter_By_Category", true);

        public TreeViewPropertyFilterGroupByCategory(Action<ITreeViewPropertyFilter> filterSelectionChangedCallback)
            : base(filterSelectionChangedCallback)
        {
        }

        public override IEnumerable<ITreeViewSchemePropertyCategory> Filter(IEnumerable<ITreeViewSchemePropertyCategory> categories)
        {
            _selectedItemNames = _selectedItemNames ?? new List<string>(categories.Select(d => d.Name));
            // Deferred query: it reads _selectedItemNames when enumerated, so toggles made later
            // show up on the next enumeration.
            var result = categories.Where(d => _selectedItemNames.Any(s => s == d.Name));
            Filters = TreeViewHelpers.TreeViewFilterExtensions.ToTreeViewPropertyFiltersByCategory(categories);
            return result;
        }

        public override IEnumerable<ITreeViewPropertyFilter> ConvertToFilters(object[] arguments)
        {
            // SingleOrDefault throws if more than one argument is a category sequence. If none is,
            // categories stays null and the ArgumentNullException below is raised.
            var categories = arguments.SingleOrDefault(f => f is IEnumerable<ITreeViewSchemePropertyCategory>) as IEnumerable<ITreeViewSchemePropertyCategory>;

            if (categories == null)
            {
                throw new ArgumentNullException(nameof(categories));
            }

            return TreeViewHelpers.TreeViewFilterExtensions.ToTreeViewPropertyFiltersByCategory(categories);
        }

        protected override IEnumerable<ITreeViewPropertyFilter> SelectedFilters(IEnumerable<ITreeViewPropertyFilter> value)
        {
            return value.Where(f => f.Name != _nameCategoryName);
        }
    }
}
