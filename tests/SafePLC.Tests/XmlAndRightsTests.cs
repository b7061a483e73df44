using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Runtime.Serialization;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.UserRights;
using SafePLC.MVVM.Model;
using UserManagementService;
using Xunit;
using ZipLib;

namespace SafePLC.Tests
{
    // Inside the namespace: SafePLC.LibraryProvider (the namespace of 031) would hide the class.
    using LibraryProvider = SafePLC.MVVM.Model.LibraryProvider;

    // The library's XML files as the core reads them; each test writes its files into a temp folder.
    // Without a WPF application the localized texts are null, so an error is "file: " or
    // "file(line): " followed by the (empty) text, or the missing path.
    public class XmlVersionCheckTests : IDisposable
    {
        private readonly string _dir = Path.Combine(Path.GetTempPath(), "SafePLC.Tests.Xml." + Guid.NewGuid().ToString("N"));

        public XmlVersionCheckTests()
        {
            Directory.CreateDirectory(_dir);
            // Under xunit there is no entry assembly; the program's version is that of its exe.
            FieldInfo appVersion = typeof(AppInfo).GetField("_appVersion", BindingFlags.NonPublic | BindingFlags.Static);
            if (appVersion.GetValue(null) == null)
                appVersion.SetValue(null, new Version(1, 7, 1, 7889));
        }

        public void Dispose()
        {
            Directory.Delete(_dir, true);
        }

        private void Write(string relPath, string xml)
        {
            string path = Path.Combine(_dir, relPath);
            Directory.CreateDirectory(Path.GetDirectoryName(path));
            File.WriteAllText(path, xml);
        }

        private void WriteLibraryInfo(string version)
        {
            Write("library_info.xml", "<LibraryInfo Version=\"" + version + "\"><Branding>Default</Branding><LibVersion>1.0</LibVersion></LibraryInfo>");
        }

        [Fact]
        public void ALibraryOfANewerProgramIsNotLoaded()
        {
            WriteLibraryInfo("99.0");
            Write("def_folder_library.xml", "<Root Version=\"1\"><Folder Id=\"ID_Library_Root\" /></Root>");
            var provider = new LibraryProvider();
            string error = "";

            Assert.False(provider.LoadLibrary(ref error, _dir));
            Assert.Equal("library_info.xml: " + Environment.NewLine, error);
            Assert.Null(provider.LibrarySystem);
        }

        [Fact]
        public void AZippedLibraryIsReadFromInsideTheZip()
        {
            WriteLibraryInfo("0.1");
            string zip = Path.Combine(Path.GetTempPath(), Path.GetFileName(_dir) + ".splib");
            string zipError;
            Assert.True(ZipMgr.LibraryToZip(_dir, zip, out zipError));
            File.Move(zip, Path.Combine(_dir, "library.splib"));
            zip = Path.Combine(_dir, "library.splib");

            string error = "";
            var root = XmlExtension.LoadXmlWithVersionCheck(zip, "library_info.xml", ref error, "LibraryInfo");

            Assert.Equal("", error);
            Assert.Equal("Default", (string)root.Element("Branding"));
        }

        [Fact]
        public void OlderAndFormatVersionsAreAcceptedAndTheRootKnowsItsFile()
        {
            WriteLibraryInfo("0.1");
            Write("def_folder_library.xml", "<Root Version=\"1\"><Folder Id=\"ID_Library_Root\" /></Root>");
            string error = "";

            var info = XmlExtension.LoadXmlWithVersionCheck(_dir, "library_info.xml", ref error, "LibraryInfo");
            var folder = XmlExtension.LoadXmlWithVersionCheck(_dir, "def_folder_library.xml", ref error, "Root");

            Assert.Equal("", error);
            Assert.Equal("library_info.xml", (string)info.Attribute("FilePathForXmlLine"));
            Assert.NotNull(folder);
        }

        [Fact]
        public void AnotherRootBrokenXmlOrAMissingFileGiveNoRootAndAreReported()
        {
            Write("library_structure.xml", "<Root Version=\"1\" />");
            Write("broken.xml", "<Root Version=\"1\">");

            string error = "";
            Assert.Null(XmlExtension.LoadXmlWithVersionCheck(_dir, "library_structure.xml", ref error, "LibraryStructures"));
            Assert.Equal("library_structure.xml: " + Environment.NewLine, error);

            error = "";
            Assert.Null(XmlExtension.LoadXmlWithVersionCheck(_dir, "broken.xml", ref error));
            Assert.StartsWith("broken.xml: ", error);

            error = "";
            Assert.Null(XmlExtension.LoadXmlWithVersionCheck(_dir, "missing.xml", ref error));
            Assert.EndsWith(Path.Combine(_dir, "missing.xml") + "\n", error);
        }

