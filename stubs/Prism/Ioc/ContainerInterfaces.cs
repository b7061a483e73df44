// Stand-in for Prism (Prism.Ioc): the registry and provider interfaces the parts implement and call.
using System;

namespace Prism.Ioc
{
    public interface IContainerRegistry
    {
        IContainerRegistry RegisterInstance(Type type, object instance);
        IContainerRegistry RegisterInstance(Type type, object instance, string name);
        IContainerRegistry RegisterSingleton(Type from, Type to);
        IContainerRegistry RegisterSingleton(Type from, Type to, string name);
        IContainerRegistry RegisterSingleton(Type type, Func<object> factoryMethod);
        IContainerRegistry RegisterSingleton(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry RegisterManySingleton(Type type, params Type[] serviceTypes);
        IContainerRegistry Register(Type from, Type to);
        IContainerRegistry Register(Type from, Type to, string name);
        IContainerRegistry Register(Type type, Func<object> factoryMethod);
        IContainerRegistry Register(Type type, Func<IContainerProvider, object> factoryMethod);
        IContainerRegistry RegisterMany(Type type, params Type[] serviceTypes);
        IContainerRegistry RegisterScoped(Type from, Type to);
        IContainerRegistry RegisterScoped(Type type, Func<object> factoryMethod);
        IContainerRegistry RegisterScoped(Type type, Func<IContainerProvider, object> factoryMethod);
        bool IsRegistered(Type type);
        bool IsRegistered(Type type, string name);
    }

    public interface IContainerProvider
    {
        object Resolve(Type type);
        object Resolve(Type type, params (Type Type, object Instance)[] parameters);
        object Resolve(Type type, string name);
        object Resolve(Type type, string name, params (Type Type, object Instance)[] parameters);
        IScopedProvider CreateScope();
        IScopedProvider CurrentScope { get; }
    }

    /// <summary>A provider whose scoped registrations live until it is disposed.</summary>
    public interface IScopedProvider : IContainerProvider, IDisposable
    {
    }

    /// <summary>One object that both registers and resolves; the host builds it once.</summary>
    public interface IContainerExtension : IContainerRegistry, IContainerProvider
    {
    }
}
