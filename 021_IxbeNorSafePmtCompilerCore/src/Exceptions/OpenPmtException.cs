using System;

namespace IxbeNor.SafePmt.Compiler.Core.Exceptions
{
    /// <summary>
    /// exception when an error occur during pmt opening
    /// </summary>
    public class OpenPmtException : Exception
    {
        #region PUBLIC
        /// <summary>
        /// Create an exception that the pmt opening have failed.
        /// </summary>
        /// <param name="message">the error message that explain the exception</param>
        public OpenPmtException(string message) : base(message)
        { }
        #endregion PUBLIC
    }
}
