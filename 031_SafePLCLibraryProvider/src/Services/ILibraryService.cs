/*
 * Reads and writes files and directories inside the library by moniker, and saves, cancels or
 * exports the pending changes. The definitions code uses monikers as slash-separated paths: it
 * rewrites a definition with the string CreateFile, deletes a definition's folder by a moniker
 * ending in "/", and finds definition files by prefix and extension.
 */
using System;
using System.Collections.Generic;

namespace SafePLC.LibraryProvider.Services
{
    //This is an abstraction of what non-library specific components should know about the library file.
    public interface ILibraryService : IDisposable
    {
        /// <summary>
        /// Whether there are changes not yet written by SaveLibrary or dropped by
        /// CancelPendingChanges.
        /// </summary>
        bool HasPendingChanges { get; }

        byte[] GetBinaryData(string moniker);

        string GetStringData(string moniker);

        DateTime GetFileLastModifiedTime(string moniker);

        void CreateFile(string moniker, byte[] content);

        void CreateFile(string moniker, string content);

        bool SaveLibrary();

        void CancelPendingChanges();

        bool UpdateLibraryRevision();

        void CreateDirectory(string moniker);

        void RemoveDirectory(string moniker);

        void CopyFile(string source, string target);

        bool ContainsFile(string moniker);

        bool ContainsDirectory(string moniker);

        IEnumerable<string> EnumerateFiles(string path, string prefix, string extension);

        IEnumerable<string> EnumerateDirectories(string path);

        string FindFile(string name);

        IEnumerable<string> FindFiles(string prefix, string extension);

        bool ExportFileLibraryToZipFile(string path);
    }
}
