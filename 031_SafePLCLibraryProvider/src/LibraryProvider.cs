/*
 * Exposes the currently loaded library as a tree of slave device objects and as a source of
 * definitions, and tracks whether there are unsaved edits. All data comes from the single
 * ILibraryService obtained from the factory. InitializeLibraryServices rebuilds the structure and
 * definition providers on top of that service and drops the cached tree, so the next
 * GetSlaveDevicesRootObject call builds the tree again. Loading is driven both by direct calls and
 * by the factory's Loaded event, and this class raises its own Loaded event so consumers can
 * refresh.
 */
using SafePLC.LibraryProvider.LibraryObjects;
using SafePLC.LibraryProvider.LibraryObjects.Interfaces;
using SafePLC.LibraryProvider.Model.Definitions;
using SafePLC.LibraryProvider.Model.Definitions.Interfaces;
using SafePLC.LibraryProvider.Model.Structure;
using SafePLC.LibraryProvider.Services;
using System;
using System.Xml.Linq;

namespace SafePLC.LibraryProvider
{
    internal class LibraryProvider : ILibraryProvider, ILibraryDefinitionProvider
    {
        private readonly ILibraryServiceFactory _libraryServiceFactory;
        private ILibraryService _libraryService;
        private LibraryStructureProvider _libraryStructure;
        private DefinitionProvider _definitionProvider;

        private bool _isLibraryLoaded;
        private bool _isMarkedAsUnsaved;
        private ILibraryObject? _slaveDevicesRootObject;

        public event Action Loaded = () => { };

        public LibraryProvider(ILibraryServiceFactory libraryServiceFactory)
        {
            _libraryServiceFactory = libraryServiceFactory;
            // Subscribing before the IsLoaded check means a service created later still triggers
            // initialization; when a service already exists, initialization happens right away.
            _libraryServiceFactory.Loaded += LibraryDataProvider_OnLoaded;
            if (_libraryServiceFactory.IsLoaded)
            {
                InitializeLibraryServices();
            }
        }

        /// <summary>
        /// True when an edit was flagged through MarkAsUnsaved or when the service still has queued
        /// actions.
        /// </summary>
        public bool HasUnsavedChanges => _isMarkedAsUnsaved || _libraryService.HasPendingChanges;

        public void LoadLibrary(string libraryPath)
        {
            // The service of a library loaded before is released, so the new path takes effect.
            _libraryServiceFactory.DisposeService();
            _libraryServiceFactory.Initialize(libraryPath);
            // GetService builds a new service here and raises the factory's Loaded event. That
            // handler reinitializes again and raises this class's Loaded event before this call
            // returns.
            InitializeLibraryServices();
        }

        public void ReloadLibrary()
        {
            // The factory keeps its cached service, so this rebuilds the structure and definition
            // views over the same service and discards the cached tree.
            InitializeLibraryServices();

            Loaded();
        }

        public void SaveLibrary()
        {
            _libraryService.SaveLibrary();
            // The service empties its own queue when saving, so clearing this flag lets
            // HasUnsavedChanges report false again.
            _isMarkedAsUnsaved = false;
        }

        public void CancelLibraryPendingChanges()
        {
            _libraryService.CancelPendingChanges();
            _isMarkedAsUnsaved = false;
        }

        public void MarkAsUnsaved()
        {
            _isMarkedAsUnsaved = true;
            // Reinitializing drops the cached tree, so edited definitions show up in the next
            // GetSlaveDevicesRootObject result.
            InitializeLibraryServices();
        }

        public void RaiseLibraryChanged()
        {
            _libraryService.UpdateLibraryRevision();
        }

        /// <summary>
        /// Before any load, an empty object is returned; afterwards the tree is built on first
        /// request and cached until the next InitializeLibraryServices.
        /// </summary>
        public ILibraryObject GetSlaveDevicesRootObject() => _isLibraryLoaded ? _slaveDevicesRootObject ??= BuildLibraryTree() : LibraryObject.Empty;

        public TDefinition? GetDefinition<TDefinition>(string id) where TDefinition : class, ILibraryDefinition 
            => _definitionProvider.GetDefinition<TDefinition>(id);

        public void UpdateDefinition(string id, XElement content) => _definitionProvider.UpdateDefinition(id, content);

        public void RemoveDefinition(string id) => _definitionProvider.RemoveDefinition(id);

        private void InitializeLibraryServices()
        {
            _libraryService = _libraryServiceFactory.GetService();
            _libraryStructure = new LibraryStructureProvider(_libraryService);
            _definitionProvider = new DefinitionProvider(_libraryService);
            // Reset so that a tree built from the previous service or definitions is not returned
            // again.
            _slaveDevicesRootObject = null;
            _isLibraryLoaded = true;
        }

        private void LibraryDataProvider_OnLoaded()
        {
            InitializeLibraryServices();
            Loaded();
        }

        private ILibraryObject? BuildLibraryTree() 
        {
            LibraryBuilder slaveDevicesRootObjectBuilder = new LibraryBuilder(_definitionProvider);
            return slaveDevicesRootObjectBuilder
                .WithDefinitionFilter((definition) => definition.AllowedChildrenLogTypes.HasFlag(LibraryLogType.ProfileBlock))
                .Build(_libraryStructure.SlaveDevicesFolder);
        }
    }
}
