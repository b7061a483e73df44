/*
 * A property whose Type is fixed to Boolean and sealed there. Value handling, identity and
 * metadata come unchanged from PmtProperty.
 */
using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
    public class PmtPropertyBool : PmtProperty
    {
        public sealed override PropertyTypes Type => PropertyTypes.Boolean;

        public PmtPropertyBool(string id, string name, PropertyMetadata metadata, PmtExportableProperty associatedExportableProperty) : base(id, name, metadata, associatedExportableProperty)
        {
        }
    }
}
