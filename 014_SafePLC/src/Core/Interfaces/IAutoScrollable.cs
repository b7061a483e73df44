/*
 * Lets a view start scrolling from a drag event and stop it again.
 */
using System.Windows;

namespace SafePLC.Core.Interfaces
{
    interface IAutoScrollable
    {
        void StartAutoscroll(DragEventArgs e);
        void StopAutoscroll();
    }
}
