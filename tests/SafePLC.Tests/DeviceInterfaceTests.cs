using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;
using SafePLC.Core;
using SafePLC.Core.Commands;
using SafePLC.Core.Diag;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using Xunit;

namespace SafePLC.Tests
{
    /// <summary>
    /// The device interface of a project with the test library's master, opened by the program's
    /// command and connected to the emulator (004) through the device link's emulator media.
    /// </summary>
    [Collection("UndoRoot")]
    public class DeviceInterfaceTests : IDisposable
    {
        private readonly string _libraryPath;
        private readonly List<string> _messages = new List<string>();
        private readonly EventHandler<DiMessageHelper.MessageData> _onMessage;

        public DeviceInterfaceTests()
        {
            CoreSession.Enter();
            _libraryPath = AppInfo.PathSettings.LibraryNewDocumentFullPath;
            _onMessage = (sender, message) => _messages.Add(message.Text);
            DiMessageHelper.ShowMessageRequest += _onMessage;
        }

        public void Dispose()
        {
            DiMessageHelper.ShowMessageRequest -= _onMessage;
            AppInfo.PathSettings.LibraryNewDocumentFullPath = _libraryPath;
            Commands.NewDocumentCommand.TryExecute(null);
            CoreSession.Leave();
        }

        [Fact]
        public void TheOpenedDeviceInterfaceSwitchesTheConnectedDeviceToSafeMode()
        {
            PropertiesProvider.LibraryNewDocumentFullPath = Path.Combine(CoreSession.TestLibraryPath, "Compile");
            Assert.True(Commands.NewDocumentCommand.TryExecute(null));
            DocumentVM doc = CoreSession.Main.DocVM;
            doc.GetSchemeChildByType(SchemeTypeM.Network).ChildrenVMReadOnly.OfType<SheetVM>().First().DoLibraryDrop("ID_Dev_Test", new System.Windows.Point(100, 100)).ToList();
            DeviceInterfaceVM di = doc.LogicalTreeVM.RealMasterDevicesVM.Single().DeviceInterfaceVM;

            Assert.True(Commands.DeviceInterfaceOpenCommand.CanExecute(null));
            // Without a stored connection the device link asks for one: the emulator is chosen.
            var answer = new Timer { Interval = 100 };
            answer.Tick += (sender, args) =>
            {
                foreach (SetupForm setup in Application.OpenForms.OfType<SetupForm>().ToList())
                {
                    setup.Controls.OfType<GroupBox>().SelectMany(g => g.Controls.OfType<RadioButton>()).Single(r => r.Text == "Emulator").Checked = true;
                    ((Button)setup.AcceptButton).PerformClick();
                }
            };
            answer.Start();
            Assert.True(Commands.DeviceInterfaceOpenCommand.TryExecute(null));
            answer.Dispose();
            Assert.True(di.IsInitialized);
            // The device window is made with its menus (not shown: the program shows the diagnosis)
            Assert.NotEmpty(di.DialogFormInst.MainMenuStrip.Items);

            Process emulator = EmulatorProcess.Start();
            ConnectClass link = di.DialogFormInst.ConnectClass;
            try
            {
                link.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
                link.IsEmulatorChecked = true;
                // The emulator has no serial number, after which the device gets the command
                // timeout to restart: a short one keeps it short.
                link.Timeout_Interval = 500;
                // The device window's own connect (the program's goes on to a sync warning, which
                // the test-time WPF stand-in cannot show)
                di.DialogFormInst.Exe_Connect();
                Assert.True(di.IsConnected);

                // The device window's status timer releases the commands of the connected device
                EmulatorProcess.WaitFor(() => Commands.DeviceInterfaceSCXSafeModeCommand.CanExecute(null));
                Assert.True(Commands.DeviceInterfaceSCXSafeModeCommand.TryExecute(null));
                Assert.Contains("Please press the <SCP ACK> pushbutton within 15 seconds to activate safe mode", _messages);
                // Connection settings opened while connected are hidden, and the link stays connected
                di.ConnectClassVM.OnLoadedCommand.Execute(null);
                Assert.True(di.IsConnected);
            }
            finally
            {
                link.Timeout_Interval = 10000;
                link.Dispose();
                di.DialogFormInst.Dispose();
                emulator.Kill();
                emulator.WaitForExit();
            }
        }
    }
}
