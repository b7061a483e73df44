using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryProvider.Services.LibraryActions
{
    /// <summary>
    /// This is the base class for all library actions
    /// </summary>
    internal abstract class LibraryAction
    {
        /// <summary>
        /// Gets the <see cref="LibraryStructureService"/>
        /// </summary>
        protected LibraryStructureService LibraryStructure { get; }
        /// <summary>
        /// Gets <see cref="ILibraryDataProvider"/>
        /// </summary>
        protected ILibraryDataProvider LibraryProvider { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="LibraryAction"/>
        /// </summary>
        /// <param name="libraryProvider"><see cref="ILibraryDataProvider"/></param>
        /// <param name="libraryStructure"><see cref="LibraryStructureService"/></param>
        protected LibraryAction(ILibraryDataProvider libraryProvider, LibraryStructureService libraryStructure)
        {
            // Actions do not own these services and only call into them.
            LibraryProvider = libraryProvider;
            LibraryStructure = libraryStructure;
        }

        /// <summary>
        /// Executes the library action
        /// </summary>
        public abstract void Execute();
    }
}
