using Google.Protobuf;
using Google.Protobuf.WellKnownTypes;
using LibraryProviderAccessInterface;
using DranoVex.LibraryDataProvider.Shared.Connection;

namespace DranoVex.LibraryDataProvider.Shared.Connection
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
            responseEnvelope.MergeFrom(byteEnvelope);

            Response response = null;
            if (responseEnvelope.Message != null)
            {
                responseEnvelope.Message.TryUnpack(out response);
            }


            return response;
        }
    }
}
