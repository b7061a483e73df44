/*
 * Pairs a WPF drag event's arguments with a position.
 */
using System.Windows;

namespace SafePLC.Core
{
    class DragDropData
    {
        public DragEventArgs EventArgs { get; set; }
        public Point Position { get; set; }
    }
}
