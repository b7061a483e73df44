using System;
using GalaSoft.MvvmLight.Messaging;
using SafePLC.Core.Commands;
using SafePLC.MVVM.Messages;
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
            document.IsDocumentDirty = false;

            Assert.False(Commands.ChangeDevGroupCommand.CanExecute(group));
            Assert.True(Commands.ChangeDevGroupCommand.TryExecute("Other"));

            Assert.Equal("Other", document.DeviceGroupId);
            Assert.True(document.IsDocumentDirty);
            Assert.Empty(CoreSession.Dialog.Messages);
            Assert.True(Commands.ChangeDevGroupCommand.TryExecute(group));
        }

        // A property change refused for want of its object, while the grid is held for another
        // change, leaves the grid held: its update waits for the end of that change.
        [Fact]
        public void ARefusedPropertyChangeLeavesTheGridHeldForTheChangeAround()
        {
            DocumentVM document = CoreSession.Main.DocVM;
            int shown = 0;
            var recipient = new object();
            Messenger.Default.Register<ShowInPropertyGridMessage>(recipient, msg => shown++);
            document.BeginUpdatePropertyGridBatchMode();
            try
            {
                Assert.False(Commands.PropChangeCommand.TryExecute(5));
                document.UpdatePropertyGrid();
                Assert.Equal(0, shown);
            }
            finally
            {
                document.EndUpdatePropertyGridBatchMode();
                Messenger.Default.Unregister(recipient);
            }
            Assert.NotEqual(0, shown);
        }
    }
}
