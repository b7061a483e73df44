/*
 * Empty options type bound to the module's configuration section.
 */
namespace SafePmt.Application.Core
{
	public class ApplicationCoreModuleOptions
	{
	}
}
