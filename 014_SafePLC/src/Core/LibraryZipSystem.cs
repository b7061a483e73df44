/*
 * Reads and writes a library held in a zip archive at _rootPath. Most path-taking methods first
 * turn library-relative paths into archive entry names: they prefix "Library/" unless the path
 * already starts with "Library", and convert backslashes to forward slashes. AddFile,
 * CreateDirectory, RemoveDirectory and CopyFile change the archive through ZipMgr. The text
 * overload of AddFile saves to _rootPath at once. The byte overload relies on a later SaveLibrary,
 * which saves and then reloads the archive handle from disk. Static members work on any zip path
 * without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Markup;
using System.Xml;
using Ionic.Zip;
using ZipLib;
using System.IO;
using SafePLC.Core.Utilities;
using MessageBox = System.Windows.MessageBox;

namespace SafePLC.Core
{
    internal class LibraryZipSystem : LibraryBaseSystem
    {
        #region Fields

        /// <summary>
        /// Not readonly because SaveLibrary replaces it with a freshly loaded archive.
        /// </summary>
        private ZipFile _zipFile;
        /// <summary>
        /// Disk location of the archive; used as the save target and passed to ZipMgr for every
        /// change.
        /// </summary>
        private readonly string _rootPath;

        #endregion Fields

        #region .ctor

        public LibraryZipSystem(string rootPath) : base(rootPath)
        {
            _zipFile = ZipMgr.GetZipFile(rootPath);
            _rootPath = rootPath;
        }

        ~LibraryZipSystem()
        {
            if (_zipFile != null)
            {
                _zipFile.Dispose();
            }
        }

        #endregion .ctor

        #region Methods

        /// <summary>
        /// FileExists normalizes its own copy of the path, but GetStreamFromZip receives relPath
        /// unchanged. A parse failure overwrites error with the stack trace and returns null.
        /// </summary>
        public override T ParseXaml<T>(string relPath, ref string error) 
        {
             if (!FileExists(relPath))
            {
                error = "Xaml not found in library : " + relPath;
                return null;
            }
             using (MemoryStream ms = ZipMgr.GetStreamFromZip(_zipFile, relPath, ref error))
             {
                 try
                 {
                     if (ms!=null)
                         return XamlReader.Load(ms) as T;
                 }
                 catch (XamlParseException ex)
                 {
                     error = "Xaml parse exception: " + ex.StackTrace;
                 }
             }
            return null;
        }

        public override Stream GetStream(string relPath, ref string error)
        {
            // A path containing a colon, such as a drive-qualified path, is not prefixed. It
            // therefore normally misses the archive and goes to LibraryFileSystem. "Blocks\a.xml"
            // becomes "Library/Blocks/a.xml", while "C:\x\a.xml" becomes "C:/x/a.xml".
            if (!relPath.Contains(":") && !relPath.StartsWith("Library"))
                relPath = "Library/" + relPath;
            relPath = relPath.Replace("\\", "/");
            return FileExists(relPath) ? ZipMgr.GetStreamFromZip(_zipFile, relPath, ref error) : LibraryFileSystem.GetStream(null, relPath, ref error);
        }

        public override string GetText(string relPath)
        {
            // Unlike GetStream, this prefixes every path not starting with "Library", including
            // ones with a colon.
            if (!relPath.StartsWith("Library"))
                relPath = "Library/" + relPath;
            relPath = relPath.Replace("\\", "/");
            if (!FileExists(relPath))
                return null;

            string error = "";
            return ZipMgr.GetTextFromZip(_zipFile, relPath, ref error);
        }

        public override bool FileExists(string relPath)
        {
            // Slashes are normalized only when the prefix is added. "/Blocks\a.xml" becomes
            // "Library//Blocks/a.xml" and then "Library/Blocks/a.xml". A path already starting
            // with "Library" is checked exactly as given.
            if (!relPath.StartsWith("Library"))
            {
                relPath = "Library/" + relPath;
                relPath = relPath.Replace("\\", "/").Replace("//", "/");
            }
            return ZipMgr.ContainsFile(_zipFile, relPath);        
        }

        public override bool DirectoryExists(string relPath)
        {
            if(!relPath.StartsWith("Library"))
            {                
                relPath = "Library/" + relPath;
                relPath = relPath.Replace("\\", "/");
            }

            return ZipMgr.ContainsDirectory(_zipFile, relPath);
        }

        /// <summary>
        /// The directory path is passed without the "Library/" prefix or slash conversion.
        /// </summary>
        public override List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension)
        {
            return ZipMgr.EnumerateFiles(_zipFile, directoryRelPath, fileNamePrefix, extension);
        }

        /// <summary>
        /// Recursive walk: each directory's matching files are added before descending into its
        /// subdirectories. Returned paths are built with Path.Combine from directoryRelPath.
        /// </summary>
        public override List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension)
        {
            var res = new List<string>();

            var dirs = EnumerateDirectories(directoryRelPath);
            var files = ZipMgr.EnumerateFiles(_zipFile, directoryRelPath, fileNamePrefix, extension).Select(t => Path.Combine(directoryRelPath, t));
            res.AddRange(files);

            foreach (var dir in dirs)
            {
                res.AddRange(EnumerateFilesRecursive(Path.Combine(directoryRelPath, dir), fileNamePrefix, extension));
            }
            return res;
        }

        public override List<string> EnumerateDirectories(string directoryRelPath)
        {
            return ZipMgr.EnumerateDirectories(_zipFile, directoryRelPath);            
        }

        public override DateTime GetFileLastModifiedTime(string relPath)
        {
            return ZipMgr.GetFileLastModifiedTime(_zipFile, relPath);            
        }

        public override bool ExportLibrary(string outputPath)
        {
            string error = "";
            return ZipMgr.LibraryToZip(_zipFile, outputPath, ref error);            
        }

        /// <summary>
        /// Writes the entry and saves the whole archive to _rootPath immediately. An IOException is
        /// swallowed, leaving error unchanged, so the caller cannot tell that the write failed.
        /// </summary>
        public override void AddFile(string path, string content, ref string error)
        {
            try
            {
                if (!path.StartsWith("Library"))
                {
                    path = "Library/" + path;
                    path = path.Replace("\\", "/");
                }
                    

                // The second Replace also converts backslashes in paths that already began with
                // "Library" and skipped the block above.
                ZipMgr.CreateFile(_zipFile, path.Replace("\\", "/"), content, _rootPath);
                _zipFile.Save(_rootPath);
            }
            catch (IOException)
            {
                return;
            }
        }

        /// <summary>
        /// Creates the parent directory entry if needed, but does not save; the change reaches disk
        /// only through SaveLibrary. Exceptions are not caught here.
        /// </summary>
        public override void AddFile(string path, byte[] content, ref string error)
        {
            if (!path.StartsWith("Library"))
            {
                path = "Library/" + path;
                path = path.Replace("\\", "/");
            }

            var dirPath = Path.GetDirectoryName(path);

            if (!DirectoryExists(dirPath))
                CreateDirectory(dirPath);

            ZipMgr.CreateFile(_zipFile, path.Replace("\\", "/"), content, _rootPath);
        }

        public override bool SaveLibrary()
        {
            try
            {
                // After saving, the handle is reloaded from _rootPath so later reads work on the
                // archive as written.
                var result = ZipMgr.SaveLibrary(_zipFile, _rootPath);
                _zipFile = ZipMgr.GetZipFile(_rootPath);

                return result;
            }
            catch (IOException)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns the immediate subdirectory names of path with every "/" removed, for example
        /// "ProfileA/" becomes "ProfileA".
        /// </summary>
        public override List<string> getExistingProfiles(string path)
        {
            if (!path.StartsWith("Library"))
                path = "Library/" + path;
            List<string> profilesNames = new List<string>();

            var dirs = EnumerateDirectories(path);

            foreach (var dir in dirs)
            {
                profilesNames.Add(dir.Replace("/", ""));
            }

            return profilesNames;
        }

        /// <summary>
        /// Reads every .xml file in each subdirectory, except names ending in "code.xml". From each
        /// file it takes the Id attribute of the LogicalElement under the "Root" element. One Id is
        /// added per file, so duplicates are kept.
        /// </summary>
        public override List<string> getExistingProfilesIDs(string path)
        {
            if (!path.StartsWith("Library"))
                path = "Library/" + path;
            List<string> profilesIDs = new List<string>();

            var dirs = EnumerateDirectories(path);

            foreach (var dir in dirs)
            {
                // dir is passed exactly as EnumerateDirectories returned it.
                foreach (string file in EnumerateFiles(dir, "", "*.xml").ToList())
                {
                    if (!file.EndsWith("code.xml"))
                    {
                        string error = "";
                        System.Xml.Linq.XElement root = XmlExtension.LoadXmlWithVersionCheck(file, file, ref error, "Root");
                        System.Xml.Linq.XElement logicalElementXml = root.Element("LogicalElement");
                        profilesIDs.Add(logicalElementXml.Attribute("Id").Value);
                    }
                }
            }

            return profilesIDs;
        }

        public override void CreateDirectory(string path)
        {
            if (!path.StartsWith("Library"))
                path = "Library/" + path;
            // The trailing "/" makes ZipMgr treat the name as a directory entry.
            ZipMgr.CreateDirectory(_zipFile, path.Replace("\\", "/") + "/", _rootPath);
        }

        public override void RemoveDirectory(string path)
        {
            if (!path.StartsWith("Library"))
                path = "Library/" + path;
            ZipMgr.RemoveDirectory(_zipFile, path.Replace("\\", "/") + "/", _rootPath);
        }

        /// <summary>
        /// Both paths are prefixed and slash-normalized independently. Any copy error is discarded.
        /// </summary>
        public override void CopyFile(string source, string target)
        {
            if (!target.StartsWith("Library"))
                target = "Library/" + target;

            if (!source.StartsWith("Library"))
                source = "Library/" + source;

            target = target.Replace("\\", "/");
            source = source.Replace("\\", "/");

            string error = "";
            ZipMgr.CopyFile(_zipFile, source, target, _rootPath, ref error);
        }

        #endregion Methods

        #region Static Methods

        /// <summary>
        /// A non-null error, even an empty string, collects messages silently; a null error shows a
        /// dialog. A non-zip path is reported as not found, and any exception while reading is
        /// reported as could-not-read, with a null result.
        /// </summary>
        public static Stream GetStream(string rootPath, string relPath, ref string error)
        {
            
            if (!ZipMgr.IsZipFile(rootPath))
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + rootPath + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(
                        LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + rootPath, true);
                return null;
            }

            try
            {
                return ZipMgr.GetStreamFromZip(rootPath, relPath, ref error);
            }
            catch (Exception ex)
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(
                        LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + ", " +
                        ex.StackTrace, true);
                return null;
            }
        }

        public static bool IsZipFile(string zipPath)
        {
            return ZipMgr.IsZipFile(zipPath);            
        }

        public static string GetLibraryDescriptionXamlText(string rootPath, string currentCulture, string defaultCulture, ref string error)
        {
            return ZipMgr.GetLibraryDescriptionXamlText(rootPath, currentCulture, defaultCulture, ref error);
        }

        #endregion Static Methods
    }
}
