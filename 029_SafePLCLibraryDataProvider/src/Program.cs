/*
 * Entry point: builds a logger that writes to the console, wraps a library provider around a new
 * cache, passes it to the library provider server and starts that server.
 */
using SafePLC.Common.Logger;
using SafePLC.Common.Settings;
using SafePLC.LibraryDataProvider.Shared.Server;
using SafePLC.Common.Logger.LoggerTransports;

namespace SafePLC.LibraryDataProvider
{
    public class Program
    {
        public Program()
        {
        }

        public static void Main()
        {
            var loggerFactory = new LoggerFactory(new SettingsService(), new ConsoleLoggerTransport());

            var libraryProviderServer = new LibraryProviderServer(new LibraryDataProvider(new LibraryDataProviderCache(), loggerFactory));

            libraryProviderServer.Start();
        }
    }
}
