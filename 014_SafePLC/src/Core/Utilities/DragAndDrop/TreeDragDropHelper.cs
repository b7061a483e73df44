namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// Drag and drop out of the browser and library trees: the data format under which a tree
    /// drag carries its TreeDragDataObject.
    /// </summary>
    internal static class TreeDragDropHelper
    {
        public const string DataFormatName = "SafePLCTreeDragData";
    }
}
