/*
 * Parses text as a decimal integer or, failing that, as hexadecimal after a 0x or 0X prefix, using
 * invariant culture; each method returns false with a zero result when neither form fits.
 */
using System;
using System.Globalization;

namespace Emulator.Utils
{
    /// <summary>
    /// Trida obsahujici staticke pomocne matematicke metody
    /// </summary>
    public class MathUtils
    {        
        public static bool TryParseIntegerOrHexNumber(string s, out int result)
        {
            if (int.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return true;
            }
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                // The length check rejects a bare prefix; for example 0x1F yields 31, and
                // 0xFFFFFFFF yields -1 because hex parsing fills all 32 bits.
                if ((s.Length > 2) && (int.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result)))
                {
                    return true;
                }
            }
            return false;
        }

        public static bool TryParseIntegerOrHexNumberUshort(string s, out ushort result)
        {
            if (ushort.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
            {
                return true;
            }
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                // Values above 0xFFFF fail here, so 0x10000 returns false.
                if ((s.Length > 2) && (ushort.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result)))
                {
                    return true;
                }
            }
            return false;
        }
    }
}
