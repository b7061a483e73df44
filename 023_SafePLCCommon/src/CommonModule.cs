/*
 * Registers the library's shared services, the options infrastructure and a lazily built
 * configuration into a Prism container. On initialization it publishes the container provider to
 * ServiceLocator and binds the CommonModule configuration section to CommonModuleOptions.
 * RegisterTypes must run before OnInitialized, because OnInitialized registers through the
 * registry that RegisterTypes stored.
 */
using System;
using System.Diagnostics.CodeAnalysis;
using System.IO;
using Microsoft.Extensions.Configuration;
using Prism.Ioc;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Logger.LoggerTransports;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.Settings;
using SafePLC.Common.Settings.Interfaces;

namespace SafePLC.Common
{
    public class CommonModuleOptions
    {
        public string StartupFilePath { get; set; }
    }
    
    public class CommonModule : Modularity.IModule, Prism.Modularity.IModule
    {
        /// <summary>
        /// Kept from RegisterTypes so that OnInitialized can add registrations later; it is null
        /// until RegisterTypes runs.
        /// </summary>
        private IContainerRegistry _containerRegistry;

        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            _containerRegistry = containerRegistry;
           
            _containerRegistry
                .RegisterSingleton<ISettingsService, SettingsService>()
                .RegisterSingleton<ILoggerFactory, LoggerFactory>()
                .RegisterSingleton<ILoggerTransport, SerilogFileLoggerTransport>()
                .RegisterOptionServices();
            
            _containerRegistry.RegisterSingleton(typeof(IConfigurationRoot), () =>
            {
                // The JSON file is optional, and command-line values are added after it, so a key
                // given in both takes its command-line value.
                var builder = new ConfigurationBuilder()
                    .AddJsonFile(GetCurrentAppSettingsFileName(), true)
                    .AddCommandLine(CommandLineOptionsProvider.GetCommandLineOptions());
                return builder.Build();
            });
        }

        /// <summary>
        /// 이 모듈이 초기화된 시점에 호출된다. 
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
          ServiceLocator.Initialize(containerProvider);
          InitializeModuleConfiguration(containerProvider);

        }

        private static string GetCurrentAppSettingsFileName()
        {
            // A domain named Line.Tool.exe yields line.tool.appsettings.json: only the last
            // extension is dropped, and the name is lowercased.
            return Path.GetFileNameWithoutExtension(AppDomain.CurrentDomain.FriendlyName).ToLower() + ".appsettings.json";
        }
        
        private void InitializeModuleConfiguration(IContainerProvider containerProvider)
        {
            var configurationRoot = containerProvider.Resolve<IConfigurationRoot>();
            _containerRegistry.RegisterConfigurationOptions<CommonModuleOptions>(configurationRoot.GetSection("CommonModule"));
        }
    }
}
