/*
 * Lets a property's category text come from LocalizationMgr, looked up by a resource name stored
 * when the attribute is built.
 */
using System.ComponentModel;

namespace SafePLC.Core
{
	internal class LocalizedCategoryAttribute : CategoryAttribute
	{
		private readonly string _resourceName;

		public LocalizedCategoryAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		protected override string GetLocalizedString(string value)
		{
			return LocalizationMgr.GetString(_resourceName, true);
		}
	}
}
