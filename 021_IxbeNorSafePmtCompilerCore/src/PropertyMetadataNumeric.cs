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

        internal PropertyMetadataNumeric(PropertyValue originalValue, string description, PmtOffsetTable offsetTable, string unit, PropertyValue minValue, PropertyValue maxValue) : base(originalValue, description, offsetTable)
        {
            Minimum = minValue;
            Maximum = maxValue;
            Unit = unit;
        }
    }
}
