namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Public face of the document properties pane (DocumentPropertiesVM) of a document.
    /// </summary>
    public interface IDocumentProperties
    {
    }
}
