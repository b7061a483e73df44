/*
 * Serves library content out of a zip archive whose handle is obtained once from ZipMgr at
 * construction and passed to ZipMgr for every instance query: existence checks, directory
 * listings, text, streams, timestamps, export and XAML parsing. ParseXaml and GetStream look in
 * the archive first. If the archive lacks the entry, ParseXaml can load a XAML file straight from
 * disk, and GetStream hands the path to LibraryFileSystem. The static members take a zip path
 * instead of an instance. Callers choose whether errors are collected in a string or shown in a
 * dialog.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Markup;
using System.Xml;
using Ionic.Zip;
using SafePLC.Core.Utilities;
using ZipLib;

namespace SafePLC.Core
{
    internal class LibraryZipSystem : LibraryBaseSystem
    {
        /// <summary>
        /// Archive handle shared by all instance methods; it is released only by the finalizer.
        /// </summary>
        private readonly ZipFile _zipFile;
        public LibraryZipSystem(string rootPath)
            : base(rootPath)
        {
            _zipFile = ZipMgr.GetZipFile(rootPath);

        }
        /// <summary>
        /// Runs only when the garbage collector collects the instance, so the archive is released
        /// at no fixed time.
        /// </summary>
        ~LibraryZipSystem()
        {
            _zipFile?.Dispose();
        }

        /// <summary>
        /// Lookup order is the archive first, then disk. A disk file is loaded only when its path
        /// contains "UserGroups" or "ExampleGroups"; any other existing disk file falls through to
        /// the not-found error. For example, a path to a "UserGroups" XAML file that is absent from
        /// the archive but present on disk is parsed through an XmlReader.
        /// </summary>
        public override T ParseXaml<T>(string relPath, ref string error)
        {

            if (!FileExists(relPath))
            {
                // Here relPath is treated as a file-system path, not an archive entry name.
                if (File.Exists(relPath))   //Corner Case : This is an Exception! 
                {
                    if (relPath.Contains("UserGroups")) //If this load a file from UserGroups user documnet folder!
                    {
                        try
                        {
                            var reader = XmlReader.Create(relPath);
                            return XamlReader.Load(reader) as T;
                        }
                        catch (XamlParseException e)
                        {
                            // Appends a localized message plus the exception text to error. The
                            // archive branch below overwrites error with the stack trace instead.
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", relPath) + e.Message);
                            return null;
                        }
                    }
                    else if (relPath.Contains("ExampleGroups"))  //if this load a file from ExampleGroups document folder!
                    {
                        try
                        {
                            var reader = XmlReader.Create(relPath);
                            return XamlReader.Load(reader) as T;  //Load Xaml file!!!
                        }
                        catch (XamlParseException e)
                        {
                            XmlExtension.AddError(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Parsing_XML_File_Failed", relPath) + e.Message);
                            return null;
                        }
                    }
                }

                // Overwrites any text already in error rather than appending to it.
                error = "Xaml not found in library : " + relPath;
                return null;
            }


            // The using disposes the stream. A null stream means ZipMgr could not read the entry,
            // and ZipMgr reports that through error.
            using (var stream = ZipMgr.GetStreamFromZip(_zipFile, relPath, ref error))
            {
                try
                {
                    if (stream != null)
                        return XamlReader.Load(stream) as T;
                }
                catch (XamlParseException e)
                {
                    // Only XamlParseException is caught; any other exception from XamlReader
                    // propagates to the caller.
                    error = "Xaml parse exception: " + e.StackTrace;
                }
                return null;
            }
        }

        public override Stream GetStream(string relPath, ref string error)
        {
            // Entries missing from the archive go to LibraryFileSystem.GetStream with a null root,
            // so relPath must be usable as a disk path there.
            return FileExists(relPath) ? ZipMgr.GetStreamFromZip(_zipFile, relPath, ref error) : LibraryFileSystem.GetStream(null, relPath, ref error);
        }

        public override string GetText(string relPath)
        {
            // A missing entry yields null, and any error text from ZipMgr is discarded.
            if (!FileExists(relPath))
                return null;

            string err = "";
            return ZipMgr.GetTextFromZip(_zipFile, relPath, ref err);
        }
        public override bool FileExists(string relPath)
        {
          return ZipMgr.ContainsFile(_zipFile, relPath);   
        }
        public override bool DirectoryExists(string relPath)
        {
            return ZipMgr.ContainsDirectory(_zipFile, relPath);
        }
        public override List<string> EnumerateFiles(string directoryRelPath, string fileNamePrefix, string extension)
        {
            return ZipMgr.EnumerateFiles(_zipFile, directoryRelPath, fileNamePrefix, extension);
        }
        /// <summary>
        /// Depth-first: a directory's own matching files come before the contents of its
        /// subdirectories. Each returned path is directoryRelPath joined to the name with
        /// Path.Combine. For example, "A" holding "x.xml" and subdirectory "B" holding "y.xml"
        /// gives "A\x.xml" then "A\B\y.xml" on Windows.
        /// </summary>
        public override List<string> EnumerateFilesRecursive(string directoryRelPath, string fileNamePrefix, string extension)
        {
            var files = new List<string>();
            var dirFiles = ZipMgr.EnumerateFiles(_zipFile, directoryRelPath, fileNamePrefix, extension);
            var relPathDirFiles = dirFiles.Select(t => Path.Combine(directoryRelPath,t));
            files.AddRange(relPathDirFiles);
            var dirDirectories = EnumerateDirectories(directoryRelPath);
            foreach (var directory in dirDirectories)
            {
                files.AddRange(EnumerateFilesRecursive(Path.Combine(directoryRelPath, directory), fileNamePrefix, extension));
            }
            return files;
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
            var error = "";
            // The error text is dropped; callers see only the boolean result.
            return ZipMgr.LibraryToZip(_zipFile, outputPath, ref error);
        }

        #region Static members

        /// <summary>
        /// A non-null error, even an empty string, collects messages silently. A null error shows a
        /// dialog instead.
        /// </summary>
        public static Stream GetStream(string rootPath, string relPath, ref string error)
        {
            // A path that ZipMgr does not recognize as a zip is reported as file-not-found.
            if (!ZipMgr.IsZipFile(rootPath))
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + rootPath + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_File_Not_Found", true) + " " + rootPath, true);
                return null;
            }
            try
            {
                return ZipMgr.GetStreamFromZip(rootPath, relPath, ref error);
            }
            catch (Exception e)
            {
                if (error != null)
                    error += LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + "\n";
                else
                    SafePlcApi.Current.SimpleDialogProvider.ShowError(LocalizationMgr.GetString("IDS_Error_Could_Not_Read_File", true) + " " + rootPath + ", " + e.StackTrace, true);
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

        #endregion
    }
}
