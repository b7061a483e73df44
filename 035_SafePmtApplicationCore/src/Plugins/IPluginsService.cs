/*
 * Runs the Initialize or Destroy step across all registered plugins.
 */
namespace SafePmt.Application.Core.Plugins
{
    public interface IPluginsService
    {
        void InitializePlugins();
        void DestroyPlugins();
    }
}
