/*
 * Text PMT property that adds only a fixed Text type to the base property.
 */
using IxbeNor.SafePmt.Compiler.Core.Extensions;
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
    /// <summary>
    /// Represents a PMT text property.
    /// </summary>
    public class PmtPropertyString : PmtProperty
    {
        /// <summary>
        /// Sealed, so subclasses cannot report a type other than Text.
        /// </summary>
        public override sealed PropertyTypes Type => PropertyTypes.Text;
        
        public PmtPropertyString(string id, string name, PropertyMetadata metadata,
            PmtExportableProperty associatedExportableProperty)
            : base(id, name, metadata, associatedExportableProperty)
        {
        }
    }
}
