/*
 * Creates per-component loggers that all share one transport and one threshold, which is read from
 * settings once. When the factory is disposed, it also disposes the transport if the transport
 * supports disposal.
 */
using System;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Settings.Interfaces;

namespace SafePLC.Common.Logger
{
    public class LoggerFactory : ILoggerFactory, IDisposable
    {
        private const string DEFAULT_COMPONENT_NAME = "Default";

        private readonly LogLevels _logLevel;
        private readonly ILoggerTransport _loggerTransport;

        public LoggerFactory(ISettingsService settings, ILoggerTransport loggerTransport)
        {
            // Read only here, so later settings changes reach no logger this factory creates.
            _logLevel = settings.GetLogLevel();
            _loggerTransport = loggerTransport;
        }

        public ILogger Create()
        {
            return Create(DEFAULT_COMPONENT_NAME);
        }

        public ILogger Create(string component)
        {
            // Each call returns a new logger, so Redirect on one leaves other loggers with the
            // same component untouched.
            return new Logger(_logLevel, component, _loggerTransport);
        }

        #region IDisposable Support

        private bool disposedValue = false; // 중복 호출을 검색하려면

        protected virtual void Dispose(bool disposing)
        {
            // The flag makes repeated Dispose calls no-ops, so the transport is disposed at most
            // once.
            if (!disposedValue)
            {
                if (disposing)
                {
                    if (_loggerTransport is IDisposable)
                    {
                        ((IDisposable)_loggerTransport).Dispose();
                    }
                }

                disposedValue = true;
            }
        }

        // 삭제 가능한 패턴을 올바르게 구현하기 위해 추가된 코드입니다.
        public void Dispose()
        {
            // 이 코드를 변경하지 마세요. 위의 Dispose(bool disposing)에 정리 코드를 입력하세요.
            Dispose(true);
            GC.SuppressFinalize(this);
        }
        #endregion
    }
}
