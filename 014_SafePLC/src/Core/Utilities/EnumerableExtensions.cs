using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Windows;

namespace SafePLC.Core.Utilities
{
    /// <summary>
    /// Small extension methods of the core: culture-independent text of values, filtering of
    /// sequences and comparison of points and vectors within a tolerance.
    /// </summary>
    internal static class EnumerableExtensions
    {
        /// <summary>
        /// The value as text in the invariant culture (decimal point, no group separators).
        /// </summary>
        public static string ToStringInvariant(this object value)
        {
            return System.Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        /// <summary>
        /// The text of the enum value's Description attribute; the value's name when it has none.
        /// </summary>
        public static string GetDescription(this System.Enum value)
        {
            System.Reflection.FieldInfo field = value.GetType().GetField(value.ToString());
            System.ComponentModel.DescriptionAttribute description = field == null ? null
                : (System.ComponentModel.DescriptionAttribute)System.Attribute.GetCustomAttribute(field, typeof(System.ComponentModel.DescriptionAttribute));
            return description != null ? description.Description : value.ToString();
        }

        /// <summary>
        /// Removes every item that matches, one Remove call each (an observable collection reports
        /// each removal); returns how many were removed.
        /// </summary>
        public static int Remove<T>(this ICollection<T> collection, System.Func<T, bool> match)
        {
            List<T> toRemove = collection.Where(match).ToList();
            foreach (T item in toRemove)
                collection.Remove(item);
            return toRemove.Count;
        }

        /// <summary>
        /// Orders the collection in place by the key (stable: items with equal keys keep their
        /// order), moving items so that observers see moves, not a reset.
        /// </summary>
        public static void Sort<T, TKey>(this System.Collections.ObjectModel.ObservableCollection<T> collection, System.Func<T, TKey> keySelector)
        {
            List<T> sorted = collection.OrderBy(keySelector).ToList();
            for (int i = 0; i < sorted.Count; i++)
            {
                int oldIndex = collection.IndexOf(sorted[i]);
                if (oldIndex != i)
                    collection.Move(oldIndex, i);
            }
        }

        /// <summary>
        /// The items that are not null.
        /// </summary>
        public static IEnumerable<T> NotNull<T>(this IEnumerable<T> items) where T : class
        {
            return items.Where(item => item != null);
        }

        /// <summary>
        /// The items that are not null, each once.
        /// </summary>
        public static List<T> NotNullAndDistinct<T>(this IEnumerable<T> items) where T : class
        {
            return items.NotNull().Distinct().ToList();
        }

        /// <summary>
        /// All items but the last one.
        /// </summary>
        public static IEnumerable<T> TakeAllButLast<T>(this IEnumerable<T> items)
        {
            List<T> list = items.ToList();
            return list.Take(list.Count - 1);
        }

        /// <summary>
        /// MathUtils.FloorToSquareSize as an extension: the value rounded down to a multiple of the
        /// grid square size.
        /// </summary>
        public static double FloorToSquareSize(this double value)
        {
            return MathUtils.FloorToSquareSize(value);
        }

        /// <summary>
        /// Whether the type can be used as the given (generic) interface.
        /// </summary>
        public static bool IsClassDerivedFromGenericInterface<TInterface>(this System.Type type)
        {
            return typeof(TInterface).IsAssignableFrom(type);
        }

        /// <summary>
        /// Whether both coordinates differ by no more than the tolerance.
        /// </summary>
        public static bool IsEqualTo(this Point point, Point other, double tolerance)
        {
            return System.Math.Abs(point.X - other.X) <= tolerance && System.Math.Abs(point.Y - other.Y) <= tolerance;
        }

        /// <summary>
        /// Whether both components differ by no more than the tolerance.
        /// </summary>
        public static bool IsEqualTo(this Vector vector, Vector other, double tolerance)
        {
            return System.Math.Abs(vector.X - other.X) <= tolerance && System.Math.Abs(vector.Y - other.Y) <= tolerance;
        }
    }
}
