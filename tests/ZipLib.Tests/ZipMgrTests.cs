using System;
using System.IO;
using System.Text;
using Ionic.Zip;
using ZipLib;
using Xunit;

namespace ZipLib.Tests
{
    public class ZipMgrTests : IDisposable
    {
        readonly string _dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly string _library;

        public ZipMgrTests()
        {
            _library = Path.Combine(_dir, "lib");
            Directory.CreateDirectory(Path.Combine(_library, "Desc"));
            File.WriteAllText(Path.Combine(_library, "library_info.xml"), "<Info Version='3'/>");
            File.WriteAllText(Path.Combine(_library, "Desc", "desc.de.xaml"), "<TextBlock Text='Bibliothek'/>");
        }

        public void Dispose() => Directory.Delete(_dir, true);

        string PathOf(string name) => Path.Combine(_dir, name);

        string LibraryZip()
        {
            string error;
            Assert.True(ZipMgr.LibraryToZip(_library, PathOf("library.splib"), out error), error);
            return PathOf("library.splib");
        }

        [Fact]
        public void LibraryFolderSavedAsZipIsEncodedAndReopens()
        {
            var zipPath = LibraryZip();
            Assert.NotEqual((byte)'P', File.ReadAllBytes(zipPath)[0]);
            Assert.True(ZipMgr.IsZipFile(zipPath));
            string error = "";
            Assert.Equal("<TextBlock Text='Bibliothek'/>", ZipMgr.GetLibraryDescriptionXamlText(zipPath, "de", "en", ref error));
            using (var zip = ZipMgr.GetZipFile(zipPath))
            {
                Assert.True(ZipMgr.ContainsDirectory(zip, "Desc"));
                Assert.Equal(new[] { "desc.de.xaml" }, ZipMgr.EnumerateFiles(zip, "Desc", "desc", ".xaml"));
                Assert.Equal("<Info Version='3'/>", ZipMgr.GetLibraryInfoTextFromZip(zip, ref error));
            }
            using (var xorZip = new XorZipFile(zipPath))
                Assert.Equal("<Info Version='3'/>", xorZip.GetStringData("library_info.xml", ref error));
        }

        [Fact]
        public void PlainZipIsReadAsItIs()
        {
            using (var zip = new ZipFile())
            {
                zip.AddEntry("Library/library_info.xml", "<Info/>");
                zip.Save(PathOf("plain.zip"));
            }
            string error = "";
            using (var zip = ZipMgr.GetZipFile(PathOf("plain.zip")))
                Assert.Equal("<Info/>", ZipMgr.GetTextFromZip(zip, "library_info.xml", ref error));
            Assert.False(ZipMgr.IsZipFile(Path.Combine(_library, "library_info.xml")));
        }

        [Fact]
        public void ZipWithoutLibraryFolderIsEnumerated()
        {
            using (var zip = new ZipFile())
            {
                zip.AddDirectoryByName("Desc/Sub");
                zip.AddEntry("Desc/desc.de.xaml", "<TextBlock/>");
                Assert.Equal(new[] { "desc.de.xaml" }, ZipMgr.EnumerateFiles(zip, "Desc", "desc", ".xaml"));
                Assert.Equal(new[] { "Sub/" }, ZipMgr.EnumerateDirectories(zip, "Desc"));
                zip.AddEntry("a.xml", "<A/>");
                Assert.Equal(new[] { "a.xml" }, ZipMgr.EnumerateFiles(zip, "", null, "*"));
            }
        }

        [Fact]
        public void ChangedZipLibraryIsSavedAndReopened()
        {
            var zipPath = LibraryZip();
            using (var zip = ZipMgr.GetZipFile(zipPath))
            {
                ZipMgr.CreateFile(zip, "Library/Profiles/p1.xml", "<Profile/>", zipPath);
                ZipMgr.SaveLibrary(zip, zipPath);
                string err = "";
                Assert.Equal("<Info Version='3'/>", ZipMgr.GetLibraryInfoTextFromZip(zip, ref err));
            }
            string error = "";
            Assert.Equal("<Profile/>", ZipMgr.GetTextFromZip(ZipMgr.GetZipFile(zipPath), "Profiles\\p1.xml", ref error));

            using (var xorZip = new XorZipFile(zipPath))
            {
                xorZip.CreateFile("Library/Profiles/p2.xml", "<Profile2/>", zipPath);
                xorZip.Save(zipPath);
            }
            using (var xorZip = new XorZipFile(zipPath))
                Assert.Equal("<Profile2/>", xorZip.GetStringData("Profiles/p2.xml", ref error).TrimStart('\uFEFF'));
        }

