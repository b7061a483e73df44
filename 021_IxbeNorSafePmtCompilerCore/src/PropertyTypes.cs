/*
 * Lists the four kinds of property value the compiler handles.
 */
namespace IxbeNor.SafePmt.Compiler.Core
{
    public enum PropertyTypes
    {
        Numeric,
        Boolean,
        Text,
        Enum
    }
}
