/*
 * Looks up definitions by Id, rewrites a definition's stored XML, and removes its stored files.
 */
using System.Xml.Linq;

namespace SafePLC.LibraryProvider.Model.Definitions.Interfaces
{
    internal interface ILibraryDefinitionProvider
    {
        TDefinition GetDefinition<TDefinition>(string id)
            where TDefinition : class, ILibraryDefinition;

        void UpdateDefinition(string id, XElement content);

        void RemoveDefinition(string id);
    }
}
