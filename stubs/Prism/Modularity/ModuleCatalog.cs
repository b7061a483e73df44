// Stand-in for Prism (Prism.Modularity): the list of modules an application loads, in order.
using System;
using System.Collections.Generic;
using Prism.Ioc;

namespace Prism.Modularity
{
    public interface IModuleCatalog
    {
        IModuleCatalog AddModule<T>() where T : IModule;
    }

    public class ModuleCatalog : IModuleCatalog
    {
        private readonly List<Type> _modules = new List<Type>();

        public IModuleCatalog AddModule<T>() where T : IModule
        {
            _modules.Add(typeof(T));
            return this;
        }

        /// <summary>Each module, built by the container, registers its types and then starts.</summary>
        public void InitializeModules(IContainerExtension container)
        {
            foreach (var moduleType in _modules)
            {
                var module = (IModule)container.Resolve(moduleType);
                module.RegisterTypes(container);
                module.OnInitialized(container);
            }
        }
    }
}
