/*
 * Supplies a data template key and a preview object used while dragging.
 */
namespace SafePLC.Core.Interfaces
{
    interface IDraggable
    {
        string KeyToDragDataTemplate { get; }
        object PreviewObjectForDragTemplate { get; }
    }
}
