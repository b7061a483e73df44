/*
 * Help keywords for an object itself and for its selected item.
 */
namespace SafePLC.Core.Interfaces
{
    public interface IHasHelp
    {
        string HelpKeyword { get; }
        string HelpKeywordOfSelectedItem { get; }
    }
}
