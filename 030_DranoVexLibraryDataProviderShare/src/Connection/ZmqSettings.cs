/*
 * Connection defaults: loopback host, port 5556 as text, and a timeout that ZmqRequestConnector
 * reads as seconds.
 */
namespace SafePLC.LibraryDataProvider.Shared.Connection
{
    public class ZmqSettings
    {
        public string HostName { get; set; } = "127.0.0.1";
        public string Port { get; set; } = "5556";
        public int Timeout { get; set; } = 100;
    }
}
