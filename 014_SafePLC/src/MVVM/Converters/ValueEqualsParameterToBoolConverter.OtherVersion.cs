/*
 * Compares a bound value with the converter parameter text, ignoring case, and returns overridable
 * true and false results. The parameter "null", or any parameter containing both "not" and "null",
 * tests the value for emptiness instead.
 */
using System;
using System.Windows.Data;
using System.Windows;
using SafePLC.Core.Utilities;
namespace SafePLC.MVVM.Converters
{
    public class ValueEqualsParameterToBoolConverter : IValueConverter
    {
        /// <summary>
        /// Subclasses override TrueResult and FalseResult so that the same comparison can yield
        /// results other than booleans.
        /// </summary>
        protected virtual object TrueResult
        {
            get { return true; }
        }

        protected virtual object FalseResult
        {
            get { return false; }
        }

        public object Convert(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {

            string checkValue = parameter as string;

            if (String.IsNullOrEmpty(checkValue))
                return DependencyProperty.UnsetValue;

            checkValue = checkValue.ToLowerInvariant();

            if (checkValue == "null")
            {
                if (value != null && !String.IsNullOrEmpty(value.ToStringInvariant()))
                    return this.FalseResult;

                return this.TrueResult;
            }

            // Checked after the exact "null" test, so "null" alone never gets here; e.g. "Not
            // Null" is lowered to "not null" and matches.
            if (checkValue.Contains("not") && checkValue.Contains("null"))
            {
                if (value != null && !String.IsNullOrEmpty(value.ToStringInvariant()))
                    return this.TrueResult;

                return this.FalseResult;
            }

            if (value.ToStringInvariant().ToLowerInvariant() != checkValue)
                return this.FalseResult;

            return this.TrueResult;
        }

        public object ConvertBack(object value, Type targetType, object parameter, System.Globalization.CultureInfo culture)
        {
            throw new NotImplementedException();
        }
    }
}
