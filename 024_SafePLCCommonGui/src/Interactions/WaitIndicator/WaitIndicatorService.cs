/*
 * Turns a wait scope into Begin and End events: creating a context raises Begin with the wait
 * information, and disposing it raises End. Both events start with empty handlers, so raising them
 * never meets a null delegate.
 */
using System;
using DevExpress.Xpf.Core;

namespace SafePLC.Common.Gui.Interactions.WaitIndicator
{
    internal class WaitIndicatorService : IWaitIndicatorService
    {
        public event Action<WaitInformation> Begin = _ => { };
        public event Action End = () => { };

        public IDisposable GetWaitIndicatorContext(WaitInformation info)
        {
            return new WaitIndicatorContext(info, x => Begin(x), () => End());
        }

        private class WaitIndicatorContext : IDisposable
        {
            private readonly Action _endAction;

            public WaitIndicatorContext(WaitInformation info, Action<WaitInformation> beginAction, Action endAction)
            {
                _endAction = endAction;
                beginAction(info);
            }

            public void Dispose()
            {
                _endAction();
            }
        }
    }
}
