// Stand-in for Prism (Prism.Ioc): the static access to the one container of the application.
using System;

namespace Prism.Ioc
{
    public static class ContainerLocator
    {
        public static IContainerExtension Current { get; private set; }

        public static IContainerProvider Container => Current;

        public static void SetContainerExtension(Func<IContainerExtension> factory)
        {
            Current = factory();
        }
    }
}
