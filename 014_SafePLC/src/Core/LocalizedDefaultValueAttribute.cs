namespace SafePLC.Core
{
	using System.ComponentModel;

	/// <summary>
	/// Localized Default Value Attribute: the default value is the text of a resource in the
	/// current culture
	/// </summary>
	internal class LocalizedDefaultValueAttribute : DefaultValueAttribute
	{
		private readonly string _resourceName;

		/// <summary>
		/// Constructor initializes resource name
		/// </summary>
		/// <param name="resourceName">resource name</param>
		public LocalizedDefaultValueAttribute(string resourceName)
			: base(resourceName)
		{
			_resourceName = resourceName;
		}

		/// <summary>
		/// Gets the text of _resourceName in the current culture
		/// </summary>
		public override object Value
		{
			get { return LocalizationMgr.GetString(_resourceName, true); }
		}
	}
}
