using System;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;

namespace SafePLC.LibraryProvider
{
    /// <summary>
    /// Loads, saves and reloads the library, and exposes the root of its slave devices.
    /// </summary>
    public interface ILibraryProvider
    {
        event Action Loaded;

        bool HasUnsavedChanges { get; }

        void LoadLibrary(string libraryPath);
        void ReloadLibrary();
        void SaveLibrary();

        void RaiseLibraryChanged();

        void CancelLibraryPendingChanges();

        /// <summary>
        /// Counts a change made beside the library service (an import) as unsaved until the next
        /// save or cancel, and rebuilds the tree so that it shows the change.
        /// </summary>
        void MarkAsUnsaved();

        ILibraryObject GetSlaveDevicesRootObject();
    }
}