        [Fact]
        public void TheEditableDocumentFormRefusesANewerFileToo()
        {
            Write("def_profile.xml", "<Root Version=\"99.0\" />");
            string error = "";

            Assert.Null(XmlExtension.LoadXmlDocumentWithVersionCheck(_dir, "def_profile.xml", ref error, "Root"));
            Assert.Equal("def_profile.xml: " + Environment.NewLine, error);
        }

        [Fact]
        public void LibraryObjectsAreReadAcrossIncludedFilesAndAnObjectWithoutIdIsReportedWithItsLine()
        {
            Write("def_folder_library.xml", "<Root Version=\"1\"><Folder Id=\"ID_Root\"><Include File=\"Blocks/def_blocks.xml\" /></Folder></Root>");
            Write("Blocks/def_blocks.xml", "<Root Version=\"1\">\n<Folder Id=\"ID_Blocks\">\n<Folder DisplayName=\"no id\" />\n</Folder>\n</Root>");
            var dict = new Dictionary<string, LibraryObject>();
            string error = "";

            LibraryObject root = XmlExtension.GetLibraryObjectFromXml(_dir, "def_folder_library.xml", null, ref dict, ref error);

            Assert.Equal("ID_Blocks", root.Children.Single().Id);
            Assert.Equal("Blocks/def_blocks.xml", dict["ID_Blocks"].Path);
            Assert.Equal(new[] { "ID_Root", "ID_Blocks" }, dict.Keys);
            Assert.Equal("Blocks/def_blocks.xml(3): " + Environment.NewLine, error);
        }
    }

    // The user database is the one the plug-in ships and reads beside itself (engineer, viewer and
    // admin1 in the groups Viewer, Engineer and Administrator); these tests only read it.
    public class UserRightsTests
    {
        // The core's start makes the manager with new UserRightsManager(), which finds the service
        // among all types of UserManagementService.dll; under Mono the plug-in's dialogs (WPF
        // controls) cannot load over the stand-in, so the test hands the manager the plug-in's
        // service as that constructor would.
        private static UserRightsManager NewManager()
        {
            var rights = (UserRightsManager)FormatterServices.GetUninitializedObject(typeof(UserRightsManager));
            typeof(UserRightsManager).GetProperty("UserDatabaseService").SetValue(rights, new SampleUserManagementService());
            return rights;
        }

        [Fact]
        public void TheStartUserGetsTheRightsOfItsDatabaseGroup()
        {
            // MainVM takes the service's user when the database allows no change of user.
            var rights = NewManager();
            Assert.False(rights.UserDatabaseService.CanChangeUserManually);

            User user = rights.GetCurrentUser();
            Guid item = Guid.NewGuid();

            Assert.Equal("engineer", user.Name);
            Assert.Equal("Engineer", user.Group.Name);
            Assert.True(user.GetCanRead(item));
            Assert.True(user.GetCanWrite(item));
            Assert.False(user.GetCanLink(item));
        }

        [Fact]
        public void EachDatabaseGroupHoldsItsUsersAndItsRights()
        {
            List<UserGroup> groups = NewManager().GetUserGroupsFromDatabase();

            Assert.Equal(new[] { "Viewer", "Engineer", "Administrator" }, groups.Select(g => g.Name));
            Assert.Equal(new[] { "engineer" }, groups[1].UserList.Select(u => u.Name));
            Assert.Same(groups[1], groups[1].UserList[0].Group);
            Assert.Equal(new Permissions(true, true, false), groups[1].DefaultPermissions);
            Assert.Equal(new Permissions(true, true, true), groups[2].DefaultPermissions);
        }

        [Fact]
        public void AnOverrideOfOneItemIsDroppedWhenItIsBackAtTheGroupRights()
        {
            User user = NewManager().GetCurrentUser();
            Guid item = Guid.NewGuid();

            user.SetCanWrite(item, false);
            Assert.False(user.GetCanWrite(item));
            Assert.True(user.GetCanWrite(Guid.NewGuid()));

            user.SetCanWrite(item, true);
            Assert.Empty(user.UserRights);
        }
    }
}
