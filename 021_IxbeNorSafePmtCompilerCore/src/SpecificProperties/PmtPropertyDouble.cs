using SafePmt.Model;

namespace IxbeNor.SafePmt.Compiler.Core.SpecificProperties
{
    /// <summary>
    /// Numeric property whose values are doubles.
    /// </summary>
    public class PmtPropertyDouble : PmtPropertyNumeric<double?>
    {
        public PmtPropertyDouble(string id, string name, PropertyMetadataNumeric metadata, PmtExportableProperty associatedExportableProperty) : base(id, name, metadata, associatedExportableProperty)
        {
        }
    }
}
