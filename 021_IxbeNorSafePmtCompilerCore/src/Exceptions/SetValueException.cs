/*
 * Exception thrown by PropertyValue when a value of an unsupported type is set.
 */
using System;

namespace IxbeNor.SafePmt.Compiler.Core.Exceptions
{
    public class SetValueException : Exception
    {
        public SetValueException(string message) : base(message)
        {
        }
    }
}
