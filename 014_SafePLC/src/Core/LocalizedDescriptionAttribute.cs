namespace SafePLC.Core
{
	using System.ComponentModel;

	/// <summary>
	/// Localized Description Attribute
	/// </summary>
	internal class LocalizedDescriptionAttribute : DescriptionAttribute
	{
		private readonly string _resourceName;

		/// <summary>
		/// Constructor initializes resource name
		/// </summary>
		/// <param name="resourceName">resource name</param>
		public LocalizedDescriptionAttribute(string resourceName)
		{
			_resourceName = resourceName;
		}

		/// <summary>
		/// Gets description for _resourceName in the current culture
		/// </summary>
		public override string Description
		{
			get { return LocalizationMgr.GetString(_resourceName, true); }
		}
	}
}
