namespace SafePLC.MVVM.Model.Document.Properties
{
    /// <summary>
    /// Exposes whether the min and max limits still come from the library defaults.
    /// </summary>
    public interface INumericPropertyInput
    {
        /// <summary>
        /// Flags whether the default minimum value is used.
        /// </summary>
        bool IsDefaultMinValue { get; }

        /// <summary>
        /// Flags whether the default maximum value is used.
        /// </summary>
        bool IsDefaultMaxValue { get; }

        string MinInput { get; set; }

        string MaxInput { get; set; }
    }
}
