using SafePLC.Common.Modularity;
using Prism.Ioc;
using SafePLC.LibrarySlaveDeviceEditor.View;
using SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices;

namespace SafePLC.LibrarySlaveDeviceEditor
{
    /// <summary>
    /// Prism module that registers the slave device editor's view models with the container; it
    /// needs no work once initialized.
    /// </summary>
    public class LibrarySlaveDeviceEditorModule: IModule
    {
        public void RegisterTypes(IContainerRegistry containerRegistry)
        {
            // Only these three types are registered here, so every other dependency they take must
            // come from the container's other registrations.
            containerRegistry
                .Register<LibrarySlaveDeviceEditorViewModel>()
                .Register<SlaveDeviceViewModelFactory>()
                .Register<SlaveDevicesViewModel>();
        }

        public void OnInitialized(IContainerProvider containerProvider)
        {
        }
    }
}
