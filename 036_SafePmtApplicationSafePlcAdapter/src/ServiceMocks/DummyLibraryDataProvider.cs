/*
 * Serves library data from a zip archive embedded in the assembly. The constructor extracts the
 * archive once into the temp directory, and the read methods resolve monikers as paths under that
 * directory. The registration, write, save, revision, directory and copy methods do nothing and
 * report success, and the modification time is always the current time, so only the read methods
 * touch the disk.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using Ionic.Zip;
using SafePLC.Common.Extensions;
using SafePLC.LibraryDataProvider.Shared;

namespace SafePmt.Application.SafePlcAdapter.ServiceMocks
{
    class DummyLibraryDataProvider : ILibraryDataProvider
    {
        private readonly string _libraryPath;

        public DummyLibraryDataProvider()
        {
            // Extraction happens here, so the read methods can rely on the Library folder already
            // being under the temp path.
            _libraryPath = EnsureLibraryPath();
        }

        public bool Register(string clientId, string baseUri)
        {
            return true;
        }

        public bool Unregister(string clientId)
        {
            return true;
        }

        public byte[] GetBinaryData(string moniker)
        {
            return File.ReadAllBytes(Path.Combine(_libraryPath, moniker));
        }

        public string GetStringData(string moniker)
        {
            return File.ReadAllText(Path.Combine(_libraryPath, moniker));
        }

        public string[] GetLibraryStructure()
        {
            // Lists only files directly inside the Library folder, not those in subfolders, and
            // turns backslashes into forward slashes.
            return Directory
                .EnumerateFiles(Path.Combine(_libraryPath, Const.LibraryRootDirectoryName))
                .Select(x => x.TrimStart(_libraryPath).Replace("\\", "/"))
                .ToArray();
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            return DateTime.Now;
        }

        public bool CreateFile(string moniker, byte[] content)
        {
            return true;
        }

        public bool CreateFile(string moniker, string content)
        {
            return true;
        }

        public bool SaveLibrary()
        {
            return true;
        }

        public bool UpdateLibraryRevision()
        {
            return true;
        }

        public bool CreateDirectory(string moniker)
        {
            return true;
        }

        public bool RemoveDirectory(string moniker)
        {
            return true;
        }

        public bool CopyFile(string source, string target)
        {
            return true;
        }

        private static string EnsureLibraryPath()
        {
            var tempPath = Path.GetTempPath();
            var assembly = typeof(DummyLibraryDataProvider).Assembly;

            var dirToExtract = Path.Combine(tempPath, Const.LibraryRootDirectoryName);

            // An existing Library folder is reused without checking it against the embedded
            // archive, and this code never deletes the folder, so later runs skip extraction.
            if (Directory.Exists(dirToExtract))
            {
                return tempPath;
            }

            using (var resource = assembly.GetManifestResourceStream(Const.LibraryResourcePath))
            using (var zip = ZipFile.Read(resource))
            {
                // The archive goes into the Library folder, but the method returns its parent, the
                // temp path, so monikers are joined to the temp path and must include the Library
                // segment.
                zip.ExtractAll(dirToExtract);
            }

            return tempPath;
        }

        private static class Const
        {
            public const string LibraryResourcePath = "SafePmt.Application.SafePlcAdapter.ServiceMocks.library.zip";
            public const string LibraryRootDirectoryName = "Library";
        }
    }
}
