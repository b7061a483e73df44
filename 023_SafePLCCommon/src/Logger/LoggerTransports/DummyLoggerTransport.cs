using SafePLC.Common.Logger.Interfaces;

namespace SafePLC.Common.Logger.LoggerTransports;

/// <summary>
/// A dummy logging transport. it does nothing.
/// </summary>
public class DummyLoggerTransport : ILoggerTransport
{
    #region Methods / Functions
    /// <summary>
    /// If logs are emitted to this transport, do nothing.
    /// </summary>
    /// <param name="level"></param>
    /// <param name="component"></param>
    /// <param name="message"></param>
    public void Log(LogLevels level, string component, string message)
    {
    }
    #endregion
}
