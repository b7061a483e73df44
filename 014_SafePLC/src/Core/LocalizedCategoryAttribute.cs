namespace SafePLC.Core
{
	using System.ComponentModel;

	/// <summary>
	/// Localized Category Attribute
	/// </summary>
	class LocalizedCategoryAttribute : CategoryAttribute
	{
		private readonly string _resourceName;

		/// <summary>
		/// Constructor initializes resource name
		/// </summary>
		/// <param name="resourceName">resource name</param>
		public LocalizedCategoryAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		/// <summary>
		/// Gets localized string
		/// </summary>
		/// <param name="value">string resource name</param>
		/// <returns>string</returns>
		protected override string GetLocalizedString(string value)
		{
			// The argument the framework passes is ignored. The text always comes from the
			// resource name given to the constructor, so the category label follows the current
			// culture.
			return LocalizationMgr.GetString(_resourceName, true);
		}
	}
}
