using System;
using System.Globalization;

namespace SafePLC.LORRITOR.Model.Model.Extensions
{
    /// <summary>
    /// A number as the description files write it: "#x1A" or "0x1A" in hex, otherwise decimal.
    /// A missing value counts as 0.
    /// </summary>
    public class ESIHEX
    {
        private readonly long _value;

        private ESIHEX(long value)
        {
            _value = value;
        }

        public static ESIHEX Create(string text)
        {
            var value = text?.Trim();
            if (string.IsNullOrEmpty(value))
            {
                return new ESIHEX(0);
            }

            if (value.StartsWith("#x", StringComparison.OrdinalIgnoreCase) || value.StartsWith("0x", StringComparison.OrdinalIgnoreCase))
            {
                return new ESIHEX(long.Parse(value.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture));
            }

            return new ESIHEX(long.Parse(value, NumberStyles.Integer, CultureInfo.InvariantCulture));
        }

        /// <summary>
        /// The low 32 bits, so "#xFFFFFFFF" gives -1.
        /// </summary>
        public int ToInt()
        {
            return unchecked((int)_value);
        }

        /// <summary>
        /// The decimal form, e.g. "#x1A" gives "26".
        /// </summary>
        public override string ToString()
        {
            return _value.ToString(CultureInfo.InvariantCulture);
        }
    }

    public static class ESIHEXExtensions
    {
        public static ESIHEX Create(this string text)
        {
            return ESIHEX.Create(text);
        }
    }
}
