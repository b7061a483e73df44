/*
 * Shows the control's numeric value with a unit suffix, and rewrites that text whenever focus
 * leaves or the unit changes.
 */
using System;
using System.Windows.Forms;

namespace Emulator
{
    public class NumericUpDownRpm1 : NumericUpDown
    {
        private string unit;

        public NumericUpDownRpm1()
        {
            unit = "";
        }

        protected override void OnLostFocus(EventArgs e)
        {
            base.OnLostFocus(e);
            // Passing null keeps the current unit and only redraws the text.
            UpdateUnit(null);
        }

        internal void UpdateUnit(string unit)
        {
            if (unit != null)
            {
                this.unit = unit;
            }
            Text = "";
            UpdateEditText();
        }

        protected override void UpdateEditText()
        {
            try
            {
                // For example, value 1500 with unit "km" displays "1500 km"; an empty unit leaves
                // a trailing space.
                Text = Value + " " + unit;
            }
            catch (InvalidOperationException e)
            {
                Logger.Error("NumericUpDownRpm1.UpdateEditText():" + e.Message);
            }
        }
    }
}
