namespace IxbeNor.SafePmt.Compiler.Core.Exceptions
{
    /// <summary>
    /// Raised when a property value lies outside the property's Min and Max; the message is the
    /// localization key of the text.
    /// </summary>
    public class PmtPropValueException : SetValueException
    {
        public PmtPropValueException(string message) : base(message)
        {
        }
    }
}
