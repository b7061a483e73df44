/*
 * Pairs a name with a WPF resource dictionary; both are set once in the constructor and exposed
 * read-only.
 */
namespace SafePmt.Application.Core.Pmt
{
	using System.Windows;

	internal class PmtFileResource
	{
		#region Constructors

		public PmtFileResource(string name, ResourceDictionary content)
		{
			Name = name;
			Content = content;
		}

		#endregion

		#region Public properties

		public string Name { get; }

		public ResourceDictionary Content { get; }

		#endregion
	}
}
