using System.Windows;

namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// Argument of a tree's drop command: the dragged item data, the item dropped on, the drop
    /// effect and, for a move inside the tree, whether it reorders the items and whether they go
    /// before the target. The command sets IsReordering when it reorders.
    /// </summary>
    internal class TreeDropCommandArgs
    {
        public TreeDropCommandArgs(object draggedItemData, object targetItemData, DragDropEffects effect, bool moveBeforeTarget)
        {
            DraggedItemData = draggedItemData;
            TargetItemData = targetItemData;
            Effect = effect;
            MoveBeforeTarget = moveBeforeTarget;
        }

        public object DraggedItemData { get; private set; }
        public object TargetItemData { get; private set; }
        public DragDropEffects Effect { get; private set; }
        public bool MoveBeforeTarget { get; private set; }
        public bool IsReordering { get; set; }
    }
}
