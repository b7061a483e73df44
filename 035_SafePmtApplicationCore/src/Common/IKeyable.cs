/*
 * Contract for items identified by a string key, used for duplicate checks.
 */
namespace SafePmt.Application.Core.Common
{
    public interface IKeyable
    {
        string Key { get; }
    }
}
