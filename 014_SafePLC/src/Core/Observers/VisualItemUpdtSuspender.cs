using System;
using System.Windows;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Observers
{
    /// <summary>
    /// Can be nested: updates stay suspended until the last live suspender is disposed.
    /// </summary>
    internal class VisualItemUpdtSuspender : IDisposable
    {
        static int _suspendCount = 0;

        /// <summary>
        /// Instantiates a new instance of the <see cref="VisualItemUpdtSuspender"/> class, causing visual item updates to be suspended until this object is disposed.
        /// </summary>
        public VisualItemUpdtSuspender()
        {
            ++_suspendCount;
            // The flag is set on every construction but cleared only when the count returns to
            // zero.
            VisualItemUpdaterObserver.IsSuspendUpdt = true;
        }


        #region IDisposable Members

        public void Dispose()
        {
            --_suspendCount;
            if (_suspendCount == 0)
                VisualItemUpdaterObserver.IsSuspendUpdt = false;
        }

        #endregion
    }
}
