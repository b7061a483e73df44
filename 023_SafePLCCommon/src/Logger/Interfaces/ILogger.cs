using System;

namespace SafePLC.Common.Logger.Interfaces
{
    /// <summary>
    /// Writes lines of one component, filtered by the factory's level.
    /// </summary>
    public interface ILogger
    {
        void LogError(string message);

        void LogError<T0>(string message, T0 arg0);

        void LogError<T0, T1>(string message, T0 arg0, T1 arg1);

        void LogError<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2);

        void LogError(string message, Exception e);

        void LogError<T0>(string message, T0 arg0, Exception e);

        void LogError<T0, T1>(string message, T0 arg0, T1 arg1, Exception e);

        void LogError<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2, Exception e);

        void LogWarning(string message);

        void LogWarning<T0>(string message, T0 arg0);

        void LogWarning<T0, T1>(string message, T0 arg0, T1 arg1);

        void LogWarning<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2);

        void LogInfo(string message);

        void LogRaw(string message);

        void LogInfo<T0>(string message, T0 arg0);

        void LogInfo<T0, T1>(string message, T0 arg0, T1 arg1);

        void LogInfo<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2);

        void LogDebug(string message);

        void LogDebug<T0>(string message, T0 arg0);

        void LogDebug<T0, T1>(string message, T0 arg0, T1 arg1);

        void LogDebug<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2);

        void Log(LogLevels level, string message);

        void Log<T0>(LogLevels level, string message, T0 arg0);

        void Log<T0, T1>(LogLevels level, string message, T0 arg0, T1 arg1);

        void Log<T0, T1, T2>(LogLevels level, string message, T0 arg0, T1 arg1, T2 arg2);

        void Log(LogLevels level, string message, Exception e);

        void Log<T0>(LogLevels level, string message, T0 arg0, Exception e);

        void Log<T0, T1>(LogLevels level, string message, T0 arg0, T1 arg1, Exception e);

        void Log<T0, T1, T2>(LogLevels level, string message, T0 arg0, T1 arg1, T2 arg2, Exception e);

        void Redirect(string newComponent);
    }
}
