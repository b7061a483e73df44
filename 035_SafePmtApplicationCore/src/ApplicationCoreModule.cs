/*
 * Registers the module's core services as singletons and, when the module is initialized, binds
 * the "ApplicationCoreModule" configuration section to its options type. The registry passed to
 * RegisterTypes is stored so that the later initialization step can add the options registration.
 */
namespace SafePmt.Application.Core
{
	using Plugins;
	using Prism.Ioc;
	using Prism.Modularity;
	using Microsoft.Extensions.Configuration;
	using Microsoft.Extensions.Localization;
	using Pmt;
	using SafePLC.Common.Settings;
	public class ApplicationCoreModule: IModule
	{
		public void RegisterTypes(IContainerRegistry containerRegistry)
		{
			// OnInitialized gets only a provider, so it reuses this field; if RegisterTypes has
			// not run first, the field is null and the options registration fails.
			this._containerRegistry = containerRegistry;
			
			// Registered under the name "ApplicationCorePlugin", so it must be resolved by that
			// key.
			containerRegistry.RegisterSingleton<IPlugin, ApplicationCorePlugin>("ApplicationCorePlugin");
			containerRegistry.RegisterSingleton<IPluginsService, PluginsService>();
			containerRegistry.RegisterSingleton<IPmtService, PmtService>();
			containerRegistry.RegisterSingleton<IStringLocalizer, Localization.StringLocalizer>();
			containerRegistry.RegisterSingleton<PmtCommandsService>();
		}
		
		public void OnInitialized(IContainerProvider containerProvider)
		{
			InitializeModuleConfiguration(containerProvider);
		}
		
		private void InitializeModuleConfiguration(IContainerProvider containerProvider)
		{
			var configuration = containerProvider.Resolve<IConfigurationRoot>();
			var moduleConfiguration = configuration.GetSection("ApplicationCoreModule");

			this._containerRegistry.RegisterConfigurationOptions<ApplicationCoreModuleOptions>(moduleConfiguration);
		}
		
		#region Private Fields
		
		private IContainerRegistry _containerRegistry;
		
		#endregion
	}
} 
