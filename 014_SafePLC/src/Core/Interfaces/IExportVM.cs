namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the export pane (ExportVM), as SafePlcApi hands it to hosts.
    /// </summary>
    public interface IExportVM
    {
    }
}
