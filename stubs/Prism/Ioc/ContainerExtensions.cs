// Stand-in for Prism (Prism.Ioc): the generic helpers the parts call on a registry or provider.
using System;

namespace Prism.Ioc
{
    public static class ContainerRegistryExtensions
    {
        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry RegisterSingleton<TFrom, TTo>(this IContainerRegistry registry, string name) where TTo : TFrom
        {
            return registry.RegisterSingleton(typeof(TFrom), typeof(TTo), name);
        }

        public static IContainerRegistry RegisterSingleton<T>(this IContainerRegistry registry)
        {
            return registry.RegisterSingleton(typeof(T), typeof(T));
        }

        public static IContainerRegistry Register<TFrom, TTo>(this IContainerRegistry registry) where TTo : TFrom
        {
            return registry.Register(typeof(TFrom), typeof(TTo));
        }

        public static IContainerRegistry Register<T>(this IContainerRegistry registry)
        {
            return registry.Register(typeof(T), typeof(T));
        }
    }

    public static class ContainerProviderExtensions
    {
        public static T Resolve<T>(this IContainerProvider provider)
        {
            return (T)provider.Resolve(typeof(T));
        }

        /// <summary>Only a provider that is also a registry knows its registrations.</summary>
        public static bool IsRegistered<T>(this IContainerProvider provider)
        {
            return provider is IContainerRegistry registry && registry.IsRegistered(typeof(T));
        }
    }
}
