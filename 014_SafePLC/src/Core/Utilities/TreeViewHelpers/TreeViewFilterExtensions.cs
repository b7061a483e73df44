/*
 * Builds tree-view filters, one per distinct LogicalType of the given view models or one per
 * distinct name of the categories that have properties, each starting selected. Both methods are
 * lazy, so grouping runs only when the result is enumerated.
 */
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.Model.TreeViewScheme;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Utilities.TreeViewHelpers
{

	internal static class TreeViewFilterExtensions
	{

		public static IEnumerable<ITreeViewPropertyFilter> ToTreeViewPropertyFiltersByLogicalType(this IEnumerable<ElementObjectVM> propOwners)
		{
			var grouping = propOwners.GroupBy(d => d.LogicalType);
			foreach(var grp in grouping)
				yield return new TreeViewPropertyFilter(grp.Key, isSelected: true);

		}

		public static IEnumerable<ITreeViewPropertyFilter> ToTreeViewPropertyFiltersByCategory(this IEnumerable<ITreeViewSchemePropertyCategory> categories)
		{
			// A name gets a filter when at least one category with that name has properties.
			var grouping = categories.Where(p => p.Properties.Any()).GroupBy(d => d.Name);
			foreach(var grp in grouping)
				yield return new TreeViewPropertyFilter(grp.Key, isSelected: true);

		}

	}

}
