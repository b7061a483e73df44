using System.Collections.Generic;
using System.Windows;
using System.Windows.Media;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// What a move of canvas items carries while dragged ("ItemMoveThumbDragDrop"): the picture of
    /// the selection and its size, the mouse position relative to the selection box when the drag
    /// started, and the selected items, which the drop places again relative to that position.
    /// </summary>
    internal class DragDropPreview
    {
        public DragDropPreview(double width, double height, ImageSource image, Point mouseClickPosition, List<VisualItemVM> selectedViewModels)
        {
            Width = width;
            Height = height;
            Image = image;
            MouseClickPosition = mouseClickPosition;
            SelectedViewModels = selectedViewModels;
        }

        public double Width { get; private set; }
        public double Height { get; private set; }
        public ImageSource Image { get; private set; }
        public Point MouseClickPosition { get; private set; }
        public List<VisualItemVM> SelectedViewModels { get; private set; }
    }
}
