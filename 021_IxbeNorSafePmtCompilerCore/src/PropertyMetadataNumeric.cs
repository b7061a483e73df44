using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core
{
    /// <summary>
    /// Metadata for numeric properties with bounds and a unit.
    /// </summary>
    public class PropertyMetadataNumeric : PropertyMetadata
    {
        public PropertyValue Minimum { get; }

        public PropertyValue Maximum { get; }

        public string Unit { get; }

        /// <summary>Minimum as a number, whichever numeric type it was set with; null when unset.</summary>
        public double? Min => ToDouble(Minimum);

        /// <summary>Maximum as a number, whichever numeric type it was set with; null when unset.</summary>
        public double? Max => ToDouble(Maximum);

        private static double? ToDouble(PropertyValue value)
        {
            if (value == null) return null;
            return (double?)(int?)value ?? (double?)(uint?)value ?? (double?)value;
        }

        internal PropertyMetadataNumeric(PropertyValue originalValue, string description, PmtOffsetTable offsetTable, string unit, PropertyValue minValue, PropertyValue maxValue) : base(originalValue, description, offsetTable)
        {
            Minimum = minValue;
            Maximum = maxValue;
            Unit = unit;
        }
    }
}
