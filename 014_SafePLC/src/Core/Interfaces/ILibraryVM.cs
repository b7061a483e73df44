namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the library pane (LibraryVM), as IMainVM hands it to hosts.
    /// </summary>
    public interface ILibraryVM
    {
    }
}
