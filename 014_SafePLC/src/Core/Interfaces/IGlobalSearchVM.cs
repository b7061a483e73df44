namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the global search pane (GlobalSearchVM), as IMainVM hands it to hosts.
    /// </summary>
    public interface IGlobalSearchVM
    {
    }
}
