/*
 * Performs one synchronous ZeroMQ request-reply exchange per call. It opens a REQ socket to the
 * configured host and port, sends one frame, waits for one reply frame and disposes the socket,
 * with both waits bounded by the settings timeout in seconds.
 */
using System;
using NetMQ;
using NetMQ.Sockets;
using System.Net;

namespace SafePLC.LibraryDataProvider.Shared.Connection
{
    public class ZmqRequestConnector
    {
        private readonly ZmqSettings _settings;

        public ZmqRequestConnector(ZmqSettings settings)
        {
            _settings = settings;
        }

        public byte[] Request(byte[] request)
        {
            var connectionString = "tcp://" + _settings.HostName + ":" + _settings.Port;
            // A new socket per call means a timed-out exchange never leaves a REQ socket waiting
            // for a reply that would block the next send.
            using (var requester = CreateSocket(connectionString))
            {
                if (!Send(requester, request))
                {
                    throw new HttpException(HttpStatusCode.RequestTimeout,
                        string.Format("Send message to system failed within {0}s. Service offline.", _settings.Timeout));
                }

                return Receive(requester);
            }
        }

        private bool Send(NetMQSocket requester, byte[] request)
        {
            // Timeout is read as seconds, so the default of 100 allows up to 100 seconds for the
            // send.
            return requester.TrySendFrame(TimeSpan.FromSeconds(_settings.Timeout), request);
        }

        private byte[] Receive(NetMQSocket requester)
        {
            byte[] response;
            if (!requester.TryReceiveFrameBytes(TimeSpan.FromSeconds(_settings.Timeout), out response))
            {
                throw new HttpException(HttpStatusCode.RequestTimeout,
                    string.Format("System did not reply within {0}s. Service offline.", _settings.Timeout));
            }

            return response;
        }

        private static RequestSocket CreateSocket(string connectionString)
        {
            var socket = new RequestSocket(connectionString);
            // Zero linger makes disposal drop any unsent frame at once instead of holding the
            // socket open to deliver it.
            socket.Options.Linger = TimeSpan.Zero;
            return socket;
        }
    }
}
