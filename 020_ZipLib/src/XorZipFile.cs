using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Path = System.IO.Path;

namespace ZipLib
{
    /// <summary>
    /// XorZipFile holds the decoded zip archive of an xor encoded file in memory
    /// to avoid reading the whole file for each action
    /// </summary>
    public class XorZipFile : IDisposable
    {
        private readonly ZipFile _zip;

        /// <summary>
        /// Constructor for handling a Library entering a Library.zip file with the path given
        /// </summary>
        /// <param name="path">path to xor encoded zip file</param>
        public XorZipFile(string path)
        {
            _zip = CreateZipFile(path);
        }

        public static byte[] GetBinaryData(string path, string moniker, out string error)
        {
            error = "";
            using (var zipStream = GetXorStream(path))
            using (var zip = ZipFile.Read(zipStream))
                try
                {
                    // The Library-prefixed path is tried first, then the path as given, so an
                    // entry inside the Library folder wins over a same-named entry at the root.
                    var entry = zip[GetZipRelPath(moniker, false, true)] ?? zip[GetZipRelPath(moniker, false, false)];
                    if (entry != null)
                    {
                        var memStream = new MemoryStream();
                        entry.Extract(memStream);
                        memStream.Position = 0;
                        return memStream.ToArray();
                    }
                }
                catch (Exception e)
                {
                    // Only the stack trace is stored in the message, not the exception text.
                    error = $"Could not read Library description: {e.StackTrace}";
                }
            return null;
        }


        public static string GetLibraryDescriptionXamlText(string zipPath, string currentCulture, string defaultCulture,
            ref string error)
        {
            error = "";
            try
            {
                if (!IsXorZipFile(zipPath))
                {
                    error += $"Given file not found or file is not a zip file: {zipPath}";
                    return null;
                }

                using (var zipStream = GetXorStream(zipPath))
                using (var zip = ZipFile.Read(zipStream))
                using (Stream outputStream = new MemoryStream())
                {
                    // Lookup order is the current culture, then the default culture, then the
                    // culture-neutral desc.xaml.
                    var descEntry = zip[$"{"Library\\Desc"}\\desc.{currentCulture}.xaml"] ??
                                    zip[$"{"Library\\Desc"}\\desc.{defaultCulture}.xaml"];
                    if (descEntry == null)
                        descEntry = zip[$"{"Library\\Desc"}\\desc.xaml"];
                    if (descEntry != null)
                    {
                        descEntry.Extract(outputStream);
                        // This always holds for a MemoryStream, so the description is read
                        // whenever the entry exists.
                        if (outputStream != Stream.Null)
                            return StreamToString(outputStream, ref error);
                    }
                }
            }
            catch (Exception e)
            {
                error += $"Could not read Library description: {e.StackTrace}";
            }

            return null;
        }

        /// <summary>
        /// Returns the binary data of an file as byte array
        /// </summary>
        /// <param name="moniker">the zip-entries path ending with the filename</param>
        public byte[] GetBinaryData(string moniker, ref string error)
        {
            try
            {
                var entry = _zip[GetZipRelPath(moniker, false, true)] ?? _zip[GetZipRelPath(moniker, false, false)];


                if (entry != null) return ExtractEntry(entry);
            }
            catch (Exception e)
            {
                error = $"Could not read file: {e.StackTrace}";
            }

            return null;
        }

        public string GetStringData(string moniker, ref string error)
        {
            var data = GetBinaryData(moniker, ref error);
            // A missing entry or a read failure gives an empty string rather than null; the
            // reason, if any, is in error.
            return data != null ? System.Text.Encoding.UTF8.GetString(data) : string.Empty;
        }

        /// <summary>
        /// Gets all file names as string array
        /// </summary>
        public string[] GetFileNames()
        {
            return _zip.Entries.Select(x => x.FileName).ToArray();
        }

        public DateTime GetFileLastModifiedTime(string moniker)
        {
            try
            {
                var entry = _zip[GetZipRelPath(moniker, false, true)] ?? _zip[GetZipRelPath(moniker, false, false)];
                if (entry != null) return entry.LastModified;
            }
            catch (Exception)
            {
                // ignored
            }

            // DateTime.MinValue signals that the entry is missing or that the lookup failed.
            return DateTime.MinValue;
        }

