using System;
using System.IO;
using System.Linq;
using SafePLC.Core.Commands;
using SafePLC.MVVM.Model;
using Xunit;

namespace SafePLC.Tests
{
    // Inside the namespace: 031's namespace SafePLC.LibraryProvider would hide an alias of the file.
    using LibraryProvider = SafePLC.MVVM.Model.LibraryProvider;

    // The program's library provider takes another library (TestLibrary: one master device, two
    // function blocks) and goes back to its own after each test.
    [Collection("UndoRoot")]
    public class LibraryLoadTests : IDisposable
    {
        /// <summary>
        /// Each test instance has its own folder, so editing the copy never touches TestLibrary.
        /// </summary>
        private readonly string _copy = Path.Combine(CoreSession.TempDir, Path.GetRandomFileName());

        public LibraryLoadTests()
        {
            CoreSession.Enter();
            // Only messages raised by this test remain for the asserts.
            CoreSession.Dialog.Messages.Clear();
        }

        public void Dispose()
        {
            string error = "";
            // The error of this restoring load is not checked.
            Provider.LoadLibrary(ref error);
            CoreSession.Leave();
        }

        private static LibraryProvider Provider => SafePlcApi.Current.LibraryProvider;

        private string CopyOfTestLibrary()
        {
            foreach (string file in Directory.GetFiles(CoreSession.TestLibraryPath, "*", SearchOption.AllDirectories))
            {
                // Length + 1 also skips the separator after TestLibraryPath.
                // ".../TestLibrary/Blocks/def_out.xml" gives "Blocks/def_out.xml".
                string target = Path.Combine(_copy, file.Substring(CoreSession.TestLibraryPath.Length + 1));
                Directory.CreateDirectory(Path.GetDirectoryName(target));
                File.Copy(file, target);
            }
            return _copy;
        }

        [Fact]
        public void ALibraryLoadsItsObjectsAndThePaneShowsItsStructure()
        {
            string error = "";

            Assert.True(Provider.LoadLibrary(ref error, CoreSession.TestLibraryPath));

            Assert.Equal("", error);
            Assert.IsType<LibraryLogicalDevice>(Provider.GetLibraryObject("ID_Dev_Test"));
            // The children come in the order the library files list them.
            Assert.Equal(new[] { "ID_Dev_Test", "ID_Block_And", "ID_Block_Out" }, Provider.LibrarySystem.RootObject.Children.Select(c => c.Id));
            Assert.Equal("Default", SafePlcApi.Current.DeviceGroupDefinitions.Keys.Single());
            LibraryStructureFolder folder = Provider.LibrarySystem.LibraryStructures.Structures.Single().RootFolder.Folders.Single();
            Assert.Equal(new[] { "ID_Dev_Test", "ID_Block_And", "ID_Block_Out" }, folder.ItemList);
            // The pane shows the structure's folder; an item is listed once it has a visual item to
            // drop into the scheme (TestLibrary's objects have none).
            Assert.Empty(CoreSession.Main.LibraryVM.SchemesRootLibObjects[SchemeTypeM.Functional].Single().Children);
        }

        // A structure shown in two schemes is filed once, under the first of them.
        [Fact]
        public void AStructureOfTwoSchemesIsShownOnceInThePane()
        {
            string library = CopyOfTestLibrary();
            string structure = Path.Combine(library, "library_structure.xml");
            // Adds a second scheme, Groups, after the first SchemeFilter.
            File.WriteAllText(structure, File.ReadAllText(structure).Replace("</SchemeFilter>", "</SchemeFilter><SchemeFilter>Groups</SchemeFilter>"));
            string error = "";

            Assert.True(Provider.LoadLibrary(ref error, library));

            Assert.Single(CoreSession.Main.LibraryVM.SchemesRootLibObjects[SchemeTypeM.Functional]);
        }

