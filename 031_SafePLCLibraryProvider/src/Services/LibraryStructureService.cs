/*
 * Keeps a flat list of library path monikers, where a trailing slash marks a directory, and
 * answers directory and file queries against it. Results of EnumerateDirectories and
 * EnumerateFiles are cached per query. Every change to the list through SetStructure,
 * CreateMoniker or RemoveMoniker clears both caches. Paths passed to queries are normalized to
 * forward slashes first.
 */
using System;
using SafePLC.Common.Extensions;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace SafePLC.LibraryProvider.Services
{
    public class LibraryStructureService
    {
        private readonly IDictionary<string, List<string>> _filesCache;
        private readonly IDictionary<string, List<string>> _directoriesCache;

        private List<string> _monikers;

        public LibraryStructureService()
        {
            _filesCache = new Dictionary<string, List<string>>();
            _directoriesCache = new Dictionary<string, List<string>>();
            _monikers = new List<string>();
        }

        public void SetStructure(IEnumerable<string> monikers)
        {
            // Monikers containing ".git" anywhere are dropped, and the list is replaced rather
            // than merged.
            _monikers = new List<string>(monikers.Where(x => !x.Contains(".git")));
            _filesCache.Clear();
            _directoriesCache.Clear();
        }

        public List<string> EnumerateDirectories(string relativePath)
        {
            // The cache is keyed by the path as passed, before normalization. The cached list
            // instance itself is returned, so callers share it.
            if (_directoriesCache.ContainsKey(relativePath))
            {
                return _directoriesCache[relativePath];
            }
            var normalizedPath = NormalizePath(relativePath);
            // A moniker whose file name part is empty, that is one ending in a slash, counts as a
            // directory.
            var subdirectories = _monikers
                .Where(x => x.FastStartsWith(normalizedPath))
                .Where(x => string.IsNullOrEmpty(Path.GetFileName(x)));
            // For base "lib/", the moniker "lib/a/" leaves one segment "a" once the base is
            // trimmed off and is returned as "a/". The moniker "lib/a/b/" leaves two segments and
            // is skipped.
            var directories = GetRelativeSiblingMonikers(normalizedPath, subdirectories)
                .Select(x => x + "/").ToList();
            if (!_directoriesCache.ContainsKey(relativePath))
            {
                _directoriesCache.Add(relativePath, directories);
            }
            return directories;
        }

        public List<string> EnumerateFiles(string relativePath, string prefix, string extension)
        {
            var cacheId = $"{relativePath}-{prefix}-{extension}";
            if (_filesCache.ContainsKey(cacheId))
            {
                return _filesCache[cacheId];
            }
            var normalizedPath = NormalizePath(relativePath);
            // An extension such as "*.xml" becomes ".xml", but the cache id still uses the value
            // as passed.
            extension = NormalizeExtension(extension);
            var subfiles = _monikers
                .Where(x => x.FastStartsWith(normalizedPath))
                .Where(x => !string.IsNullOrEmpty(Path.GetFileName(x)));
            // Prefix and extension are tested on the name relative to the base path, and an empty
            // prefix or extension matches everything.
            var files = GetRelativeSiblingMonikers(normalizedPath, subfiles)
                .Where(x => string.IsNullOrEmpty(prefix) || x.FastStartsWith(prefix))
                .Where(x => string.IsNullOrEmpty(extension) || x.FastEndsWith(extension))
                .ToList();
            if (!_filesCache.ContainsKey(cacheId))
            {
                _filesCache.Add(cacheId, files);
            }
            return files;
        }

        public string FindFileMoniker(string suffix)
        {
            // Returns the first file moniker in list order that ends with the suffix, or null if
            // none does.
            return _monikers
                .Where(x => !string.IsNullOrEmpty(Path.GetFileName(x)))
                .Where(x => x.FastEndsWith(suffix))
                .FirstOrDefault();
        }

        public IEnumerable<string> FindFileMonikers(string prefix, string extension)
        {
            // This is a deferred query: the extension is matched against the whole moniker, and
            // the prefix only against the file name.
            return _monikers
                .Where(x => !string.IsNullOrEmpty(Path.GetFileName(x)))
                .Where(x => x.FastEndsWith(extension))
                .Where(x => Path.GetFileName(x).FastStartsWith(prefix));
        }

        public bool ContainsDirectoryMoniker(string path)
        {
            var normalizedPath = NormalizeDirectoryPath(path);
            // The comparison ignores case, and the trailing slash is added first, so "lib/a" finds
            // the moniker "lib/a/".
            return _monikers.Any(x => string.Equals(x, normalizedPath, StringComparison.OrdinalIgnoreCase));
        }

        public bool ContainsFileMoniker(string path)
        {
            var normalizedPath = NormalizePath(path);
            return _monikers.Any(x => string.Equals(x, normalizedPath, StringComparison.OrdinalIgnoreCase));
        }

        public void CreateMoniker(string path)
        {
            // Unlike the Contains methods, this duplicate check is exact and case-sensitive, and
            // the path is stored without normalization.
            if (!_monikers.Contains(path))
            {
                _monikers.Add(path);
                _filesCache.Clear();
                _directoriesCache.Clear();
            }
        }

        public void RemoveMoniker(string path)
        {
            // Caches are cleared only when a moniker was actually removed.
            if (_monikers.Remove(path))
            {
                _filesCache.Clear();
                _directoriesCache.Clear();
            }
        }

        private static string NormalizeDirectoryPath(string path)
        {
            var normalizedPath = NormalizePath(path);

            if (!normalizedPath.FastEndsWith("/"))
            {
                return normalizedPath + "/";
            }
            return normalizedPath;
        }

        private static string NormalizePath(string path)
        {
            // For example, lib\.\x becomes "lib/./x" and then "lib/x".
            var normalizedPath = path.Contains("..") ? CollapseRelationalParts(path) : path;
            normalizedPath = normalizedPath.Replace('\\', '/')
                                           .Replace("/.", "");
            return normalizedPath;

        }

        private static string NormalizeExtension(string extension)
        {
            return extension.FastStartsWith("*")
                ? extension.Replace("*", string.Empty)
                : extension;
        }

        private static string CollapseRelationalParts(string path)
        {
            try
            {
                // Resolves ".." against the process's current directory and then strips that
                // directory plus a backslash. If the path is rejected with ArgumentException, it
                // is returned unchanged.
                var info = Path.GetFullPath(path);
                var currentDirectory = Directory.GetCurrentDirectory();
                return info.TrimStart(currentDirectory + "\\");
            }
            catch (ArgumentException)
            {
            }
            return path;
        }

        private static IEnumerable<string> GetRelativeSiblingMonikers(string moniker, IEnumerable<string> monikers)
        {
            return monikers.Select(x => x.TrimStart(moniker)
                                         .Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries))
                           .Where(x => x.Length == 1)
                           .Select(x => x.First());
        }
    }
}
