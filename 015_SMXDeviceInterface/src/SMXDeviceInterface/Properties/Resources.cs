// Pictures of the device interface. The original art is not part of the sources: each one is a
// blank placeholder of its size.
using System.Drawing;

namespace SMXDeviceInterface.Properties
{
    internal class Resources
    {
        private static Bitmap Blank(int size)
        {
            return new Bitmap(size, size);
        }

        private static Icon BlankIcon()
        {
            return Icon.FromHandle(Blank(32).GetHicon());
        }

        internal static Icon Icon { get { return BlankIcon(); } }
        internal static Icon Icon100 { get { return BlankIcon(); } }
        internal static Icon IconSEW { get { return BlankIcon(); } }
        internal static Bitmap About_icon1 { get { return Blank(16); } }
        internal static Bitmap Clipboard_icon { get { return Blank(16); } }
        internal static Bitmap Play_1_Normal_Red_icon { get { return Blank(16); } }
        internal static Bitmap _1352973427_Error { get { return Blank(16); } }
    }
}
