/*
 * Plugin whose initialization registers the PMT ribbon commands through the injected commands
 * service; destroying it does nothing.
 */
namespace SafePmt.Application.Core
{
	using ShellMenu;
	using Plugins;
	using Pmt;
	internal class ApplicationCorePlugin : IPlugin
	{
		private readonly PmtCommandsService _commandsService;
		
		public ApplicationCorePlugin(PmtCommandsService commandsService)
		{
			_commandsService = commandsService; 
		}
		
		public void Destroy()
		{
		}
		
		public void Initialize()
		{
			_commandsService.Initialize();
		}
	}
}
