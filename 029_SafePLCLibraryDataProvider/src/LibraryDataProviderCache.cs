/*
 * Keeps the last known content of each moniker in two separate maps, one for bytes and one for
 * text, so that one form can be cached without the other. Keys are compared exactly, so "a.xml"
 * and "Main/a.xml" are different entries. Arrays are stored by reference, and the plain
 * dictionaries add no locking.
 */
using System.Collections.Concurrent;
using System.Collections.Generic;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryDataProvider
{
    public class LibraryDataProviderCache : ILibraryDataProviderCache
    {
        public LibraryDataProviderCache()
        {
            _binaryDataCache = new Dictionary<string, byte[]>();
            _stringDataCache = new Dictionary<string, string>();
        }

        public bool TryGetCachedBinaryData(string moniker, out byte[] data)
        {
            return _binaryDataCache.TryGetValue(moniker, out data);
        }

        public void CacheBinaryData(string moniker, byte[] data)
        {
            // Overwrites any earlier entry for the same moniker.
            _binaryDataCache[moniker] = data;
        }

        public bool TryGetCachedStringData(string moniker, out string data)
        {
            return _stringDataCache.TryGetValue(moniker, out data);
        }

        public void CacheStringData(string moniker, string data)
        {
            _stringDataCache[moniker] = data;
        }

        public void ClearCache()
        {
            _binaryDataCache.Clear();
            _stringDataCache.Clear();
        }

        private readonly IDictionary<string, byte[]> _binaryDataCache;
        private readonly IDictionary<string, string> _stringDataCache;
    }
}
