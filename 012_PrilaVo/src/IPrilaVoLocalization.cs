using System;
using System.Linq;

namespace PrilaVo
{
	// Functions to be called by localization support
	public interface IPrilaVoLocalization
	{
		// IDS Lookup
		string getText(
			// IDS_string
			String IDS_string);
	}
}
