/*
 * Lets a document supply the title it is shown under.
 */
namespace SafePmt.Application.Regions
{
    public interface IDocumentInfo
    {
        string GetTitle();
    }
}
