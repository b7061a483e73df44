using System;
using SafePLC.Core.Commands;
using SafePLC.MVVM.ViewModel.Document;
using Xunit;

namespace SafePLC.Tests
{
    // A command of the program's registry on its document.
    [Collection("UndoRoot")]
    public class RegistryCommandTests : IDisposable
    {
        public RegistryCommandTests()
        {
            // Started here, before a test method naming the registry is compiled.
            CoreSession.Enter();
            CoreSession.Dialog.Messages.Clear();
        }

        public void Dispose()
        {
            CoreSession.Leave();
        }

        [Fact]
        public void ChangingTheDeviceGroupMovesTheDocumentToTheGroupAndMarksItChanged()
        {
            DocumentVM document = CoreSession.Main.DocVM;
            string group = document.DeviceGroupId;
            // The flag is reset first, so the assertion below shows that the command set it.
            document.IsDocumentDirty = false;

            // Changing to the group the document is already in is not offered.
            Assert.False(Commands.ChangeDevGroupCommand.CanExecute(group));
            Assert.True(Commands.ChangeDevGroupCommand.TryExecute("Other"));

            Assert.Equal("Other", document.DeviceGroupId);
            Assert.True(document.IsDocumentDirty);
            Assert.Empty(CoreSession.Dialog.Messages);
            // The document goes back to its first group, so later tests find it unchanged.
            Assert.True(Commands.ChangeDevGroupCommand.TryExecute(group));
        }
    }
}
