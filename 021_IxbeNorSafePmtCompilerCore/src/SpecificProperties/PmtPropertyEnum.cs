using IxbeNor.SafePmt.Compiler.Core.Extensions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
	/// <inheritdoc />
	public class PmtPropertyEnum : PmtProperty
	{
		/// <inheritdoc />
		public override PropertyTypes Type => PropertyTypes.Enum;

		/// <summary>
		/// Constructor.
		/// </summary>
		/// <param name="id">Property ID.</param>
		/// <param name="name">Property name.</param>
		/// <param name="metadata">Property metadata.</param>
		/// <param name="associatedExportableProperty">Parser entity the property is derived from.</param>
		internal PmtPropertyEnum(string id, string name, PropertyMetadata metadata,
			PmtExportableProperty associatedExportableProperty) : base(id, name, metadata,
			associatedExportableProperty)
		{
		}
	}
}
