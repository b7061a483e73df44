// Stand-in for the package library SimplePackage.dll, which is not part of the sources: a
// project package is a zip archive of named files, optionally protected by a password (on
// DotNetZip).
using System;
using System.Collections.Generic;
using System.IO;
using Ionic.Zip;

namespace SimplePackage
{
    public class Package
    {
        private class Entry
        {
            public byte[] Data;
            public bool Compress;
        }

        private readonly Dictionary<string, Entry> _files = new Dictionary<string, Entry>();
        private readonly List<string> _order = new List<string>();

        /// <summary>Adds a file, or replaces the one of the same name.</summary>
        public void AddFile(string name, byte[] data, bool compress)
        {
            if (!_files.ContainsKey(name)) _order.Add(name);
            _files[name] = new Entry { Data = data ?? new byte[0], Compress = compress };
        }

        /// <summary>Writes the package; a password encrypts every file. 1 = saved, 0 = failed.</summary>
        public int SavePackage(string path, string password)
        {
            try
            {
                using (ZipFile zip = new ZipFile())
                {
                    if (!string.IsNullOrEmpty(password))
                    {
                        zip.Password = password;
                        zip.Encryption = EncryptionAlgorithm.PkzipWeak;
                    }
                    foreach (string name in _order)
                    {
                        ZipEntry e = zip.AddEntry(name, _files[name].Data);
                        if (!_files[name].Compress) e.CompressionLevel = Ionic.Zlib.CompressionLevel.None;
                    }
                    zip.Save(path);
                }
                return 1;
            }
            catch (Exception)
            {
                return 0;
            }
        }

        /// <summary>
        /// Reads a package. 1 = read; 0 = a password is needed or wrong; -1 = not a package.
        /// </summary>
        public int LoadPackage(string path, string password)
        {
            Dictionary<string, Entry> files = new Dictionary<string, Entry>();
            List<string> order = new List<string>();
            try
            {
                using (ZipFile zip = ZipFile.Read(path))
                {
                    foreach (ZipEntry e in zip)
                    {
                        if (e.IsDirectory) continue;
                        if (e.UsesEncryption && string.IsNullOrEmpty(password)) return 0;
                        MemoryStream ms = new MemoryStream();
                        if (e.UsesEncryption) e.ExtractWithPassword(ms, password); else e.Extract(ms);
                        files[e.FileName] = new Entry { Data = ms.ToArray(), Compress = true };
                        order.Add(e.FileName);
                    }
                }
            }
            catch (BadPasswordException)
            {
                return 0;
            }
            catch (Exception)
            {
                return -1;
            }
            _files.Clear();
            _order.Clear();
            foreach (string name in order) { _files[name] = files[name]; _order.Add(name); }
            return 1;
        }

        public List<string> FileNames()
        {
            return new List<string>(_order);
        }

        /// <summary>The content of a file of the package, or null.</summary>
        public byte[] GetFileContent(string name)
        {
            Entry e;
            return _files.TryGetValue(name, out e) ? e.Data : null;
        }
    }

    public static class CryptoProvider
    {
        /// <summary>MD5 of the text's UTF-8 bytes, as lower-case hex.</summary>
        public static string CalculateHashMD5(string text)
        {
            using (System.Security.Cryptography.MD5 md5 = System.Security.Cryptography.MD5.Create())
            {
                byte[] hash = md5.ComputeHash(System.Text.Encoding.UTF8.GetBytes(text ?? ""));
                return BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
            }
        }
    }
}
