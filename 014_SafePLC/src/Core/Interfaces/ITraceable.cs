/*
 * Element that can be traced forwards and backwards through linked traceables. Its trace handlers
 * take a list of tracked element strings.
 */
using System.Collections.Generic;

namespace SafePLC.Core.Interfaces
{
    interface ITraceable
    {
        bool CanBeTraced { get; }
        IEnumerable<ITraceable> ForwardTraces { get; }
        IEnumerable<ITraceable> BackwardTraces { get; }
        void OnTraceForward(List<string> trackedElements);
        void OnTraceBackward(List<string> trackedElements);
    }
}
