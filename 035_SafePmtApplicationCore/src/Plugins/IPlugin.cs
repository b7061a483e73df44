/*
 * Lifecycle contract for a plugin: set up by Initialize, torn down by Destroy.
 */
namespace SafePmt.Application.Core.Plugins
{
    public interface IPlugin
    {
        void Initialize();
        void Destroy();
    }
}
