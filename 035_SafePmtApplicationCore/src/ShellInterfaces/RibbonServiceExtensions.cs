/*
 * Routes a command to the ribbon's main area or to its application menu, and returns the service
 * so calls can be chained. Any other section value throws ArgumentOutOfRangeException.
 */
namespace SafePmt.Application.Core.ShellInterfaces
{
	using System;
	public static class RibbonServiceExtensions
	{
		public static IRibbonService RegisterCommand(this IRibbonService service, IRibbonCommand command, RibbonCommandTargetSection targetSection = RibbonCommandTargetSection.MainArea)
		{
			switch(targetSection)
			{
			    case RibbonCommandTargetSection.MainArea:
					service.RegisterRibbonCommand(command); 
				break;
			   case RibbonCommandTargetSection.ApplicationMenu:
					service.RegisterApplicationMenuCommand(command);
				break;
				default:
					throw new ArgumentOutOfRangeException(nameof(targetSection), targetSection, null);
			}
			
			return service;
		}
	}
}
