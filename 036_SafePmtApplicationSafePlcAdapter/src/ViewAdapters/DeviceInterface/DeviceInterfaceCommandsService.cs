/*
 * Registers the ribbon commands from the provider with the ribbon service when Initialize runs.
 */
using SafePLC.Core;
using SafePLC.Core.Commands.DeviceInterfaceCommands;
using SafePmt.Application.Core.ShellInterfaces;

namespace SafePmt.Application.SafePlcAdapter.ViewAdapters.DeviceInterface
{
    internal class DeviceInterfaceCommandsService
    {
        private readonly IRibbonService _ribbonService;
        private readonly DeviceInterfaceCommandsProvider _commandsProvider;

        public DeviceInterfaceCommandsService(IRibbonService ribbonService, DeviceInterfaceCommandsProvider commandsProvider)
        {
            _ribbonService = ribbonService;
            _commandsProvider = commandsProvider;
        }

        /// <summary>
        /// Each call enumerates GetCommands afresh, which builds new command objects and a new
        /// compile command before they are registered.
        /// </summary>
        public void Initialize()
        {
            foreach (var command in _commandsProvider.GetCommands())
            {
                _ribbonService.RegisterRibbonCommand(command);
            }
        }
    }
}
