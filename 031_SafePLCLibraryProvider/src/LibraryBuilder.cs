/*
 * Turns a library structure tree into a tree of library objects. It keeps only logical devices
 * whose definition passes a caller-supplied filter, and only folders that still contain something
 * after pruning. The builder is set up fluently with WithDefinitionFilter, and Build is then
 * called on a root node. Build recurses through the children and returns null for any pruned node,
 * so a whole branch disappears when none of its leaves survive.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.LibraryProvider.LibraryObjects;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibraryProvider.Model.Structure;

namespace SafePLC.LibraryProvider
{
    internal class LibraryBuilder
    {
        private readonly DefinitionProvider _definitionProvider;
        /// <summary>
        /// Predicate applied to every definition that is found; it is set through
        /// WithDefinitionFilter before Build is called.
        /// </summary>
        private Func<ILibraryLogicalDeviceDefinition, bool>? _definitionFilter;
        public LibraryBuilder(DefinitionProvider definitionProvider)
        {
            _definitionProvider = definitionProvider;
        }
        public LibraryBuilder WithDefinitionFilter(Func<ILibraryLogicalDeviceDefinition, bool> filter)
        {
            _definitionFilter = filter;
            return this;
        }
        public ILibraryObject? Build(ILibraryStructureObject structureObject)
        {
            ILibraryLogicalDeviceDefinition? definition = structureObject.Id is not null ? _definitionProvider.GetDefinition<ILibraryLogicalDeviceDefinition>(structureObject.Id) : null;
            // A node whose definition is rejected is dropped together with all of its children,
            // before any child is visited.
            if (definition is not null && !_definitionFilter.Invoke(definition))
            {
                return null;
            }

            // Children are built recursively first and pruned nodes are removed, so the checks
            // below see the filtered result.
            List<ILibraryObject> children = structureObject.Children.Select(Build).Where(x => x is not null).ToList()!;
            // Example: a folder whose three items all fail the filter ends up with an empty list
            // and is dropped itself, which in turn can leave its parent folder empty.
            if (structureObject.Type == LibraryStructureObjectType.Folder && !children.Any()) 
            {
                return null;
            }

            // An item with no Id, or whose Id has no definition, cannot become a logical device
            // and is skipped.
            if (structureObject.Type == LibraryStructureObjectType.Item && definition is null) 
            {
                return null;
            }

            LibraryObject libraryObject;
            if (structureObject.Type == LibraryStructureObjectType.Folder)
                libraryObject = new LibraryFolder(structureObject);
            else
                libraryObject = new LibraryLogicalDevice(structureObject, definition!);

            LibraryObjectList<ILibraryObject, LibraryObject> libraryObjectList = new(children);
            libraryObject.SetChildren(libraryObjectList);

            return libraryObject;
        }
    }
}
