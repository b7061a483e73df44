using System;
using System.Collections.Generic;

// In the root namespace on purpose: every caller lies inside it, so this ForEach is found before
// the one that DevExpress.Mvvm.Native brings in through a using (no ambiguity where both are seen).
namespace SafePLC
{
    /// <summary>
    /// ForEach over any sequence (List has its own).
    /// </summary>
    internal static class ForEachExtension
    {
        public static void ForEach<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
                action(item);
        }
    }
}
