namespace SafePLC.Common.Logger.Interfaces
{
    /// <summary>
    /// Ordered from the most severe: the logger drops a line whose level is greater than its own.
    /// The second set of names are aliases of the first, as the transports spell them.
    /// </summary>
    public enum LogLevels
    {
        ERROR = 0,
        WARN = 1,
        INFO = 2,
        DEBUG = 3,

        Error = ERROR,
        Warning = WARN,
        Info = INFO,
        Information = INFO,
        Informational = INFO,
        Verbose = DEBUG
    }
}
