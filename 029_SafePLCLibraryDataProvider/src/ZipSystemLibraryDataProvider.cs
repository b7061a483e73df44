/*
 * Serves the library from one archive file through an XorZipFile that is opened at registration,
 * passing each read and write straight to it. Register accepts only a path that
 * XorZipFile.IsXorZipFile approves, and otherwise returns false without opening anything. Every
 * write is given the archive path. SaveLibrary writes the archive to that path, then disposes and
 * reopens it so later reads see the saved content. Error messages from the archive calls are
 * dropped, except in CopyFile, where one turns the result false.
 */
using System;
using System.IO;
using SafePLC.LibraryDataProvider.Shared;
using ZipLib;

namespace SafePLC.LibraryDataProvider
{
    internal class ZipSystemLibraryDataProvider : ILibraryDataProvider
    {
        public bool Register(string clientId, string uri)
        {
            if (!XorZipFile.IsXorZipFile(uri))
            {
                return false;
            }

            _uri = uri;

            _zipFile = new XorZipFile(_uri);

            return true;
        }

        public bool Unregister(string clientId)
        {
            // Because of the null check, this also runs when no archive was ever opened.
            _zipFile?.Dispose();

            return true;
        }

        public byte[] GetBinaryData(string moniker)
        {
            string errorMessage = null;

            return _zipFile.GetBinaryData(moniker, ref errorMessage);
        }

        public string GetStringData(string moniker)
        {
            string errorMessage = null;

            // Trim removes the U+FEFF byte order mark from both ends of the text.
            return _zipFile.GetStringData(moniker, ref errorMessage).Trim('\ufeff');
        }

        public string[] GetLibraryStructure()
        {
            return _zipFile.GetFileNames();
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            return _zipFile.GetFileLastModifiedTime(moniker);
        }

        public bool CreateFile(string moniker, byte[] content)
        {
            _zipFile.CreateFile(moniker, content, _uri);

            return true;
        }

        public bool CreateFile(string moniker, string content)
        {
            _zipFile.CreateFile(moniker, content, _uri);

            return true;
        }

        public bool SaveLibrary()
        {
            _zipFile.Save(_uri);

            _zipFile.Dispose();

            _zipFile = new XorZipFile(_uri);

            return true;
        }

        public bool UpdateLibraryRevision()
        {
            // The revision log sits beside the archive and is named after it with ".rev" added;
            // "lib.splib", for example, gives "lib.splib.rev".
            File.AppendAllLines(_uri + ".rev",
                new string[] { DateTime.Now.ToString("O") });

            return true;
        }

        public bool CreateDirectory(string moniker)
        {
            _zipFile.CreateDirectory(moniker, _uri);

            return true;
        }

        public bool RemoveDirectory(string moniker)
        {
            _zipFile.RemoveDirectory(moniker, _uri);

            return true;
        }

        public bool CopyFile(string source, string target)
        {
            string errorMessage = null;

            _zipFile.CopyFile(source, target, _uri, ref errorMessage);

            // Any non-empty error message from the archive makes the result false.
            return string.IsNullOrEmpty(errorMessage);
        }

        string _uri;
        private XorZipFile _zipFile;
    }
}
