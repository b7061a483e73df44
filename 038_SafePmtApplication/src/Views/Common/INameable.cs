/*
 * Exposes a read-only name for the object that implements it.
 */
namespace SafePmt.Application.Views.Common
{
    internal interface INameable
    {
        string Name { get; }
    }
}
