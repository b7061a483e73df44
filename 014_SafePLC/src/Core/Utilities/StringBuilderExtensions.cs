using System;
using System.Text;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Searching in a StringBuilder without first copying its whole text into a string.
    /// </summary>
    internal static class StringBuilderExtensions
    {
        /// <summary>
        /// Index of the first occurrence of value at or after startIndex, or -1. An empty value is
        /// found at startIndex; ignoreCase compares with the invariant culture's case rules.
        /// </summary>
        public static int IndexOf(this StringBuilder sb, string value, int startIndex, bool ignoreCase)
        {
            if (sb == null)
                throw new ArgumentNullException(nameof(sb));
            if (value == null)
                throw new ArgumentNullException(nameof(value));
            if (startIndex < 0 || startIndex > sb.Length)
                throw new ArgumentOutOfRangeException(nameof(startIndex));

            int length = value.Length;
            if (length == 0)
                return startIndex;

            int last = sb.Length - length;
            for (int i = startIndex; i <= last; i++)
            {
                int j = 0;
                while (j < length && CharsEqual(sb[i + j], value[j], ignoreCase))
                    j++;
                if (j == length)
                    return i;
            }
            return -1;
        }

        private static bool CharsEqual(char a, char b, bool ignoreCase)
        {
            if (a == b)
                return true;
            return ignoreCase && char.ToUpperInvariant(a) == char.ToUpperInvariant(b);
        }
    }
}
