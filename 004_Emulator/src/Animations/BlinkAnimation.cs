/*
 * Sets up a blink animation that starts hidden and owns a System.Timers.Timer raising UpdateState
 * every uptadeIntervalMS milliseconds.
 */
using System.Drawing;
using System.Timers;

namespace Emulator.Animations {
    internal partial class BlinkAnimation : ParentAnimation {
        private int UptadeIntervalMS;
        internal bool IsVisible { get; set; }
        private System.Timers.Timer aTimer;
        private bool previousState;

        internal BlinkAnimation(EmulatorForm emuForm, Point point, Pen pen, int uptadeIntervalMS) :
            base(emuForm, point, 3, pen) {
            this.IsVisible = false;
            this.previousState = true;
            this.UptadeIntervalMS = uptadeIntervalMS;
            this.aTimer = new System.Timers.Timer();
            this.aTimer.Elapsed += UpdateState;
            this.aTimer.Interval = this.UptadeIntervalMS;
            // Enabling here starts the timer at construction, so UpdateState may run on a
            // thread-pool thread before the caller finishes setup.
            this.aTimer.Enabled = true;
        }
    }
}
