/*
 * A tree item linked to its parent through integer node ids, with an expanded state.
 */
namespace SafePLC.MVVM.Model.TreeViewScheme
{
    internal interface ITreeViewHierarchyItem
    {
        int HierarchyNodeId { get; set; }
        int HierarchyParentNodeId { get; set; }
        bool IsExpanded { get; set; }
    }
}