        public bool LibraryToZip(string targetZipPath, ref string error)
        {
            try
            {
                // For a target containing ".splib", an existing Library/library.splib relative to
                // the working directory is copied as is, over a target that already exists.
                if (targetZipPath.Contains(".splib") && File.Exists("Library/library.splib"))
                {
                    File.Copy("Library/library.splib", targetZipPath, true);
                    return true;
                }

                // Every entry of the Library folder is copied into a new zip.
                using (var zip = new ZipFile())
                {
                    foreach (var entry in _zip.Entries.Where(e => e.FileName.StartsWith("Library/")).ToList())
                        zip.AddEntry(entry.FileName, ExtractEntry(entry));
                    zip.Save(targetZipPath);
                }

                return true;
            }
            catch (Exception e)
            {
                error += e.StackTrace;
                return false;
            }
        }

        public void CreateFile(string path, string content, string rootPath)
        {
            // Existing entries are overwritten, so calling this repeatedly for the same path is
            // allowed. The rootPath parameter is not used.
            if (_zip.ContainsEntry(path)) _zip.UpdateEntry(path, content, System.Text.Encoding.UTF8);
            else _zip.AddEntry(path, content, System.Text.Encoding.UTF8);
        }

        public void CreateFile(string path, byte[] content, string rootPath)
        {
            if (_zip.ContainsEntry(path)) _zip.UpdateEntry(path, content);
            else _zip.AddEntry(path, content);
        }

        public void Save(string path)
        {
            _zip.Save(path);
        }

        public void CreateDirectory(string newProfileFunctionalFolder, string rootPath)
        {
            // An existing entry of that name is kept, with no change to its content.
            if (_zip.ContainsEntry(newProfileFunctionalFolder)) return;
            _zip.AddEntry(newProfileFunctionalFolder, "");
        }

        public void RemoveDirectory(string folderPath, string rootPath)
        {
            // The folder entry itself is removed first, then every entry whose name starts with
            // folderPath. The entries are copied to a list first because removing them changes the
            // collection. The match requires a "/" after folderPath, so "a/b" does not match "a/bc".
            _zip.RemoveEntry(folderPath);
            var prefix = folderPath.EndsWith("/") ? folderPath : folderPath + "/";
            var enumerateEntries = _zip.Entries.ToList();
            foreach (var zipEntry in enumerateEntries)
                if (zipEntry.FileName.StartsWith(prefix))
                    _zip.RemoveEntry(zipEntry);
        }

        public void CopyFile(string source, string target, string rootPath, ref string err)
        {
            var data = GetBinaryData(source, ref err);
            // The entries are resolved as given, not through GetZipRelPath. When the source cannot
            // be read, data is null and nothing is copied.
            if (data == null)
            {
                if (string.IsNullOrEmpty(err)) err = $"Could not read file: {source}";
                return;
            }
            if (_zip.ContainsEntry(target))
                _zip.UpdateEntry(target, data);
            else
                _zip.AddEntry(target, data);
        }

        private byte[] ExtractEntry(ZipEntry entry)
        {
            bool TryExtract(ZipEntry o, Stream s)
            {
                try
                {
                    o.Extract(s);
                    return true;
                }
                catch (BadStateException)
                {
                    return false;
                }
            }

            using (var stream = new MemoryStream())
            {
                // another hack. this time for a faulty zip file where the zip
                // appeared to be damaged. in some rare cases this throws a BadStateException
                // which seems to be a failure of the zip archiving component
                if (!TryExtract(entry, stream))
                {
                    // If extraction throws BadStateException, the archive is saved back to its own
                    // source and extraction is retried once; a second failure is not reported and
                    // yields whatever bytes the stream holds.
                    _zip.Save();
                    TryExtract(entry, stream);
                }

                // ToArray copies the whole buffer whatever the position, so setting the position
                // has no effect on the result.
                stream.Position = 0;
                return stream.ToArray();
            }
        }

