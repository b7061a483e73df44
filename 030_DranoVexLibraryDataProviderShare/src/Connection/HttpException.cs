/*
 * Exception carrying an integer HTTP status and a preformatted Error string; the connection
 * classes raise it for unreachable hosts, timeouts and rejected requests.
 */
using System;
using System.Net;

namespace SafePLC.LibraryDataProvider.Shared.Connection
{
    /// <summary>
    /// http/REST request errors thrown as exception
    /// </summary>
    public class HttpException : Exception
    {
        public HttpException(int httpStatusCode)
        {
            StatusCode = httpStatusCode;
            // Without a message, Error is just the number, for example "408".
            Error = string.Format("{0}", StatusCode);
        }

        public HttpException(HttpStatusCode httpStatusCode)
        {
            // The enum is cast to its numeric code, so InternalServerError is stored as 500.
            StatusCode = (int)httpStatusCode;
            Error = string.Format("{0}", StatusCode);
        }

        public HttpException(int httpStatusCode, string message)
            : base(message)
        {
            StatusCode = httpStatusCode;
            // Error joins code and message with a space, while Exception.Message keeps the message
            // alone.
            Error = string.Format("{0} {1}", StatusCode, message);
        }

        public HttpException(HttpStatusCode httpStatusCode, string message)
            : base(message)
        {
            StatusCode = (int)httpStatusCode;
            Error = string.Format("{0} {1}", StatusCode, message);
        }

        public HttpException(int httpStatusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = httpStatusCode;
            Error = string.Format("{0} {1}", StatusCode, message);
        }

        public HttpException(HttpStatusCode httpStatusCode, string message, Exception inner)
            : base(message, inner)
        {
            StatusCode = (int)httpStatusCode;
            Error = string.Format("{0} {1}", StatusCode, message);
        }

        public HttpException(HttpStatusCode httpStatusCode, string message, string resultCode)
            : base(message)
        {
            StatusCode = (int)httpStatusCode;
            // The result code is appended after the message: Communication passes the
            // ConfirmationCode name, giving Error "500 The library data provider failed the
            // request ErrorUnknown" while Message stays without the code.
            Error = string.Format("{0} {1} {2}", StatusCode, message, resultCode);
        }

        public int StatusCode { get; }

        public string Error { get; }
    }
}
