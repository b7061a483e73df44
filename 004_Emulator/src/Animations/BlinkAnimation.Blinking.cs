using System.Timers;

namespace Emulator.Animations {
    internal partial class BlinkAnimation {
        /// <summary>
        /// Each tick shows the circle every other time while IsVisible is set, else hides it.
        /// </summary>
        internal override void UpdateState(object sender, ElapsedEventArgs e) {
            if (IsVisible && !previousState)
                Show();
            else
                Hide();
            previousState = IsVisible && !previousState;
        }

        /// <summary>
        /// Stops blinking; a steady lamp stays shown.
        /// </summary>
        internal void Stop(bool steady) {
            aTimer.Enabled = false;
            if (steady)
                Show();
            else
                Hide();
        }
    }
}
