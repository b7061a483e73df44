/*
 * Element definition contract: three attribute values read from its XML.
 */
namespace SafePLC.LibraryProvider.Model.Definitions.Interfaces
{
    internal interface ILibraryLogicalElementDefinition : ILibraryDefinition
    {
        string ModuleIndent { get; }

        string ECatRevision { get; }

        string LibraryIcon { get; }
    }
}
