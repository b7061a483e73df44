namespace SafePLC.Common.Logger.Interfaces
{
    /// <summary>
    /// Where the formatted lines of every logger go.
    /// </summary>
    public interface ILoggerTransport
    {
        void Log(LogLevels level, string component, string message);
    }
}
