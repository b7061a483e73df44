using System;
using System.Windows;

namespace SafePLC.Core.Utilities.DragAndDrop
{
    /// <summary>
    /// Argument of the drop-by-click command: the library object to place and the canvas position
    /// clicked.
    /// </summary>
    internal class DropByClickEventArgs : EventArgs
    {
        public DropByClickEventArgs(object draggableObj, Point position)
        {
            DraggableObj = draggableObj;
            Position = position;
        }

        public object DraggableObj { get; private set; }
        public Point Position { get; private set; }
    }
}
