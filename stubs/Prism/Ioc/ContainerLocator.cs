// Stand-in for Prism (Prism.Ioc): the static access to the one container of the application.
using System;

namespace Prism.Ioc
{
    public static class ContainerLocator
    {
        private static Lazy<IContainerExtension> _lazyContainer;
        private static IContainerExtension _current;

        public static IContainerExtension Current => _current ?? (_current = _lazyContainer?.Value);

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            _current = null;
            _lazyContainer = new Lazy<IContainerExtension>(factory);
        }
    }
}
