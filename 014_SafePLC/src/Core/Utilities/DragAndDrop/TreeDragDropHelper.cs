using System.Windows;
using System.Windows.Input;

namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// Drag and drop out of the browser and library trees: the data format under which a tree
    /// drag carries its TreeDragDataObject, and the start of such a drag.
    /// </summary>
    internal static class TreeDragDropHelper
    {
        public const string DataFormatName = "SafePLCTreeDragData";

        /// <summary>
        /// A mouse move over a tree item with the left button pressed starts a move drag of the
        /// item's data (none when draggedData is null); the canvas drop hands it to DropCommand.
        /// </summary>
        public static void DragOnMouseMove(object treeItem, MouseEventArgs e, object draggedData)
        {
            if (draggedData == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            e.Handled = true;
            DragDrop.DoDragDrop((DependencyObject)treeItem, new DataObject(DataFormatName, new TreeDragDataObject(draggedData)), DragDropEffects.Move);
        }
    }
}
