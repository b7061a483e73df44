/*
 * Forwards every log call as a level, component and message tuple to the shared LogEvent, so
 * subscribers such as the messages view model receive each log line.
 */
using Prism.Events;
using SafePmt.Application.SafePlcAdapter.PubSubEvents;
using SafePLC.Common.Logger.Interfaces;

namespace SafePmt.Application.SafePlcAdapter.Log
{
    public class LoggerPubSubTransport : ILoggerTransport
    {
        private readonly LogEvent _logEvent;

        public LoggerPubSubTransport(IEventAggregator eventAggregator)
        {
            _logEvent = eventAggregator.GetEvent<LogEvent>();
        }

        public void Log(LogLevels level, string component, string message)
        {
            // The event is fetched once in the constructor, and every call publishes to it.
            _logEvent?.Publish((level, component, message));
        }
    }
}
