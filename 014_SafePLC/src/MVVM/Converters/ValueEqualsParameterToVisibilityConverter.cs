using System.Windows;

namespace SafePLC.MVVM.Converters
{
    /// <summary>
    /// Returns <see cref="Visibility"/> values depending on whether the value equals the given parameter.
    /// </summary>
    public class ValueEqualsParameterToVisibilityConverter : ValueEqualsParameterToBoolConverter
    {
        /// <summary>
        /// Result for equal values. See <see cref="ValueEqualsParameterToBoolConverter"/>.
        /// </summary>
        protected override object TrueResult
        {
            // Equal values show the element.
            get { return Visibility.Visible; }
        }

        /// <summary>
        /// Result for not equal values. See <see cref="ValueEqualsParameterToBoolConverter"/>.
        /// </summary>
        protected override object FalseResult
        {
            // Collapsed rather than Hidden, so an unequal value also frees the element's layout
            // space.
            get { return Visibility.Collapsed; }
        }
    }
}
