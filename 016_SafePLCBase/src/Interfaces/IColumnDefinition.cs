namespace SafePLCBase.Interfaces
{
    /// <summary>
    /// interface providing a description of a table column
    /// </summary>
    public interface IColumnDefinition
    {
        /// <summary>
        /// the tables column header text
        /// </summary>
        string Header { get; }

        /// <summary>
        /// value to be assigned whenever a new row is inserted into the table
        /// </summary>
        object DefaultValue { get; }
    }
}
