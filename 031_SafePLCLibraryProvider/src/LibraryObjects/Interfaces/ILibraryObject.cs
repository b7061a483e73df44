/*
 * Common public shape of every library tree node: identity, version, node kind, editable display
 * name and child nodes.
 */
using System.Collections;
using System.Collections.Generic;

namespace SafePLC.LibraryProvider.LibraryObjects.Interfaces
{
    public interface ILibraryObject
    {
        string Id { get; }

        string Version { get; }

        LibraryStructureObjectType Type { get; }

        string DisplayName { get; set; }

        IList<ILibraryObject> Children { get; }
    }

    public enum LibraryStructureObjectType
    {
        None,
        Folder,
        Item,
    }
}
