using System;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryProvider.Services.LibraryActions
{
    /// <summary>
    /// This library action provides functionality to create a directory in the library data provider
    /// </summary>
    internal class LibraryCreateDirectoryAction : LibraryAction
    {
        private readonly string _moniker;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCreateDirectoryAction"/>
        /// </summary>
        /// <param name="libraryProvider"><see cref="ILibraryDataProvider"/></param>
        /// <param name="libraryStructure"><see cref="LibraryStructureService"/></param>
        /// <param name="moniker">Location of the directory</param>
        public LibraryCreateDirectoryAction(ILibraryDataProvider libraryProvider, LibraryStructureService libraryStructure, string moniker)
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
            // The index is updated only after the provider reports success. The moniker is added
            // exactly as given, so a folder moniker needs its trailing '/' to be listed by
            // EnumerateDirectories.
            if (LibraryProvider.CreateDirectory(_moniker))
            {
                LibraryStructure.CreateMoniker(_moniker);
                return;
            }
            // A false return from the provider becomes an exception, so callers cannot ignore a
            // failure.
            throw new ApplicationException();
        }
    }
}
