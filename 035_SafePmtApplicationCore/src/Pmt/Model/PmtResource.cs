namespace SafePmt.Application.Core.Pmt.Model
{
	using System.Windows;

	/// <summary>
	/// Named resource dictionary; both values are set once in the constructor and are not checked
	/// for null.
	/// </summary>
	public class PmtResource
	{
		#region Constructors

		public PmtResource(string name, ResourceDictionary content)
		{
			Name = name;
			Content = content;
		}

		#endregion

		#region Public properties

		/// <summary>
		/// Name of resource
		/// </summary>
		public string Name { get; }

		/// <summary>
		/// Content of resource
		/// </summary>
		public ResourceDictionary Content { get; }

		#endregion
	}
}
