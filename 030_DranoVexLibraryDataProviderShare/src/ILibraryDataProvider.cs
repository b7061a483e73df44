/*
 * Defines the library operations used on both sides: LibraryProviderClient implements them by
 * forwarding each call to a server, and LibraryProviderServiceExecutor maps incoming requests onto
 * whatever implementation it is given, with bool results travelling as ExecutionStatus values.
 */
using System;

namespace SafePLC.LibraryDataProvider.Shared
{
    public interface ILibraryDataProvider
    {
        bool Register(string clientId, string baseUri);

        bool Unregister(string clientId);

        byte[] GetBinaryData(string moniker);

        string GetStringData(string moniker);

        string[] GetLibraryStructure();

        DateTime GetFileLastModifiedTime(string moniker);

        bool CreateFile(string moniker, byte[] content);

        bool CreateFile(string moniker, string content);

        bool SaveLibrary();

        bool UpdateLibraryRevision();

        bool CreateDirectory(string moniker);

        bool RemoveDirectory(string moniker);

        bool CopyFile(string source, string target);
    }
}
