using System;
using System.Globalization;
using System.Windows;
using System.Windows.Data;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Returns a result depending on whether the value equals the given parameter.
    /// </summary>
    public class ValueEqualsParameterToBoolConverter : IValueConverter
    {
        #region Constructors, properties, fields

        /// <summary>
        /// The value to return if equal. Can be overridden in subclasses.
        /// </summary>
        protected virtual object TrueResult
        {
            get { return true; }
        }

        /// <summary>
        /// The value to return if not equal. Can be overridden in subclasses.
        /// </summary>
        protected virtual object FalseResult
        {
            get { return false; }
        }

        #endregion Constructors, properties, fields

        #region Methods

        /// <summary>
        /// Compares the value with the parameter.
        /// </summary>
        /// <param name="value">The value to compare</param>
        /// <param name="targetType">Not used</param>
        /// <param name="parameter">The value to compare with, or "null" / "not null"</param>
        /// <param name="culture">Not used</param>
        /// <returns><see cref="TrueResult"/> if equal, otherwise <see cref="FalseResult"/></returns>
        public object Convert(object value, Type targetType, object parameter, CultureInfo culture)
        {
            //parameters must be given
            var param = parameter as string;
            // An empty or missing parameter yields UnsetValue, so the binding falls back to its
            // default instead of getting true or false.
            if (string.IsNullOrEmpty(param)) return DependencyProperty.UnsetValue;
            // Lower-casing makes "NULL" and "Not Null" match, and makes the plain comparison below
            // case-insensitive.
            param = param.ToLowerInvariant();

            //some special cases:
            //value "null"
            if (param == "null")
            {
                // A value whose invariant text is empty counts as null, so an empty string matches
                // "null".
                if (value == null || string.IsNullOrEmpty(value.ToStringInvariant())) return TrueResult;
                return FalseResult;
            }
            //parameter "not null"
            if (param.Contains("not") && param.Contains("null"))
            {
                // Any parameter holding both "not" and "null" lands here, including ones with
                // other words around them.
                if (value != null && !string.IsNullOrEmpty(value.ToStringInvariant())) return TrueResult;
                return FalseResult;
            }

            //compare the value to parameter:
            bool equals = value.ToStringInvariant().ToLowerInvariant() == param;

            // The comparison is textual and case-insensitive: an enum value Foo matches the
            // parameter "foo".
            if (!equals)
            {
                return FalseResult;
            }

            //return the right result
            return TrueResult;
        }

        /// <summary>
        /// NotImplemented
        /// </summary>
        /// <exception cref="NotImplementedException">NotImplemented</exception>
        public object ConvertBack(object value, Type targetType, object parameter, CultureInfo culture)
        {
            throw new NotImplementedException();
        }

        #endregion Methods
    }
}
