/*
 * Numeric PMT property typed by uint?, whose values must lie inclusively within the metadata's Min
 * and Max.
 */
using System;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
	/// <inheritdoc />
	public class PmtPropertyUInt : PmtPropertyNumeric<uint?>
	{
		/// <inheritdoc />
		public PmtPropertyUInt(string id, string name, PropertyMetadataNumeric metadata,
			PmtExportableProperty associatedExportableProperty) : base(id, name, metadata, associatedExportableProperty)
		{
		}

		protected override void CheckMinMax<T>(T value)
		{
			// A negative input makes Convert.ToUInt32 throw OverflowException rather than
			// PmtPropValueException; otherwise, with Min 1 and Max 10, both 1 and 10 pass while 11
			// throws.
			if (Convert.ToUInt32(value) > NumMetadata.Max || Convert.ToUInt32(value) < NumMetadata.Min)
				throw new PmtPropValueException("WPF_Parameters_Value_is_not_Within_Min_Max_bounds");
		}
	}
}
