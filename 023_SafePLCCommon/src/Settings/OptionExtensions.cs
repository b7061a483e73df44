/*
 * Container helpers for the Microsoft options pattern. They register the options manager, monitor
 * and factory as open generics, and register per-type configure actions or configuration bindings.
 * Each per-type call registers a singleton delegate under IConfigureOptions<TOptions>, so in
 * ServiceFactory's standalone mode a second call for the same options type throws.
 */
using System;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Prism.Ioc;

namespace SafePLC.Common.Settings
{
    public static class OptionExtensions
    {
        public static IContainerRegistry RegisterOptionServices(this IContainerRegistry container)
        {
            // Registered open, so each closed type, such as IOptions<CommonModuleOptions>, is
            // built on its first request.
            container.RegisterSingleton(typeof(IOptions<>), typeof(OptionsManager<>))
                     .RegisterSingleton(typeof(IOptionsMonitor<>), typeof(OptionsMonitor<>))
                     .RegisterSingleton(typeof(IOptionsFactory<>), typeof(OptionsFactory<>));
            return container;
        }

        /// <summary>
        /// コンテナにTOptions の ConfigureOptions を登録します。
        /// </summary>
        /// <typeparam name="TOptions"></typeparam>
        /// <param name="container"></param>
        /// <param name="configureOptions"></param>
        public static void Configure<TOptions>(this IContainerRegistry container, Action<TOptions> configureOptions) where TOptions : class
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            if (configureOptions == null)
            {
                throw new ArgumentNullException(nameof(configureOptions));
            }

            container.RegisterSingleton(typeof(IConfigureOptions<TOptions>), () => new ConfigureOptions<TOptions>(configureOptions));
        }

        public static IContainerRegistry RegisterConfigurationOptions<TOptions>(this IContainerRegistry container, IConfiguration config) where TOptions : class
        {
            if (container == null)
            {
                throw new ArgumentNullException(nameof(container));
            }

            if (config == null)
            {
                throw new ArgumentNullException(nameof(config));
            }

            // The change token source lets the options monitor react to configuration reloads. The
            // binding copies keys such as StartupFilePath in the given section onto matching
            // properties.
            container.RegisterSingleton(typeof(IOptionsChangeTokenSource<TOptions>), () => new ConfigurationChangeTokenSource<TOptions>(config))
                .RegisterSingleton(typeof(IConfigureOptions<TOptions>), () => new ConfigureFromConfigurationOptions<TOptions>(config));
            return container;
        }
    }
}
