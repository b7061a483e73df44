/*
 * Registers the editor's top-level view model, the view model factory, the slave-device tree view
 * model and the import adapter with the Prism container, each as a plain registration. No work is
 * done when the module finishes initializing.
 */
using SafePLC.Common.Modularity;
using Prism.Ioc;
using SafePLC.LibrarySlaveDeviceEditor.View;
using SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices;

namespace SafePLC.LibrarySlaveDeviceEditor
{
    public class LibrarySlaveDeviceEditorModule: IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Every other dependency these types take must come from the container's other
            // registrations.
            containerRegistry
                .Register<LibrarySlaveDeviceEditorViewModel>()
                .Register<SlaveDeviceViewModelFactory>()
                .Register<SlaveDevicesViewModel>()
                .Register<LibraryPrilaVoAdapter>();
        }

        /// <summary>
        /// Nothing runs here; the registered types are only built when something resolves them.
        /// </summary>
        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
