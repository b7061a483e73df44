using System;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Threading;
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
            DynEnums.Reset();
            string error = "";
            DynEnums.Parse(XElement.Parse(
                "<Enums><E Name='Connected_Device_Type'><Unknown/><Compact/><Modular/><DCS/><SCP/><Modular200/><EncoderBox/></E>" +
                "<E Name='Connect_State'><Disconnected/><Connected/></E><E Name='Connect_Media'><None/></E></Enums>"), null, ref error);
            connection = new ConnectClass(null, false);
            form = new ScopeForm(new ScopeClass(connection));
            form.Show();
            control = Get<ScopeControl>(form, "ScopeControl");
        }

        public void Dispose()
        {
            form.Dispose();
            connection.Dispose();
        }

        static T Get<T>(object owner, string field)
        {
            return (T)owner.GetType().GetField(field, BindingFlags.NonPublic | BindingFlags.Instance).GetValue(owner);
        }

        [Fact]
        public void StandAloneFormOpensReadyToCapture()
        {
            Assert.False(control.Hold);
            Assert.Equal(4, Get<ImageList>(form, "ButtonimageList").Images.Count);
            Assert.NotEqual(0, Get<Mitov.PlotLab.Scope>(control, "MitovScope").Channels.Count);
        }

        [Fact]
        public void CaptureStartedWithAPathIsSavedThereWhenItStops()
        {
            Mitov.PlotLab.Scope scope = Get<Mitov.PlotLab.Scope>(control, "MitovScope");
            string path = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sxml");
            control.StartCapturing(path);
            Assert.True(control.IsCapturing);
            foreach (Mitov.PlotLab.ScopeChannel channel in scope.Channels)
            {
                channel.Data.AddXYPoint(0, 1.5);
                channel.Data.AddXYPoint(33, -2.25);
            }
            Get<Button>(control, "SSbutton").PerformClick();
            Assert.False(control.IsCapturing);
            try
            {
                XElement saved = XElement.Load(path);
                byte[] x = Convert.FromBase64String(saved.Element("XAxis").Element("Data").Value);
                byte[] y = Convert.FromBase64String(saved.Element("Axis").Element("Data").Value);
                Assert.Equal(33.0, BitConverter.ToDouble(x, 8));
                Assert.Equal(-2.25, BitConverter.ToDouble(y, 8));
                Assert.Equal(scope.Channels[0].Name, (string)saved.Element("Axis").Attribute("Name"));
            }
            finally { File.Delete(path); }
        }
    }
}
