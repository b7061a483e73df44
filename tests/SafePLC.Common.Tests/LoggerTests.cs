using System.Collections.Generic;
using SafePLC.Common.Extensions;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Settings;
using Xunit;

namespace SafePLC.Common.Tests
{
    public class LoggerTests
    {
        private class ListTransport : ILoggerTransport
        {
            public readonly List<(LogLevels Level, string Message)> Lines = new List<(LogLevels, string)>();

            /// <summary>
            /// The component is dropped and only the level and the formatted message are kept.
            /// </summary>
            public void Log(LogLevels level, string component, string message) => Lines.Add((level, message));
        }

        [Fact]
        public void Logger_drops_lines_above_its_level_and_formats_the_rest()
        {
            var transport = new ListTransport();
            var logger = new LoggerFactory(new SettingsService(), transport).Create("Comp");

            logger.LogDebug("debug");
            logger.Log(LogLevels.Warning, "warn {0}", 1);
            logger.LogError("error", new System.Exception("boom"));
            logger.Redirect("Other");
            logger.LogRaw("raw");

            // Debug is dropped at the default level. The error yields two lines, the message and
            // then the exception text.
            Assert.Equal(4, transport.Lines.Count);
            Assert.EndsWith("]\t[W]\tComp: warn 1", transport.Lines[0].Message);
            Assert.EndsWith("]\t[E]\tComp: error", transport.Lines[1].Message);
            Assert.StartsWith("boom\n", transport.Lines[2].Message);
            // A raw line is kept unformatted at Information level.
            Assert.Equal((LogLevels.Information, "raw"), transport.Lines[3]);
        }

        [Fact]
        public void String_extensions_match_ordinally_and_trim_repeats()
        {
            Assert.True("Root/Lib/".FastStartsWith("Root/"));
            Assert.False("Root/Lib/".FastStartsWith("Lib/"));
            Assert.True("Root/Lib/".FastEndsWith("Lib/"));
            // A suffix longer than the string gives false.
            Assert.False("b".FastEndsWith("ab"));
            // Repeated prefixes are all removed: "abab x" loses both "ab".
            Assert.Equal(" x", "abab x".TrimStart("ab"));
        }
    }
}
