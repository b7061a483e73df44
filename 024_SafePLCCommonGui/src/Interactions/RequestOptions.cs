/*
 * Bit flags for allowed answers that can be combined: Yes | No equals 3.
 */
using System;

namespace SafePLC.Common.Gui.Interactions
{
    [Flags]
    public enum RequestOptions
    {
        None   = 0,
        Yes    = 1 << 0,
        No     = 1 << 1,
        Ok     = 1 << 2,
        Cancel = 1 << 3
    }
}
