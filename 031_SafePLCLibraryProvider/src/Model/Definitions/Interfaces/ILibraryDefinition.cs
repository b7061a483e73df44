/*
 * Contract for a library definition: identity, version, editable name, parent references and
 * removal of its stored files.
 */
using System.Collections.Generic;

namespace SafePLC.LibraryProvider.Model.Definitions.Interfaces
{
    internal interface ILibraryDefinition
    {
        string Id { get; }

        string Version { get; }

        string DisplayName { get; set; }

        ICollection<string> ParentReferences { get; }

        void Remove();
    }
}
