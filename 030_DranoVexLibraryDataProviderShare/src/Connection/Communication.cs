/*
 * Frames a protobuf message in an Envelope, sends it as one request-reply exchange over
 * ZmqConnection, and turns the reply envelope back into a Response, raising HttpException when the
 * server's confirmation is not Ok.
 */
using System.Net;
using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using LibraryProviderAccessInterface;
using SafePLC.LibraryDataProvider.Shared.Connection;

namespace SafePLC.LibraryDataProvider.Shared.Connection
{
    public class Communication
    {
        private readonly ZmqConnection _connection;

        public Communication(ZmqConnection connection)
        {
            _connection = connection;
        }

        public Response SendAndReceive(IMessage message)
        {
            Envelope requestEnvelope = new Envelope
            {
                Message = Any.Pack(message)
            };

            byte[] byteEnvelope = _connection.Request(requestEnvelope.ToByteArray());

            Envelope responseEnvelope = new Envelope();
            // Parses the raw reply; bytes that are not a valid Envelope make MergeFrom throw.
            responseEnvelope.MergeFrom(byteEnvelope);

            // A request the server could not serve comes back with an error code and no message.
            if (responseEnvelope.Confirm != ConfirmationCode.Ok)
            {
                throw new HttpException(HttpStatusCode.InternalServerError, "The library data provider failed the request", responseEnvelope.Confirm.ToString());
            }

            Response response = null;
            if (responseEnvelope.Message != null)
            {
                // TryUnpack leaves response null when the envelope carries some other message
                // type, so callers get null both for an absent message and for a mismatched one.
                responseEnvelope.Message.TryUnpack(out response);
            }


            return response;
        }
    }
}
