namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// What a tree drag carries under TreeDragDropHelper.DataFormatName: the dragged tree item
    /// data (one item or a collection of items).
    /// </summary>
    internal class TreeDragDataObject
    {
        public TreeDragDataObject(object draggedData)
        {
            DraggedData = draggedData;
        }

        public object DraggedData { get; private set; }
    }
}
