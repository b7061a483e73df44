using System;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryProvider.Services.LibraryActions
{
    /// <summary>
    /// This class implements the removal of a directory in the library data provider
    /// </summary>
    internal class LibraryRemoveDirectoryAction : LibraryAction
    {
        private readonly string _moniker;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryRemoveDirectoryAction"/>
        /// </summary>
        /// <param name="libraryProvider"><see cref="ILibraryDataProvider"/></param>
        /// <param name="libraryStructure"><see cref="LibraryStructureService"/></param>
        /// <param name="moniker">Location of the directory to remove</param>
        public LibraryRemoveDirectoryAction(ILibraryDataProvider libraryProvider, LibraryStructureService libraryStructure, string moniker)
            : base(libraryProvider, libraryStructure)
        {
            _moniker = moniker;
        }

        /// <summary>
        /// Executes the library action
        /// </summary>
        /// <exception cref="ApplicationException">The library data provider could not perform the action</exception>
        public override void Execute()
        {
            // Only the directory's own moniker is removed from the index. Monikers beneath it are
            // not touched here.
            if (LibraryProvider.RemoveDirectory(_moniker))
            {
                LibraryStructure.RemoveMoniker(_moniker);
                return;
            }
            // A failed remove is reported as an exception and leaves the index untouched.
            throw new ApplicationException();
        }
    }
}
