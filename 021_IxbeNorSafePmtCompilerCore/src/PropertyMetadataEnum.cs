/*
 * Extends the common property metadata with a sequence of PropertyValue entries; instances are
 * created only inside this assembly.
 */
using System.Collections.Generic;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public class PropertyMetadataEnum : PropertyMetadata
    {
        public IEnumerable<PropertyValue> Values { get; }

        internal PropertyMetadataEnum(PropertyValue originalValue, string description, PmtOffsetTable offsetTable, IEnumerable<PropertyValue> values) : base(originalValue, description, offsetTable)
        {
            Values = values;
        }
    }
}
