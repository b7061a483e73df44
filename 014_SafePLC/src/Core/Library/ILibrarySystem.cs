/*
 * Contract for a library store rooted at RootPath that serves library objects, profiles, slaves,
 * images, text and raw streams addressed by paths relative to that root. Loading, parsing and file
 * operations report failure text through a ref string error parameter. The PMT2 export, for
 * instance, treats a non-empty error as failure. The store is IDisposable, so its owner must
 * dispose it when done.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;
using SafePLC.MVVM.Model;

namespace SafePLC.Core.Library
{
    internal interface ILibrarySystem : IDisposable
    {
        string RootPath { get; }

        LibraryObject RootObject { get; }

        LibraryStructures LibraryStructures { get; }

        /// <summary>
        /// Library objects keyed by string id, the same key type that GetLibraryObject and
        /// ContainsLibraryObjectId take.
        /// </summary>
        Dictionary<string, LibraryObject> LibDictionary { get; }

        string Branding { get; }

        string Version { get; }


        bool Load(ref string error);

        /// <summary>
        /// This overload takes an already parsed XElement together with its path and a replace
        /// flag; the other overload takes only a path.
        /// </summary>
        LibraryObject LoadProfile(XElement element, string path, LibraryObject parent, bool replace, ref string error);

        LibraryObject LoadProfile(string path, LibraryObject parent, ref string error);

        LibraryObject LoadSlave(XElement element, string path, LibraryObject parent, ref string error);

        LibraryObject LoadSlave(string path, LibraryObject parent, ref string error);

        void AddFile(string path, string content, ref string error);

        void AddFile(string path, byte[] content, ref string error);

        bool SaveLibrary();

        bool UpdateLibraryRevision();

        void ReloadUserStoredObjects();

        LibraryObject GetLibraryObject(string id);

        bool ContainsLibraryObjectId(string id);

        /// <summary>
        /// libO is passed by ref, so an implementation may replace the caller's object reference.
        /// </summary>
        bool ParseObjectRest(ref LibraryObject libO, ref string error);

        /// <summary>
        /// The class constraint lets an implementation return null as a failed parse result.
        /// </summary>
        T ParseXaml<T>(string relPath, ref string error) where T : class;

        void RefreshImage(string relPath);

        ImageSource GetImage(string relPath);

        /// <summary>
        /// Callers should use the stream only when it is non-null and error stays empty, as the
        /// PMT2 export does.
        /// </summary>
        Stream GetStream(string relPath, ref string error);

        string GetText(string relPath);

        bool FileExists(string relPath);

        bool DirectoryExists(string relPath);

        string GetDescriptionFile(string libEleFolderPath, string fileBaseName, string extension);

        DateTime GetFileLastModifiedTime(string relPath);

        bool ExportLibrary(string outputPath);

        List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension);

        List<string> GetExistingProfiles(string profilesLibraryPath);

        List<string> GetExistingProfilesIDs(string profilesLibraryPath);

        void RemoveSlave(LibraryObject libObject);

        List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension);

        List<string> EnumerateDirectories(string directoryRelPath);

        void CreateDirectory(string newProfileFunctionalFolder);

        void RemoveDirectory(string newProfileFunctionalFolder);

        void CopyFile(string source, string target);

        void ClearObjectByID(string id, LibraryObject libraryObject);
    }
}
