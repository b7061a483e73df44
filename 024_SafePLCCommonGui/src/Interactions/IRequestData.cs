/*
 * Describes a generic request: its title, message text and allowed answer buttons.
 */
namespace SafePLC.Common.Gui.Interactions
{
    public interface IRequestData
    {
        string Title { get; }

        string Message { get; }

        RequestOptions Options { get; }
    }
}
