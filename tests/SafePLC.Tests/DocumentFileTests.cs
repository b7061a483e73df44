using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SafePLC.Core.Commands;
using SafePLC.MVVM.ViewModel.Document;
using SafePLCBase.Core.Utilities;
using Xunit;

namespace SafePLC.Tests
{
    // Inside the namespace: 002's global namespace Utils would hide an alias of the file.
    using Utils = SafePLC.Core.Utilities.Utils;

    public class DocumentFileTests
    {
        // The open and save commands pick their format by the extension; a SafePMT project is
        // opened from .pmt and written back as the packed .spl2 document.
        [Fact]
        public void ExtensionsChooseTheOpenAndSaveFormats()
        {
            Assert.Equal(DocumentFileExtension.K2S4, Utils.GetDocumentExtensionFromFileName("line.pmt"));
            Assert.Equal(DocumentFileExtension.SafePLC2, Utils.GetDocumentExtensionFromFileName("line.spl2"));
            Assert.Equal(DocumentFileExtension.SP2, Utils.GetDocumentExtensionFromFileName("Plant.SPL2"));
            Assert.Equal(DocumentFileExtension.SafePLC3, Utils.GetDocumentExtensionFromFileName("Plant.spl2l"));
            Assert.Equal(DocumentFileExtension.CompactXml, Utils.GetDocumentExtensionFromFileName("Plant.xml2"));
            Assert.Equal(DocumentFileExtension.unknown, Utils.GetDocumentExtensionFromFileName("Plant.5"));
            Assert.Equal(DocumentFileExtension.unknown, Utils.GetDocumentExtensionFromFileName("Plant"));
        }

        // The preselected filter of a dialog is the one of the file's extension; the open dialog
        // lists no PDF, so a PDF name falls back to the first filter.
        [Fact]
        public void FilterIndexPointsAtTheFilterOfTheExtension()
        {
            string[] save = Utils.GetDocumentFilterString(true).Split('|');
            Assert.Equal("*.pdf", save[2 * Utils.GetFilterIndexForFileDialog("Document.pdf", true) - 1]);
            string[] open = Utils.GetDocumentFilterString(false).Split('|');
            Assert.Equal("*.pmt", open[2 * Utils.GetFilterIndexForFileDialog(Utils.SaveDocumentSettingsToExtension(SaveDocumentSetting.Project)) - 1]);
            Assert.Equal(1, Utils.GetFilterIndexForFileDialog("Document.pdf"));
        }
    }

    // The file jobs of the program's core on its one document: open and save go through the
    // command registry.
    [Collection("UndoRoot")]
    public class ProjectFileTests : IDisposable
    {
        private readonly string _dir = Path.Combine(CoreSession.TempDir, Path.GetRandomFileName());

        public ProjectFileTests()
        {
            // Started here, before a test method naming the registry is compiled.
            CoreSession.Enter();
            Directory.CreateDirectory(_dir);
            CoreSession.Dialog.Messages.Clear();
            CoreSession.Dialog.Answer = MessageBoxResult.No;
        }

        public void Dispose()
        {
            CoreSession.Leave();
        }

        // Saving is refused without the dongle; the test begins behind that check, with the save itself.
        private static bool Save(string path)
        {
            MethodInfo onExecute = typeof(SaveDocumentAsCommand).GetMethod("OnExecute", BindingFlags.NonPublic | BindingFlags.Instance);
            return (bool)onExecute.Invoke(Commands.SaveDocumentAsCommand, new object[] { path });
        }

        // Text outside ASCII is read back as it was saved.
        [Fact]
        public void AProjectIsReopenedWithTheLettersOfItsTexts()
        {
            string path = Path.Combine(_dir, "Plant.spl2");
            CoreSession.Main.DocVM.DeveloperName = "Jürgen Groß";
            Assert.True(Save(path));

            Assert.True(Commands.OpenDocumentCommand.TryExecute(path));

            Assert.Equal("Jürgen Groß", CoreSession.Main.DocVM.DeveloperName);
        }

        [Fact]
        public void AProjectIsOpenedSavedAndReopenedWithItsContent()
        {
            string first = Path.Combine(_dir, "Plant.spl2");
            CoreSession.Main.DocVM.DeveloperName = "Ada";
            Assert.True(Save(first));

            Assert.True(Commands.OpenDocumentCommand.TryExecute(first));
            DocumentVM opened = CoreSession.Main.DocVM;
            Assert.Equal("Ada", opened.DeveloperName);
            Assert.Equal("Plant", opened.Name);
            Assert.Equal(first, CoreSession.Main.CurrentFilePath);
            Assert.False(opened.IsDocumentDirty);

            string second = Path.Combine(_dir, "Plant 2.spl2");
            opened.DeveloperName = "Grace";
            Assert.True(Save(second));
            Assert.True(Commands.OpenDocumentCommand.TryExecute(second));
            Assert.NotSame(opened, CoreSession.Main.DocVM);
            Assert.Equal("Grace", CoreSession.Main.DocVM.DeveloperName);
            // The saved document was still dirty (the save ran behind the command): the user was
            // asked whether to save it, and nothing else.
            Assert.All(CoreSession.Dialog.Messages, m => Assert.StartsWith("IDS_Save_Changes", m));
        }

