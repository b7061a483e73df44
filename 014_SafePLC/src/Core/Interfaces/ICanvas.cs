/*
 * Canvas operations a sheet exposes. These are zoom commands for fixed levels named 10 to 500 plus
 * in, out and all, drag state, scrolling to a rectangle, mouse and cursor positions, library drag
 * handlers and the sheet owner.
 */
using System.Windows;
using System.Windows.Input;

namespace SafePLC.Core.Interfaces
{
    /// <remarks>
    /// MSND: CommandParameter implicitly passed
    /// http://stackoverflow.com/questions/6700282/how-do-i-specify-commandparameter-for-menuitem-command-declaring-in-app-xaml
    /// </remarks>
    public interface ICanvas
    {
        ICommand ZoomTo10 { get; }
        ICommand ZoomTo25 { get; }
        ICommand ZoomTo50 { get; }
        ICommand ZoomTo75 { get; }
        ICommand ZoomTo100 { get; }
        ICommand ZoomTo200 { get; }
        ICommand ZoomTo500 { get; }
        ICommand ZoomIn { get; }
        ICommand ZoomOut { get; }
        ICommand ZoomAll { get; }

        bool IsDragging();

        void ScrollToItem(Rect itemRect, bool forceToCenter);
        Point MousePos { get; }
        Point CursorPos { get; }

        void OnLibraryItemDragOver(DragEventArgs e);
        void OnLibraryItemDragLeave(DragEventArgs e);

        /// <summary>
        /// Returns object, so callers must cast it to the type they expect.
        /// </summary>
        object GetSheetOwner();
    }
}
