/*
 * Numeric PMT property typed by int?, whose values must lie inclusively within the metadata's Min
 * and Max.
 */
using System;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
	/// <inheritdoc />
	public class PmtPropertyInt : PmtPropertyNumeric<int?>
	{
		/// <inheritdoc />
		public PmtPropertyInt(string id, string name, PropertyMetadataNumeric metadata,
			PmtExportableProperty associatedExportableProperty) : base(id, name, metadata, associatedExportableProperty)
		{
		}

		protected override void CheckMinMax<T>(T value)
		{
			// Both bounds are inclusive: with Min 0 and Max 100, 100 passes and 101 throws; a
			// value Convert.ToInt32 cannot convert throws before any bound is compared.
			if (!(Convert.ToInt32(value) <= NumMetadata.Max) || !(Convert.ToInt32(value) >= NumMetadata.Min))
				throw new PmtPropValueException("WPF_Parameters_Value_is_not_Within_Min_Max_bounds");
		}
	}
}
