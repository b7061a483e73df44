// Stand-in for Prism (Prism.Unity): the container behind IContainerRegistry/IContainerProvider,
// handing the work on to the served Unity container.
using System;
using System.Linq;
using Prism.Ioc;
using Unity;
using Unity.Lifetime;
using Unity.Resolution;

namespace Prism.Unity
{
    public class UnityContainerExtension : IContainerExtension
    {
        private readonly IUnityContainer _container;

        public UnityContainerExtension()
        {
            _container = new UnityContainer();
            _container.RegisterInstance(typeof(IContainerExtension), null, this, new ExternallyControlledLifetimeManager());
            _container.RegisterInstance(typeof(IContainerRegistry), null, this, new ExternallyControlledLifetimeManager());
            _container.RegisterInstance(typeof(IContainerProvider), null, this, new ExternallyControlledLifetimeManager());
        }

        public IScopedProvider CurrentScope { get; private set; }

        public IContainerRegistry RegisterInstance(Type type, object instance) => RegisterInstance(type, instance, null);

        public IContainerRegistry RegisterInstance(Type type, object instance, string name)
        {
            _container.RegisterInstance(type, name, instance, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type from, Type to) => RegisterSingleton(from, to, null);

        public IContainerRegistry RegisterSingleton(Type from, Type to, string name)
        {
            _container.RegisterType(from, to, name, new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod) => RegisterSingleton(type, _ => factoryMethod());

        public IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            _container.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new ContainerControlledLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes)
        {
            RegisterSingleton(type, type);
            foreach (var serviceType in ServiceTypes(type, serviceTypes))
                _container.RegisterFactory(serviceType, null, (c, t, n) => c.Resolve(type, null), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type from, Type to) => Register(from, to, null);

        public IContainerRegistry Register(Type from, Type to, string name)
        {
            _container.RegisterType(from, to, name, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry Register(Type type, Func<object> factoryMethod) => Register(type, _ => factoryMethod());

        public IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            _container.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes)
        {
            foreach (var serviceType in ServiceTypes(type, serviceTypes))
                _container.RegisterType(serviceType, type, null, new TransientLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterScoped(Type from, Type to)
        {
            _container.RegisterType(from, to, null, new HierarchicalLifetimeManager());
            return this;
        }

        public IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod) => RegisterScoped(type, _ => factoryMethod());

        public IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod)
        {
            _container.RegisterFactory(type, null, (c, t, n) => factoryMethod(this), new HierarchicalLifetimeManager());
            return this;
        }

        public bool IsRegistered(Type type) => _container.IsRegistered(type, null);

        public bool IsRegistered(Type type, string name) => _container.IsRegistered(type, name);

        public object Resolve(Type type) => Resolve(type, (string)null);

        public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => Resolve(type, null, parameters);

        public object Resolve(Type type, string name) => Resolve(type, name, new (Type Type, object Instance)[0]);

        /// <summary>
        /// Failures surface as Unity's own exceptions here; Prism wraps them in a
        /// ContainerResolutionException.
        /// </summary>
        public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
        {
            var container = (CurrentScope as ScopedProvider)?.Container ?? _container;
            var overrides = parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray();
            return container.Resolve(type, name, overrides);
        }

        public IScopedProvider CreateScope()
        {
            CurrentScope = new ScopedProvider(this, _container.CreateChildContainer());
            return CurrentScope;
        }

        private static Type[] ServiceTypes(Type type, Type[] serviceTypes)
        {
            return serviceTypes != null && serviceTypes.Length > 0 ? serviceTypes : type.GetInterfaces();
        }

        private void EndScope(ScopedProvider scope)
        {
            if (CurrentScope == scope)
                CurrentScope = null;
        }

        /// <summary>A child container; scoped registrations get one instance per scope.</summary>
        private class ScopedProvider : IScopedProvider
        {
            private readonly UnityContainerExtension _owner;

            public ScopedProvider(UnityContainerExtension owner, IUnityContainer container)
            {
                _owner = owner;
                Container = container;
            }

            public IUnityContainer Container { get; }

            public IScopedProvider CurrentScope => this;

            public IScopedProvider CreateScope() => _owner.CreateScope();

            public object Resolve(Type type) => Resolve(type, (string)null);

            public object Resolve(Type type, params (Type Type, object Instance)[] parameters) => Resolve(type, null, parameters);

            public object Resolve(Type type, string name) => Resolve(type, name, new (Type Type, object Instance)[0]);

            public object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters)
            {
                var overrides = parameters.Select(p => (ResolverOverride)new DependencyOverride(p.Type, p.Instance)).ToArray();
                return Container.Resolve(type, name, overrides);
            }

            public void Dispose()
            {
                _owner.EndScope(this);
                Container.Dispose();
            }
        }
    }
}
