using System;

namespace IxbeNor.SafePmt.Compiler.Core.Exceptions
{
    /// <summary>
    /// Raised when the pmt value data is not valid.
    /// </summary>
    public class InvalidPmtDataException : Exception
    {
        #region PUBLIC

        /// <summary>
        /// Create an exception that the pmt value file is not valid
        /// </summary>
        /// <param name="message">the error message that explain the exception</param>
        public InvalidPmtDataException(string message) : base(message)
        {
        }
        #endregion PUBLIC
    }
}
