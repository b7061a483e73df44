using System;
using System.Collections.Generic;
using System.Globalization;

namespace SafePLC.LORRITOR.Import.Helpers
{
    /// <summary>
    /// Maps the base data types of the description files to the library property kinds
    /// ("Property" + ResultTypeName) and decodes their little-endian DefaultData/MinData/MaxData.
    /// </summary>
    public static class LORRITORValueTypes
    {
        internal enum Kind { Bool, Signed, Unsigned, Real }

        public class LORRITORValueType
        {
            private readonly Kind _kind;
            private readonly int _size;

            internal LORRITORValueType(string resultTypeName, Kind kind, int size)
            {
                ResultTypeName = resultTypeName;
                _kind = kind;
                _size = size;
            }

            public string ResultTypeName { get; }

            /// <summary>
            /// Missing high bytes count as 0, bytes beyond the type size are ignored.
            /// </summary>
            public string GetValue(byte[] data)
            {
                // Eight bytes so that ToUInt64 always has a full buffer; data shorter than the
                // type stays zero-padded. Null data throws.
                var bytes = new byte[8];
                Array.Copy(data, bytes, Math.Min(data.Length, _size));
                // BitConverter reads in the host byte order, which matches the little-endian data
                // on little-endian machines.
                var raw = BitConverter.ToUInt64(bytes, 0);

                switch (_kind)
                {
                    case Kind.Bool:
                        // Any non-zero byte within the type size reads as true.
                        return raw != 0 ? "True" : "False";
                    case Kind.Signed:
                        // Moves the type's sign bit up to bit 63 and back with an arithmetic
                        // shift. For an INT, bytes FE FF give raw 0xFFFE and a shift of 48, so the
                        // result is -2.
                        var shift = 64 - _size * 8;
                        return ((long)(raw << shift) >> shift).ToString(CultureInfo.InvariantCulture);
                    case Kind.Real:
                        // Only a 4-byte size reads as float; every other size reads as double.
                        return _size == 4
                            ? BitConverter.ToSingle(bytes, 0).ToString(CultureInfo.InvariantCulture)
                            : BitConverter.ToDouble(bytes, 0).ToString(CultureInfo.InvariantCulture);
                    default:
                        // Unsigned values print unchanged: UDINT bytes FF FF FF FF give
                        // 4294967295.
                        return raw.ToString(CultureInfo.InvariantCulture);
                }
            }
        }

        /// <summary>
        /// Keys match regardless of case. ResultTypeName is the library kind, not the width: 64-bit
        /// integers map to "Float", and UDINT and DWORD map to "UInt".
        /// </summary>
        private static readonly Dictionary<string, LORRITORValueType> Types = new Dictionary<string, LORRITORValueType>(StringComparer.OrdinalIgnoreCase)
        {
            { "BOOL", new LORRITORValueType("Bool", Kind.Bool, 1) },
            { "BIT", new LORRITORValueType("Bool", Kind.Bool, 1) },
            { "SINT", new LORRITORValueType("Int", Kind.Signed, 1) },
            { "INT", new LORRITORValueType("Int", Kind.Signed, 2) },
            { "DINT", new LORRITORValueType("Int", Kind.Signed, 4) },
            { "USINT", new LORRITORValueType("Int", Kind.Unsigned, 1) },
            { "BYTE", new LORRITORValueType("Int", Kind.Unsigned, 1) },
            { "UINT", new LORRITORValueType("Int", Kind.Unsigned, 2) },
            { "WORD", new LORRITORValueType("Int", Kind.Unsigned, 2) },
            { "UDINT", new LORRITORValueType("UInt", Kind.Unsigned, 4) },
            { "DWORD", new LORRITORValueType("UInt", Kind.Unsigned, 4) },
            { "LINT", new LORRITORValueType("Float", Kind.Signed, 8) },
            { "ULINT", new LORRITORValueType("Float", Kind.Unsigned, 8) },
            { "LWORD", new LORRITORValueType("Float", Kind.Unsigned, 8) },
            { "REAL", new LORRITORValueType("Float", Kind.Real, 4) },
            { "LREAL", new LORRITORValueType("Float", Kind.Real, 8) },
        };

        /// <summary>
        /// Null for a type name that is not a base type, e.g. a profile's own "DT8000".
        /// </summary>
        public static LORRITORValueType GetLORRITORValueType(string typeName)
        {
            // A null name returns null, like an unknown one, instead of throwing.
            if (typeName == null)
            {
                return null;
            }

            // Surrounding white space is trimmed, so " int " finds INT.
            Types.TryGetValue(typeName.Trim(), out var valueType);
            return valueType;
        }
    }
}
