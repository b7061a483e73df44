/*
 * A cache that never stores anything: every lookup returns false with a null value, and the
 * caching and clearing calls do nothing, so every lookup misses.
 */
using SafePLC.LibraryDataProvider.Shared;

namespace SafePmt.Application.SafePlcAdapter.ServiceMocks
{
    class DummyLibraryDataProviderCache : ILibraryDataProviderCache
    {
        public bool TryGetCachedBinaryData(string moniker, out byte[] data)
        {
            data = null;
            return false;
        }

        public void CacheBinaryData(string moniker, byte[] data)
        {
        }

        public bool TryGetCachedStringData(string moniker, out string data)
        {
            data = null;
            return false;
        }

        public void CacheStringData(string moniker, string data)
        {
        }

        public void ClearCache()
        {
        }
    }
}
