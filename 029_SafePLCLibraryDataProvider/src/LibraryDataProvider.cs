/*
 * Gives clients one library interface over either a folder or an archive file, and picks the
 * backing provider at registration. It adds caching, logging and a guard on unsaved changes. Reads
 * check the shared cache first and fill it from the provider on a miss. Writes go to the provider
 * and then store the new content in the cache in both byte and text form. Each write raises a
 * pending-change count, and while the count is above zero any read that must reach the provider
 * throws. SaveLibrary is the only call that resets the count, and it also empties the cache.
 */
using System;
using System.IO;
using System.Text;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePLC.LibraryDataProvider
{
    public class LibraryDataProvider : ILibraryDataProvider
    {
        public LibraryDataProvider(ILibraryDataProviderCache cache, ILoggerFactory loggerFactory)
        {
            _cache = cache;
            _logger = loggerFactory.Create(@"Library data provider");
            _changesCounter = 0;
        }

        public bool Register(string clientId, string baseUri)
        {
            // An empty or null path returns false before any state changes, so the previous
            // provider stays active.
            if (string.IsNullOrEmpty(baseUri))
            {
                return false;
            }

            if (string.IsNullOrEmpty(clientId))
            {
                clientId = "default";
            }

            // The kind of thing baseUri names on disk picks the provider: an existing folder gives
            // the file-system provider, an existing file the archive provider, and anything else
            // throws below.
            if (Directory.Exists(baseUri))
            {
                _mode = Mode.File;
            }
            else if (File.Exists(baseUri))
            {
                _mode = Mode.Zip;
            }
            else
            {
                _mode = Mode.None;
            }

            // The client id given by the caller appears only in the log message; the inner
            // provider always receives this empty id.
            string currentClientId = string.Empty;
            string modeName = Enum.GetName(typeof(Mode), _mode)?.ToLower();

            if (_mode == Mode.None)
            {
                throw new DirectoryNotFoundException(@"Can't find library (base uri: '" + baseUri + @"')");
            }

            // A provider from an earlier registration is released before it is replaced; for the
            // archive provider this disposes the open file.
            _dataProvider?.Unregister(currentClientId);

            _dataProvider = _mode switch
            {
                Mode.File => (ILibraryDataProvider)new FileSystemLibraryDataProvider(),
                _ => new ZipSystemLibraryDataProvider()
            };

            // The inner result is not checked; once a provider is built this method returns true.
            _dataProvider.Register(currentClientId, baseUri);

            _logger.LogInfo(@"Client '{0}' is registered with {1} library '{2}'", clientId, modeName, baseUri);

            return true;
        }

        public bool Unregister(string clientId)
        {
            if (string.IsNullOrEmpty(clientId))
            {
                clientId = "default";
            }

            // Register must have built a provider first, because _dataProvider is null until then.
            bool result = _dataProvider.Unregister(clientId);

            _logger.LogInfo(@"Client '{0}' is unregistered", clientId);

            return result;
        }

        public byte[] GetBinaryData(string moniker)
        {
            byte[] response;

            // A cache hit returns before the pending-change check, so cached content stays
            // readable while changes are unsaved.
            if (_cache.TryGetCachedBinaryData(moniker, out response))
            {
                return response;
            }

            EnsurePendingChangesAbsence();

            int monikerLength;

            try
            {
                response = _dataProvider.GetBinaryData(moniker);

                monikerLength = response.Length;

                // The cache keeps the same array that is returned to the caller.
                _cache.CacheBinaryData(moniker, response);
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to get binary data for '" + moniker + @"' (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage, e);
            }

            // An empty result is still cached and returned; it only adds a warning.
            if (monikerLength == 0)
            {
                _logger.LogWarning(@"Zero bytes are extracted for moniker '" + moniker + @"'");
            }
            return response;
        }

        public string GetStringData(string moniker)
        {
            string response;

            if (_cache.TryGetCachedStringData(moniker, out response))
            {
                return response;
            }

            // Only a cache miss is blocked by unsaved changes.
            EnsurePendingChangesAbsence();

            int monikerLength;

            try
            {
                response = _dataProvider.GetStringData(moniker);

                monikerLength = response.Length;

                _cache.CacheStringData(moniker, response);
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to get string data for '" + moniker + @"' (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage, e);
            }

            if (monikerLength == 0)
            {
                _logger.LogWarning(@"Empty string is extracted for moniker '" + moniker + @"'");
            }
            return response;
        }

        public string[] GetLibraryStructure()
        {
            // The structure is never cached, so this call needs zero pending changes every time.
            EnsurePendingChangesAbsence();

            string[] response;
            int monikersCount;

            try
            {
                response = _dataProvider.GetLibraryStructure();
                monikersCount = response.Length;
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to get library structure (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage, e);
            }

            _logger.LogInfo(@"Library structure is extracted. {0} monikers are presented", monikersCount);

            return response;
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            // Last-modified times are not cached either, so the pending-change guard always
            // applies.
            EnsurePendingChangesAbsence();

            try
            {
                return _dataProvider.GetFileLastModifiedTime(moniker);
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to get last modified time for '" + moniker + @"' (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage, e);
            }
        }

        public bool CreateFile(string moniker, byte[] content)
        {
            bool result;

            try
            {
                // The count rises and the cache changes only after the provider call returns, so a
                // failing write leaves both as they were.
                result = _dataProvider.CreateFile(moniker, content);

                IncreasePendingChangesCounter();

                _cache.CacheBinaryData(moniker, content);
                // The text form is the bytes decoded as UTF-8, so a later GetStringData for this
                // moniker is answered without the provider.
                _cache.CacheStringData(moniker, Encoding.UTF8.GetString(content));
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to create file for '" + moniker + @"' with byte content (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage);
            }

            _logger.LogInfo(@"File for moniker '{0}' is created", moniker);

            return result;
        }

        public bool CreateFile(string moniker, string content)
        {
            bool result;

            try
            {
                result = _dataProvider.CreateFile(moniker, content);

                IncreasePendingChangesCounter();

                _cache.CacheStringData(moniker, content);
                // The byte form is the UTF-8 encoding of the text, so a later GetBinaryData for
                // this moniker is answered from the cache.
                _cache.CacheBinaryData(moniker, Encoding.UTF8.GetBytes(content));
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to create file for '" + moniker + @"' with string content (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage);
            }

            _logger.LogInfo(@"File for moniker '{0}' is created", moniker);

            return result;
        }

        public bool SaveLibrary()
        {
            bool result;

            try
            {
                result = _dataProvider.SaveLibrary();

                // The count is reset and the cache cleared only when the provider's save returns,
                // so later reads come from the saved library.
                ResetPendingChangesCounter();

                _cache.ClearCache();
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to save library (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                // After a failed save the inner provider is released; for the archive provider
                // this disposes the open file.
                _dataProvider.Unregister(string.Empty);

                _logger.LogInfo(@"Data provider is unregistered");

                throw new ApplicationException(errorMessage, e);
            }

            _logger.LogInfo(@"Library is saved");

            return result;
        }

        public bool UpdateLibraryRevision()
        {
            bool result;

            try
            {
                // A revision entry does not count as a pending change.
                result = _dataProvider.UpdateLibraryRevision();

                _logger.LogInfo(@"Revision file is updated");
            }
            catch (Exception e)
            {
                string errorMessage = @"Failed to update library revision (" + e.Message + @")";

                _logger.LogError(errorMessage, e);

                throw new ApplicationException(errorMessage, e);
            }

            return result;
        }

        public bool CreateDirectory(string moniker)
        {
            // There is no try block here: provider exceptions reach the caller unchanged and
            // unlogged, and the count rises only when the call returns.
            bool result = _dataProvider.CreateDirectory(moniker);

            IncreasePendingChangesCounter();

            _logger.LogInfo(@"Directory for moniker '{0}' is created", moniker);

            return result;
        }

        public bool RemoveDirectory(string moniker)
        {
            bool result = _dataProvider.RemoveDirectory(moniker);

            IncreasePendingChangesCounter();

            _logger.LogInfo(@"Directory for moniker '{0}' is removed", moniker);

            return result;
        }

        public bool CopyFile(string source, string target)
        {
            // The count rises even when the provider reports false.
            bool result = _dataProvider.CopyFile(source, target);

            IncreasePendingChangesCounter();

            _logger.LogInfo(@"File is copied from '{0}' to '{1}'", source, target);

            byte[] cachedItem;

            // The cached source content is carried over in both forms. If only the target is
            // cached, the cache is cleared so no older content of the target is returned.
            string cachedString;

            if (_cache.TryGetCachedBinaryData(source, out cachedItem))
            {
                _cache.CacheBinaryData(target, cachedItem);
                _cache.CacheStringData(target, Encoding.UTF8.GetString(cachedItem));
            }
            else if (_cache.TryGetCachedStringData(source, out cachedString))
            {
                _cache.CacheStringData(target, cachedString);
                _cache.CacheBinaryData(target, Encoding.UTF8.GetBytes(cachedString));
            }
            else if (_cache.TryGetCachedBinaryData(target, out cachedItem) || _cache.TryGetCachedStringData(target, out cachedString))
            {
                _cache.ClearCache();
            }

            return result;
        }

        private void EnsurePendingChangesAbsence()
        {
            // After two CreateFile calls, for example, the count is 2 and the message reads "There
            // are 2 pending changes".
            if (_changesCounter <= 0)
            {
                return;
            }

            string message = $@"Data can't be accessed. There are {_changesCounter} pending changes";

            _logger.LogError(message);

            throw new ApplicationException(message);
        }

        private void IncreasePendingChangesCounter()
        {
            _changesCounter++;
        }

        private void ResetPendingChangesCounter()
        {
            _changesCounter = 0;
        }

        private readonly ILibraryDataProviderCache _cache;
        private readonly ILogger _logger;

        /// <summary>
        /// Set by Register and null until the first registration builds a provider.
        /// </summary>
        private ILibraryDataProvider _dataProvider;
        private Mode _mode;

        /// <summary>
        /// Writes made since the last successful save.
        /// </summary>
        private int _changesCounter;

        private enum Mode
        {
            /// <summary>
            /// Also the default value before Register runs.
            /// </summary>
            None,
            Zip,
            File
        }
    }
}
