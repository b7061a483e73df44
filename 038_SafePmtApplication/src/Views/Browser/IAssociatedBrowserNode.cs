/*
 * Marks a browser node that is linked to a logical element through that element's identifier.
 */
namespace SafePmt.Application.Views.Browser
{
    internal interface IAssociatedBrowserNode
    {
        string AssociatedLogicalElementId { get; }
    }
}
