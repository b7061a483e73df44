/*
 * Holds numeric helpers for a 60-unit grid (round, floor, ceiling and signed distance to the
 * nearest grid line), midpoint-away-from-zero rounding, a maximum that returns 0 for empty input,
 * an exact point alignment test, and parsers that accept decimal or 0x-prefixed hexadecimal text
 * in the invariant culture.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Utilities
{

    internal static class MathUtils
    {
        private static readonly double Square = 60;

        /// <param name="value"></param>
        public static double RoundToSquareSize(double value)
        {
            // Midpoints round away from zero: 90 is 1.5 squares and becomes 120, -90 becomes -120,
            // and 89 becomes 60.
            var numberOf = Math.Round(value / Square, MidpointRounding.AwayFromZero);
            return numberOf * Square;
        }

        /// <param name="value"></param>
        public static Vector RoundToSquareSize(Vector value)
        {
            var x = RoundToSquareSize(value.X);
            var y = RoundToSquareSize(value.Y);
            return new Vector(x, y);
        }

        /// <param name="d"></param>
        public static int RoundToInt(double d)
        {
            // 2.5 becomes 3 and -2.5 becomes -3, where Math.Round's default rounding would give 2
            // and -2.
            return (int)Math.Round(d, MidpointRounding.AwayFromZero);
        }

        /// <param name="d"></param>
        /// <param name="decimalsPlaces"></param>
        public static double RoundToDecimals(double d, int decimalsPlaces)
        {
            return Math.Round(d, decimalsPlaces, MidpointRounding.AwayFromZero);
        }

        /// <param name="value"></param>
        public static double FloorToSquareSize(double value)
        {
            // Floor snaps toward negative infinity: 119 gives 60 and -1 gives -60.
            var numberOf = Math.Floor(value / Square);
            return numberOf * Square;
        }

        public static double CeilingToSquareSize(double value)
        {
            // Ceiling snaps toward positive infinity: 61 gives 120, while 60 stays 60.
            var numberOf = Math.Ceiling(value / Square);
            return numberOf * Square;
        }

        /// <summary>
        /// Returns the difference between the value and the rounded value
        /// </summary>
        /// <param name="value"></param>
        public static double GetDifToSquareSize(double value)
        {
            // Positive when the value rounds up: 50 gives 10 and 20 gives -20.
            double rounded = RoundToSquareSize(value);
            return rounded - value;
        }

        public static double MaxOrDefault<TSource>(this IEnumerable<TSource> source, Func<TSource, double> selector)
        {
            return MaxOrDefault(source.Select<TSource, Double>(selector));
        }

        public static double MaxOrDefault(this IEnumerable<double> source)
        {
            if (source == null)
                throw new ArgumentNullException("source");

            // Empty input returns 0. A leading NaN is replaced by the next value, and later NaNs
            // are skipped because comparisons with NaN are false, so [NaN, 3, 5] gives 5.
            Boolean hasMax = false;
            double max = 0;
            foreach (var x in source)
            {
                if (hasMax)
                {
                    if (x > max || Double.IsNaN(max))
                        max = x;
                }
                else
                {
                    max = x;
                    hasMax = true;
                }
            }
            return max;
        }

        public static Boolean IsAlignedWith(this Point p1, Point p2)
        {
            // Coordinates are compared exactly, so points differing by any fraction are not
            // aligned.
            return p1.X == p2.X || p1.Y == p2.Y;
        }


        public static Boolean TryParseIntegerOrHexNumber(String s, out Int32 result)
        {
            // Decimal is tried first, then hex after a 0x or 0X prefix, so "0x1F" gives 31 and
            // "0xFFFFFFFF" gives -1; s must not be null, and a bare "0x" fails.
            if (Int32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2)
                    if (Int32.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                        return true;
            }

            return false;
        }

        public static Boolean TryParseUIntegerOrHexNumber(String s, out UInt32 result)
        {
            // Same scheme for uint: "0xFFFFFFFF" gives 4294967295, and negative decimals fail.
            if (UInt32.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2)
                    if (UInt32.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                        return true;
            }

            return false;
        }

        public static Boolean TryParseIntegerOrHexNumberUshort(String s, out UInt16 result)
        {
            // Same scheme for ushort: anything above 65535, such as "0x10000", fails.
            if (UInt16.TryParse(s, NumberStyles.Integer, CultureInfo.InvariantCulture, out result))
                return true;
            else if (s.IndexOf("0x") == 0 || s.IndexOf("0X") == 0)
            {
                if (s.Length > 2)
                    if (UInt16.TryParse(s.Substring(2), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out result))
                        return true;
            }

            return false;
        }
    } //end MathUtils

}
