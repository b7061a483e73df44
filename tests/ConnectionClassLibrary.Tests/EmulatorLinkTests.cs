using System;
using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;
using SEW_emulator_project;
using Xunit;

namespace ConnectionClassLibrary.Tests
{
    public class EmulatorLinkTests
    {
        /// <summary>
        /// Runs once before any test in the class. It fails the whole class if the definitions did
        /// not load cleanly.
        /// </summary>
        static EmulatorLinkTests()
        {
            Assert.Equal("", Definitions.Error);
        }

        private static ConnectClass NewEmulatorConnection()
        {
            // Both the medium and IsEmulatorChecked are set, so the link talks to the emulator
            // process.
            var connect = new ConnectClass(null, false);
            connect.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
            connect.IsEmulatorChecked = true;
            return connect;
        }

        [Fact]
        public void ConnectReadStateRunStopDiagnosisAndDisconnectThroughTheEmulator()
        {
            Process emulator = EmulatorProcess.Start();
            ConnectClass connect = NewEmulatorConnection();
            try
            {
                bool disconnected = false;
                connect.OnDisconnect += (s, e) => disconnected = true;
                Assert.True(connect.Connect());
                // Device_State stays None until the first status arrives. The test polls for up to
                // 10 seconds.
                DateTime end = DateTime.Now.AddSeconds(10);
                while (DateTime.Now < end && connect.Device_State == DynEnums.ValueOf("Device_State.None")) ConnectClass.Wait(100);
                Assert.Equal(DynEnums.ValueOf("Connect_State.Connected"), connect.Connection_State);
                Assert.Equal(DynEnums.ValueOf("Connected_Device_Type.Compact"), connect.ConnectedDeviceType);

                // The status window shows the link as connected.
                var form = new MainForm(connect);
                // Calls the status timer handler directly, so the form reads the link state
                // without waiting for the timer.
                typeof(MainForm).GetMethod("Statustimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("Disconnect", ((Button)typeof(MainForm).GetField("Connectbutton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);
                Assert.EndsWith("Compact", ((Label)typeof(MainForm).GetField("DI_Devicelabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);
                form.Dispose();

                // After GotoStop the state is already Stop. After GotoRun the change arrives later
                // and must be polled.
                Assert.True(connect.GotoStop);
                Assert.Equal(DynEnums.ValueOf("Device_State.Stop"), connect.Device_State);
                Assert.True(connect.GotoRun);
                end = DateTime.Now.AddSeconds(10);
                while (DateTime.Now < end && connect.Device_State != DynEnums.ValueOf("Device_State.Run")) ConnectClass.Wait(100);
                Assert.Equal(DynEnums.ValueOf("Device_State.Run"), connect.Device_State);

                // The process image (code 54) and a scope read come from the emulator's answers.
                Assert.Equal(820, connect.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA"), 820).Length);
                var speed = new ConnectionConfig.Scope_SpeedEncoder_Typ();
                Assert.True(connect.Scope_SpeedEncoder(ref speed));

                // OnDisconnect fires before Disconnect returns, so the flag can be checked right
                // away.
                connect.Disconnect();
                Assert.Equal(DynEnums.ValueOf("Connect_State.Disconnected"), connect.Connection_State);
                Assert.True(disconnected);
            }
            finally
            {
                // The link is flushed before the emulator is killed, on success and on failure
                // alike.
                connect.Flush();
                emulator.Kill();
                emulator.WaitForExit();
            }
        }

        [Fact]
        public void FirstStartTakesTheConfigurationTheLinkUploadsAndRuns()
        {
            Process emulator = EmulatorProcess.Launch();
            ConnectClass connect = NewEmulatorConnection();
            try
            {
                Assert.True(connect.Connect());
                EmulatorProcess.WaitFor(() => connect.Device_State != DynEnums.ValueOf("Device_State.None"));
                Assert.Equal(DynEnums.ValueOf("Device_State.Stop"), connect.Device_State);

                // A zero-filled configuration of the length the device reports. Uploading it must
                // move the device from Stop to Run.
                byte[] cfg = new byte[connect.Device_ConfigLen];
                Assert.Equal(DynEnums.ValueOf("Upload_State.Success"), connect.Upload(cfg, DynEnums.ValueOf("UploadCommand.Config")));
                EmulatorProcess.WaitFor(() => connect.Device_State == DynEnums.ValueOf("Device_State.Run"));
                Assert.Equal(DynEnums.ValueOf("Device_State.Run"), connect.Device_State);
            }
            finally
            {
                connect.Flush();
                emulator.Kill();
                emulator.WaitForExit();
            }
        }

        [Fact]
        public void AfterADisconnectAnotherClientConnects()
        {
            Process emulator = EmulatorProcess.Start();
            ConnectClass first = NewEmulatorConnection(), second = NewEmulatorConnection();
            try
            {
                Assert.True(first.Connect());
                // The emulator must accept a new client once the previous one has disconnected.
                first.Disconnect();

                Assert.True(second.Connect());
                Assert.Equal(DynEnums.ValueOf("Connect_State.Connected"), second.Connection_State);
            }
            finally
            {
                first.Flush();
                second.Flush();
                emulator.Kill();
                emulator.WaitForExit();
            }
        }

        [Fact]
        public void ConnectWithoutARunningEmulatorFailsAndStaysDisconnected()
        {
            ConnectClass connect = NewEmulatorConnection();
            try
            {
                // Binding to port 0 gets a free port. After Stop nothing listens there, so the
                // connect attempt is refused.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                // The private emulator client is replaced so the link targets that unused port.
                typeof(ConnectClass).GetField("_emulatorClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connect, new EmulatorClient { Port = freePort });

                // A short timeout bounds how long the failed connect takes.
                connect.Timeout_Interval = 1000;
                Assert.False(connect.Connect());
                Assert.Equal(DynEnums.ValueOf("Connect_State.Disconnected"), connect.Connection_State);
            }
            finally
            {
                connect.Flush();
            }
        }
    }
}
