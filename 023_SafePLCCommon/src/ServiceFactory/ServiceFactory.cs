/*
 * A dependency container that works in one of two modes. Built with a Prism registry and provider,
 * it forwards each supported call to them. Built with no arguments, it keeps its own map from
 * service type to provider, registers itself as IServiceFactory, and resolves constructor
 * parameters recursively through GetService. In that standalone mode, open generic registrations
 * are closed on first request and cached, sequence types are built on demand, and named,
 * parameterized and scoped resolution return null. Named, scoped, instance and multi-type
 * registrations throw NotSupportedException in both modes.
 */
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace SafePLC.Common.ServiceFactory
{
    public class ServiceFactory : IServiceFactory, IContainerRegistry, IContainerProvider
    {
        /// <summary>
        /// Set only by the two-argument constructor; when it is non-null, every supported
        /// registration is forwarded to it.
        /// </summary>
        private readonly IContainerRegistry _registry;
        private readonly IContainerProvider _provider;
        /// <summary>
        /// Used only in standalone mode. It maps a requested type, exact or open generic, to the
        /// provider that builds its instance.
        /// </summary>
        private readonly IDictionary<Type, IServiceProvider> _serviceProviders;

        public ServiceFactory()
        {
            _serviceProviders = new Dictionary<Type, IServiceProvider>();
            // Lets any constructed type whose constructor asks for IServiceFactory receive this
            // factory.
            _serviceProviders.Add(typeof(IServiceFactory), new ServiceInstanceProvider(this));
        }

        /// <summary>
        /// Leaves the map unset, so all calls go to the given registry and provider, and both must
        /// be non-null for that.
        /// </summary>
        public ServiceFactory(IContainerRegistry registry, IContainerProvider provider)
        {
            _registry = registry;
            _provider = provider;
        }

        public void RegisterSingletonService<TInterface, TImplementation>() where TImplementation : TInterface
        {
            if (_registry != null)
            {
                _registry.RegisterSingleton<TInterface, TImplementation>();
            }
            else
            {
                var interfaceType = typeof(TInterface);
                var implementationType = typeof(TImplementation);
                RegisterSingleton(interfaceType, implementationType);
            }
        }

        public TInterface GetService<TInterface>()
        {
            if (_provider != null)
            {
                return _provider.Resolve<TInterface>();
            }
            else
            {
                var interfaceType = typeof(TInterface);
                return (TInterface)ProvideService(interfaceType);
            }
        }

        /// <summary>
        /// In standalone mode the type need not be registered. A fresh provider builds a new object
        /// on each call, and only the constructor parameters come from the map; ModuleHandler
        /// relies on this to construct module classes.
        /// </summary>
        public TImplementation CreateInstance<TImplementation>()
        {
            if (_provider != null)
            {
                return _provider.Resolve<TImplementation>();
            }
            else
            {
                var serviceProvider = new ServiceProvider(this, typeof(TImplementation));
                return (TImplementation)serviceProvider.ProvideService();
            }
        }

        public object CreateInstance(Type type)
        {
            if (_provider != null)
            {
                return _provider.Resolve(type);
            }
            else
            {
                var serviceProvider = new ServiceProvider(this, type);
                return serviceProvider.ProvideService();
            }
        }

        /// <summary>
        /// ServiceProvider calls this for each constructor parameter. Standalone lookups go through
        /// TryGetServiceProvider, so an unregistered parameter type throws ApplicationException
        /// unless it is a sequence, which resolves to an empty array.
        /// </summary>
        public object GetService(Type interfaceType)
        {
            if (_provider != null)
            {
                return _provider.Resolve(interfaceType);
            }
            else
            {
                if (!TryGetServiceProvider(interfaceType, out var serviceProvider))
                {
                    throw new ApplicationException($"Interface '{interfaceType}' is not registered");
                }
                return serviceProvider.ProvideService();
            }
        }

        // as an IContainerRegistry

        public IContainerRegistry RegisterInstance(Type type, object instance)
        {
            // Instance registrations are rejected in both modes, so ready-made objects can only be
            // supplied through delegate singletons.
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Standalone registrations here are singletons per registered type: the first resolve
        /// builds the object, and later resolves return it.
        /// </summary>
        public IContainerRegistry RegisterSingleton(Type from, Type to)
        {
            if (_registry != null)
            {
                return _registry.RegisterSingleton(from, to);
            }
            else
            {
                return RegisterCore(from, to, ServiceProviderMode.Singleton);
            }
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// In standalone mode the delegate is not called here; it runs on the first resolve, and
        /// its result is reused afterwards.
        /// </summary>
        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod)
        {
            if (_registry != null)
            {
                return _registry.RegisterSingleton(type, factoryMethod);
            }
            else
            {
                return RegisterCore(type, factoryMethod, ServiceProviderMode.Singleton);
            }
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            throw new NotSupportedException();
        }

        /// <summary>
        /// Transient in standalone mode: each resolve constructs a new instance and resolves its
        /// parameters again.
        /// </summary>
        public IContainerRegistry Register(Type from, Type to)
        {
            if (_registry != null)
            {
                return _registry.Register(from, to);
            }
            else
            {
                return RegisterCore(from, to, ServiceProviderMode.Transient);
            }
        }

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry Register(Type type, Func<object> factoryMethod)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterScoped(Type from, Type to)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod)
        {
            throw new NotSupportedException();
        }

        public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            throw new NotSupportedException();
        }

        public bool IsRegistered(Type type)
        {
            if (_registry != null)
            {
                return _registry.IsRegistered(type);
            }
            else
            {
                // Checks exact keys only. With IOptions<> registered, IsRegistered(IOptions<X>) is
                // false until IOptions<X> has been resolved once and cached.
                return _serviceProviders.ContainsKey(type);
            }
        }

        public bool IsRegistered(Type type, string name)
        {
            throw new NotSupportedException();
        }

        // as an IContainerProvider

        public object Resolve(Type type)
        {
            if (_provider == null)
            {
                return ProvideService(type);
            }
            else
            {
                return _provider.Resolve(type);
            }
        }

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters)
        {
            if (_provider == null)
            {
                // Standalone mode has no parameter overrides, names or scopes, so this member and
                // the next two return null instead of resolving.
                return null;
            }
            else
            {
                return _provider.Resolve(type, parameters);
            }
        }

        public object Resolve(Type type, string name)
        {
            if (_provider == null)
            {
                return null;
            }
            else
            {
                return _provider.Resolve(type, name);
            }
        }

        public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
        {
            if (_provider == null)
            {
                return null;
            }
            else
            {
                return _provider.Resolve(type, name, parameters);
            }
        }

        public IScopedProvider CreateScope()
        {
            if (_provider == null)
            {
                return null;
            }
            else
            {
                return _provider.CreateScope();
            }
        }

        public IScopedProvider CurrentScope
        {
            get
            {
                // Null in standalone mode, through the null-conditional access.
                return _provider?.CurrentScope;
            }
        }

        // core

        private IContainerRegistry RegisterCore(Type from, Type to, ServiceProviderMode mode)
        {
            var interfaceType = from;
            var implementationType = to;

            // A type may be registered only once. A second registration throws and leaves the
            // first in place, so in this mode only one IConfigureOptions registration per options
            // type is possible.
            if (_serviceProviders.ContainsKey(interfaceType))
                throw new ApplicationException($"Interface type '{interfaceType}' is already " +
                    $"registered with '{implementationType}' implementation");

            var serviceProvider = new ServiceProvider(this, implementationType, mode);
            _serviceProviders.Add(interfaceType, serviceProvider);

            return this;
        }

        private IContainerRegistry RegisterCore(Type from, Func<object> to, ServiceProviderMode mode)
        {
            var interfaceType = from;

            if (_serviceProviders.ContainsKey(interfaceType))
                throw new ApplicationException($"Interface type '{interfaceType}' is already " +
                    $"registered with '{_serviceProviders[interfaceType]}' implementation");

            // The same duplicate rule applies to delegate registrations; the delegate itself runs
            // inside ServiceProvider, not here.
            var serviceProvider = new ServiceProvider(this, to, mode);
            _serviceProviders.Add(interfaceType, serviceProvider);

            return this;
        }

        /// <summary>
        /// An open generic registration, such as IOptions&lt;&gt;, serves each of its closed types,
        /// which are then kept like any other registration. A sequence of an item type holds its
        /// one registration, or nothing.
        /// </summary>
        private bool TryGetServiceProvider(Type interfaceType, out IServiceProvider serviceProvider)
        {
            if (_serviceProviders.TryGetValue(interfaceType, out serviceProvider))
                return true;
            if (!interfaceType.IsGenericType)
                return false;

            var definition = interfaceType.GetGenericTypeDefinition();
            if (_serviceProviders.TryGetValue(definition, out var openProvider) && openProvider is ServiceProvider open)
            {
                // Example: IOptions<> is registered to OptionsManager<>. A request for
                // IOptions<CommonModuleOptions> builds a singleton provider for
                // OptionsManager<CommonModuleOptions> and stores it under the closed type, so
                // later requests share its instance.
                serviceProvider = open.MakeGenericProvider(interfaceType.GetGenericArguments());
                _serviceProviders.Add(interfaceType, serviceProvider);
                return true;
            }
            if (definition != typeof(IEnumerable<>))
                return false;

            // The item is resolved now and wrapped in an instance provider that is not cached, so
            // each sequence request builds a new array of length one or zero. An unregistered item
            // gives an empty array instead of an error.
            var itemType = interfaceType.GetGenericArguments()[0];
            var hasItem = TryGetServiceProvider(itemType, out var itemProvider);
            var items = Array.CreateInstance(itemType, hasItem ? 1 : 0);
            if (hasItem)
                items.SetValue(itemProvider.ProvideService(), 0);
            serviceProvider = new ServiceInstanceProvider(items);
            return true;
        }

        /// <summary>
        /// Serves the standalone paths of Resolve and GetService&lt;T&gt;, and reports an
        /// unregistered type with ApplicationException.
        /// </summary>
        private object ProvideService(Type interfaceType)
        {
            if (!TryGetServiceProvider(interfaceType, out IServiceProvider serviceProvider))
            {
                throw new ApplicationException($"Interface '{interfaceType}' is not registered");
            }
            return serviceProvider.ProvideService();
        }
    }
}
