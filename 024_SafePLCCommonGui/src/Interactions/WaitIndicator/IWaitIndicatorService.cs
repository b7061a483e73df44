/*
 * Announces wait periods through Begin and End events and hands out disposable wait contexts.
 */
using System;

namespace SafePLC.Common.Gui.Interactions.WaitIndicator
{
    public interface IWaitIndicatorService
    {
        event Action<WaitInformation> Begin;

        event Action End;

        IDisposable GetWaitIndicatorContext(WaitInformation info);
    }
}
