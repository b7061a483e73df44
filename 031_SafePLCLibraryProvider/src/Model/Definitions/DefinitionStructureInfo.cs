/*
 * Names the parent definition, the section element and the identifier attribute that a
 * DefinitionCollection reads.
 */
namespace SafePLC.LibraryProvider.Model.Definitions
{
    internal class DefinitionStructureInfo
    {
        public string ParentDefinitionId { get; set; }
        public string SectionName { get; set; }
        public string IdentifierName { get; set; }
    }
}
