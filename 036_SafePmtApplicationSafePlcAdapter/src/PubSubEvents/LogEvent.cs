/*
 * A Prism event whose payload is one log line: level, component and message.
 */
using Prism.Events;
using SafePLC.Common.Logger.Interfaces;

namespace SafePmt.Application.SafePlcAdapter.PubSubEvents
{
    class LogEvent : PubSubEvent<(LogLevels Level, string Component, string Message)>
    {
    }
}
