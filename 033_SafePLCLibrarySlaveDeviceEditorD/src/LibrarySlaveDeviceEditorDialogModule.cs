/*
 * Prism module that, during type registration, adds a ribbon application menu command opening the
 * slave device editor dialog; initialization does nothing.
 */
using Prism.Ioc;
using SafePLC.Common.Modularity;
using SafePLC.LibrarySlaveDeviceEditor.Dialog.Module;

namespace SafePLC.LibrarySlaveDeviceEditor.Dialog
{
	/// <summary>
	/// Module for providing the <seealso cref="LibrarySlaveDeviceEditorView">LibrarySlaveDeviceEditorView</seealso>.
	/// </summary>
	public class LibrarySlaveDeviceEditorDialogModule : IModule
	{
	    /// <inheritdoc />
        public void RegisterTypes(IContainerRegistry containerRegistry)
		{
		    // The registry must also implement IServiceFactory, because the provider casts it to
		    // that type to get the ribbon manager; otherwise the cast throws InvalidCastException.
		    LibrarySlaveDeviceEditorDialogProvider.RegisterOpenDialogCommand(containerRegistry);
		}

	    /// <inheritdoc />
        public void OnInitialized(IContainerProvider containerProvider)
	    {
	    }
	}
}
