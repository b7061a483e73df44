/*
 * Extends Prism's container registry and provider with generic singleton registration, interface
 * resolution and instance creation by generic type or Type. The internal IServiceProvider yields a
 * service object, and ServiceProviderMode names singleton and transient provision.
 */
using Prism.Ioc;

using System;

namespace SafePLC.Common.ServiceFactory
{
    public interface IServiceFactory : IContainerRegistry, IContainerProvider
    {
        void RegisterSingletonService<TInterface, TImplementation>()
            where TImplementation : TInterface;

        TInterface GetService<TInterface>();

        TImplementation CreateInstance<TImplementation>();

        object CreateInstance(Type type);
    }

    internal interface IServiceProvider
    {
        object ProvideService();
    }

    internal enum ServiceProviderMode
    {
        Singleton,
        Transient
    }
}
