using Prism.Ioc;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.Services
{
    /// <summary>
    /// Service with a lifetime tied to a Prism container: it registers and resolves its
    /// dependencies when initialised and is released through Destroy.
    /// </summary>
    public interface ISafePlcService
    {
        /// <summary>
        /// Initializes service with container registry
        /// </summary>
        /// <param name="registry">container registy to register services to</param>
        /// <param name="provider">container provider which may be used to resolve service dependencies</param>
        void Initialize(IContainerRegistry registry, IContainerProvider provider);

        /// <summary>
        /// Destroys service
        /// </summary>
        void Destroy();
    }
}