        [Fact]
        public void ZipHeldLibraryIsExported()
        {
            var zipPath = LibraryZip();
            string error = "";
            using (var zip = ZipMgr.GetZipFile(zipPath))
                Assert.True(ZipMgr.LibraryToZip(zip, PathOf("export1.zip"), ref error), error);
            using (var xorZip = new XorZipFile(zipPath))
                Assert.True(xorZip.LibraryToZip(PathOf("export2.zip"), ref error), error);

            // A .splib export copies the working folder's library.splib, also over a file that exists.
            var cwd = Environment.CurrentDirectory;
            Directory.CreateDirectory(PathOf("Library"));
            File.Copy(zipPath, PathOf("Library/library.splib"));
            File.WriteAllText(PathOf("export3.splib"), "old");
            File.WriteAllText(PathOf("export4.splib"), "old");
            Environment.CurrentDirectory = _dir;
            try
            {
                using (var zip = ZipMgr.GetZipFile(zipPath))
                    Assert.True(ZipMgr.LibraryToZip(zip, PathOf("export3.splib"), ref error), error);
                using (var xorZip = new XorZipFile(zipPath))
                    Assert.True(xorZip.LibraryToZip(PathOf("export4.splib"), ref error), error);
            }
            finally { Environment.CurrentDirectory = cwd; }

            foreach (var export in new[] { "export1.zip", "export2.zip", "export3.splib", "export4.splib" })
            {
                Assert.Equal("<TextBlock Text='Bibliothek'/>", ZipMgr.GetLibraryDescriptionXamlText(PathOf(export), "fr", "de", ref error));
                Assert.Equal("<Info Version='3'/>", Text(ZipMgr.GetStreamFromZip(PathOf(export), "library_info.xml", ref error)));
            }
        }

        [Fact]
        public void SameArchiveIsExtractedTwice()
        {
            var zipPath = LibraryZip();
            string error = "", xml = "";
            ZipMgr.ExtractJALSANORZip(zipPath, PathOf("tmp"), ref error, ref xml);
            Assert.NotNull(ZipMgr.ExtractJALSANORZip(zipPath, PathOf("tmp"), ref error, ref xml));
            Assert.Equal("", error);
        }

        static string Text(Stream stream)
        {
            if (stream == null)
                return null;
            using (var reader = new StreamReader(stream))
                return reader.ReadToEnd();
        }

        static byte[] Gz(string text)
        {
            var ms = new MemoryStream();
            using (var gz = new System.IO.Compression.GZipStream(ms, System.IO.Compression.CompressionMode.Compress))
            {
                var b = Encoding.UTF8.GetBytes(text);
                gz.Write(b, 0, b.Length);
            }
            return ms.ToArray();
        }

        void AssertProject(string path, bool withLibrary, string slaves)
        {
            string error = "";
            Assert.True(ZipMgr.IsZipFile(path));
            Assert.Equal("<DocInfo/>", Text(ZipMgr.GetDocumentInfoFromZip(path, ref error)));
            using (var reader = new StreamReader(ZipMgr.GetDocumentFromZip(path, ref error)))
                Assert.Equal("<Document/>", reader.ReadToEnd());
            Assert.Equal(withLibrary, ZipMgr.ContainsLibrary(path, ref error));
            Assert.Equal(slaves, Text(ZipMgr.GetSlavesAndProfilesFromZip(path, ref error)));
        }

        [Fact]
        public void ProjectIsSavedWithAndWithoutLibraryAndReopened()
        {
            string error = "";
            Assert.True(ZipMgr.DocumentToZip(Gz("<Document/>"), "gz", "<DocInfo/>", "", PathOf("p0.spl2"), "<Slaves/>", ref error), error);
            AssertProject(PathOf("p0.spl2"), false, "<Slaves/>");

            Assert.True(ZipMgr.DocumentToZip(Gz("<Document/>"), "gz", "<DocInfo/>", _library, PathOf("p1.spl2"), "<Slaves/>", ref error), error);
            AssertProject(PathOf("p1.spl2"), true, null);

            Assert.True(ZipMgr.DocumentToZip(Gz("<Document/>"), "gz", "<DocInfo/>", LibraryZip(), PathOf("p2.spl2"), "<Slaves/>", ref error), error);
            AssertProject(PathOf("p2.spl2"), true, null);
            using (var zip = ZipMgr.GetZipFile(PathOf("p2.spl2")))
                Assert.Equal("<Info Version='3'/>", ZipMgr.GetLibraryInfoTextFromZip(zip, ref error));

            Assert.False(ZipMgr.DocumentToZip(Gz("x"), "gz", "<DocInfo/>", PathOf("none"), PathOf("p3.spl2"), null, ref error));
            Assert.Contains("is not directory or zip file", error);
        }
    }
}
