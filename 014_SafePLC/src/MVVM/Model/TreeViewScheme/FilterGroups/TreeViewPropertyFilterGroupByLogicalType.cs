/*
 * Filter group over element view models that keeps the elements whose LogicalType is among the
 * selected names. On the first Filter call with no selection yet, every logical type present in
 * the input is selected, so nothing is hidden at first.
 */
using System.Collections.Generic;
using System;
using System.Linq;
using MvvmElementObjectVM = SafePLC.MVVM.ViewModel.Document.Base.ElementObjectVM;
using Core = SafePLC.Core;
using TreeViewHelpers = SafePLC.Core.Utilities.TreeViewHelpers;

namespace SafePLC.MVVM.Model.TreeViewScheme.FilterGroups
{
    class TreeViewPropertyFilterGroupByLogicalType : TreeViewPropertyFilterGroup<MvvmElementObjectVM>
    {
        public override string Name => Core.LocalizationMgr.GetString("IDS_Filter_By_Logical_Type", true);

        public TreeViewPropertyFilterGroupByLogicalType(Action<ITreeViewPropertyFilter> filterSelectionChangedCallback)
            : base(filterSelectionChangedCallback)
        {

        }

        public override IEnumerable<MvvmElementObjectVM> Filter(IEnumerable<MvvmElementObjectVM> input)
        {
            _selectedItemNames = _selectedItemNames ?? TreeViewHelpers.TreeViewFilterExtensions.ToTreeViewPropertyFiltersByLogicalType(input).Select(f => f.Name).ToList();
            // Compares selected names with LogicalType by exact string equality. The query is
            // deferred, so it uses the selection as it stands at enumeration time.
            return input.Where(d => _selectedItemNames.Any(s => s == d.LogicalType));
        }

        public override IEnumerable<ITreeViewPropertyFilter> ConvertToFilters(object[] arguments)
        {
            // SingleOrDefault throws if more than one argument matches. If none matches, the
            // ArgumentNullException is raised.
            var propOwners = arguments.SingleOrDefault(f => f is IEnumerable<MvvmElementObjectVM>) as IEnumerable<MvvmElementObjectVM>;

            if (propOwners == null)
            {
                throw new ArgumentNullException(nameof(propOwners));
            }

            return TreeViewHelpers.TreeViewFilterExtensions.ToTreeViewPropertyFiltersByLogicalType(propOwners);
        }
    }
}