        /// <summary>
        /// Checks if the file at path is an xor encoded zip file
        /// </summary>
        public static bool IsXorZipFile(string path)
        {
            try
            {
                if (!File.Exists(path)) return false;
                using (var zipStream = GetXorStream(path))
                {
                    // Reports false both for missing files and for content that fails the zip
                    // check. Exceptions from opening the file also give false.
                    return ZipFile.IsZipFile(zipStream, false);
                }
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Method that creates the ZipFile by reading the decoded data
        /// of the xor encoded file into memory.
        /// </summary>
        /// <param name="path">path to xor encoded zip file</param>
        /// <returns>created ZipFile </returns>
        private static ZipFile CreateZipFile(string path)
        {
            // The whole decoded content is read into memory and the file stream is disposed at
            // once. A single Read call is relied on to fill the buffer.
            var stream = GetXorStream(path);
            var data = new byte[stream.Length];
            stream.Read(data, 0, data.Length);
            stream.Dispose();
            // use MemoryStream to keep this file from locking the mod file
            return ZipFile.Read(new MemoryStream(data));
        }

        private static XorStream GetXorStream(string path)
        {
            // Starts reading at the start of the file so ZipFile sees the archive from byte 0.
            return new XorStream(path)
            {
                Position = 0
            };
        }

        /// <summary>
        /// Static method for GetZipRelPath that also supports Library\ prefixing of files
        /// </summary>
        private static string GetZipRelPath(string relPath, bool isDirectory, bool isInLibraryFolder)
        {
            if (string.IsNullOrEmpty(relPath)) return relPath;
            relPath = ReplaceDirectoryUp(relPath);
            relPath = relPath.Replace("\\", "/");
            relPath = isDirectory && !relPath.EndsWith("/") ? relPath + "/" : relPath;
            // The "Library/" prefix is added only once, so a moniker that already starts with it
            // is left unchanged.
            relPath = isInLibraryFolder && !relPath.StartsWith("Library/") ? "Library/" + relPath : relPath;
            // Collapses doubled separators that the joins above can produce, such as "Library//x"
            // from a moniker starting with "/".
            return relPath.Replace("//", "/");
        }


        /// <summary>
        /// Resolves the ..\ parts of a path for zips
        /// </summary>
        private static string ReplaceDirectoryUp(string path)
        {
            if (string.IsNullOrEmpty(path)) return path;
            // Each pass removes one "x/../" pair by cutting from the previous separator up to the
            // end of "/../". Example: "a/b/../c" becomes "a/c". Backslash forms are handled before
            // slash forms.
            while (path.Contains("\\..\\") || path.Contains("/../"))
            {
                var last = path.IndexOf("\\..\\", StringComparison.InvariantCulture);
                if (last == -1) last = path.IndexOf("/../", StringComparison.InvariantCulture);
                var substring = path.Substring(last + 4);
                var substring2 = path.Substring(0, last);
                var y = substring2.LastIndexOf("\\", StringComparison.InvariantCulture);
                if (y == -1) y = substring2.LastIndexOf("/", StringComparison.InvariantCulture);
                // When no separator precedes the "..", y is -1 and the whole prefix is dropped, so
                // "b/../c" becomes "c".
                substring2 = substring2.Substring(0, y + 1);
                path = substring2 + substring;
            }

            return path;
        }

        /// <summary>
        /// Transforms the Stream from xaml files into a string for the xaml desc content.
        /// </summary>
        /// <param name="stream">the stream the data is saved in, reading in UTF-8</param>
        private static string StreamToString(Stream stream, ref string error)
        {
            if (stream == null)
            {
                error += "Stream is null.";
                return null;
            }

            try
            {
                // The stream is rewound because Extract leaves it positioned at the end of the
                // written data.
                stream.Position = 0;
                using (var reader = new StreamReader(stream, System.Text.Encoding.UTF8))
                {
                    var str = reader.ReadToEnd();
                    reader.Close();
                    stream.Close();
                    return str;
                }
            }
            catch (Exception)
            {
                // Here error is replaced rather than appended, so earlier messages are lost.
                error = "Could not read file";
            }

            return null;
        }

        public void Dispose()
        {
            _zip.Dispose();
        }
    }
}
