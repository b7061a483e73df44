using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;
using System.Linq;
using SafePLCLogger;

namespace ZipLib
{
    public static class ZipMgr
    {
        /// <summary>
        /// Returns false for a missing file or any exception instead of throwing. The check reads
        /// the file through a XorStream.
        /// </summary>
        public static bool IsZipFile(string zipPath)
        {
            try
            {
                if (!File.Exists(zipPath))
                {
                    return false;
                }

                using (var stream = GetXorStreamFromAbsPath(zipPath))
                {
                    return ZipFile.IsZipFile(stream, false);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Returns null when the path is not a readable archive. The caller owns the returned
        /// ZipFile and must dispose it.
        /// </summary>
        public static ZipFile GetZipFile(string zipPath)
        {
            try
            {
                if (!IsZipFile(zipPath))
                {
                    return null;
                }

                return ZipFile.Read(GetXorStreamFromAbsPath(zipPath));
            }
            catch (Exception)
            {
            }
            return null;
        }

        /// <summary>
        /// Compress Library directory to zip file.
        /// </summary>
        /// <param name="libraryPath">Path to library directory.</param>
        /// <param name="outputPath">Where to save zip file.</param>
        /// <param name="error">Error message which can be used to debug error case.</param>
        /// <returns></returns>
        public static bool LibraryToZip(string libraryPath, string outputPath, out string error)
        {
            error = "";
            if (!Directory.Exists(libraryPath))
            {
                error += "Given directory not found: " + libraryPath;
                return false;
            }

            try
            {
                using (var zip = new ZipFile())
                {
                    using (var os = new XorStream(outputPath, null))
                    {
                        zip.AddDirectory(libraryPath, "Library");
                        zip.Save(os);
                        return true;
                    }
                }
            }
            catch (Exception e)
            {
                error += e.StackTrace;
                return false;
            }
        }

        /// <summary>
        /// Compress Library entry of a zip file to a new zip file.
        /// </summary>
        /// <param name="sourceZip">A zip file which have to be containing library</param>
        /// <param name="targetZipPath">Path to target zip file</param>
        /// <param name="error">Error message</param>
        /// <returns>sucess or fail</returns>
        public static bool LibraryToZip(ZipFile sourceZip, string targetZipPath, ref string error)
        {
            try
            {
                // When the target ends in .splib and a library.splib exists relative to the
                // working directory, that file is copied as is, over a target that exists, and the source zip is not read.
                if (targetZipPath.Contains(".splib") && File.Exists(@"Library/library.splib"))
                {
                    File.Copy(@"Library/library.splib", targetZipPath, true);
                    return true;
                }
                else
                {
                    using (var newZip = new ZipFile())
                    {
                        var list = CopyLibraryToZip(sourceZip, newZip);
                        newZip.Save(targetZipPath);
                        list.ForEach(s => s.Dispose());
                    }
                }

                return true;
            }
            catch (Exception e)
            {
                error += e.StackTrace;
                Logger.Info("+++**+ ZipMgr.LibraryToZip, error = " + error, true);
                return false;
            }
        }

        /// <summary>
        /// Compress Document file to zip file. Can include library also if a library is given
        /// to this method.
        /// </summary>
        /// <param name="documentData">Data of the document</param>
        /// <param name="documentExtenstion">Document extension without "."</param>
        /// <param name="docInfoXmlText">XML text of document information</param>
        /// <param name="libraryPath">Path to library, can be directory or library zip file. If this param is emtpy, then not
        /// library file is saved to the zip file.</param>
        /// <param name="outputPath">Path to where the zip file will be saved</param>
        /// <param name="error">Error message which can be used to debug error case.</param>
        /// <returns></returns>
        public static bool DocumentToZip(byte[] documentData, string documentExtenstion, string docInfoXmlText,
            string libraryPath, string outputPath, string slavesEncoders, ref string error)
        {
            error = "";

            if (documentData == null)
            {
                error += "Error: documentStream is null.";
                return false;
            }
            
            if (string.IsNullOrEmpty(documentExtenstion))
            {
                error += "Error: documentExtenstion is null or empty.";
                return false;
            }

            if (string.IsNullOrEmpty(docInfoXmlText))
            {
                error += "Error: docInfoXmlText is null or empty.";
                return false;
            }

            // No library or a library directory is given
            if (string.IsNullOrEmpty(libraryPath) || Directory.Exists(libraryPath))
            {
                try
                {
                    using (var zip = new ZipFile())
                    {
                        using (var os = new XorStream(outputPath, null))
                        {
                            zip.AddEntry("DocumentInfo.xml", docInfoXmlText);

                            zip.AddEntry("Document." + documentExtenstion, documentData);

                            // A library folder and SlavesAndProfiles.xml never go into the same
                            // archive. The XML is written only when no library folder exists.
                            if (Directory.Exists(libraryPath))
                            {
                                zip.AddDirectory(libraryPath, "Library");
                            }
                            else if (!string.IsNullOrEmpty(slavesEncoders))
                            {
                                zip.AddEntry("SlavesAndProfiles.xml", slavesEncoders);
                            }

                            zip.Save(os);
                        }
                    }
                }
                catch (Exception e)
                {
                    error += "Saving failed with following exception: \r\n";
                    error += e + "\r\n";
                    error += e.StackTrace;
                    return false;
                }
            }
            else if (IsZipFile(libraryPath))
            {
                try
                {
                    using (var zip = GetZipFile(libraryPath))
                    {
                        using (var newZip = new ZipFile())
                        {
                            using (var os = new XorStream(outputPath, null))
                            {
                                // This archive is newly created, so it has no entries yet when
                                // RemoveEntries runs.
                                newZip.RemoveEntries(newZip.Entries);

                                newZip.AddEntry("DocumentInfo.xml", docInfoXmlText);

                                newZip.AddEntry("Document." + documentExtenstion, documentData);

                                // The copied Library streams are read during Save, so they are
                                // disposed only after it.
                                var list = CopyLibraryToZip(zip, newZip);
                                newZip.Save(os);
                                list.ForEach(s => s.Dispose());
                            }
                        }
                    }
                }
                catch (Exception e)
                {
                    error += "Saving failed with following exception: \r\n";
                    error += e + "\r\n";
                    error += e.StackTrace;
                    return false;
                }
            }
            else
            {
                error += "Saving failed with because library path: " + libraryPath +
                    " is not directory or zip file.";
                return false;
            }
            return true;
        }

        /// <summary>
        /// Adds an empty entry for the folder and saves only when no entry with that name exists,
        /// so calling it twice writes once.
        /// </summary>
        public static void CreateDirectory(ZipFile zipFile, string newProfileFunctionalFolder, string rootPath)
        {
            if (!zipFile.ContainsEntry(newProfileFunctionalFolder))
            {
                zipFile.AddEntry(newProfileFunctionalFolder, "");
                zipFile.Save(rootPath);
            }
        }

        /// <summary>
        /// Entries are copied to a list first because entries are removed while looping. Every
        /// entry whose name starts with the folder path is removed, and then the archive is saved
        /// to the root path.
        /// </summary>
        public static void RemoveDirectory(ZipFile zipFile, string folderPath, string rootPath)
        {
            zipFile.RemoveEntry(folderPath);
            foreach (var zipEntry in zipFile.Entries.ToList())
            {
                if (zipEntry.FileName.StartsWith(folderPath))
                {
                    zipFile.RemoveEntry(zipEntry);
                }
            }

            zipFile.Save(rootPath);
        }

        /// <summary>
        /// Replaces an existing entry or adds a new one. Nothing is saved here, so the change
        /// persists only after a later Save, for example through SaveLibrary.
        /// </summary>
        public static void CreateFile(ZipFile zipFile, string path, string content, string rootPath)
        {
            if (zipFile.ContainsEntry(path))
            {
                zipFile.UpdateEntry(path, content);
            }
            else
            {
                zipFile.AddEntry(path, content);
            }
        }

        public static void CreateFile(ZipFile zipFile, string path, byte[] content, string rootPath)
        {
            if (zipFile.ContainsEntry(path))
            {
                zipFile.UpdateEntry(path, content);
            }
            else
            {
                zipFile.AddEntry(path, content);
            }
        }

        /// <summary>
        /// The source is read fully into memory before the target is written, so source and target
        /// may be in the same archive. If the source is missing, a null stream is passed on.
        /// </summary>
        public static void CopyFile(ZipFile zipFile, string source, string target, string rootPath, ref string err)
        {
            // A source that cannot be read copies nothing; an entry without a stream would make
            // every later save throw.
            var stream = GetStreamFromZip(zipFile, source, ref err);
            if (stream == null)
            {
                return;
            }
            if (zipFile.ContainsEntry(target))
            {
                zipFile.UpdateEntry(target, stream);
            }
            else
            {
                zipFile.AddEntry(target, stream);
            }
        }


        public static bool SaveLibrary(ZipFile zipFile, string rootPath)
        {
            zipFile.Save(rootPath);
            return true;
        }

        /// <summary>
        /// Get description xml context for library. 
        /// </summary>
        /// <param name="zipPath">Path to zip file which contains library. Not to library.</param>
        /// <param name="currentCulture">Current culture for library.</param>
        /// <param name="defaultCulture">Default culture for this library.</param>
        /// <param name="error">string to which possible error message will be writen.</param>
        /// <returns>Library description in xml format as string.</returns>
        public static string GetLibraryDescriptionXamlText(string zipPath, string currentCulture,
            string defaultCulture, ref string error)
        {
            error = "";
            try
            {
                if (!IsZipFile(zipPath))
                {
                    error += "Given file not found or file is not a zip file: " + zipPath;
                    return null;
                }

                using (var zf = GetZipFile(zipPath))
                {
                    using (var stream = new MemoryStream())
                    {
                        // Try to valid culture: current
                        var zipEntry = zf["Library\\Desc\\desc." + currentCulture + ".xaml"] ??
                            zf["Library\\Desc\\desc." + defaultCulture + ".xaml"];
                        if (zipEntry == null)
                        {
                            zipEntry = zf["Library\\Desc\\desc.xaml"];
                        }

                        if (zipEntry != null)
                        {
                            zipEntry.Extract(stream);

                            if (stream != Stream.Null)
                            {
                                return StreamToString(stream, ref error);
                            }
                        }
                    }
                }
            }
            catch (Exception e)
            {
                error += "Could not read Library description: " + e.StackTrace;
            }
            return null;
        }

        /// <summary>
        /// Check if given zip file contains a Library folder.
        /// </summary>
        /// <param name="zipPath">Path to zip file.</param>
        /// <param name="error">String to which file description is saved in errorcase.</param>
        /// <returns>True if zip file contains library data, false if not.</returns>
        public static bool ContainsLibrary(string zipPath, ref string error)
        {
            try
            {
                if (!IsZipFile(zipPath))
                {
                    error += "Given file not found or is not a zip file: " + zipPath;
                    return false;
                }

                using (var zf = GetZipFile(zipPath))
                {
                    return zf.ContainsEntry("Library/");
                }
            }
            catch (Exception e)
            {
                error += "Could not extract to temp: " + e.StackTrace;
            }
            return false;
        }

        /// <summary>
        /// A match with or without the "Library/" prefix both count.
        /// </summary>
        public static bool ContainsFile(ZipFile zip, string fileRelPath)
        {
            try
            {
                return zip.ContainsEntry(GetZipRelPath(fileRelPath, false, true)) ||
                    zip.ContainsEntry(GetZipRelPath(fileRelPath, false, false));
            }
            catch (Exception) { }
            return false;
        }

        public static bool ContainsDirectory(ZipFile zip, string dirRelPath)
        {
            try
            {
                return zip.ContainsEntry(GetZipRelPath(dirRelPath, true, true)) ||
                    zip.ContainsEntry(GetZipRelPath(dirRelPath, true, false));
            }
            catch (Exception) { }
            return false;
        }

        public static string GetLibraryInfoTextFromZip(ZipFile zip, ref string error)
        {
            var stream = GetStreamFromZip(zip, "Library\\library_info.xml", ref error);
            if (stream == null)
            {
                return null;
            }
            return StreamToString(stream, ref error);
        }

        /// <summary>
        /// Read Document.* file from compressed document zip file
        /// </summary>
        /// <param name="zipPath">Path to zip file</param>
        /// <param name="error"></param>
        /// <returns>Data of the document file in memory stream. Null if reading failed</returns>
        public static Stream GetDocumentFromZip(string zipPath, ref string error)
        {
            using (var zf = GetZipFile(zipPath))
            {
                var stream = GetStreamFromZip(zf, "Document.gz", ref error);
                if (stream != null)
                    return new System.IO.Compression.GZipStream(stream, System.IO.Compression.CompressionMode.Decompress);
            }
            return null;
        }

        /// <summary>
        /// Read DocumentInfo.xml file from compressed document zip file
        /// </summary>
        /// <param name="zipPath">Path to zip file</param>
        /// <param name="error"></param>
        /// <returns>Data of the file in memory stream. Null if reading failed</returns>
        public static MemoryStream GetDocumentInfoFromZip(string zipPath, ref string error)
        {
            using (ZipFile zf = GetZipFile(zipPath))
            {
                return GetStreamFromZip(zf, "DocumentInfo.xml", ref error);
            }
        }

        public static MemoryStream GetSlavesAndProfilesFromZip(string zipPath, ref string error)
        {
            using (ZipFile zf = GetZipFile(zipPath))
            {
                return GetStreamFromZip(zf, "SlavesAndProfiles.xml", ref error);
            }
        }

        /// <summary>
        /// Looks for the name with the "Library/" prefix first and then without it. On success the
        /// returned stream is positioned at 0 and is independent of the zip. It returns null when
        /// no entry matches or reading fails, and in that case the error text is replaced, not
        /// appended to.
        /// </summary>
        public static MemoryStream GetStreamFromZip(ZipFile zip, string fileRelPath, ref string error)
        {
            try
            {
                var entry = zip[GetZipRelPath(fileRelPath, false, true)] ??
                    zip[GetZipRelPath(fileRelPath, false, false)];

                if (entry != null)
                {
                    var user = new MemoryStream();
                    entry.Extract(user);
                    user.Position = 0;
                    return user;
                }
            }
            catch (Exception e)
            {
                error = "Could not read file: " + e.StackTrace;
            }
            return null;
        }

        /// <summary>
        /// Opens, reads and disposes the archive in a single call. It returns null on a missing
        /// entry, and on failure it sets the error text and logs it.
        /// </summary>
        public static MemoryStream GetStreamFromZip(string zipPath, string fileRelPath, ref string error)
        {
            error = "";
            try
            {
                using (var zip = GetZipFile(zipPath))
                {
                    var entry = zip[GetZipRelPath(fileRelPath, false, true)] ??
                        zip[GetZipRelPath(fileRelPath, false, false)];

                    if (entry != null)
                    {
                        var user = new MemoryStream();
                        entry.Extract(user);
                        user.Position = 0;
                        return user;
                    }
                }
            }
            catch (Exception e)
            {
                error = "Could not read Library description: " + e.StackTrace;
                Logger.Info("++++++ ZipMgr.GetStreamFromZip 2, error = " + error, true);
            }
            return null;
        }

        public static string GetTextFromZip(ZipFile zip, string fileRelPath, ref string error)
        {
            using (var stream = GetStreamFromZip(zip, fileRelPath, ref error))
            {
                return StreamToString(stream, ref error);
            }
        }

        /// <summary>
        /// The finally block runs after the return value has been computed, so temp "doc*" folders
        /// are cleared on both success and failure. The folder named after the file with "_dir" is
        /// kept.
        /// </summary>
        public static string ExtractJALSANORZip(string filename, string tempFolderPath, ref string error, ref string xmlFilename)
        {
            try
            {
                using (var zf = GetZipFile(filename))
                {
                    ExtractAllInsideFolder(zf, filename + "_dir");
                    string spl2Path = filename + "_dir" + "\\SafePLC2\\JALSANOR_SafePLC2.spl2";
                    xmlFilename = "";

                    return spl2Path;
                }
            }
            catch (Exception e)
            {
                error = "Could not read File: " + e.StackTrace;
            }
            finally
            {
                ClearTempFolder(tempFolderPath, filename + "_dir");
            }

            error += "File does not contains any spl2 file";
            return null;
        }

        /// <summary>
        /// The opened file streams are read when Save runs. From SafePLC2, only files whose path
        /// contains one of the two listed names are added.
        /// </summary>
        public static void SaveFilesFromDirToZip(string sourceDirPath, string targetPath)
        {
            using (var zip = new ZipFile())
            {
                string[] lorritorFiles = Directory.GetFiles(sourceDirPath + "\\LORRITOR");
                foreach (string lorritorFilePath in lorritorFiles)
                {
                    var fs = File.OpenRead(lorritorFilePath);
                    zip.AddEntry("LORRITOR\\" + Path.GetFileName(lorritorFilePath), fs);
                }

                string[] safeFiles = Directory.GetFiles(sourceDirPath + "\\SafePLC2");
                foreach (string safeFilePath in safeFiles)
                {
                    if (safeFilePath.Contains("JALSANOR_SafePLC2.spl2") || safeFilePath.Contains("ECATSafeTopology_from_SafePLC2.xml"))
                    {
                        var fs = File.OpenRead(safeFilePath);
                        zip.AddEntry("SafePLC2\\" + Path.GetFileName(safeFilePath), fs);
                    }
                }

                zip.Save(targetPath);
            }
        }

        /// <summary>
        /// A null or "*" prefix or extension means no filter. It returns null on any exception.
        /// </summary>
        public static List<string> EnumerateFiles(ZipFile zip, string dirRelPath, string fileNamePrefix, string extension)
        {
            try
            {
                var relPath = dirRelPath;
                dirRelPath = GetZipRelPath(relPath, true, true);
                if (!zip.ContainsEntry(dirRelPath))
                {
                    dirRelPath = GetZipRelPath(relPath, true, false);
                }

                return GetFileNames(zip, dirRelPath).Where(n => (fileNamePrefix == null || fileNamePrefix == "*" || n.StartsWith(fileNamePrefix)) &&
                    (extension == null || extension == "*" || n.EndsWith(extension))).ToList();
            }
            catch (Exception)
            {
                return null;
            }
        }

        public static List<string> EnumerateDirectories(ZipFile zip, string dirRelPath)
        {
            try
            {
                var relPath = dirRelPath;
                dirRelPath = GetZipRelPath(relPath, true, true);
                if (zip.ContainsEntry(dirRelPath))
                {
                    return GetDirectoryNames(zip, dirRelPath);
                }
                else
                {
                    dirRelPath = GetZipRelPath(relPath, true, false);
                    return GetDirectoryNames(zip, dirRelPath);
                }
            }
            catch (Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// DateTime.MinValue means the entry was not found or could not be read.
        /// </summary>
        public static DateTime GetFileLastModifiedTime(ZipFile zip, string relPath)
        {
            try
            {
                var entry = zip[GetZipRelPath(relPath, false, true)] ??
                    zip[GetZipRelPath(relPath, false, false)];
                if (entry != null)
                {
                    return entry.LastModified;
                }
            }
            catch (Exception) { }
            return DateTime.MinValue;
        }

        /// <summary>
        /// Copy zip file to temp folder.
        /// </summary>
        /// <param name="sourceZipPath">Source zip path</param>
        /// <param name="tempFolderPath">Path to temp folder</param>
        /// <param name="error"></param>
        /// <returns>Path to zip file in temp folder</returns>
        public static string CopyZipToTemp(string sourceZipPath, string tempFolderPath, ref string error)
        {
            string targetPath = null;

            try
            {
                targetPath = GetNewTempFileName(tempFolderPath);

                // Make copy of zipfile
                File.Copy(sourceZipPath, targetPath, true);
                return targetPath;
            }
            catch (Exception e)
            {
                error = e.StackTrace;
                return null;
            }
            finally
            {
                ClearTemp(tempFolderPath, targetPath);
            }
        }

        #region private

        /// <summary>
        /// Names start with "doc" so the "doc*" patterns in ClearTemp and ClearTempFolder find
        /// these files later. The folder is created when it is missing.
        /// </summary>
        public static string GetNewTempFileName(string tempFolderPath)
        {
            // Create temp folder if it not already exists
            if (!Directory.Exists(tempFolderPath))
            {
                Directory.CreateDirectory(tempFolderPath);
            }

            var tempFileName = "doc" + Guid.NewGuid();
            return Path.Combine(tempFolderPath, tempFileName);
        }

        /// <summary>
        /// Clear all the temp files except some file and all temp directories in given
        /// temp folder directory
        /// </summary>
        /// <param name="tempFolderPath">Path to temp direcory</param>
        /// <param name="exceptTheFolder">Folder (not Path) which should not be deleted</param>
        private static void ClearTempFolder(string tempFolderPath, string exceptTheFolder)
        {
            if (!Directory.Exists(tempFolderPath))
            {
                return;
            }

            var di = new DirectoryInfo(tempFolderPath);
            var directories = di.GetDirectories("doc*", SearchOption.TopDirectoryOnly);

            foreach (var f in directories)
            {
                if (!exceptTheFolder.Contains(f.Name))
                {
                    try
                    {
                        Directory.Delete(f.FullName, true);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Clear all the temp files expect some file
        /// </summary>
        /// <param name="tempFolderPath">Path to temp direcory</param>
        /// <param name="exceptTheFile">File (not Path) which should not be deleted</param>
        private static void ClearTemp(string tempFolderPath, string exceptTheFile)
        {
            if (!Directory.Exists(tempFolderPath))
            {
                return;
            }

            var di = new DirectoryInfo(tempFolderPath);
            var files = di.GetFiles("doc*", SearchOption.TopDirectoryOnly);

            foreach (var f in files)
            {
                if (f.Name != Path.GetFileName(exceptTheFile))
                {
                    try
                    {
                        File.Delete(f.FullName);
                    }
                    catch (Exception) { }
                }
            }
        }

        /// <summary>
        /// Extract all entries of the zip into the given folder. Entries whose
        /// resolved path would lie outside that folder are rejected.
        /// </summary>
        /// <param name="zip">Zip to extract</param>
        /// <param name="targetDir">Folder to extract to</param>
        private static void ExtractAllInsideFolder(ZipFile zip, string targetDir)
        {
            var basePath = Path.GetFullPath(targetDir).TrimEnd(Path.DirectorySeparatorChar, Path.AltDirectorySeparatorChar);
            // The trailing separator makes a sibling folder such as "C:\t\a_dir2" fail the prefix
            // test instead of matching "C:\t\a_dir".
            var prefix = basePath + Path.DirectorySeparatorChar;

            foreach (var entry in zip.ToList())
            {
                var entryPath = Path.GetFullPath(Path.Combine(basePath,
                    entry.FileName.Replace('/', Path.DirectorySeparatorChar)));
                // An entry that resolves to the target folder itself is allowed, because it has no
                // trailing separator to match the prefix.
                if (!entryPath.StartsWith(prefix, StringComparison.OrdinalIgnoreCase) &&
                    !string.Equals(entryPath, basePath, StringComparison.OrdinalIgnoreCase))
                {
                    throw new IOException("Zip entry resolves outside the target folder: " + entry.FileName);
                }
            }

            foreach (var entry in zip.ToList())
            {
                entry.Extract(basePath, ExtractExistingFileAction.OverwriteSilently);
            }
        }

        /// <summary>
        /// Reads the whole stream from its start as text and closes the stream, so the caller must
        /// not use it afterwards. A null stream gives null and adds to the error text.
        /// </summary>
        private static string StreamToString(Stream stream, ref string error)
        {
            if (stream == null)
            {
                error += "Stream is null.";
                return null;
            }

            try
            {
                stream.Position = 0;
                using (var reader = new StreamReader(stream))
                {
                    var xamlText = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();
                    return xamlText;
                }
            }
            catch (Exception)
            {
                error = "Could not read file";
            }
            return null;
        }

        /// <summary>
        /// Turns a caller path into an archive entry name. Backslashes become "/", directories get
        /// a trailing "/", and the "Library/" prefix is added unless it is not wanted or already
        /// present. For example, ("Desc\desc.xaml", false, true) gives "Library/Desc/desc.xaml",
        /// and ("Desc", true, false) gives "Desc/". A null or empty path is returned unchanged.
        /// </summary>
        private static string GetZipRelPath(string relPath, bool isDirectory, bool isInLibraryFolder)
        {
            if (string.IsNullOrEmpty(relPath))
            {
                return relPath;
            }

            // Remove ../ references
            relPath = ReplaceDirectoryUp(relPath);

            // Convert path separators
            relPath = relPath.Replace("\\", "/");

            // Force directory mark to end of path if missing
            relPath = isDirectory && !relPath.EndsWith("/") ? relPath + "/" : relPath;

            // If zip doesn't contain library then no Library prefix
            if (!isInLibraryFolder || relPath.StartsWith("Library/"))
            {
                return relPath;
            }

            return (@"Library/" + relPath);
        }

        /// <summary>
        /// Collapses each "dir\..\" or "dir/../" pair, repeating until none is left. For example,
        /// "a/b/../c" gives "a/c". A leading "../" with no separator before it is not matched and
        /// stays as it is.
        /// </summary>
        private static string ReplaceDirectoryUp(string path)
        {
            while (!string.IsNullOrEmpty(path) &&
                (path.Contains(@"\..\") || path.Contains("/../")))
            {
                var upIndex = path.IndexOf("\\..\\", StringComparison.InvariantCulture);
                if (upIndex == -1)
                {
                    upIndex = path.IndexOf("/../", StringComparison.InvariantCulture);
                }

                // Ignore first "..\"
                var nextPart = path.Substring(upIndex + 4);

                // Ignore last "\parent\"
                var firstPart = path.Substring(0, upIndex);

                // If firstpart was "C:\parentDir\..\" -> firstPart = "C:\"
                var separatorIndex = firstPart.LastIndexOf(@"\", StringComparison.InvariantCulture);
                if (separatorIndex == -1)
                {
                    separatorIndex = firstPart.LastIndexOf("/", StringComparison.InvariantCulture);
                }
                // When no separator precedes the "..", the index is -1 and the first part becomes
                // empty. For example, "b/../c" gives "c".
                firstPart = firstPart.Substring(0, separatorIndex + 1);

                path = firstPart + nextPart;
            }
            return path;
        }

        /// <summary>
        /// Lists only the direct child files of the directory, with the directory prefix removed.
        /// An entry counts as a direct child when its last "/" is at the same index as the
        /// directory's last "/". For example, with "Library/Desc/", the entry
        /// "Library/Desc/desc.xaml" gives "desc.xaml", but "Library/Desc/x/y.xaml" is left out.
        /// </summary>
        private static List<string> GetFileNames(IEnumerable<ZipEntry> zip, string dirRelPath)
        {
            return zip.Where(e => !e.IsDirectory)
                .Where(e => e.FileName.StartsWith(dirRelPath))
                .Where(e => e.FileName.LastIndexOf("/", StringComparison.InvariantCulture) ==
                            dirRelPath.LastIndexOf("/", StringComparison.InvariantCulture))
                .Select(e => dirRelPath.Length > 0 ? e.FileName.Replace(dirRelPath, "") : e.FileName)
                .ToList();
        }

        /// <summary>
        /// Lists only the direct child folders, each ending in "/". The trailing "/" is dropped
        /// first so the last-slash test compares the parent depth. For example, with "Library/",
        /// the entry "Library/Desc/" becomes "Library/Desc", passes the test, and is returned as
        /// "Desc/". The directory entry itself ("Library/" becomes "Library") fails the test
        /// because its last "/" index differs.
        /// </summary>
        private static List<string> GetDirectoryNames(IEnumerable<ZipEntry> zip, string dirRelPath)
        {
            return zip.Where(e => e.IsDirectory)
                .Where(e => e.FileName.StartsWith(dirRelPath))

                // Remove last "/"
                .Select(e => e.FileName.Remove(e.FileName.Length - 1, 1))
                .Where(n => n.LastIndexOf("/", StringComparison.InvariantCulture) ==
                            dirRelPath.LastIndexOf("/", StringComparison.InvariantCulture))

                // Remove "folder/" part from the beginning
                .Select(n => dirRelPath.Length > 0 ? n.Replace(dirRelPath, "") : n)

                // Add back the "/"
                .Select(n => (n + @"/"))
                .ToList();
        }

        /// <summary>
        /// Copy all Library entries from source zip to target zip
        /// </summary>
        /// <param name="sourceZip">Source zip</param>
        /// <param name="targetZip">Target zip</param>
        /// <returns>List of all streams read from zip. Must be disposed manually when 
        /// all the data are disposed.</returns>
        private static List<Stream> CopyLibraryToZip(ZipFile sourceZip, ZipFile targetZip)
        {
            List<Stream> list = new List<Stream>();
            try
            {
                foreach (var entry in sourceZip.Where(e => e.FileName.StartsWith(@"Library/")))
                {
                    var fileName = entry.FileName;
                    ZipEntry zipEntry = sourceZip[fileName];
                    if (zipEntry != null)
                    {
                        var ms = new MemoryStream();

                        zipEntry.Extract(ms);
                        ms.Position = 0;
                        targetZip.AddEntry(fileName, ms);
                        list.Add(ms);
                    }
                }
            }
            catch (Exception)
            {

            }

            return list;
        }

        /// <summary>
        /// Open xor stream for given path, positioned at the beginning.
        /// </summary>
        /// <param name="absPath"></param>
        /// <returns></returns>
        private static XorStream GetXorStreamFromAbsPath(string absPath)
        {
            string fullPathRead = absPath;

            return new XorStream(fullPathRead) {Position = 0};
        }

        #endregion
    
} // end static class ZipMgr{...}

public enum FileKind
	{
		Text,
		Image,
	}

} // end namespace ZipLib{...} 
