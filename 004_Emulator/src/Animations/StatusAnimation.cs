using System;
using System.Drawing;

namespace Emulator.Animations {
    /// <summary>
    /// The status lamp of the device picture: steady green in RUN, steady yellow in STOP (also
    /// before a configuration is loaded), blinking blue in SLAVE. The alarm given to changeState
    /// is shown with the state text.
    /// </summary>
    internal class StatusAnimation {
        private readonly EmulatorForm emuForm;
        private readonly Point point;
        private readonly int radius;
        private BlinkAnimation lamp;
        private OperatingState state;
        private object alarm;

        internal StatusAnimation(EmulatorForm emuForm, Point point, int radius) {
            this.emuForm = emuForm;
            this.point = point;
            this.radius = radius;
            changeState(OperatingState.STOP, null);
        }

        internal OperatingState getState() {
            return state;
        }

        internal object getAlarm() {
            return alarm;
        }

        /// <summary>
        /// For example "RUN", or "STOP (1234)" with an alarm.
        /// </summary>
        internal string getStateWithAlarm() {
            return alarm == null ? state.ToString() : state + " (" + alarm + ")";
        }

        internal void changeState(OperatingState newState, object newAlarm) {
            lock (this) {
                state = newState;
                alarm = newAlarm;
                if (lamp != null)
                    lamp.Stop(false);
                bool blink = newState == OperatingState.SLAVE;
                lamp = new BlinkAnimation(emuForm, point, new Pen(colorOf(newState), radius / 2f), 500);
                lamp.IsVisible = true;
                if (!blink)
                    lamp.Stop(true);
            }
        }

        private static Color colorOf(OperatingState s) {
            switch (s) {
                case OperatingState.RUN: return Color.LimeGreen;
                case OperatingState.STOP: return Color.Gold;
                default: return Color.DodgerBlue;
            }
        }
    }
}
