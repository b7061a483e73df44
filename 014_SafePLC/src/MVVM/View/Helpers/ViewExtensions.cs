/*
 * Flattens groups and their properties into one list linked by node ids, and walks up the visual
 * tree to an ancestor of a given type.
 */
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Media;
using SafePLC.MVVM.Model.TreeViewScheme;

namespace SafePLC.MVVM.View.Helpers
{
    internal static class ViewExtensions
    {
        public static IEnumerable<ITreeViewHierarchyItem> ToSelfReferential(
            this IEnumerable<ITreeViewHierarchyPropertyGroup> input)
        {
            var items = new List<ITreeViewHierarchyItem>();
            var nodeId = 0;

            // Ids run in list order, each group then its properties: groups A(p1,p2) and B(q1)
            // give A=0, p1=1, p2=2, B=3, q1=4. The cast throws if a group is not an
            // ITreeViewHierarchyItem, while properties that are not one are skipped.
            foreach (var group in input)
            {
                group.HierarchyNodeId = nodeId++;
                items.Add((ITreeViewHierarchyItem)group);

                foreach (var property in group.Properties.OfType<ITreeViewHierarchyItem>())
                {
                    property.HierarchyNodeId = nodeId++;
                    items.Add(property);
                }
            }

            // Groups get parent ids past every node id assigned, 5 and 6 in the example, so no
            // item in the list carries them.
            foreach (var group in input)
                group.HierarchyParentNodeId = nodeId++;

            foreach (var group in input)
            {
                // Each property points at its group, so p1 and p2 get 0 and q1 gets 3.
                foreach (var property in group.Properties.OfType<ITreeViewHierarchyItem>())
                    property.HierarchyParentNodeId = group.HierarchyNodeId;
            }

            return items;
        }

        /// <summary>
        /// Starts from the parent, so child itself is never returned; yields null when the root is
        /// reached without a match.
        /// </summary>
        public static T FindVisualParent<T>(this DependencyObject child)
            where T : DependencyObject
        {
            var parent = VisualTreeHelper.GetParent(child);

            if (parent == null)
                return default(T);

            return parent as T ?? parent.FindVisualParent<T>();
        }
    }
}