        // A document opened from XML keeps the folder it came from as its saved path.
        [Fact]
        public void AnXmlProjectIsReopenedWithItsFullPath()
        {
            string path = Path.Combine(_dir, "Plant.xml");
            Assert.True(Save(path));

            Assert.True(Commands.OpenDocumentCommand.TryExecute(path));

            Assert.Equal(path, CoreSession.Main.DocVM.SavedToFileFullPath);
        }

        // The project keeps its own list of user groups; opened, each group takes the users of the
        // database group of its name, whatever the order of the project's list.
        [Fact]
        public void AnOpenedProjectGetsTheUsersOfTheDatabaseGroupOfEachOfItsGroups()
        {
            string path = Path.Combine(_dir, "Plant.spl2");
            CoreSession.Main.DocVM.ModelAsDocumentM.UserGroups.Reverse();
            Assert.True(Save(path));

            Assert.True(Commands.OpenDocumentCommand.TryExecute(path));

            var groups = CoreSession.Main.DocVM.ModelAsDocumentM.UserGroups;
            Assert.Equal(new[] { "Administrator", "Engineer", "Viewer" }, groups.Select(g => g.Name));
            Assert.Equal(new[] { "admin1", "engineer", "viewer" }, groups.Select(g => g.UserList.Single().Name));
        }

        [Fact]
        public void TheSaveCommandRefusesWithoutTheDongle()
        {
            string path = Path.Combine(_dir, "Plant.spl2");

            Assert.False(Commands.SaveDocumentAsCommand.TryExecute(path));

            Assert.False(File.Exists(path));
            Assert.StartsWith("IDS_Hardlock_Not_Found", CoreSession.Dialog.Messages.Single());
        }

        [Fact]
        public void ASaveToAPlaceThatCannotBeWrittenIsReportedAndLeavesNoFile()
        {
            string notAFolder = Path.Combine(_dir, "file");
            File.WriteAllText(notAFolder, "");
            string path = Path.Combine(notAFolder, "Plant.spl2");

            Assert.False(Save(path));

            Assert.False(File.Exists(path));
            Assert.Contains(notAFolder, CoreSession.Dialog.Messages.Single());
        }

        [Fact]
        public void AFileOfUnknownFormatOrNoProjectInsideIsRefusedAndTheDocumentStays()
        {
            DocumentVM before = CoreSession.Main.DocVM;
            before.IsDocumentDirty = false;
            string text = Path.Combine(_dir, "Plant.txt");
            string broken = Path.Combine(_dir, "Plant.spl2");
            File.WriteAllText(text, "text");
            File.WriteAllText(broken, "no zip");

            Assert.False(Commands.OpenDocumentCommand.TryExecute(text));
            Assert.Contains("not supported", CoreSession.Dialog.Messages.Single());
            Assert.False(Commands.OpenDocumentCommand.TryExecute(broken));
            Assert.Equal(2, CoreSession.Dialog.Messages.Count);

            Assert.Same(before, CoreSession.Main.DocVM);
        }

        [Fact]
        public void CancellingTheSaveQuestionKeepsTheChangedDocument()
        {
            string path = Path.Combine(_dir, "Plant.spl2");
            Assert.True(Save(path));
            DocumentVM changed = CoreSession.Main.DocVM;
            changed.IsDocumentDirty = true;
            CoreSession.Dialog.Answer = MessageBoxResult.Cancel;

            Assert.False(Commands.OpenDocumentCommand.TryExecute(path));

            Assert.Same(changed, CoreSession.Main.DocVM);
            Assert.True(changed.IsDocumentDirty);
        }

        // Closing the window stops at Cancel of the save question: the auto-recovery copy stays.
        [Fact]
        public void CancellingTheSaveQuestionAtCloseKeepsTheRecoveryCopy()
        {
            string recovery = AppInfo.Paths.AutoRecoveryFilePath;
            Directory.CreateDirectory(Path.GetDirectoryName(recovery));
            File.WriteAllText(recovery, "");
            CoreSession.Main.DocVM.IsDocumentDirty = true;
            CoreSession.Dialog.Answer = MessageBoxResult.Cancel;

            Assert.False(Commands.CloseWindowCommand.TryExecute(null));

            Assert.True(File.Exists(recovery));
        }
    }
}
