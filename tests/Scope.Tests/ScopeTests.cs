using System;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using System.Xml.Linq;
using AlneZo;
using ConnectionClassLibrary;
using Xunit;

namespace Scope.Tests
{
    public class ScopeTests : IDisposable
    {
        readonly ConnectClass connection;
        readonly ScopeForm form;
        readonly ScopeControl control;

        public ScopeTests()
        {
            // This must succeed before the connection is built. The test treats an empty returned
            // message as success.
            Assert.Equal("", ConnectClass.LoadDynDefinitions());
            connection = new ConnectClass(null, false);
            form = new ScopeForm(new ScopeClass(connection));
            form.Show();
            // ScopeControl, ButtonimageList, MitovScope and SSbutton are private fields reached by
            // name through reflection. Renaming any of them breaks these tests.
            control = Get<ScopeControl>(form, "ScopeControl");
        }

        public void Dispose()
        {
            form.Dispose();
            connection.Dispose();
        }

        /// <summary>
        /// Only non-public instance fields are found. A missing name ends in a
        /// NullReferenceException rather than a clear failure.
        /// </summary>
        static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void StandAloneFormOpensReadyToCapture()
        {
            Assert.False(control.Hold);
            Assert.Equal(1, control.DevicecomboBox.Items.Count);
            Assert.Equal(4, Get<ImageList>(form, "ButtonimageList").Images.Count);
            Assert.NotEqual(0, Get<Mitov.PlotLab.Scope>(control, "MitovScope").Channels.Count);
        }

        [Fact]
        public void CaptureFromTheEmulatorIsKeptAndSavedWhereAsked()
        {
            // The emulator is started before the try and killed in finally, so it does not outlive
            // a failing test.
            Process emulator = EmulatorProcess.Start();
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sxml");
            try
            {
                connection.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
                connection.IsEmulatorChecked = true;
                Assert.True(connection.Connect());
                // Capturing starts only once the device reports Run.
                EmulatorProcess.WaitFor(() => connection.Device_State == DynEnums.ValueOf("Device_State.Run"));

                Mitov.PlotLab.Scope scope = Get<Mitov.PlotLab.Scope>(control, "MitovScope");
                control.StartCapturing(path);
                EmulatorProcess.WaitFor(() => scope.Channels[0].Data.GetXData().Length >= 10);
                // Clicking the start/stop button is what ends capturing and writes the file.
                Get<Button>(control, "SSbutton").PerformClick();
                Assert.False(control.IsCapturing);

                double[] times = scope.Channels[0].Data.GetXData();
                Assert.True(times.Length >= 10);
                XElement saved = XElement.Load(path);
                byte[] x = Convert.FromBase64String(saved.Element("XAxis").Element("Data").Value);
                // XAxis/Data holds the x values as base64-encoded 8-byte doubles. For example, 10
                // points give 80 bytes, and the last double must equal the last plotted time.
                Assert.Equal(times.Length * 8, x.Length);
                Assert.Equal(times[times.Length - 1], BitConverter.ToDouble(x, x.Length - 8));
                Assert.Equal(scope.Channels[0].Name, (string)saved.Element("Axis").Attribute("Name"));
            }
            finally
            {
                File.Delete(path);
                emulator.Kill();
                emulator.WaitForExit();
            }
        }
    }
}
