/*
 * An empty WPF control class with no members or behavior.
 */
using System.Windows.Controls;

namespace SafePLC.MVVM.View.Canvas
{
    class ConnectionManagerV : Control
    {
    }
}
