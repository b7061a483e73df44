namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the property grid (PropertyGridVM), as SafePlcApi hands it to hosts.
    /// </summary>
    public interface IPropertyGridVM
    {
    }
}
