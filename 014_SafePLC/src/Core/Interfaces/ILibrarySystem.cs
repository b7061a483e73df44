using System;
using System.Collections.Generic;
using System.IO;
using System.Windows.Media;
using System.Xml.Linq;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Library.LibraryObjects;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.Core.Interfaces
{
    /// <summary>
    /// Library access: objects, files, images and structure. RootPath is absolute, while the
    /// relPath arguments are paths inside the library.
    /// </summary>
    interface ILibrarySystem
    {
        /// <summary>
        /// Absolute path to the lib folder
        /// </summary>
        string RootPath { get; }

        /// <summary>
        /// Library root object
        /// </summary>
        LibraryObject RootObject { get; }

        LibraryStructures LibraryStructures { get; }

        /// <summary>
        /// Filled by Load together with the images.
        /// </summary>
        Dictionary<string, LibraryObject> LibDictionary { get; }

        string Branding { get; }
        string Version { get; }

        /// <summary>
        /// Loads all library objects to LibDictionary and creates images.
        /// </summary>
        bool Load(ref string error);

        /// <summary>
        /// Each overload returns the loaded object and reports failures through error.
        /// </summary>
        LibraryObject LoadProfile(XElement element, string path, LibraryObject parent, bool replace, ref string error);
        LibraryObject LoadProfile(string path, LibraryObject parent, ref string error);

        LibraryObject LoadSlave(XElement element, string path, LibraryObject parent, ref string error);
        LibraryObject LoadSlave(string path, LibraryObject parent, ref string error);

        /// <summary>
        /// Two overloads write text or binary content to a library path. Failures are reported
        /// through error.
        /// </summary>
        void AddFile(string path, string content, ref string error);
        void AddFile(string path, byte[] content, ref string error);

        bool SaveLibrary();

        /// <summary>
        /// Stored objects are serialized and written to a subdirectory
        /// on a hard-drive. User may work with stored objects at another
        /// subdirectory of UserLibrary\Stored_objects.
        /// Reload from a subdirectory cleans RootObject.stored (Group and Profile)
        /// and fills the stored with new library objects.
        /// </summary>
        void ReloadUserStoredObjects();

        LibraryObject GetLibraryObject(string id);

        bool ContainsLibraryObjectId(string id);

        /// <summary>
        /// libO is passed by ref, so the caller's variable may point to a different object
        /// afterwards.
        /// </summary>
        bool ParseObjectRest(ref LibraryObject libO, ref string error);

        /// <summary>
        /// The class constraint allows a failed parse to return null alongside the error text.
        /// </summary>
        T ParseXaml<T>(string relPath, ref string error) where T : class;

        void RefreshImage(string relPath);
        ImageSource GetImage(string relPath);

        [System.Diagnostics.CodeAnalysis.SuppressMessage("Microsoft.Maintainability", "CA1821:RemoveEmptyFinalizers")]
        Stream GetStream(string relPath, ref string error);
        string GetText(string relPath);

        bool FileExists(string relPath);
        bool DirectoryExists(string relPath);

        string GetDescriptionFile(string libEleFolderPath, string fileBaseName, string extension);

        /// <summary>
        /// Gets last modified file time
        /// Returns DateTime.MinValue if file does not exist
        /// </summary>
        DateTime GetFileLastModifiedTime(string relPath);

        bool ExportLibrary(string outputPath);

        List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension);
        /// <summary>
        /// Lower-case names as they stand. Both take the profiles library path and return strings.
        /// </summary>
        List<string> getExistingProfiles(string profilesLibraryPath);
        List<string> getExistingProfilesIDs(string profilesLibraryPath);

        /// <summary>Reads library_structure.xml (and what hangs on it) again, e.g. after a device was added.</summary>
        bool loadStructure();

        /// <summary>
        /// Removes directory and all files (no matter how many files are in the folder)
        /// </summary>
        void RemoveDirectory(string newProfileFunctionalFolder);

        void RemoveSlave(LibraryObject libObject);
        /// <summary>
        /// Like EnumerateFiles, but also descends into subdirectories.
        /// </summary>
        List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension);
        List<string> EnumerateDirectories(string directoryRelPath);
        void CreateDirectory(string newProfileFunctionalFolder);

        void CopyFile(string source, string target);

        void ClearObjectByID(string id, LibraryObject libraryObject);
    }
}
