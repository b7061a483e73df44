/*
 * Serves library data requests over a NetMQ response socket bound to local TCP port 5556. Start
 * blocks in a loop that calls ProcessRequests until Stop clears the shared flag. Each request
 * arrives as a protobuf Envelope whose Any payload must unpack to a Request, which the executor
 * turns into a Response. The server replies with either the packed Response or an error
 * confirmation code. Successful requests also update a running maximum duration shown on the
 * console.
 */
using System;
using System.Diagnostics;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using LibraryProviderAccessInterface;
using NetMQ;
using NetMQ.Sockets;

namespace SafePLC.LibraryDataProvider.Shared.Server
{
    public class LibraryProviderServer
    {
        private readonly LibraryProviderServiceExecutor _libraryProviderServiceFactory;
        /// <summary>
        /// Volatile so that a Stop call from another thread is seen by the Start loop.
        /// </summary>
        private volatile bool _started;
        /// <summary>
        /// Largest execution time in milliseconds so far; only requests that produce a non-null
        /// response update it.
        /// </summary>
        private long _max;

        public LibraryProviderServer(ILibraryDataProvider libraryProvider)
        {
            _libraryProviderServiceFactory = new LibraryProviderServiceExecutor(libraryProvider);
            _started = false;
        }

        public void Start()
        {
            using (var socket = new ResponseSocket())
            {
                socket.Bind("tcp://127.0.0.1:5556");
                _started = true;

                while (_started)
                {
                    ProcessRequests(socket);
                }
            }
        }

        public void ProcessRequests(ResponseSocket socket)
        {
            // Receive the request envelope
            byte[] requestBytes;
            // On timeout nothing is sent, so the Start loop rechecks _started at least once a
            // second; a reply is sent only after a frame arrives, matching the receive-then-send
            // order a response socket keeps.
            if (!socket.TryReceiveFrameBytes(TimeSpan.FromSeconds(1), out requestBytes))
            {
                return;
            }
            Envelope requestEnvelope = new Envelope();
            requestEnvelope.MergeFrom(requestBytes);

            // Check the contained request type and unpack it
            Request request = null;
            if (requestEnvelope.Message == null || !requestEnvelope.Message.TryUnpack(out request))
            {
                socket.SendFrame(new Envelope
                {
                    Confirm = ConfirmationCode.ErrorUnexpectedMessage
                }.ToByteArray());
                return;
            }

            Stopwatch stopWatch = new Stopwatch();
            stopWatch.Start();

            Response response;
            try
            {
                response = _libraryProviderServiceFactory.Execute(request);
            }
            catch (Exception e)
            {
                // The client gets the failure as a confirmation code, and the server goes on
                // serving.
                Console.WriteLine($"[{DateTime.Now:T}] request failed: {e.Message}");
                socket.SendFrame(new Envelope
                {
                    Confirm = ConfirmationCode.ErrorUnknown
                }.ToByteArray());
                return;
            }

            // A request type the executor does not serve has no response to pack.
            if (response == null)
            {
                socket.SendFrame(new Envelope
                {
                    Confirm = ConfirmationCode.ErrorUnexpectedMessage
                }.ToByteArray());
                return;
            }

            stopWatch.Stop();
            long time = stopWatch.ElapsedMilliseconds;

            // For execution times of 3, 12 and 5 ms, _max ends at 12.
            _max = Math.Max(_max, time);

            // Row 0 holds the maximum and row 2 the latest request line, each overwritten in place
            // on every successful request.
            Console.CursorTop = 0;
            Console.CursorLeft = 0;
            Console.WriteLine($"{_max}ms");

            Console.CursorTop = 2;
            Console.CursorLeft = 0;
            Console.WriteLine(
                $"[{DateTime.Now:T}] " +
                $"'{System.Enum.GetName(typeof(MessageTypes), request.Type)}' request is received");

            // Build the response packet
            var responseEnvelope = new Envelope
            {
                Message = Any.Pack(response)
            };

            // Send the response back to the client.
            socket.SendFrame(responseEnvelope.ToByteArray());
        }

        public void Stop()
        {
            // The loop stops after the current receive, which waits at most one second.
            _started = false;
        }
    }
}
