/*
 * Creates and caches the one ILibraryService for the library URI set by Initialize, choosing a
 * local or a remote data provider from the settings. Both the URI and the service are static, so
 * every factory instance shares them. Initialize must be called before GetService. It does not
 * replace an existing service, so loading another library needs DisposeService first, which
 * disposes the service, forgets it and clears the data provider cache.
 */
using SafePLC.Common.Settings.Interfaces;
using SafePLC.LibraryDataProvider.Shared;
using SafePLC.LibraryDataProvider.Shared.Client;
using System;

namespace SafePLC.LibraryProvider.Services
{
    public class LibraryServiceFactory : ILibraryServiceFactory
    {
        public event Action Loaded = () => { };

        private static string _libraryUri;
        private static ILibraryService? _libraryService;

        private readonly ILibraryDataProviderCache _cacheService;
        private readonly ISettingsService _settingsService;
        private readonly ILibraryDataProvider _localLibraryDataProvider;

        public LibraryServiceFactory(ILibraryDataProviderCache cacheService, ISettingsService settingsService, ILibraryDataProvider localLibraryDataProvider)
        {
            _cacheService = cacheService;
            _settingsService = settingsService;
            _localLibraryDataProvider = localLibraryDataProvider;
        }

        public bool IsLoaded => _libraryService is not null;

        public void Initialize(string libraryUri)
        {
            _libraryUri = libraryUri;
        }

        public ILibraryService GetService()
        {
            if (_libraryService is not null)
                return _libraryService;

            // Reached only when no service is cached. The mode is read from settings at this
            // moment, and an unknown mode throws before anything is registered.
            LibraryProviderMode mode = _settingsService.GetLibraryProviderMode();
            ILibraryDataProvider provider = mode switch
            {
                LibraryProviderMode.Local => GetLocalLibraryProvider(_libraryUri),
                LibraryProviderMode.Remote => GetRemoteLibraryProvider(_libraryUri),
                _ => throw new ApplicationException($"Library provider mode '{mode}' is not supported"),
            };

            _libraryService = new LibraryService(_libraryUri, provider);
            // Loaded is raised before the service is returned, and listeners that call GetService
            // already receive this cached instance.
            Loaded();

            return _libraryService;
        }

        public void DisposeService()
        {
            if (_libraryService is null)
                return;

            _libraryService.Dispose();
            _libraryService = null;
            _cacheService?.ClearCache();
        }

        private static ILibraryDataProvider GetRemoteLibraryProvider(string libraryUri)
        {
            // Each remote load creates a new client, whereas local mode reuses and re-registers
            // the injected provider instance.
            LibraryProviderClient provider = new LibraryProviderClient();
            provider.Register(string.Empty, libraryUri);

            return provider;
        }

        private ILibraryDataProvider GetLocalLibraryProvider(string libraryUri)
        {
            _localLibraryDataProvider.Register(string.Empty, libraryUri);

            return _localLibraryDataProvider;
        }
    }
}
