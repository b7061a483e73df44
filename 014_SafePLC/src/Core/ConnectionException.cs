/*
 * Exception type raised for connection failures, with an optional message and inner cause.
 */
using System;

namespace SafePLC.Core
{
    class ConnectionException : ApplicationException
    {
        public ConnectionException() { }
        public ConnectionException(string message) : base(message) { }
        public ConnectionException(string message, Exception inner) : base(message, inner) { }
    }
}
