/*
 * Base for numeric PMT properties that checks each value against the numeric metadata bounds
 * before storing it, with subclasses supplying the conversion and comparison.
 */
using System;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
	/// <inheritdoc />
	public abstract class PmtPropertyNumeric<T> : PmtProperty where T : new()
	{
		/// <inheritdoc />
		public sealed override PropertyTypes Type => PropertyTypes.Numeric;
		
		protected readonly PropertyMetadataNumeric NumMetadata;

		/// <inheritdoc />
		public override void SetValue<TT>(TT value, bool validate = true)
		{
			// Passing false skips only this bounds check; the base setter always receives true.
			if (validate) CheckMinMax(value);

			base.SetValue(value, true);
		}

		/// <inheritdoc />
		public PmtPropertyNumeric(string id, string name, PropertyMetadataNumeric metadata,
			PmtExportableProperty associatedExportableProperty) : base(id, name, metadata,
			associatedExportableProperty)
		{
			NumMetadata = metadata;
		}

		protected abstract void CheckMinMax<TT>(TT value);
	}
}