        [Fact]
        public void AMissingLibraryIsReportedAndTheLoadedOneStays()
        {
            object before = Provider.LibrarySystem;
            string error = "";

            Assert.False(Provider.LoadLibrary(ref error, Path.Combine(CoreSession.TempDir, "no library")));

            // The error begins with the resource id, not with translated text.
            Assert.StartsWith("IDS_Library_Not_Found", error);
            // After a failed load, the library object in use is not replaced.
            Assert.Same(before, Provider.LibrarySystem);
        }

        // Loading turns undo off while it reads; a library whose root file holds no folder fails
        // to load and leaves undo on as it was.
        [Fact]
        public void ALibraryWithoutItsRootFolderIsNotLoadedAndUndoStaysOn()
        {
            string library = CopyOfTestLibrary();
            // The file is valid XML but holds no Folder.
            File.WriteAllText(Path.Combine(library, "def_folder_library.xml"), "<Root Version=\"1\" />");
            string error = "";

            Assert.False(Provider.LoadLibrary(ref error, library));

            // Undo must be turned back on even when loading fails.
            Assert.True(SafePLC.Core.UndoFw.UndoRoot.Current.IsUndoEnabled);
        }

        [Fact]
        public void ALibraryThatFailsToLoadIsReportedEachTimeAndTheLoadedOneStays()
        {
            object before = Provider.LibrarySystem;
            string library = CopyOfTestLibrary();
            // Here the root file is not XML at all.
            File.WriteAllText(Path.Combine(library, "def_folder_library.xml"), "no xml");
            string error = "";

            Assert.False(Provider.LoadLibrary(ref error, library));
            Assert.Same(before, Provider.LibrarySystem);
            // Loading the same path again must fail again.
            Assert.False(Provider.LoadLibrary(ref error, library));
        }

        [Fact]
        public void AnObjectIncludingAnUnknownIdIsReportedAndLeftOut()
        {
            string library = CopyOfTestLibrary();
            string outBlock = Path.Combine(library, "Blocks", "def_out.xml");
            File.WriteAllText(outBlock, File.ReadAllText(outBlock).Replace("</LogicalElement>", "<Include Id=\"ID_Missing\" /></LogicalElement>"));
            string error = "";

            Assert.True(Provider.LoadLibrary(ref error, library));

            Assert.StartsWith("IDS_Error_Include_Lib_Object_Not_Found", error);
            // Only the including object is dropped, and the load as a whole still succeeds.
            Assert.Null(Provider.GetLibraryObject("ID_Block_Out"));
            Assert.NotNull(Provider.GetLibraryObject("ID_Block_And"));
        }

        [Fact]
        public void ReloadingTheLibraryReadsItsChangedFiles()
        {
            string library = CopyOfTestLibrary();
            string error = "";
            Assert.True(Provider.LoadLibrary(ref error, library));
            // Showing the new block takes three edits: its file, an Include in the root folder,
            // and an Item in the structure.
            File.WriteAllText(Path.Combine(library, "Blocks", "def_not.xml"),
                "<Root Version=\"1\"><LogicalElement Id=\"ID_Block_Not\" DisplayName=\"NOT\" LogicalTypes=\"LogicalBlock\" /></Root>");
            string root = Path.Combine(library, "def_folder_library.xml");
            File.WriteAllText(root, File.ReadAllText(root).Replace("</Folder>", "<Include File=\"Blocks/def_not.xml\" /></Folder>"));
            string structure = Path.Combine(library, "library_structure.xml");
            File.WriteAllText(structure, File.ReadAllText(structure).Replace("</Folder>", "<Item>ID_Block_Not</Item></Folder>"));

            // The reload reads from the copy loaded above and picks up the three edits.
            Assert.True(Commands.ReloadLibraryCommand.TryExecute(null));

            Assert.Equal("ID_Block_Not", Provider.LibrarySystem.RootObject.Children.Last().Id);
            Assert.Equal("ID_Block_Not", Provider.LibrarySystem.LibraryStructures.Structures.Single().RootFolder.Folders.Single().ItemList.Last());
            // The reload raises no dialog message.
            Assert.Empty(CoreSession.Dialog.Messages);
        }
    }
}
