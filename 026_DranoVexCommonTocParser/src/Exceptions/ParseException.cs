/*
 * Exception type carrying only a message, for parse failures.
 */
using System;

namespace DranoVex.Common.TocParser.Exceptions
{
    public class ParseException : Exception
    {
        public ParseException(string message) : base(message)
        {
        }
    }
}
