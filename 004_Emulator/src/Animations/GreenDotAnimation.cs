using System.Drawing;

namespace Emulator.Animations {
    /// <summary>
    /// A green dot, for example a relay lamp; it is drawn while IsVisible is true.
    /// </summary>
    internal class GreenDotAnimation : ParentAnimation {
        private bool isVisible;

        internal GreenDotAnimation(EmulatorForm emuForm, Point point, int radius) :
            base(emuForm, point, radius, new Pen(Color.LimeGreen, radius)) {
        }

        internal bool IsVisible {
            get { return isVisible; }
            set {
                isVisible = value;
                if (value)
                    Show();
                else
                    Hide();
            }
        }
    }
}
