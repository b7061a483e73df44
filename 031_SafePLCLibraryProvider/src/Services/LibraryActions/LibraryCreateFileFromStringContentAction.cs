using System;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryProvider.Services.LibraryActions
{
    /// <summary>
    /// This class implements the creating of a file from <see cref="string"/> data in the library data provider
    /// </summary>
    internal class LibraryCreateFileFromStringContentAction : LibraryAction
    {
        private readonly string _moniker;
        private readonly string _content;

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryCreateFileFromStringContentAction"/>
        /// </summary>
        /// <param name="libraryProvider"><see cref="ILibraryDataProvider"/></param>
        /// <param name="libraryStructure"><see cref="LibraryStructureService"/></param>
        /// <param name="moniker">Location, where the file will be created</param>
        /// <param name="content">Content of the file</param>
        public LibraryCreateFileFromStringContentAction(ILibraryDataProvider libraryProvider, LibraryStructureService libraryStructure, string moniker, string content)
            : base(libraryProvider, libraryStructure)
        {
            _moniker = moniker;
            _content = content;
        }

        /// <summary>
        /// Executes the library action
        /// </summary>
        /// <exception cref="ApplicationException">The library data provider could not perform the action</exception>
        public override void Execute()
        {
            // The file is recorded in the index only after the provider confirms it was written.
            // If that write fails, nothing is added to the index.
            if (LibraryProvider.CreateFile(_moniker, _content))
            {
                LibraryStructure.CreateMoniker(_moniker);
                return;
            }
            // A failed create is reported as an exception rather than as a return value.
            throw new ApplicationException();
        }
    }
}
