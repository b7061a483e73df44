using System;
using SafePLC.Core;

namespace SafePLC.Common.Extensions
{
    public static class StringExtensions
    {
        /// <summary>
        /// Removes every repeated leading copy: "abab x" with "ab" gives " x". A null or empty
        /// trimString returns target unchanged. Matching uses culture-sensitive StartsWith.
        /// </summary>
        public static string TrimStart(this string target, string trimString)
        {
            if (string.IsNullOrEmpty(trimString)) return target;

            string result = target;
            while (result.StartsWith(trimString))
            {
                result = result.Substring(trimString.Length);
            }
            return result;
        }

        // Fast alternative to string.StartsWith(string) that's MUCH faster. Benchmarks at https://www.dotnetperls.com/faster-string-compare
        public static bool FastStartsWith(this string target, string input) => StringUtil.IndexOfEx(target, input) == 0;

        // Fast alternative to string.EndsWith(string) that's MUCH faster. Benchmarks at https://www.dotnetperls.com/faster-string-compare
        public static bool FastEndsWith(this string target, string input) =>
            target.Length >= input.Length && StringUtil.IndexOfEx(target.Substring(target.Length - input.Length), input) == 0;
    }
}
