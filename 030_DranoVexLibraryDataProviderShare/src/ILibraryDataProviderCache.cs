/*
 * Declares a moniker-keyed cache with separate get and store pairs for binary and text content
 * plus a clear operation; the Try methods return a bool and the value through an out parameter.
 */
namespace SafePLC.LibraryDataProvider.Shared
{
    public interface ILibraryDataProviderCache
    {
        bool TryGetCachedBinaryData(string moniker, out byte[] data);

        void CacheBinaryData(string moniker, byte[] data);

        bool TryGetCachedStringData(string moniker, out string data);

        void CacheStringData(string moniker, string data);

        void ClearCache();
    }
}
