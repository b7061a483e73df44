/*
 * Provider that returns the one object it was built with on every call, null included, and never
 * constructs anything.
 */
namespace SafePLC.Common.ServiceFactory
{
    internal class ServiceInstanceProvider: IServiceProvider
    {
        private readonly object _instance;

        public ServiceInstanceProvider(object instance)
        {
            _instance = instance;
        }

        public object ProvideService()
        {
            return _instance;
        }
    }
}
