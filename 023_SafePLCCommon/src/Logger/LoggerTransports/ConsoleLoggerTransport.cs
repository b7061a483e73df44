/*
 * Writes each already formatted line to standard output, ignoring the level and component
 * arguments.
 */
using System;
using SafePLC.Common.Logger.Interfaces;

namespace SafePLC.Common.Logger.LoggerTransports
{
    public class ConsoleLoggerTransport : ILoggerTransport
    {
        public void Log(LogLevels level, string component, string message)
        {
            Console.WriteLine(message);
        }
    }
}
