/*
 * Enumerates three view modes, with None as the default zero value.
 */
namespace SafePLC.LORRITOR.Import
{
	public enum PrilaVoViewMode
	{
		None,
		Device,
		Profiles
	}
}
