/*
 * A numeric property of nullable doubles that checks values against the numeric metadata's bounds.
 */
using System;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
    public class PmtPropertyDouble : PmtPropertyNumeric<double?>
    {
        public PmtPropertyDouble(string id, string name, PropertyMetadataNumeric metadata, PmtExportableProperty associatedExportableProperty) : base(id, name, metadata, associatedExportableProperty)
        {
        }

        /// <summary>
        /// With Min 0 and Max 10, the value 10 passes and 10.5 throws. The negated comparisons also
        /// throw for NaN or an unset bound, since a lifted comparison with null is false.
        /// </summary>
        protected override void CheckMinMax<TT>(TT value)
        {
            // Bounds are inclusive, as for the int property.
            if (!(Convert.ToDouble(value) <= NumMetadata.Max) || !(Convert.ToDouble(value) >= NumMetadata.Min))
                throw new PmtPropValueException("WPF_Parameters_Value_is_not_Within_Min_Max_bounds");
        }
    }
}
