using System;

namespace SafePLC.Common.Logger.Interfaces
{
    /// <summary>
    /// Writes lines of one component, filtered by the factory's level.
    /// </summary>
    public interface ILogger
    {
        /// <summary>
        /// Errors can be logged with a message alone, with one argument, or with the exception that
        /// caused them.
        /// </summary>
        void LogError(string message);

        void LogError<T0>(string message, T0 arg0);

        void LogError(string message, Exception e);

        void LogWarning(string message);

        void LogInfo(string message);

        void LogRaw(string message);

        void LogInfo<T0>(string message, T0 arg0);

        void LogInfo<T0, T1>(string message, T0 arg0, T1 arg1);

        void LogInfo<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2);

        void LogDebug(string message);

        /// <summary>
        /// Takes the level as a value, for callers that decide it at run time rather than by
        /// picking a method.
        /// </summary>
        void Log(LogLevels level, string message);

        void Log<T0>(LogLevels level, string message, T0 arg0);

        void Log(LogLevels level, string message, Exception e);

        void Redirect(string newComponent);
    }
}
