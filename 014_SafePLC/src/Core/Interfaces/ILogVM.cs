/*
 * Read-only text of the log view model, for display or binding.
 */
namespace SafePLC.Core.Interfaces
{
    public interface ILogVM
    {
        string Text { get; }
    }
}
