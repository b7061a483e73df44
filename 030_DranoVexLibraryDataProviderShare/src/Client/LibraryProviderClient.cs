/*
 * Implements the library data provider contract as a remote proxy. Each method packs its arguments
 * into a typed payload and wraps it in a Request tagged with a MessageTypes value. It sends the
 * request through one shared Communication instance, which reaches the server over ZeroMQ, then
 * unpacks the reply into the response type the server's executor builds for that tag. Status
 * replies are reduced to a bool, while transport failures, timeouts and non-OK confirmations
 * surface as HttpException from the connection layer rather than as false.
 */
using System;
using System.Linq;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using LibraryProviderAccessInterface;
using SafePLC.LibraryDataProvider.Shared.Connection;

namespace SafePLC.LibraryDataProvider.Shared.Client
{
    public class LibraryProviderClient : ILibraryDataProvider
    {
        /// <summary>
        /// Shared by every call; the layers beneath open a fresh socket per request, so no
        /// connection state is kept between calls.
        /// </summary>
        private readonly Communication _communication;

        public LibraryProviderClient()
        {
            _communication = new Communication(new ZmqConnection(new ZmqSettings()));
        }

        public bool Register(string clientId, string uri)
        {
            RegistrationInfo info = new RegistrationInfo
            {
                ClientId = clientId,
                Uri = uri
            };

            Request request = new Request
            {
                Type = MessageTypes.Register,
                Data = Any.Pack(info)
            };

            var response = _communication.SendAndReceive(request);
            // Unpack throws if the server packed a different message type, so the type named here
            // must match the one the server's register handler wraps.
            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool Unregister(string clientId)
        {
            // Only ClientId is set; the server's unregister handler reads nothing else from this
            // message.
            RegistrationInfo info = new RegistrationInfo
            {
                ClientId = clientId
            };

            Request request = new Request
            {
                Type = MessageTypes.Unregister,
                Data = Any.Pack(info)
            };

            var response = _communication.SendAndReceive(request);
            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }


        public byte[] GetBinaryData(string moniker)
        {
            DataRequest dataRequest = new DataRequest
            {
                Moniker = moniker
            };

            Request request = new Request
            {
                Type = MessageTypes.GetBinaryData,
                Data = Any.Pack(dataRequest)
            };

            var response = _communication.SendAndReceive(request);
            var result = response.ResponseData.Unpack<DataResponse>();

            // When the provider on the server returns null, the server leaves Data unset, which
            // arrives as an empty ByteString, so this returns a zero-length array and null and
            // empty content look the same.
            return result.Data.ToByteArray();
        }

        public string GetStringData(string moniker)
        {
            DataRequest dataRequest = new DataRequest
            {
                Moniker = moniker
            };

            Request request = new Request
            {
                Type = MessageTypes.GetStringData,
                Data = Any.Pack(dataRequest)
            };

            var response = _communication.SendAndReceive(request);
            var result = response.ResponseData.Unpack<TextDataResponse>();

            // Unset text arrives as the protobuf default empty string rather than null.
            return result.Data;
        }

        public string[] GetLibraryStructure()
        {
            // No Data payload is attached; the server handles this tag without reading one.
            Request request = new Request
            {
                Type = MessageTypes.GetLibraryStructure
            };

            var response = _communication.SendAndReceive(request);
            var result = response.ResponseData.Unpack<EnumerateResponse>();

            return result.Result.ToArray();
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            InfoRequest infoRequest = new InfoRequest
            {
                Moniker = moniker
            };

            Request request = new Request
            {
                Type = MessageTypes.GetFileLastModifiedTime,
                Data = Any.Pack(infoRequest)
            };

            var response = _communication.SendAndReceive(request);

            // The server converts to UTC before building the Timestamp, and ToDateTime returns a
            // UTC value, so ToLocalTime renders it in this machine's zone: 10:00 on a server at
            // UTC+2 travels as 08:00Z and comes back as 09:00 on a client at UTC+1.
            return response.ResponseData.Unpack<DateTimeResponse>().Result.ToDateTime().ToLocalTime();
        }

        public bool CreateFile(string moniker, byte[] content)
        {
            // Text is set empty because the server picks the text overload only for non-empty
            // Text, so this request is routed to the byte overload.
            CreateRequest createRequest = new CreateRequest
            {
                Moniker = moniker,
                Text = string.Empty,
                Data = ByteString.CopyFrom(content)
            };

            Request request = new Request
            {
                Type = MessageTypes.CreateFile,
                Data = Any.Pack(createRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool CreateFile(string moniker, string content)
        {
            // An empty content string leaves both Text and Data empty, and the server then calls
            // the byte overload with a zero-length array instead of the string overload.
            CreateRequest createRequest = new CreateRequest
            {
                Moniker = moniker,
                Text = content,
                Data = ByteString.Empty
            };

            Request request = new Request
            {
                Type = MessageTypes.CreateFile,
                Data = Any.Pack(createRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool SaveLibrary()
        {
            // The server unpacks an InfoRequest for this tag before saving, so one is attached
            // with an empty moniker.
            InfoRequest infoRequest = new InfoRequest
            {
                Moniker = string.Empty
            };

            Request request = new Request
            {
                Type = MessageTypes.SaveLibrary,
                Data = Any.Pack(infoRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool UpdateLibraryRevision()
        {
            InfoRequest infoRequest = new InfoRequest
            {
                Moniker = string.Empty
            };

            Request request = new Request
            {
                Type = MessageTypes.UpdateLibraryRevision,
                Data = Any.Pack(infoRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool CreateDirectory(string moniker)
        {
            InfoRequest infoRequest = new InfoRequest
            {
                Moniker = moniker
            };

            Request request = new Request
            {
                Type = MessageTypes.CreateDirectory,
                Data = Any.Pack(infoRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool RemoveDirectory(string moniker)
        {
            InfoRequest infoRequest = new InfoRequest
            {
                Moniker = moniker
            };

            Request request = new Request
            {
                Type = MessageTypes.RemoveDirectory,
                Data = Any.Pack(infoRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }

        public bool CopyFile(string source, string target)
        {
            CopyFileRequest copyFileRequest = new CopyFileRequest
            {
                Source = source,
                Target = target
            };

            Request request = new Request
            {
                Type = MessageTypes.CopyFile,
                Data = Any.Pack(copyFileRequest)
            };

            var response = _communication.SendAndReceive(request);

            var result = response.ResponseData.Unpack<StatusResponse>();

            return result.Status == ExecutionStatus.StatusOk;
        }
    }
}
