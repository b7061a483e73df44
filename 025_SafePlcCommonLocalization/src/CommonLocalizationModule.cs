/*
 * Wires localization into a Prism application. RegisterTypes adds the resource-file translator and
 * the localization manager as singletons and keeps the registry. OnInitialized then binds the
 * module's options from configuration and registers the default dictionary group. The order in
 * OnInitialized matters: the options must be registered before the manager is first resolved,
 * because its constructor and the translator's both read them.
 */
using System;
using System.IO;
using Microsoft.Extensions.Configuration;
using Prism.Ioc;
using Prism.Modularity;
using SafePlc.Common.Localization.Manager;
using SafePlc.Common.Localization.Translators;
using SafePLC.Common.Settings;

namespace SafePlc.Common.Localization
{
    public class CommonLocalizationModule : SafePLC.Common.Modularity.IModule, IModule
    {
        /// <summary>
        /// Kept from RegisterTypes because OnInitialized receives only a provider, yet the options
        /// registration needs the registry.
        /// </summary>
        private IContainerRegistry _containerRegistry;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;

            containerRegistry.RegisterSingleton<ITranslator, ResourceFileTranslator>()
                .RegisterSingleton<ILocalizationManager, LocalizationManager>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
            InitializeModuleConfiguration(containerProvider);
            RegisterDefaultLocalization(containerProvider);
        }

        /// <summary>
        /// The program's own dictionaries ship in the Localization folder beside it.
        /// </summary>
        private static void RegisterDefaultLocalization(IContainerProvider containerProvider)
        {
            var localizationFolderPath = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Localization");
            // Resolving here constructs the manager; registration throws ArgumentException if the
            // folder does not exist.
            containerProvider.Resolve<ILocalizationManager>().RegisterDefaultLocalizationGroup(localizationFolderPath);
        }

        private void InitializeModuleConfiguration(IContainerProvider containerProvider)
        {
            var configurationRoot = containerProvider.Resolve<IConfigurationRoot>();
            _containerRegistry.RegisterConfigurationOptions<CommonLocalizationModuleOptions>(configurationRoot.GetSection("CommonLocalizationModule"));
        }
    }
}
