/*
 * Value types that a configuration entry can declare, with TypeNotDefined as the zero default.
 */
namespace SafePLC.Core.Configuration
{
    enum DataType
    {
        TypeNotDefined,
        TypeShort16Bit,
        TypeBool,
        TypeByteBitLength3,
        TypeLong32Bit,
        TypeByte8Bit,
        TypeChar,
        Type7,
        TypeBitChoice,
        TypeeByteBinar
    }
}
