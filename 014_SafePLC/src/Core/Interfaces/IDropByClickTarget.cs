/*
 * Reports which draggable is being placed by clicking, and whether that is happening.
 */
namespace SafePLC.Core.Interfaces
{
    interface IDropByClickTarget
    {
        IDraggable ObjectToDropByClick { get; }
        bool IsDraggingObjectByClick { get; }
    }
}
