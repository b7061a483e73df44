/*
 * Title, default size and optional owner that DialogProvider uses to build a dialog window.
 */
using System.Windows;

namespace SafePLC.Common.Gui.Interactions
{
    public struct DialogWindowDescriptor
    {
        public string Title { get; set; }
        public double DefaultHeight { get; set; }
        public double DefaultWidth { get; set; }

        public Window Owner { get; set; }
    }
}
