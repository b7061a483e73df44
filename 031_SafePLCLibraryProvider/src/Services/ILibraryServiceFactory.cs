/*
 * Creates and releases the library service for a library location, and reports when loading has
 * finished.
 */
using System;

namespace SafePLC.LibraryProvider.Services
{
    public interface ILibraryServiceFactory
    {
        bool IsLoaded { get; }

        event Action Loaded;

        void Initialize(string libraryUri);

        ILibraryService GetService();

        void DisposeService();
    }
}
