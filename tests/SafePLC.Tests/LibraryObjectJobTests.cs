using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities.DragAndDrop;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;
using Xunit;

namespace SafePLC.Tests
{
    // Library objects on a new document of the test library (Compile), with its functional scheme
    // active, as the main window's library pane and property grid reach them.
    [Collection("UndoRoot")]
    public class LibraryObjectJobTests : IDisposable
    {
        private readonly string _library;
        private readonly MainVM _main;

        public LibraryObjectJobTests()
        {
            // The core is started before a method naming the command registry is compiled.
            _main = CoreSession.Enter();
            _library = PropertiesProvider.LibraryNewDocumentFullPath;
            NewDocument(Path.Combine(CoreSession.TestLibraryPath, "Compile"));
            DocumentVM doc = _main.DocVM;
            doc.SelectedSchemeIndex = doc.Schemes.IndexOf(doc.GetSchemeChildByType(SchemeTypeM.Functional));
        }

        private static void NewDocument(string library)
        {
            PropertiesProvider.LibraryNewDocumentFullPath = library;
            Commands.NewDocumentCommand.TryExecute(null);
        }

        public void Dispose()
        {
            // the next tests get a new document of the program's library again
            NewDocument(_library);
            CoreSession.Leave();
        }

        // Drop by click: a double click on the AND block in the library tree of the functional
        // scheme chooses it (LibraryV hands its tree item to the library view model), and the next
        // click on the sheet places it there (the canvas runs DropByClickCommand with the chosen
        // object and the point clicked): the block itself, as dragging it there places it.
        [Fact]
        public void ABlockDoubleClickedInTheLibraryIsPlacedWhereTheSheetIsClicked()
        {
            LibraryObjectVM and = _main.DocVM.Library.SchemesRootLibObjects[SchemeTypeM.Functional]
                .SelectMany(folder => folder.Children).Single(obj => obj.Id == "ID_Block_And");
            _main.DocVM.Library.OnLibraryObjectDoubleClick(and);

            Assert.True(Commands.DropByClickCommand.TryExecute(new DropByClickEventArgs(_main.ObjectToDropByClick, new Point(200, 200))));

            VisualItemVM block = _main.DocVM.ActiveSheetVM.GetAllDescendantsAs<VisualItemVM>().Single();
            Assert.Equal("ID_Block_And", block.LogicalElementVM.ModelAsElementObjectM.GetDefinition().Id);
            Assert.Null(_main.ObjectToDropByClick);
        }

        // The AND block's dialog property names a dialog of SafePLCDialogs.dll, which the program
        // ships beside itself: the property of a placed block carries it from the library, and
        // opening it (the property grid writes "OpenDialog") calls that dialog with the block's
        // data, its linear axis type choosing the linear content. Under the WPF stand-in that XAML
        // content reads as nothing, so the dialog stops there, naming the content it asked for.
        [Fact]
        public void ADialogPropertyOpensTheDialogItsLibraryDefinitionNames()
        {
            Assert.True(Commands.DropCommand.TryExecute("Drop;Effects=Move;LibraryId=ID_Block_And;PositionX=200;PositionY=200"));
            LogicalElementVM and = _main.DocVM.ActiveSheetVM.GetAllDescendantsAs<VisualItemVM>().Single().LogicalElementVM;

            try
            {
                var opened = Assert.Throws<TargetInvocationException>(() => and["IDP_Resolution"] = Constants.OpenDialogString);
                Assert.Contains("selection_of_calculation_linear_dialog", opened.InnerException.Message);
            }
            finally
            {
                Undo.EndCommandBatch();
            }
        }

        // A dialog that fails closes the undo batch it opened, so the changes that follow are not
        // merged into it.
        [Fact]
        public void ADialogThatFailsLeavesNoUndoBatchOpen()
        {
            Assert.True(Commands.DropCommand.TryExecute("Drop;Effects=Move;LibraryId=ID_Block_And;PositionX=200;PositionY=200"));
            LogicalElementVM and = _main.DocVM.ActiveSheetVM.GetAllDescendantsAs<VisualItemVM>().Single().LogicalElementVM;

            Assert.Throws<TargetInvocationException>(() => and["IDP_Resolution"] = Constants.OpenDialogString);

            bool batchOpen = UndoRoot.Current.UndoStackTop.IsCommandBatch;
            if (batchOpen)
                Undo.EndCommandBatch();
            Assert.False(batchOpen);
        }

        // A connector the core makes by code is placed at the offset asked for on its parent's edge,
        // not at the one its library definition gives.
        [Fact]
        public void AConnectorMadeByCodeTakesTheOffsetItIsGiven()
        {
            var connector = (ElementObjectM)VisualConnectorM.CreateInstance(true, "Digital", Orientation.Left, 15);

            Assert.Equal(15.0, connector["IDP_ChildrenArrayProp_Offset"]);
        }

        // The group description dialog closed without its create button writes no description and
        // does not answer OK.
        [Fact]
        public void TheGroupDescriptionDialogClosedWithoutCreateDoesNotAnswerOk()
        {
            string folder = Path.Combine(CoreSession.TempDir, "Group");
            Directory.CreateDirectory(folder);

            int result = CoreSession.Dialog.ShowGroupOptionsMessageBox("IDS_Group_Description", "IDS_Warning", Path.Combine(folder, "desc_Pumps"), "Pumps", Path.Combine(folder, "Pumps.png"));

            Assert.NotEqual(1, result);
            Assert.Empty(Directory.GetFiles(folder));
        }

        // The first tab closed by its close button shows the next one; a click on the tab after
        // that then shows its own scheme.
        [Fact]
        public void AfterTheActiveTabIsClosedAClickOnAnotherTabShowsItsScheme()
        {
            DocumentVM doc = _main.DocVM;
            doc.SelectedSchemeIndex = 0;
            ObjectVM third = doc.Schemes[2];

            doc.ActiveSchemeVM.CloseCommand.Execute(null);
            doc.SelectedSchemeIndex = doc.Schemes.IndexOf(third);

            Assert.Same(third, doc.ActiveSchemeVM);
        }
    }
}
