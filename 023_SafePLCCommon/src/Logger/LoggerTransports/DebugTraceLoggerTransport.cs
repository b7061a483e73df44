/*
 * Forwards text written through System.Diagnostics.Trace to a caller's callback. TrackLog stores
 * the callback and registers a nested listener under a fresh GUID name. Write calls and failures
 * then reach the callback, and Dispose removes that listener by name and flushes Trace.
 */
using System;
using System.Diagnostics;
using SafePLC.Common.Logger.Interfaces;

namespace SafePLC.Common.Logger.LoggerTransports;

/// <summary>
/// A logger transport for the trace/debug logger.
/// </summary>
public class DebugTraceLoggerTransport: ILoggerTransport, IDisposable
{
    #region Fields
    Action<LogLevels, string>? _trackLogAction;
    bool disposedValue;
    TraceListener? _listener;

    #endregion

    #region Methods / Functions

    /// <summary>
    /// Begin tracking logs emitted to the Trace/Debug logger
    /// </summary>
    /// <param name="trackLogAction">The action to take when a new log event occurs</param>
    public void TrackLog(Action<LogLevels, string>? trackLogAction)
    {
        _trackLogAction = trackLogAction;
        CreateTraceListener();
    }

    /// <summary>
    /// unused
    /// </summary>
    public void Log(LogLevels level, string component, string message)
    {
    }

    void CreateTraceListener()
    {
        // The GUID gives the listener a unique name among Trace.Listeners, so Dispose can remove
        // it by that name.
        _listener = new SafePlcTraceListener(_trackLogAction, Guid.NewGuid().ToString());
        Trace.Listeners.Add(_listener);
    }

    protected virtual void Dispose(bool disposing)
    {
        if (!disposedValue)
        {
            if (disposing)
            {
                if (_listener != null)
                    Trace.Listeners.Remove(_listener.Name);

                Trace.Flush();
            }

            disposedValue = true;
        }
    }

    /// <summary>
    /// Dispose the logger transport when disposed;
    /// </summary>
    public void Dispose()
    {
        Dispose(true);
        GC.SuppressFinalize(this);
    }

    #endregion

    class SafePlcTraceListener(Action<LogLevels, string>? trackLogAction, string name) : TraceListener()
    {
        /// <summary>
        /// The getter always returns the constructor name, and a set goes to the base without
        /// changing it, so removal by name keeps working.
        /// </summary>
        public override string Name
        { 
            get => _name;
            set => base.Name = value;
        }
        /// <summary>
        /// Text goes to the callback as Information, and a null message is passed on as is.
        /// </summary>
        public override void Write(string? message)
        {
            _trackLogAction?.Invoke(LogLevels.Information, message!);
        }

        /// <summary>
        /// WriteLine output is dropped, so only Write reaches the callback.
        /// </summary>
        public override void WriteLine(string? message)
        {
        }

        /// <summary>
        /// The base single-argument Fail calls the two-argument overload below, which reports the
        /// message as Error.
        /// </summary>
        public override void Fail(string? message)
        {
            base.Fail(message);
        }

        public override void Fail(string? message, string? detailMessage)
        {
            _trackLogAction?.Invoke(LogLevels.Error, message!);
            base.Fail(message, detailMessage);
        }

        Action<LogLevels, string>? _trackLogAction = trackLogAction;
        string _name = name;
    }
}
