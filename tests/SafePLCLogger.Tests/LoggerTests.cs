using System;
using System.IO;
using System.Threading;
using SafePLCLogger;
using Xunit;

namespace SafePLCLogger.Tests
{
    public class LoggerTests
    {
        [Fact]
        public void LoggedLinesReachTheConsoleAndTheProfilerLogsOperations()
        {
            var sw = new StringWriter();
            var old = Console.Out;
            // The profiler's line may arrive from another thread, so the writer is synchronized
            // and polled.
            Console.SetOut(TextWriter.Synchronized(sw));
            try
            {
                Logger.Error("disk full");
                Assert.Contains("] Error: disk full", sw.ToString());

                Profiller.Instance.IAm("compile project");
                // The wait lasts at most 40 × 100 ms = 4 s.
                for (int i = 0; i < 40 && !sw.ToString().Contains("Info: compile project"); i++)
                    Thread.Sleep(100);
                Assert.Contains("Info: compile project", sw.ToString());
            }
            finally
            {
                // Console.Out is restored even when an assert fails.
                Console.SetOut(old);
            }
        }
    }
}
