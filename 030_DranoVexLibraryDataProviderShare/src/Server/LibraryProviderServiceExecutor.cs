/*
 * Serves the request side of the protocol on top of any ILibraryDataProvider. Execute switches on
 * the Request's MessageTypes tag, the matching handler unpacks the payload type the client packs
 * for that tag and calls the provider, and WrapResponse packs the result into a Response carrying
 * the same tag. Bool results become StatusResponse values, and data results become typed data
 * responses. The executor holds no state besides the provider, so the handlers are static and
 * receive it as an argument.
 */
using System;
using System.Collections.Generic;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using LibraryProviderAccessInterface;

namespace SafePLC.LibraryDataProvider.Shared.Server
{
    public class LibraryProviderServiceExecutor
    {
        private readonly ILibraryDataProvider _libraryProvider;

        public LibraryProviderServiceExecutor(ILibraryDataProvider libraryProvider)
        {
            _libraryProvider = libraryProvider;
        }


        /// <summary>
        /// Returns null for None and for any tag without a case; a Request.Type decoded from a
        /// number outside the enum lands in the default branch. Unpack in the handlers throws when
        /// Data holds a different message type than the tag implies, and that exception propagates
        /// out of Execute.
        /// </summary>
        public Response Execute(Request request)
        {
            switch (request.Type)
            {
                case MessageTypes.None:
                    return null;
                case MessageTypes.Register:
                    return ExecuteRegister(_libraryProvider, request);
                case MessageTypes.Unregister:
                    return ExecuteUnregister(_libraryProvider, request);
                case MessageTypes.GetBinaryData:
                    return ExecuteGetBinaryData(_libraryProvider, request);
                case MessageTypes.GetStringData:
                    return ExecuteGetStringData(_libraryProvider, request);
                case MessageTypes.GetLibraryStructure:
                    return ExecuteGetLibraryStructure(_libraryProvider, request);
                case MessageTypes.GetFileLastModifiedTime:
                    return ExecuteGetFileLastModifiedTime(_libraryProvider, request);
                case MessageTypes.CreateFile:
                    return ExecuteCreateFile(_libraryProvider, request);
                case MessageTypes.SaveLibrary:
                    return ExecuteSaveLibrary(_libraryProvider, request);
                case MessageTypes.UpdateLibraryRevision:
                    return ExecuteUpdateLibraryRevision(_libraryProvider, request);
                case MessageTypes.CreateDirectory:
                    return ExecuteCreateDirectory(_libraryProvider, request);
                case MessageTypes.RemoveDirectory:
                    return ExecuteRemoveDirectory(_libraryProvider, request);
                case MessageTypes.CopyFile:
                    return ExecuteCopyFile(_libraryProvider, request);
                default:
                    return null;
            }
        }

        private static Response ExecuteRegister(ILibraryDataProvider provider, Request request)
        {
            // Register is the only handler that reads both ClientId and Uri; Uri fills the
            // provider's baseUri parameter.
            RegistrationInfo registrationInfo = request.Data.Unpack<RegistrationInfo>();

            bool result = provider.Register(registrationInfo.ClientId, registrationInfo.Uri);

            // The provider's bool becomes StatusOk for true and StatusNotOk for false; every
            // status-returning handler below uses this same mapping.
            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteUnregister(ILibraryDataProvider provider, Request request)
        {
            // Only ClientId is read, so a Uri sent along is ignored.
            RegistrationInfo registrationInfo = request.Data.Unpack<RegistrationInfo>();

            bool result = provider.Unregister(registrationInfo.ClientId);

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteGetBinaryData(ILibraryDataProvider provider, Request request)
        {
            DataRequest dataRequest = request.Data.Unpack<DataRequest>();

            byte[] result = provider.GetBinaryData(dataRequest.Moniker);

            DataResponse response = new DataResponse();

            // A null result leaves Data at its empty default, so the client receives a zero-length
            // array; a non-null array is copied into an immutable ByteString.
            if (result != null)
            {
                response.Data = ByteString.CopyFrom(result);
            }

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteGetStringData(ILibraryDataProvider provider, Request request)
        {
            DataRequest dataRequest = request.Data.Unpack<DataRequest>();

            string result = provider.GetStringData(dataRequest.Moniker);

            TextDataResponse response = new TextDataResponse
            {
                Data = result
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteGetLibraryStructure(ILibraryDataProvider provider, Request request)
        {
            // The request carries no payload for this tag, so nothing is unpacked.
            string[] paths = provider.GetLibraryStructure();

            EnumerateResponse response = new EnumerateResponse();

            // Paths are appended in the order the provider returns them, and the client converts
            // them back to an array in that order.
            response.Result.AddRange(paths);

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteGetFileLastModifiedTime(ILibraryDataProvider provider, Request request)
        {
            InfoRequest infoRequest = request.Data.Unpack<InfoRequest>();

            // Timestamp.FromDateTime accepts only UTC values, so the provider's time is converted
            // first: a local 10:00 at UTC+2 becomes 08:00Z, which the client converts back to its
            // own local time.
            var result = provider.GetFileLastModifiedTime(infoRequest.Moniker).ToUniversalTime();

            var response = new DateTimeResponse
            {
                Result = Timestamp.FromDateTime(result)
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteCreateFile(ILibraryDataProvider provider, Request request)
        {
            CreateRequest createRequest = request.Data.Unpack<CreateRequest>();
            bool result;

            // Non-empty Text selects the string overload; otherwise Data is used. A request whose
            // Text and Data are both empty therefore reaches the provider as a zero-length byte
            // array, and a request carrying both passes on only the text.
            if (!string.IsNullOrEmpty(createRequest.Text))
            {
                result = provider.CreateFile(createRequest.Moniker, createRequest.Text);
            }
            else
            {
                result = provider.CreateFile(createRequest.Moniker, createRequest.Data.ToByteArray());
            }

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteSaveLibrary(ILibraryDataProvider provider, Request request)
        {
            InfoRequest infoRequest = request.Data.Unpack<InfoRequest>();

            bool result = provider.SaveLibrary();

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteUpdateLibraryRevision(ILibraryDataProvider provider, Request request)
        {
            bool result = provider.UpdateLibraryRevision();

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteCreateDirectory(ILibraryDataProvider provider, Request request)
        {
            InfoRequest infoRequest = request.Data.Unpack<InfoRequest>();

            bool result = provider.CreateDirectory(infoRequest.Moniker);

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteRemoveDirectory(ILibraryDataProvider provider, Request request)
        {
            InfoRequest infoRequest = request.Data.Unpack<InfoRequest>();

            bool result = provider.RemoveDirectory(infoRequest.Moniker);

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        private static Response ExecuteCopyFile(ILibraryDataProvider provider, Request request)
        {
            CopyFileRequest copyFileRequest = request.Data.Unpack<CopyFileRequest>();

            // Source and Target keep their roles from the client's CopyFileRequest and are passed
            // to the provider in that order.
            bool result = provider.CopyFile(copyFileRequest.Source, copyFileRequest.Target);

            StatusResponse response = new StatusResponse
            {
                Status = result ? ExecutionStatus.StatusOk : ExecutionStatus.StatusNotOk
            };

            return WrapResponse(request.Type, response);
        }

        /// <summary>
        /// The reply repeats the request's tag, and Any.Pack records the payload's type so that the
        /// client's Unpack can check it; RequesterId is always left empty.
        /// </summary>
        private static Response WrapResponse(MessageTypes type, IMessage data)
        {
            return new Response
            {
                Type = type,
                RequesterId = string.Empty,
                ResponseData = Any.Pack(data)
            };
        }
    }
}
