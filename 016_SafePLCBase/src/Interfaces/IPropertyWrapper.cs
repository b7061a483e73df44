namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface providing a wrapper for dynamic object properties
    /// </summary>
    public interface IPropertyWrapper
    {
        /// <summary>
        /// value for internal property representation
        /// </summary>
        object Value { get; set; }

        /// <summary>
        /// if the internal property is of type IEnumerable, all of the specified columns are returned
        /// if the internal property is not of type IEnumerable, the Value-property is returned
        /// </summary>
        object DynamicProperty { get; }
    }
}
