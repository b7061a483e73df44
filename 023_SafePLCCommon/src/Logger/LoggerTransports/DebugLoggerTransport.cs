/*
 * Accepts every entry and discards it, since its Log method has an empty body.
 */
using SafePLC.Common.Logger.Interfaces;

namespace SafePLC.Common.Logger.LoggerTransports
{
    public class DebugLoggerTransport : ILoggerTransport
    {
        public void Log(LogLevels level, string component, string message)
        {
        }
    }
}
