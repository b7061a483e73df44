/*
 * Formats messages for one named component and hands them to a shared transport, dropping any
 * whose level exceeds the configured threshold. Every level-named overload passes its arguments to
 * a Log overload. Those without an exception add null and reach the exception-taking variants,
 * which alone check the level, apply string.Format when there are arguments, and call LogCore.
 * LogCore writes one timestamped line and, when an exception is given, a second entry holding its
 * message and stack trace. Redirect renames the component for all later entries.
 */
using System;
using System.Diagnostics;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.Settings.Interfaces;

namespace SafePLC.Common.Logger
{
    internal class Logger : ILogger
    {
        /// <summary>
        /// The threshold is fixed at construction; a different threshold needs a new logger.
        /// </summary>
        private readonly LogLevels _logLevel;

        private readonly ILoggerTransport _loggerTransport;

        /// <summary>
        /// Not readonly because Redirect replaces it; entries already written keep the old name.
        /// </summary>
        private string _component;

        #region ILogger 구현부

        public Logger(LogLevels logLevel, string component, ILoggerTransport loggerTransport)
        {
            _logLevel = logLevel;
            _component = component;
            _loggerTransport = loggerTransport;
        }

        public void LogError(string message)
        {
            Log(LogLevels.ERROR, message);
        }

        public void LogError<T0>(string message, T0 arg0)
        {
            Log(LogLevels.ERROR, message, arg0);
        }

        public void LogError<T0, T1>(string message, T0 arg0, T1 arg1)
        {
            Log(LogLevels.ERROR, message, arg0, arg1);
        }

        public void LogError<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2)
        {
            Log(LogLevels.ERROR, message, arg0, arg1, arg2);
        }

        public void LogError(string message, Exception e)
        {
            Log(LogLevels.ERROR, message, e);
        }

        public void LogError<T0>(string message, T0 arg0, Exception e)
        {
            Log(LogLevels.ERROR, message, arg0, e);
        }

        public void LogError<T0, T1>(string message, T0 arg0, T1 arg1, Exception e)
        {
            Log(LogLevels.ERROR, message, arg0, arg1, e);
        }

