namespace SafePLC.Core
{
    using SafePLC.MVVM.ViewModel.Document;
    using System;
    using System.Linq;

    /// <summary>
    /// Extensions to the Orientation enum.
    /// </summary>
    static class OrientationExt
    {
        /// <summary>
        /// Opposite side calculation.
        /// </summary>
        public static Orientation GetOpposite(Orientation o)
        {
            // Any value other than the four sides, including None, maps to None.
            switch (o)
            {
                case Orientation.Top:
                    return Orientation.Bottom;
                case Orientation.Right:
                    return Orientation.Left;
                case Orientation.Bottom:
                    return Orientation.Top;
                case Orientation.Left:
                    return Orientation.Right;
                default:
                    return Orientation.None;
            }
        }

        /// <summary>
        /// Check if given side is horizontal.
        /// </summary>
        public static bool IsHorizontal(Orientation o)
        {
            // Only Left and Right count; Top, Bottom and None all give false.
            return (o == Orientation.Left || o == Orientation.Right);
        }
    } // static class OrientationExt

    /// <summary>
    /// Utils for operations over various enums
    /// </summary>
    static class EnumsUtils
    {
        /// <summary>
        /// Compares two bools using the specified operator
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="op">The operator to use.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Result of the comparison</returns>
        public static bool CompareBools(bool left, Operators op, bool right, ref string error)
        {
            switch (op)
            {
                case Operators.Equal:
                    return (left == right);
                case Operators.NotEqual:
                    return (left != right);
                default:
                    // Ordering operators are meaningless for bools, so they fall here and yield
                    // false together with an error message.
                    error += "Unknown bool comparing operator: " + op.ToString();
                    return false;
            }
        }

        /// <summary>
        /// Compares two doubles using the specified operator
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="op">The operator to use.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Result of the comparison</returns>
        public static bool CompareDoubles(double left, Operators op, double right, ref string error)
        {
            switch (op)
            {
                case Operators.Equal:
                    // Equality uses a 1e-5 tolerance: 1.000001 and 1.000009 compare as equal.
                    return (Math.Abs(left - right) < 1e-5);
                case Operators.NotEqual:
                    // Differences of exactly 1e-5 make both Equal and NotEqual false.
                    return (Math.Abs(left - right) > 1e-5);
                case Operators.Less:
                    return (left < right);
                case Operators.LessEqual:
                    // Values within the tolerance count as equal, so LessEqual(1.000001, 1.0) is
                    // true even though Less is false.
                    return (left < right || Math.Abs(left - right) < 1e-5);
                case Operators.More:
                    return (left > right);
                case Operators.MoreEqual:
                    return (left > right || Math.Abs(left - right) < 1e-5);
                default:
                    error += "Unknown double comparing operator: " + op.ToString();
                    return false;
            }
        }

        /// <summary>
        /// Compares two ints using the specified operator
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="op">The operator to use.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Result of the comparison</returns>
        public static bool CompareInts(int left, Operators op, int right, ref string error)
        {
            switch (op)
            {
                case Operators.Equal:
                    return (left == right);
                case Operators.NotEqual:
                    return (left != right);
                case Operators.Less:
                    return (left < right);
                case Operators.LessEqual:
                    return (left <= right);
                case Operators.More:
                    return (left > right);
                case Operators.MoreEqual:
                    return (left >= right);
                default:
                    error += "Unknown int comparing operator: " + op.ToString();
                    return false;
            }
        }

        /// <summary>
        /// Compares two strings using the specified operator
        /// </summary>
        /// <param name="left">The left operand.</param>
        /// <param name="op">The operator to use.</param>
        /// <param name="right">The right operand.</param>
        /// <returns>Result of the comparison</returns>
        public static bool CompareStrings(String left, Operators op, String right, ref string error)
        {
            switch (op)
            {
                case Operators.Equal:
                    return (left == right);
                case Operators.NotEqual:
                    return (left != right);
                case Operators.Contains:
                    // A null left operand throws here, and so does a null right operand; Equal and
                    // NotEqual accept null.
                    return (left.Contains(right));
                default:
                    error += "Unknown string comparing operator: " + op.ToString();
                    return false;
            }
        }
    } // class EnumsUtils
}
