/*
 * Tracks nested suspension scopes with a static counter, so SuspendUpdate stays true while any
 * instance is undisposed. Disposing the instance that brings the count to zero calls
 * OnChanged(null) on its manager.
 */
using System;

namespace SafePLC.MVVM.Model
{
    class ConnectionUpdtSuspender : IDisposable
    {
        static int _suspendCount;
        ConnectionManagerM _conMgr;

        public ConnectionUpdtSuspender(ConnectionManagerM conMgr)
        {
            _suspendCount++;
            _conMgr = conMgr;
        }
        public static bool SuspendUpdate
        {
            get
            {
                return _suspendCount > 0;
            }
        }

        #region IDisposable
        public void Dispose()
        {
            _suspendCount--;
            if (!SuspendUpdate && _conMgr != null)
            {
                _conMgr.OnChanged(null);
            }
        }
        #endregion
    }
}
