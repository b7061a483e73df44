/*
 * Holds a name and raw byte content; the array is stored as passed, not copied.
 */
namespace SafePmt.Application.Core.Pmt
{
	internal class PmtFileAsset
	{
		#region Constructors

		public PmtFileAsset(string name, byte[] content)
		{
			Name = name;
			Content = content;
		}

		#endregion

		#region Public properties

		public string Name { get; }

		public byte[] Content { get; }

		#endregion
	}
}
