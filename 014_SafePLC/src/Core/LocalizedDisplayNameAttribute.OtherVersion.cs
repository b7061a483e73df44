/*
 * Supplies a display name that is looked up through LocalizationMgr by its stored resource name
 * each time DisplayName is read.
 */
using System.ComponentModel;

namespace SafePLC.Core
{
	internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceName;

		public LocalizedDisplayNameAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		public override string DisplayName
		{
			get { return LocalizationMgr.GetString(_resourceName, true); }
		}
	}
}
