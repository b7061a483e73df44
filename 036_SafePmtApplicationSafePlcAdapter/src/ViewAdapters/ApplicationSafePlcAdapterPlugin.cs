/*
 * Hooks the adapter into the application's plugin lifecycle. Initialize starts the
 * device-interface commands service, and Destroy hands teardown to the SafePLC service, which
 * destroys the device interfaces of the engine's main view model.
 */
using SafePmt.Application.Core.Plugins;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.DeviceInterface;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.Services;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters
{
    class ApplicationSafePlcAdapterPlugin : IPlugin
    {
        private readonly DeviceInterfaceCommandsService _commandsService;
        private readonly ISafePlcService _safePlcService;

        public ApplicationSafePlcAdapterPlugin(DeviceInterfaceCommandsService commandsService, ISafePlcService safePlcService)
        {
            _commandsService = commandsService;
            _safePlcService = safePlcService;
        }

        public void Initialize()
        {
            _commandsService.Initialize();
        }

        public void Destroy()
        {
            _safePlcService.Destroy();
        }
    }
}
