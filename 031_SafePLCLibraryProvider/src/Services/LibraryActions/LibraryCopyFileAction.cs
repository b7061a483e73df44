using System;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryProvider.Services.LibraryActions
{
    /// <summary>
    /// This class implements copying the file in the library data provider
    /// </summary>
    internal class LibraryCopyFileAction : LibraryAction
    {
        private readonly string _sourceMoniker;
        private readonly string _targetMoniker;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCopyFileAction"/>
        /// </summary>
        /// <param name="libraryProvider"><see cref="ILibraryDataProvider"/></param>
        /// <param name="libraryStructure"><see cref="LibraryStructureService"/></param>
        /// <param name="sourceMoniker">Source moniker</param>
        /// <param name="targetMoniker">Target moniker</param>
        public LibraryCopyFileAction(ILibraryDataProvider libraryProvider, LibraryStructureService libraryStructure, string sourceMoniker, string targetMoniker)
            : base(libraryProvider, libraryStructure)
        {
            _sourceMoniker = sourceMoniker;
            _targetMoniker = targetMoniker;
        }

        /// <summary>
        /// Executes the library action
        /// </summary>
        /// <exception cref="ApplicationException">The library data provider could not perform the action</exception>
        public override void Execute()
        {
            // The index is updated only after the provider reports success, so a failed copy
            // leaves the index unchanged.
            if (LibraryProvider.CopyFile(_sourceMoniker, _targetMoniker))
            {
                LibraryStructure.CreateMoniker(_targetMoniker);
                return;
            }
            // A false return from the provider is turned into an exception, so callers cannot
            // ignore a failure.
            throw new ApplicationException();
        }
    }
}
