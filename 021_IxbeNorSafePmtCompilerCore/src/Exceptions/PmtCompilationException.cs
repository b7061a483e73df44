using System;

namespace IxbeNor.SafePmt.Compiler.Core.Exceptions
{
    /// <summary>
    /// Raised when compiling the pmt fails; the message carries the reason.
    /// </summary>
    public class PmtCompilationException : Exception
    {
        /// <summary>
        /// Create an exception that consist in a plc compilation error.
        /// </summary>
        /// <param name="message">the error message that explain the exception</param>
        public PmtCompilationException(string message) : base(message)
        {
        }
    }
}
