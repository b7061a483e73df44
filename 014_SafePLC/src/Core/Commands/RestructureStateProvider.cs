/*
 * Sets a static in-progress flag when constructed and clears it on Dispose, so a using block marks
 * restructuring.
 */
using System;

namespace SafePLC.Core.Commands
{
    public class RestructureStateProvider : IDisposable
    {
        public RestructureStateProvider()
        {
            IsRestructureInProgress = true;
        }

        public static bool IsRestructureInProgress { get; set; }

        public void Dispose()
        {
            IsRestructureInProgress = false;
        }
    }
}
