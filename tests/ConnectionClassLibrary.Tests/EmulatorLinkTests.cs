using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;
using SEW_emulator_project;
using Xunit;

namespace ConnectionClassLibrary.Tests
{
    public class EmulatorLinkTests
    {
        static EmulatorLinkTests()
        {
            Assert.Equal("", Definitions.Error);
        }

        private static ConnectClass NewEmulatorConnection()
        {
            var connect = new ConnectClass(null, false);
            connect.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
            connect.IsEmulatorChecked = true;
            return connect;
        }

        /// <summary>
        /// Starts Emulator.exe on the test port, as a user would.
        /// </summary>
        private static Process StartEmulator()
        {
            string dir = AppDomain.CurrentDomain.BaseDirectory;
            string exe = Path.Combine(dir, "Emulator.exe");
            File.WriteAllText(exe + ".config", "<?xml version=\"1.0\"?><configuration><appSettings><add key=\"EmulatorPort\" value=\""
                + ConfigurationManager.AppSettings["EmulatorPort"] + "\" /></appSettings></configuration>");
            bool mono = Type.GetType("Mono.Runtime") != null;
            var start = new ProcessStartInfo(mono ? "mono" : exe, mono ? "\"" + exe + "\"" : "") { UseShellExecute = false, WorkingDirectory = dir, RedirectStandardOutput = true, RedirectStandardError = true };
            Process process = Process.Start(start);
            process.OutputDataReceived += (s, e) => { };
            process.ErrorDataReceived += (s, e) => { };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            return process;
        }

        /// <summary>
        /// Hands the waiting emulator a compact configuration over the link, which makes it open
        /// its window and serve the device.
        /// </summary>
        private static void LoadConfiguration()
        {
            var client = new EmulatorClient();
            byte[] cfg = Encoding.ASCII.GetBytes("cfg:");
            Array.Resize(ref cfg, cfg.Length + 5464);
            DateTime end = DateTime.Now.AddSeconds(60);
            while (DateTime.Now < end && !client._CheckConnection()) ConnectClass.Wait(200);
            Assert.Equal(1, client._ReadData(1, cfg)[0]);
            // The window's own server takes over the port once the window is up.
            while (DateTime.Now < end && client._ReadData(32, Encoding.ASCII.GetBytes("info"))[0] != 0xC3) ConnectClass.Wait(200);
        }

        [Fact]
        public void ConnectReadStateRunStopDiagnosisAndDisconnectThroughTheEmulator()
        {
            Process emulator = StartEmulator();
            ConnectClass connect = NewEmulatorConnection();
            try
            {
                LoadConfiguration();
                bool disconnected = false;
                connect.OnDisconnect += (s, e) => disconnected = true;
                Assert.True(connect.Connect());
                DateTime end = DateTime.Now.AddSeconds(10);
                while (DateTime.Now < end && connect.Device_State == DynEnums.ValueOf("Device_State.None")) ConnectClass.Wait(100);
                Assert.Equal(DynEnums.ValueOf("Connect_State.Connected"), connect.Connection_State);
                Assert.Equal(DynEnums.ValueOf("Connected_Device_Type.Compact"), connect.ConnectedDeviceType);

                // The status window shows the link as connected.
                var form = new MainForm(connect);
                typeof(MainForm).GetMethod("Statustimer_Tick", BindingFlags.NonPublic | BindingFlags.Instance).Invoke(form, new object[] { null, EventArgs.Empty });
                Assert.Equal("Disconnect", ((Button)typeof(MainForm).GetField("Connectbutton", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);
                Assert.EndsWith("Compact", ((Label)typeof(MainForm).GetField("DI_Devicelabel", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(form)).Text);
                form.Dispose();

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

                connect.Disconnect();
                Assert.Equal(DynEnums.ValueOf("Connect_State.Disconnected"), connect.Connection_State);
                Assert.True(disconnected);
            }
            finally
            {
                connect.Flush();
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
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int freePort = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                typeof(ConnectClass).GetField("_emulatorClient", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(connect, new EmulatorClient { Port = freePort });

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
