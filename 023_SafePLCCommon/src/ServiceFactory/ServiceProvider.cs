/*
 * Produces the instance behind one registration, either from a delegate or by constructing a type
 * whose constructor parameters are resolved through the owning factory. In singleton mode the
 * first non-null result is cached and returned afterwards; in transient mode each call constructs
 * again.
 */
using System;
using System.Linq;

namespace SafePLC.Common.ServiceFactory
{
    internal class ServiceProvider : IServiceProvider
    {
        private readonly ServiceFactory _serviceFactory;
        private readonly Func<object> _implementationDelegate;
        private readonly Type _implementationType;
        private readonly ServiceProviderMode _mode;
        /// <summary>
        /// Cache of the last built object; transient mode writes it too but never reads it back.
        /// </summary>
        private object _implementation;

        public ServiceProvider(ServiceFactory serviceFactory, Type implementationType,
            ServiceProviderMode mode = ServiceProviderMode.Singleton)
        {
            _serviceFactory = serviceFactory;
            _implementationType = implementationType;
            _mode = mode;
        }

        public ServiceProvider(ServiceFactory serviceFactory, Func<object> implementationDelegate,
            ServiceProviderMode mode = ServiceProviderMode.Singleton)
        {
            _serviceFactory = serviceFactory;
            _implementationDelegate = implementationDelegate;
            _mode = mode;
        }

        /// <summary>
        /// The provider of one closed type of an open generic implementation, in the same mode.
        /// </summary>
        public ServiceProvider MakeGenericProvider(Type[] typeArguments)
        {
            return new ServiceProvider(_serviceFactory, _implementationType.MakeGenericType(typeArguments), _mode);
        }

        public object ProvideService()
        {
            // The delegate runs only while no object is cached, so a delegate that returns null is
            // called again on the next request.
            if (_mode == ServiceProviderMode.Singleton &&
                _implementationDelegate != null && _implementation == null)
            {
                _implementation = _implementationDelegate();
            }

            if (_mode == ServiceProviderMode.Singleton &&
                _implementation != null)
            {
                return _implementation;
            }

            // Uses the first public constructor that reflection returns. Each parameter comes from
            // ServiceFactory.GetService, which may build further objects recursively.
            var pars = _implementationType
                .GetConstructors()
                .First()
                .GetParameters()
                .Select(x => x.ParameterType)
                .Select(x => _serviceFactory.GetService(x))
                .ToArray();
            _implementation = Activator.CreateInstance(_implementationType, pars);
            return _implementation;
        }
    }
}
