/*
 * Holds the data every property shares: its original value, a description, and an offset table
 * visible only inside this assembly.
 */
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core
{
    public class PropertyMetadata
    {
        public PropertyValue OriginalValue { get; }

        public string Description { get; }

        internal PmtOffsetTable OffsetTable { get; }

        internal PropertyMetadata(PropertyValue originalValue, string description, PmtOffsetTable offsetTable)
        {
            OriginalValue = originalValue;
            Description = description;
            OffsetTable = offsetTable;
        }
    }
}
