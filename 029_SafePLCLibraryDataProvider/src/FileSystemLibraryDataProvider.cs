/*
 * Maps library monikers onto files and folders under a registered directory, and serves reads,
 * writes and listings straight from disk. Register checks and stores the directory with a trailing
 * separator, and derives the root moniker from the folder's name; every other method needs that
 * state first. A moniker is a forward-slash path that begins with the root moniker. Each call
 * turns it into a path under the directory and checks that the path does not leave that directory.
 * Listing goes the other way, turning the paths it finds back into monikers.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using SafePLC.LibraryDataProvider.Shared;
using ZipLib;

namespace SafePLC.LibraryDataProvider
{
    internal class FileSystemLibraryDataProvider : ILibraryDataProvider
    {
        public bool Register(string clientId, string uri)
        {
            // This throws when the path is not a directory, is not rooted or does not exist, and
            // adds a trailing separator so the moniker and path replacements below line up.
            EnsureUri(ref uri);

            _uri = uri;
            _rootDirectoryMoniker = GetRootDirectoryMoniker(_uri);

            return true;
        }

        /// <summary>
        /// Nothing is held per client, so there is nothing to release.
        /// </summary>
        public bool Unregister(string clientId)
        {
            return true;
        }

        public byte[] GetBinaryData(string moniker)
        {
            return File.ReadAllBytes(GetFilePathFromMoniker(moniker));
        }

        public string GetStringData(string moniker)
        {
            string path = GetFilePathFromMoniker(moniker);

            return File.ReadAllText(path, Encoding.UTF8);
        }

        public string[] GetLibraryStructure()
        {
            // Every subfolder at any depth becomes a moniker ending in "/", e.g.
            // "C:\libs\Main\sub" gives "Main/sub/". The root is added next because GetDirectories
            // does not return it.
            var monikers = Directory.GetDirectories(_uri, "*.*", SearchOption.AllDirectories).Select(GetMonikerFromDirectoryPath).ToList();

            monikers.Add(_rootDirectoryMoniker);

            // Files with an ignored extension are left out, including the revision log that
            // UpdateLibraryRevision appends to.
            var files = Directory.GetFiles(_uri, "*.*", SearchOption.AllDirectories).Where(IsLibraryFile).Select(GetMonikerFromFilePath);

            return monikers.Concat(files).OrderBy(x => x).ToArray();
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            return File.GetLastWriteTime(GetFilePathFromMoniker(moniker));
        }

        public bool CreateFile(string moniker, byte[] content)
        {
            // The write goes straight to disk and overwrites an existing file; the parent folder
            // must already exist.
            File.WriteAllBytes(GetFilePathFromMoniker(moniker), content);

            return true;
        }

        public bool CreateFile(string moniker, string content)
        {
            File.WriteAllText(GetFilePathFromMoniker(moniker), content);

            return true;
        }

        /// <summary>
        /// Every write already reaches disk when it is made, so saving has nothing left to do.
        /// </summary>
        public bool SaveLibrary()
        {
            return true;
        }

        public bool UpdateLibraryRevision()
        {
            // Each call appends one line holding the current local time in round-trip format.
            File.AppendAllLines(_uri + @"\library.splib.rev", 
                new string[] {DateTime.Now.ToString("O") });

            return true;
        }

        public bool CreateDirectory(string moniker)
        {
            Directory.CreateDirectory(GetDirectoryPathFromMoniker(moniker));

            return true;
        }

        public bool RemoveDirectory(string moniker)
        {
            // Deletes the folder together with all of its contents.
            Directory.Delete(GetDirectoryPathFromMoniker(moniker), true);

            return true;
        }

        public bool CopyFile(string source, string target)
        {
            // An existing target file is overwritten.
            File.Copy(GetFilePathFromMoniker(source), GetFilePathFromMoniker(target), true);

            return true;
        }

        private static string GetRootDirectoryMoniker(string path)
        {
            // The URI ends in a separator, so GetDirectoryName returns the folder itself. For
            // example, "C:\libs\Main\" gives the moniker "Main/".
            string name = Path.GetFileName(Path.GetDirectoryName(path));

            if (string.IsNullOrEmpty(name))
            {
                throw new ApplicationException("Library root directory name is not valid");
            }

            return name.Replace(@"\", @"/") + @"/";
        }

        private string GetMonikerFromDirectoryPath(string path)
        {
            // Paths come from GetDirectories on _uri, so they start with it, and that prefix is
            // swapped for the root moniker.
            return path.Replace(_uri, _rootDirectoryMoniker).Replace(@"\", @"/") + @"/";
        }

        /// <summary>
        /// Uses the same mapping as GetFilePathFromMoniker; the moniker "Main/" alone gives the
        /// library directory itself.
        /// </summary>
        private string GetDirectoryPathFromMoniker(string moniker)
        {
            EnsureMoniker(ref moniker);

            return EnsureInsideLibrary((_uri + moniker.Substring(_rootDirectoryMoniker.Length)).Replace(@"/", @"\"));
        }

        private string GetMonikerFromFilePath(string path)
        {
            return path.Replace(_uri, _rootDirectoryMoniker).Replace(@"\", @"/");
        }

        private string GetFilePathFromMoniker(string moniker)
        {
            EnsureMoniker(ref moniker);

            // With _uri "C:\libs\Main\" and root "Main/", the moniker "sub/a.xml" becomes
            // "Main/sub/a.xml", loses its first five characters, and yields
            // "C:\libs\Main\sub\a.xml".
            return EnsureInsideLibrary((_uri + moniker.Substring(_rootDirectoryMoniker.Length)).Replace(@"/", @"\"));
        }

        private string EnsureInsideLibrary(string path)
        {
            // GetFullPath resolves "." and ".." segments, so "Main/../x" becomes "C:\libs\x",
            // which does not start with the base and is rejected.
            string fullPath = Path.GetFullPath(path);
            string basePath = Path.GetFullPath(_uri);

            // The base ends in a separator, so a sibling such as "C:\libs\MainX" fails the prefix
            // test; the second test accepts the root written without its separator.
            if (!fullPath.StartsWith(basePath, StringComparison.OrdinalIgnoreCase) &&
                !string.Equals(fullPath + @"\", basePath, StringComparison.OrdinalIgnoreCase))
            {
                throw new ApplicationException("Moniker points outside of the library root directory");
            }

            // The path is returned unresolved; only the check uses the full form.
            return path;
        }

        private static bool IsLibraryFile(string path)
        {
            string extension = Path.GetExtension(path);

            return !_ignoredExtensions.Contains(extension);
        }

        private void EnsureMoniker(ref string moniker)
        {
            // A moniker without the root prefix gets it, so "sub/a.xml" and "Main/sub/a.xml" name
            // the same file.
            if (!moniker.StartsWith(_rootDirectoryMoniker))
                moniker = _rootDirectoryMoniker + moniker;
        }

        private static void EnsureUri(ref string uri)
        {
            if ((File.GetAttributes(uri) & FileAttributes.Directory) != FileAttributes.Directory)
            {
                throw new ApplicationException("File system library data provider should be registered with directory path");
            }

            if (!Path.IsPathRooted(uri))
            {
                throw new ApplicationException("Directory path should be rooted for file system library data provider");
            }

            // The platform's own separator, so that the paths the file system returns begin with the uri.
            if (!uri.EndsWith(Path.DirectorySeparatorChar.ToString()))
            {
                uri = uri + Path.DirectorySeparatorChar;
            }
        }

        /// <summary>
        /// Directory path ending in a separator, set by Register.
        /// </summary>
        private string _uri;
        /// <summary>
        /// Folder name plus "/", which is the first segment of every moniker this class returns.
        /// </summary>
        private string _rootDirectoryMoniker;

        /// <summary>
        /// These are compared case-sensitively against GetExtension's result, which keeps the dot.
        /// </summary>
        private static readonly string[] _ignoredExtensions = new [] {".tmp", ".rev" };
    }
}
