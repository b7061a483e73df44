/*
 * Hands out a type-test predicate, value is TExpected, cached once per type pair in a nested
 * generic static class, so repeated calls return the same delegate; null values test false.
 */
using System;
using System.Linq.Expressions;
using System.Reflection.Emit;

namespace SafePLC.Common.Gui.Helpers
{
    public static class SpecialCasePredicate
    {
        public static Predicate<TActual> IsAssignable<TActual, TExpected>()
        {
            return IsAssignableToHelper<TActual, TExpected>.PredicateInstance;
        }

        private static class IsAssignableToHelper<TActual, TExpected>
        {
            public static readonly Predicate<TActual> PredicateInstance = IsAssignable;

            private static bool IsAssignable(TActual value)
            {
                return value is TExpected;
            }
        }
    }
}
