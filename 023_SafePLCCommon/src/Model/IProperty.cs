namespace SafePLC.Common.Model
{
    /// <summary>
    /// Marks a property that a grid cell can edit.
    /// </summary>
    public interface IProperty
    {
    }
}