        public void LogError<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2, Exception e)
        {
            Log(LogLevels.ERROR, message, arg0, arg1, arg2, e);
        }

        public void LogWarning(string message)
        {
            Log(LogLevels.WARN, message);
        }

        public void LogWarning<T0>(string message, T0 arg0)
        {
            Log(LogLevels.WARN, message, arg0);
        }

        public void LogWarning<T0, T1>(string message, T0 arg0, T1 arg1)
        {
            Log(LogLevels.WARN, message, arg0, arg1);
        }

        public void LogWarning<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2)
        {
            Log(LogLevels.WARN, message, arg0, arg1, arg2);
        }

        public void LogInfo(string message)
        {
            Log(LogLevels.INFO, message);
        }

        /// <summary>
        /// Skips the level check, formatting and timestamp prefix: the text reaches the transport
        /// as given, tagged INFO, even when the threshold would drop INFO.
        /// </summary>
        public void LogRaw(string message)
        {
            _loggerTransport.Log(LogLevels.INFO, _component, message);
        }
        public void LogInfo<T0>(string message, T0 arg0)
        {
            Log(LogLevels.INFO, message, arg0);
        }

        public void LogInfo<T0, T1>(string message, T0 arg0, T1 arg1)
        {
            Log(LogLevels.INFO, message, arg0, arg1);
        }

        public void LogInfo<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2)
        {
            Log(LogLevels.INFO, message, arg0, arg1, arg2);
        }

        public void LogDebug(string message)
        {
            Log(LogLevels.DEBUG, message);
        }

        public void LogDebug<T0>(string message, T0 arg0)
        {
            Log(LogLevels.DEBUG, message, arg0);
        }

        public void LogDebug<T0, T1>(string message, T0 arg0, T1 arg1)
        {
            Log(LogLevels.DEBUG, message, arg0, arg1);
        }

        public void LogDebug<T0, T1, T2>(string message, T0 arg0, T1 arg1, T2 arg2)
        {
            Log(LogLevels.DEBUG, message, arg0, arg1, arg2);
        }

        /// <summary>
        /// A bare null cannot infer a generic type argument, so this call resolves to the exception
        /// overload. The message is then never passed through string.Format, so any braces in it
        /// stay literal.
        /// </summary>
        public void Log(LogLevels level, string message)
        {
            Log(level, message, null);
        }

        public void Log<T0>(LogLevels level, string message, T0 arg0)
        {
            Log(level, message, arg0, null);
        }

        public void Log<T0, T1>(LogLevels level, string message, T0 arg0, T1 arg1)
        {
            Log(level, message, arg0, arg1, null);
        }

        public void Log<T0, T1, T2>(LogLevels level, string message, T0 arg0, T1 arg1, T2 arg2)
        {
            Log(level, message, arg0, arg1, arg2, null);
        }

        public void Log(LogLevels level, string message, Exception e)
        {
            // Levels whose enum value is greater than the threshold are dropped, so the order of
            // LogLevels decides which ones pass.
            if (level > _logLevel) return;

            LogCore(level, message, e);
        }

        public void Log<T0>(LogLevels level, string message, T0 arg0, Exception e)
        {
            if (level > _logLevel) return;

            // Formatting happens only after the level check. A message whose placeholders need
            // more arguments than given, or that has unbalanced braces, throws FormatException
            // here.
            var formattedMessage = string.Format(message, arg0);
            LogCore(level, formattedMessage, e);
        }

        public void Log<T0, T1>(LogLevels level, string message, T0 arg0, T1 arg1, Exception e)
        {
            if (level > _logLevel) return;

            var formattedMessage = string.Format(message, arg0, arg1);
            LogCore(level, formattedMessage, e);
        }

        public void Log<T0, T1, T2>(LogLevels level, string message, T0 arg0, T1 arg1, T2 arg2, Exception e)
        {
            if (level > _logLevel) return;

            var formattedMessage = string.Format(message, arg0, arg1, arg2);
            LogCore(level, formattedMessage, e);
        }

        #endregion

        #region 로거 리다이렉트 구현

        /// <summary>
        /// Affects every later entry from this instance, including entries from other code holding
        /// the same logger.
        /// </summary>
        public void Redirect(string newComponent)
        {
            _component = newComponent;
        }

        #endregion

        /// <summary>
        /// When an exception is present, it goes out as a separate transport call with no timestamp
        /// or level prefix, so a transport sees two entries for one logged error.
        /// </summary>
        private void LogCore(LogLevels level, string formattedMessage, Exception e)
        {
            var line = FormatLine(formattedMessage, _component, level);
            _loggerTransport.Log(level, _component, line);

            if (e != null)
            {
                _loggerTransport.Log(level, _component, GetMessageFromException(e));
            }
        }

        private static string FormatLine(string message, string component, LogLevels level)
        {
            // For component Io at WARN with message x this gives [timestamp]\t[W]\tIo: x, with the
            // timestamp in local time and four fractional-second digits.
            return $"[{DateTime.Now:yyyy-MM-dd HH:mm:ss.ffff}]\t[{GetLogLevelKey(level)}]\t{component}: {message}";
        }

        private static string GetMessageFromException(Exception e)
        {
            return e.Message + "\n" + e.StackTrace;
        }

        /// <summary>
        /// Maps each of the four levels to a one-letter tag. Any other value throws, and that
        /// exception surfaces from LogCore once the value has passed the threshold check.
        /// </summary>
        private static string GetLogLevelKey(LogLevels logLevel)
        {
            switch (logLevel)
            {
                case LogLevels.ERROR:
                    return "E";
                case LogLevels.WARN:
                    return "W";
                case LogLevels.INFO:
                    return "I";
                case LogLevels.DEBUG:

                    return "D";
                default:
                    throw new ArgumentOutOfRangeException(nameof(logLevel), logLevel, null);
            }
        }
    }
}
