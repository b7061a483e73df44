/*
 * Top-level editor view model. It exposes the slave-device tree and the provider's unsaved-changes
 * flag. It rebuilds the tree once at construction and again every time the library provider raises
 * Loaded.
 */
using Prism.Mvvm;
using SafePLC.Common.Gui.Commands;
using SafePLC.LibraryProvider;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibrarySlaveDeviceEditor.View.SlaveDevices;

namespace SafePLC.LibrarySlaveDeviceEditor.View
{
    public class LibrarySlaveDeviceEditorViewModel: BindableBase
    {
        private readonly ILibraryProvider _libraryProvider;

        public LibrarySlaveDeviceEditorViewModel(ILibraryProvider libraryProvider, SlaveDevicesViewModel slaveDevicesViewModel)
        {
            _libraryProvider = libraryProvider;
            // Subscribing before the first rebuild means any load that follows construction also
            // refreshes the tree.
            _libraryProvider.Loaded += LibraryProvider_OnLoaded;
            
            SlaveDevices = slaveDevicesViewModel;
            UpdateLibraryStructure();
        }

        public SlaveDevicesViewModel SlaveDevices { get; }

        /// <summary>
        /// Read from the provider on each access; this class raises no change notification for it.
        /// </summary>
        public bool HasUnsavedChanges => _libraryProvider.HasUnsavedChanges;

        private void LibraryProvider_OnLoaded()
        {
            UpdateLibraryStructure();
        }

        private void UpdateLibraryStructure()
        {
            SlaveDevices.UpdateSlaveDevices();
        }
    }
}
