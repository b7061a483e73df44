/*
 * Holds a duplicate-free list of GreenDotAnimation inputs; changeState, shaped as a timer Elapsed
 * handler, makes each listed input visible, and removing an input hides it.
 */
using Emulator.Animations;
using System.Collections.Generic;
using System.Timers;

namespace Emulator.Components {
    internal class Pulse {
        private int UptadeIntervalMS;
        private bool previousState;
        private List<GreenDotAnimation> inputAnimations;
        private string ID;

        internal Pulse(int interval) {
            this.UptadeIntervalMS = interval;
            this.inputAnimations = new List<GreenDotAnimation>();
            // Format N yields the GUID as 32 hex digits without hyphens.
            this.ID = System.Guid.NewGuid().ToString("N");
            this.previousState = false;
        }

        internal void addInput(GreenDotAnimation input) {
            // The Contains check keeps each input listed once, so a repeated add does nothing.
            if (!this.inputAnimations.Contains(input)) {
                this.inputAnimations.Add(input);
            }
        }

        internal void removeInput(GreenDotAnimation input) {
            if (this.inputAnimations.Contains(input)) {
                this.inputAnimations.Remove(input);
                // Hidden here because later changeState calls no longer reach it; removing an
                // unlisted input leaves its visibility unchanged.
                input.IsVisible = false;
            }
        }
        /// <summary>
        /// Handler for the elapsed event, always sets every input to visible
        /// </summary>
        internal void changeState(object sender, ElapsedEventArgs e) {
            foreach (GreenDotAnimation x in this.inputAnimations) {
                x.IsVisible = true;
            }
        }
    }
}
