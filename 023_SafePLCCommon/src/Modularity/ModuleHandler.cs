/*
 * Loads an assembly by name, creates its module through the service factory, and runs the module's
 * registration and then its initialization against that same factory. Names are remembered, so
 * each assembly is handled once per handler.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using Prism.Ioc;
using SafePLC.Common.ServiceFactory;

namespace SafePLC.Common.Modularity
{
  public class ModuleHandler
  {
    private readonly IList<string> _registeredModules;

    public ModuleHandler()
    {
      _registeredModules = new List<string>();

    }

    public void RegisterModule(IServiceFactory serviceFactory, string name)
    {
      if (_registeredModules.Contains(name)) return;
            
      var assembly = Assembly.Load(name);
      var types = assembly.GetTypes();
      var moduleInterface = typeof(IModule);
      // Takes the first class implementing IModule. If none exists, moduleType is null and
      // CreateInstance fails.
      var moduleType = types.FirstOrDefault(x=> moduleInterface.IsAssignableFrom(x) && !x.IsInterface && !x.IsAbstract);
      
      var module = (IModule)serviceFactory.CreateInstance(moduleType);
      // The factory must also be a container registry and provider, as ServiceFactory is;
      // otherwise these casts throw InvalidCastException.
      module.RegisterTypes((IContainerRegistry)serviceFactory);
      module.OnInitialized((IContainerProvider)serviceFactory);
      // Recorded only after success, so a name that failed can be tried again.
      _registeredModules.Add(name);
    }
  }
}
