/*
 * Wraps ZmqRequestConnector so that NetMQ-level failures during a request reach callers as a 500
 * HttpException; timeout HttpExceptions thrown by the connector pass through unchanged.
 */
using System.Net;
using NetMQ;

namespace SafePLC.LibraryDataProvider.Shared.Connection
{
    public class ZmqConnection
    {
        private readonly ZmqSettings _settings;
        private readonly ZmqRequestConnector _requestConnector;

        public ZmqConnection(ZmqSettings settings)
        {
            _settings = settings;
            _requestConnector = new ZmqRequestConnector(_settings);
        }

        public byte[] Request(byte[] request)
        {
            return TrySend(request);
        }

        private byte[] TrySend(byte[] request)
        {
            try
            {
                return _requestConnector.Request(request);
            }
            catch (NetMQException)
            {
            }
            // Reached only after a NetMQException; the caught exception is not attached as the
            // inner exception.
            throw new HttpException(HttpStatusCode.InternalServerError, "Could not reach the system");
        }
    }
}
