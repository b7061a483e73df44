/*
 * Writes application log messages to a timestamped Serilog file under the settings service's log
 * directory. The constructor reads optional file settings from an XML file and falls back to
 * built-in defaults when there are none or reading fails. It also creates a
 * DebugTraceLoggerTransport whose tracked messages go to a Logger that was given this transport.
 * Both that path and Log take the same lock before writing. Each opened file starts with a
 * timestamp header written by LifecycleHook.
 */
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Model;
using SafePLC.Common.Settings.Interfaces;
using Serilog;
using Serilog.Core;
using Serilog.Events;
using Serilog.Sinks.File;
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using System.Linq;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Xml.Serialization;

namespace SafePLC.Common.Logger.LoggerTransports
{
    [ExcludeFromCodeCoverage]
    public class SerilogFileLoggerTransport : ILoggerTransport
    {
        public void Log(LogLevels level, string component, string message)
        {
            lock (_writerSynchronizer)
            {
                HandleMessage(level, message);
            }
        }

        /// <summary>
        /// Field initializers run before this body, so _writerSynchronizer and
        /// _defaultOutputTemplate already exist when the lambda and the file sink are set up.
        /// </summary>
        public SerilogFileLoggerTransport(ISettingsService settingsService)
        {
            _componentName = "Debug stream";
            _settingsService = settingsService;

            // it ain't pretty, but it works
            _logger = new Logger(LogLevels.Verbose, _componentName, this);

            // Read from an XML file
            LoggerSettings loggerFileSettings = GetLoggerFileSettings(settingsService);

            // Config Serilog
            string logFilePath = GenerateLogFilePath(_settingsService);
            // Each file setting comes from loggerFileSettings when it loaded. Otherwise the
            // defaults apply: no time-based rolling, a new file every 256,000 bytes, up to 100
            // retained files, UTF-8 encoding and a template with only the message and any
            // exception.
            _serilogLogger = new LoggerConfiguration()
                .WriteTo.File(
                    logFilePath,
                    rollingInterval: loggerFileSettings?.RollingInterval ?? RollingInterval.Infinite,
                    rollOnFileSizeLimit: loggerFileSettings?.RollOnFileSizeLimit ?? true,
                    fileSizeLimitBytes: loggerFileSettings == null ? _fileSizeLimit : loggerFileSettings.FileSizeLimitBytes,
                    encoding: loggerFileSettings == null ? Encoding.UTF8 : loggerFileSettings.GetEncoding(),
                    retainedFileCountLimit: loggerFileSettings == null ? _retainedFileCountLimit : loggerFileSettings.RetainedFileCountLimit,
                    outputTemplate: loggerFileSettings == null ? _defaultOutputTemplate : loggerFileSettings.OutputTemplate,
                    hooks: new LifecycleHook())
                .CreateLogger();

            // The tracked callback takes the same lock as Log; C# locks are re-entrant, so a
            // nested Log call on the same thread, if any, does not block.
            _debugTraceLoggerTransport = new DebugTraceLoggerTransport();
            _debugTraceLoggerTransport.TrackLog(
                (logLvl, message) =>
                {
                    lock (_writerSynchronizer)
                    {
                        _logger.Log(logLvl, message);
                    }
                });
        }

        #region constants / readonly fields

        private const int _fileSizeLimit = 256_000; // 250kb
        private const int _retainedFileCountLimit = 100;
        private readonly string _componentName;

        private readonly string _defaultOutputTemplate = "{Message:lj}{NewLine}{Exception}";

        #endregion

        // ensures logging is thread-safe
        private object _writerSynchronizer = new object();

        /// <summary>
        /// The file name is generated when the transport is constructed, so each run gets its own
        /// file unless two start within the same second.
        /// </summary>
        private string GenerateLogFilePath(ISettingsService settingsService)
            => settingsService.GetLogDirectoryPath() + @"\" + GenerateLogFileName();

        private string GenerateLogFileName()
        {
            // The "s" format gives local time as yyyy-MM-ddTHH:mm:ss; colons become hyphens
            // because Windows file names cannot contain them.
            var timestamp = $"{DateTime.Now:s}".Replace(':', '-');
            return $"SafePLC-{timestamp}.log";
        }

        /// <summary>
        /// Returns null, so the defaults apply, when no settings path is configured or when opening
        /// or deserializing the XML throws.
        /// </summary>
        private LoggerSettings GetLoggerFileSettings(ISettingsService settingsService)
        {
            string settingsFilePath = settingsService.GetLogSettingsFilePath();
            if (string.IsNullOrEmpty(settingsFilePath)) { return null; }

            try
            {
                using (var reader = new StreamReader(settingsFilePath))
                {
                    var serializer = new XmlSerializer(typeof(LoggerSettings));
                    return (LoggerSettings)serializer.Deserialize(reader);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// Only the four levels in _appLogLvlToSerilogPairs can be written; the indexer throws
        /// KeyNotFoundException for any other level, and Verbose is written as Serilog Debug.
        /// </summary>
        private void HandleMessage(LogLevels logLvl, string message) =>
                _serilogLogger.Write(_appLogLvlToSerilogPairs[logLvl], message);

        #region IDisposable implementation

        // IDisposable implementation
        bool disposedValue;
        private DebugTraceLoggerTransport _debugTraceLoggerTransport;
        private readonly ISettingsService _settingsService;
        private Serilog.Core.Logger _serilogLogger;
        private SafePLC.Common.Logger.Interfaces.ILogger _logger;

        /// <summary>
        /// Runs its cleanup once, guarded by disposedValue; when disposing is true it disposes the
        /// debug trace transport.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (!disposedValue)
            {
                if (disposing)
                {
                    _debugTraceLoggerTransport?.Dispose();
                }

                disposedValue = true;
            }
        }

        public void Dispose()
        {
            // Do not change this code. Put cleanup code in Dispose(bool disposing) above.
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        #endregion

        #region helper classes / static readonly fields

        // translate app log levels to Serilog levels
        static readonly Dictionary<LogLevels, LogEventLevel> _appLogLvlToSerilogPairs =
                                            new Dictionary<LogLevels, LogEventLevel>()
        {
            { LogLevels.Informational,        LogEventLevel.Information },
            { LogLevels.Error,       LogEventLevel.Error },
            { LogLevels.Warning,     LogEventLevel.Warning },
            { LogLevels.Verbose,     LogEventLevel.Debug },
        };

        /// <summary>
        /// Serilog calls OnFileOpened for every file the sink opens, including each new file after
        /// a roll, so every file begins with the header.
        /// </summary>
        class LifecycleHook : FileLifecycleHooks
        {
            public override Stream OnFileOpened(Stream underlyingStream, Encoding encoding)
            {
                WriteWelcomeMessage(underlyingStream, encoding);
                return base.OnFileOpened(underlyingStream, encoding);
            }

            private void WriteWelcomeMessage(Stream underlyingStream, Encoding encoding)
            {
                // provide a concise timestamped label when starting up the log file
                var welcomeMessage = $"{DateTime.Now:F}\n\n---\n";
                // Encodes with the sink's own encoding so the header bytes match the rest of the
                // file.
                var buff = encoding.GetBytes(welcomeMessage);
                underlyingStream.Write(buff, 0, buff.Length);
            }
        }

        #endregion
    }
}
