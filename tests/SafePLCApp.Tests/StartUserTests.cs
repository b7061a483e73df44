using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Commands;
using SafePLC.Core.Interfaces;
using Xunit;

namespace SafePLCApp.Tests
{
    // The user the program starts with is the first of the user database it ships
    // (UserManagementService.dll's userdatabase.xml), taken once the main window has rendered.
    public class StartUserTests
    {
        public StartUserTests()
        {
            // The core is started before a test method naming the command registry is compiled.
            AppSession.Main.ToString();
        }

        // New right after the start: the start user may write the new document's trees, which hold
        // the shipped library's placeholder master with its sheets.
        [Fact]
        public void NewDocumentRightAfterTheStartIsMadeForTheStartUser()
        {
            Messenger.Default.Send(new NotificationMessage("WindowContentRendered"));
            IDocumentVM before = AppSession.Main.Document;

            Assert.True(Commands.NewDocumentCommand.TryExecute(null));
            Assert.NotSame(before, AppSession.Main.Document);
            Assert.Single(AppSession.Main.Document.LogicalTree.LogicalDevices);
            Assert.NotNull(AppSession.Main.Document.ActiveScheme.ActiveSheet);
        }
    }
}
