/*
 * Gives the library access to a folder on disk. Most instance methods first strip "Library\"
 * segments from the relative path through UpdateRelPath, then resolve it against RootPath, or for
 * writes, copies and deletes against the RootPath of the library system registered on
 * SafePlcApi.Current, and hand the result to System.IO. Read helpers signal failure by returning
 * null, false or DateTime.MinValue, or by appending localized text to the caller's error string.
 * The enumeration methods throw DirectoryNotFoundException instead. Static helpers do the same
 * kind of work on absolute or explicitly rooted paths without an instance.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Markup;
using System.Xml;
using System.IO;
using SafePLC.Core.Utilities;
using ZipLib;

namespace SafePLC.Core
{
    internal class LibraryFileSystem : LibraryBaseSystem
    {
        #region .ctor

        /// <summary>
        /// The base class keeps the path as RootPath, which the relative paths of this instance
        /// resolve against.
        /// </summary>
        public LibraryFileSystem(string path) : base(path)
        {
        }

        #endregion .ctor

        #region Methods

        public override string GetText(string relPath)
        {
            // Every exception, for a missing file as well as an unreadable one, becomes null, so
            // callers cannot tell these cases apart.
            relPath = UpdateRelPath(relPath);

            try
            {
                return File.ReadAllText(Path.Combine(RootPath, relPath));
            }
            catch (Exception)
            {
                return null;
            }
        }

        public override T ParseXaml<T>(string relPath, ref string error) 
        {
            relPath = UpdateRelPath(relPath);
            string path = Path.Combine(RootPath, relPath);

            // Checked before parsing so that a missing file yields a "not found" entry in error
            // rather than an exception.
            if (!File.Exists(path))
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + path, null, true, null, -1);
                return null;
            }
            try
            {
                // The "as T" cast returns null without adding any error text when the root object
                // of the XAML is not a T.
                return XamlReader.Load(XmlReader.Create(path)) as T;
            }
            catch (XamlParseException ex)
            {
                XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", path) + ex.Message, null, true, null, -1);
                return null;
            }
        }

        public override Stream GetStream(string relPath, ref string error)
        {
            relPath = UpdateRelPath(relPath);
            string path = Path.Combine(RootPath, relPath);

            if (!File.Exists(path))
            {
                // A non-null error, even "", means the caller collects messages, and each one ends
                // with "\n". A null error shows a dialog at once instead.
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + path + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + path, true);
                return null;
            }

            try
            {
                // The caller owns the returned stream and has to dispose of it.
                FileInfo fi = new FileInfo(path);
                return fi.OpenRead();
            }

            catch (Exception ex)
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + path + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + path + ", " + ex.Message, true);
                return null;
            }
        }

        public override bool FileExists(string relPath)
        {
            relPath = UpdateRelPath(relPath);
            return File.Exists(Path.Combine(RootPath, relPath));
        }

        public override bool DirectoryExists(string relPath)
        {
            relPath = UpdateRelPath(relPath);
            return Directory.Exists(Path.Combine(RootPath, relPath));
        }

        public override List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension)
        {
            directoryRelPath = UpdateRelPath(directoryRelPath);

            string fullPath = Path.Combine(RootPath, directoryRelPath);

            // DirectoryExists receives the path that is already stripped and strips it again,
            // which changes nothing because no "Library\" segment is left.
            if (!DirectoryExists(directoryRelPath))
                throw new DirectoryNotFoundException();

            var dirInfo = new DirectoryInfo(fullPath);
            // Builds the pattern from prefix and extension, for example "FB_" and "xml" give
            // "FB_*.xml". Only file names are returned, not paths.
            return dirInfo.EnumerateFiles(String.Format("{0}*.{1}", fileNamePrefix, extension)).Select(fi => fi.Name).ToList();
        }

        public override List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension)
        {
            directoryRelPath = UpdateRelPath(directoryRelPath);

            string fullPath = Path.Combine(RootPath, directoryRelPath);

            if (!DirectoryExists(directoryRelPath))
                throw new DirectoryNotFoundException();
            string format = String.Format("{0}*.{1}", fileNamePrefix, extension);
            // Unlike EnumerateFiles, this returns full paths, rooted at fullPath, from every
            // subdirectory.
            var files = Directory.EnumerateFiles(fullPath, format, SearchOption.AllDirectories);
            return files.ToList();
        }

        public override List<string> EnumerateDirectories(string directoryRelPath)
        {
            directoryRelPath = UpdateRelPath(directoryRelPath);

            string fullPath = Path.Combine(RootPath, directoryRelPath);

            if (!DirectoryExists(directoryRelPath))
                throw new DirectoryNotFoundException();

            var dirInfo = new DirectoryInfo(fullPath);
            // Each name gets a trailing backslash, for example "Blocks\", so a caller can append a
            // file name to it directly.
            return dirInfo.EnumerateDirectories().Select(di => di.Name + "\\").ToList();
        }

        public override DateTime GetFileLastModifiedTime(string relPath)
        {
            relPath = UpdateRelPath(relPath);
            // A missing file yields DateTime.MinValue, which sorts before any real write time.
            if (FileExists(relPath))
                return File.GetLastWriteTime(Path.Combine(RootPath, relPath));
            return DateTime.MinValue;
        }

        public override bool ExportLibrary(string outputPath)
        {
            string error;
            // The message that ZipMgr puts in error is dropped, and only the success flag reaches
            // the caller.
            return ZipMgr.LibraryToZip(RootPath, outputPath, out error);            
        }

        public override void AddFile(string path, string content, ref string error)
        {
            path = UpdateRelPath(path);
            // The file is written below the root of the current library system, not below this
            // instance's RootPath, and an existing file is overwritten. Unlike the byte overload,
            // this one does not create missing folders.
            File.WriteAllText(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + path, content);
        }

        public override void AddFile(string path, byte[] content, ref string error)
        {
            path = UpdateRelPath(path);

            var dirPath = Path.GetDirectoryName(path);

            // WriteAllBytes needs the parent folder to exist. For a bare file name,
            // GetDirectoryName returns "", which resolves to the root itself.
            if(!DirectoryExists(dirPath))
                CreateDirectory(dirPath);

            File.WriteAllBytes(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + path, content);
        }

        public override bool SaveLibrary()
        {
            // Every write goes straight to disk, so nothing is left to save.
            return true;
        }

        public override List<string> getExistingProfiles(string profilesLibraryPath)
        {
           // Removes the prefix made of the root and PropertiesProvider.ProfilesLibraryPath from
           // each full path. For example, root "C:\Lib" and "Profiles" turn
           // "C:\Lib\Profiles\Safety" into "Safety".
           string[] profilesPahts = Directory.GetDirectories(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + profilesLibraryPath);
           List<string> profilesNames = new List<string>();

           foreach (string path in profilesPahts)
           {
               profilesNames.Add(path.Replace(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + PropertiesProvider.ProfilesLibraryPath + "\\", ""));
           }

           return profilesNames;
        }

        public override List<string> getExistingProfilesIDs(string profilesLibraryPath)
        {
            string error = "";
            string[] profilesPahts = Directory.GetDirectories(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + profilesLibraryPath);
            List<string> profilesIDs = new List<string>();

            foreach (string path in profilesPahts)
            {
                // Every .xml file in a profile folder whose name does not end in "code.xml" is
                // loaded, and the Id attribute of its LogicalElement child is collected. Text that
                // LoadXmlWithVersionCheck writes to error is not returned.
                foreach (string file in Directory.EnumerateFiles(path, "*.xml").ToList()) 
                {
                    if(!file.EndsWith("code.xml"))
                    {
                        System.Xml.Linq.XElement root = XmlExtension.LoadXmlWithVersionCheck(file, file, ref error, "Root");
                        System.Xml.Linq.XElement logicalElementXml = root.Element("LogicalElement");
                        profilesIDs.Add(logicalElementXml.Attribute("Id").Value);
                    }
                }
            }

            return profilesIDs;
        }

        public override void CreateDirectory(string newProfileFunctionalFolder)
        {
            newProfileFunctionalFolder = UpdateRelPath(newProfileFunctionalFolder);
            Directory.CreateDirectory(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + newProfileFunctionalFolder);
        }

        public override void RemoveDirectory(string folderPath)
        {
            folderPath = UpdateRelPath(folderPath);
            // Deletes recursively, so all files and subfolders go with the folder.
            Directory.Delete(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + folderPath, true);
        }

        public override void CopyFile(string source, string target)
        {
            source = UpdateRelPath(source);
            target = UpdateRelPath(target);
            // The third argument lets the copy overwrite an existing target.
            File.Copy(SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + source, SafePlcApi.Current.LibraryProvider.LibrarySystem.RootPath + "\\" + target, true);
        }

        #endregion Methods

        #region Static Methods

        /// <summary>
        /// Absolute counterpart of EnumerateFiles, with no stripping of "Library\" and the same
        /// "prefix*.ext" pattern.
        /// </summary>
        public static List<string> EnumerateFilesAbs(string absPath, string fileNamePrefix, string extension)
        {
            if (!Directory.Exists(absPath))
                throw new DirectoryNotFoundException();

            var dirInfo = new DirectoryInfo(absPath);
            return dirInfo.EnumerateFiles(String.Format("{0}*.{1}", fileNamePrefix, extension)).Select(fi => fi.Name).ToList();
        }

        public static List<string> EnumerateDirectoriesAbs(string absPath)
        {
            // Lists the folders inside the parent of absPath. "C:\Lib\Blocks" lists "C:\Lib",
            // while "C:\Lib\Blocks\" lists "C:\Lib\Blocks". For a drive root, GetDirectoryName
            // gives null, and the method returns an empty list.
            string dir = Path.GetDirectoryName(absPath);

            if (string.IsNullOrEmpty(dir))
                return new List<string>();
            
            if (!Directory.Exists(dir))
                throw new DirectoryNotFoundException();

            var dirInfo = new DirectoryInfo(dir);
            return dirInfo.EnumerateDirectories().Select(di => di.Name).ToList();
        }

        public static Stream GetStream(string rootPath, string relPath, ref string error)
        {
            string path = null;

            // With no rootPath, relPath is used as the whole path. With no relPath, rootPath is
            // used. If both are empty, the method returns null without reporting anything.
            if (string.IsNullOrEmpty(rootPath))
            {
                if (string.IsNullOrEmpty(relPath))
                    return null;
                path = relPath;
            }
            else
            {
                if(string.IsNullOrEmpty(relPath))
                    path = rootPath;
                else
                    path = Path.Combine(rootPath, relPath);
            }

            if (!File.Exists(path))
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + path + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + path, true);
                return null;
            }

            try
            {
                FileInfo fi = new FileInfo(path);
                // The caller owns the returned stream and has to dispose of it.
                return fi.OpenRead();
            }

            catch (Exception ex)
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + ", " + ex.StackTrace, true);
                return null;
            }
        }

        public static string GetLibraryDescriptionXamlText(string rootPath, string currentCulture, string defaultCulture, ref string error)
        {
            try
            {
                // The error text is built with "+=", so a null error simply starts a new string.
                if (!Directory.Exists(rootPath))
                {
                    error += "Given directory not found or file is not a zip file: " + rootPath;
                    return null;
                }

                string toReturn = null;

                // Looks in the Desc subfolder in this order: desc.<currentCulture>.xaml, then
                // desc.<defaultCulture>.xaml, then desc.xaml. With "de-DE" and "en-US", for
                // example, desc.de-DE.xaml wins whenever it exists.
                if (File.Exists(Path.Combine(rootPath, "Desc\\desc." + currentCulture + ".xaml")))
                    toReturn = Path.Combine(rootPath, "Desc\\desc." + currentCulture + ".xaml");
                else if (File.Exists(Path.Combine(rootPath, "Desc\\desc." + defaultCulture + ".xaml")))
                    toReturn = Path.Combine(rootPath, "Desc\\desc." + defaultCulture + ".xaml");
                else if (File.Exists(Path.Combine(rootPath, "Desc\\desc.xaml")))
                    toReturn = Path.Combine(rootPath, "Desc\\desc.xaml");

                // When none of the three files exists, the method returns null and adds nothing to
                // error.
                if (toReturn != null)
                {
                    FileInfo fi = new FileInfo(toReturn);

                    using (FileStream fs = fi.OpenRead())
                    {
                        // The file is decoded as UTF-8 and returned as text, without being parsed.
                        using (StreamReader sr = new StreamReader(fs, System.Text.Encoding.UTF8))
                        {
                            return sr.ReadToEnd();
                        }
                    }
                }
            }
            catch (Exception ex)
            {
                // The stack trace of the exception is appended, not its message.
                error += "Could not read Library description: " + ex.StackTrace;
            }


            return null;
        }

        #endregion Static Methods

        #region Utilities

        private string UpdateRelPath(string relPath)
        {
            // Replace removes every "Library\" segment, not just the leading one. For example,
            // "Library\Blocks\Library\a.xml" becomes "Blocks\a.xml".
            if (relPath.StartsWith("Library\\"))
                relPath = relPath.Replace("Library\\", "");

            return relPath;
        }

        #endregion Utilities
    }
}
