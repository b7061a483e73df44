using System;
using System.IO;
using System.Linq;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.LoggerTransports;
using SafePLC.Common.Settings;
using ZipLib;
using Xunit;

namespace SafePLC.LibraryDataProvider.Tests
{
    public class LibraryDataProviderTests
    {
        /// <summary>
        /// Each call builds its own cache, so no pending change or registration carries over from
        /// one test to another.
        /// </summary>
        private static LibraryDataProvider CreateProvider() =>
            new LibraryDataProvider(new LibraryDataProviderCache(), new LoggerFactory(new SettingsService(), new DummyLoggerTransport()));

        [Fact]
        public void Folder_library_is_listed_read_changed_saved_and_its_revision_updated()
        {
            string folder = TestLibrary.Create();
            var provider = CreateProvider();

            Assert.True(provider.Register("client", folder));
            // In a folder library the entries are listed under Main/. Folders end in "/", and this
            // is the order expected.
            Assert.Equal(new[] { "Main/", "Main/Combinations/", "Main/Combinations/EC1/", "Main/Combinations/EC1/def_ec1.xml",
                    "Main/Devices/", "Main/Devices/DEV1/", "Main/Devices/DEV1/def_dev1.xml", "Main/library_structure.xml" },
                provider.GetLibraryStructure());
            // Reads accept a path without the Main/ prefix.
            Assert.StartsWith("<Root>", provider.GetStringData("library_structure.xml"));

            provider.CreateFile("Main/Devices/DEV1/note.txt", "new");
            // The new content is served from the cache; anything else waits for the save.
            Assert.Equal("new", provider.GetStringData("Main/Devices/DEV1/note.txt"));
            // While a change is pending, listing the structure fails and reports how many changes
            // wait for the save.
            Assert.Contains("1 pending changes", Assert.Throws<ApplicationException>(() => provider.GetLibraryStructure()).Message);

            Assert.True(provider.SaveLibrary());
            Assert.Equal("new", File.ReadAllText(Path.Combine(folder, "Devices", "DEV1", "note.txt")));
            Assert.Contains("Main/Devices/DEV1/note.txt", provider.GetLibraryStructure());

            provider.UpdateLibraryRevision();
            provider.UpdateLibraryRevision();
            // Each update appends one line, so two calls give two lines.
            Assert.Equal(2, File.ReadAllLines(Path.Combine(folder, "library.splib.rev")).Length);
            // The revision file lies beside the library and is never listed with it.
            Assert.DoesNotContain(provider.GetLibraryStructure(), x => x.EndsWith(".rev"));
        }

        [Fact]
        public void Splib_library_is_read_changed_saved_and_read_back()
        {
            // The archive is built next to the test folder from its Main folder. Its entries are
            // listed under Library/ instead of Main/.
            string splib = Path.Combine(Path.GetDirectoryName(TestLibrary.Create()), "library.splib");
            Assert.True(ZipMgr.LibraryToZip(Path.Combine(Path.GetDirectoryName(splib), "Main"), splib, out _));
            var provider = CreateProvider();

            Assert.True(provider.Register("", splib));
            Assert.Contains("Library/Combinations/EC1/def_ec1.xml", provider.GetLibraryStructure());
            Assert.Contains("Encoder pair 1", provider.GetStringData("Combinations/EC1/def_ec1.xml"));

            // These four bytes read back as "<a/>" below.
            provider.CreateFile("Library/added.xml", new byte[] { 60, 97, 47, 62 });
            provider.SaveLibrary();
            provider.UpdateLibraryRevision();

            var reopened = CreateProvider();
            reopened.Register("", splib);
            // A fresh provider reads the archive itself, so the saved file must be inside it.
            Assert.Equal("<a/>", reopened.GetStringData("added.xml"));
            Assert.Single(File.ReadAllLines(splib + ".rev"));
        }

        [Fact]
        public void Folder_named_like_the_library_is_created_and_written_inside_the_library()
        {
            string folder = TestLibrary.Create();
            var provider = CreateProvider();
            provider.Register("", folder);

            // A folder named Main inside the library must not be taken for the library's own Main/
            // prefix. The file lands in Devices/Main.
            provider.CreateDirectory("Main/Devices/Main/");
            provider.CreateFile("Main/Devices/Main/def_main.xml", "<Root />");

            Assert.Equal("<Root />", File.ReadAllText(Path.Combine(folder, "Devices", "Main", "def_main.xml")));
        }

        [Fact]
        public void Copied_file_is_read_back_with_the_copied_content_before_the_save()
        {
            var provider = CreateProvider();
            provider.Register("", TestLibrary.Create());
            Assert.StartsWith("<Root Version", provider.GetStringData("Main/Devices/DEV1/def_dev1.xml"));

            provider.CreateFile("Main/Devices/DEV1/new.xml", new byte[] { 60, 97, 47, 62 });
            // Copying onto an existing file replaces its content, and before the save that content
            // comes from the cache.
            provider.CopyFile("Main/Devices/DEV1/new.xml", "Main/Devices/DEV1/def_dev1.xml");

            Assert.Equal("<a/>", provider.GetStringData("Main/Devices/DEV1/def_dev1.xml"));
        }

        [Fact]
        public void Removing_a_splib_folder_keeps_the_folders_whose_names_start_alike()
        {
            string splib = Path.Combine(Path.GetDirectoryName(TestLibrary.Create()), "library.splib");
            Assert.True(ZipMgr.LibraryToZip(Path.Combine(Path.GetDirectoryName(splib), "Main"), splib, out _));
            var provider = CreateProvider();
            provider.Register("", splib);

            // DEV is a prefix of the existing DEV1. Removing DEV must leave DEV1 and its file in
            // place.
            provider.CreateDirectory("Library/Devices/DEV");
            provider.CreateFile("Library/Devices/DEV/def_dev.xml", "<Device/>");
            provider.RemoveDirectory("Library/Devices/DEV");
            provider.SaveLibrary();

            Assert.DoesNotContain("Library/Devices/DEV/def_dev.xml", provider.GetLibraryStructure());
            Assert.Contains("Library/Devices/DEV1/def_dev1.xml", provider.GetLibraryStructure());
        }

        [Fact]
        public void Missing_library_or_file_gives_the_provider_errors()
        {
            var provider = CreateProvider();
            // An empty path gives false, while a folder that does not exist throws instead.
            Assert.False(provider.Register("", ""));
            Assert.Throws<DirectoryNotFoundException>(() => provider.Register("", "/no/such/library"));

            provider.Register("", TestLibrary.Create());
            var error = Assert.Throws<ApplicationException>(() => provider.GetBinaryData("Devices/missing.xml"));
            Assert.StartsWith("Failed to get binary data for 'Devices/missing.xml'", error.Message);
            // A path that leads out of the library with ".." is refused.
            Assert.Throws<ApplicationException>(() => provider.GetStringData("../outside.xml"));
        }
    }
}
