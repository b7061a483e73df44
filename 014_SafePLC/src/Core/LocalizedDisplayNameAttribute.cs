namespace SafePLC.Core
{
	using System.ComponentModel;

	/// <summary>
	/// Localized Display Name Attribute
	/// </summary>
	internal class LocalizedDisplayNameAttribute : DisplayNameAttribute
	{
		private readonly string _resourceName;

		/// <summary>
		/// Constructor initializes resource name
		/// </summary>
		/// <param name="resourceName">resosurce name</param>
		public LocalizedDisplayNameAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		/// <summary>
		/// Gets display name for _resourceName
		/// </summary>
		public override string DisplayName
		{
			// The display name is looked up on each read instead of being cached, so it follows
			// the current culture.
			get { return LocalizationMgr.GetString(_resourceName, true); }
		}
	}
}
