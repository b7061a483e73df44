using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

namespace IPAddressAdministrator.Tests
{
    /// <summary>
    /// A veth pair: this side ("…a", 10.251.0.1) stays here, the other ("…b", 10.251.0.2, MAC of the
    /// vendor prefix 00-16-22) lies in a network namespace of its own, where the field device peer
    /// runs. Needs root, iproute2 and libpcap.
    /// </summary>
    public class PeerNetwork : IDisposable
    {
        public readonly string Namespace = "ipadmt" + Process.GetCurrentProcess().Id;
        public readonly string HostSide = "ipt" + Process.GetCurrentProcess().Id % 100000 + "a";
        readonly string peerSide = "ipt" + Process.GetCurrentProcess().Id % 100000 + "b";
        readonly Process peer;
        readonly List<string> lines = new List<string>();

        public PeerNetwork()
        {
            Run("ip", "netns add " + Namespace);
            Run("ip", "link add " + HostSide + " address 02:00:00:00:00:01 type veth peer name " + peerSide + " address 00:16:22:01:02:03");
            Run("ip", "link set " + peerSide + " netns " + Namespace);
            Run("ip", "addr add 10.251.0.1/24 dev " + HostSide);
            Run("ip", "link set " + HostSide + " up");
            Run("ip", "netns exec " + Namespace + " ip addr add 10.251.0.2/24 dev " + peerSide);
            Run("ip", "netns exec " + Namespace + " ip link set " + peerSide + " up");
            string exe = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "FieldDevicePeer.exe");
            peer = Process.Start(new ProcessStartInfo("ip", "netns exec " + Namespace + " mono " + exe + " " + peerSide + " 10.251.0.2 255.255.255.0 10.251.0.1 plc-one 44818")
            { UseShellExecute = false, RedirectStandardInput = true, RedirectStandardOutput = true });
            peer.OutputDataReceived += (s, e) => { if (e.Data != null) lock (lines) lines.Add(e.Data); };
            peer.BeginOutputReadLine();
            Assert.True(WaitFor(() => Saw("ready")), "peer did not start");
        }

        static void Run(string file, string arguments)
        {
            Process p = Process.Start(new ProcessStartInfo(file, arguments) { UseShellExecute = false });
            p.WaitForExit();
            Assert.True(p.ExitCode == 0, file + " " + arguments);
        }

        public void Tell(string command) { peer.StandardInput.WriteLine(command); peer.StandardInput.Flush(); }

        public bool Saw(string line) { lock (lines) return lines.Contains(line); }

        /// <summary>
        /// Waits while the window's messages run, since the form takes the stack's events on its own thread.
        /// </summary>
        public static bool WaitFor(Func<bool> condition)
        {
            for (int i = 0; i < 400 && !condition(); i++)
            {
                Application.DoEvents();
                Thread.Sleep(25);
            }
            return condition();
        }

        public void Dispose()
        {
            try { Tell("quit"); peer.WaitForExit(3000); } catch (Exception) { }
            if (!peer.HasExited) peer.Kill();
            Process.Start(new ProcessStartInfo("ip", "netns delete " + Namespace) { UseShellExecute = false }).WaitForExit();
            Process.Start(new ProcessStartInfo("ip", "link delete " + HostSide) { UseShellExecute = false }).WaitForExit();
        }
    }

    [Collection("AdministratorWindow")]
    public class AdministratorTests : IClassFixture<PeerNetwork>, IDisposable
    {
        readonly PeerNetwork net;
        readonly PSC1_IP_Administrator_Form form = new PSC1_IP_Administrator_Form();

        public AdministratorTests(PeerNetwork net)
        {
            this.net = net;
            form.Show();
            ComboBox adapters = Get<ComboBox>("adapterComboBox");
            adapters.SelectedIndex = adapters.Items.Cast<string>().ToList().FindIndex(a => a.StartsWith(net.HostSide));
            Assert.True(adapters.SelectedIndex >= 0, "the window lists the adapters");
            Get<Button>("openAdapterButton").PerformClick();
        }

        T Get<T>(string name) { return (T)typeof(PSC1_IP_Administrator_Form).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form); }

        string[] Row(string list, int index = 0) { return Get<ListView>(list).Items[index].SubItems.Cast<ListViewItem.ListViewSubItem>().Select(s => s.Text).ToArray(); }

        void FindPeer()
        {
            Get<Button>("searchButton").PerformClick();
            Assert.True(PeerNetwork.WaitFor(() => Get<ListView>("pnListView").Items.Count == 1));
            Get<ListView>("pnListView").Items[0].Selected = true;
        }

        public void Dispose() { form.Close(); }

        [Fact]
        public void DcpIdentifyListsTheProfinetDevice()
        {
            FindPeer();
            Assert.Equal("00-16-22-01-02-03", Row("pnListView")[0]);
            Assert.Equal("255.255.255.0", Row("pnListView")[3]);
        }

        [Fact]
        public void SetIpSendsTheDcpSetThePeerSees()
        {
            FindPeer();
            Get<TextBox>("ipTextBox").Text = "10.251.0.9";
            Get<Button>("setIPButton").PerformClick();
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("dcp set ip 10.251.0.9 255.255.255.0 10.251.0.1 temporary")));
            // The device's answer makes the stack identify again, so the list shows the new address.
            Assert.True(PeerNetwork.WaitFor(() => Row("pnListView")[2] == "10.251.0.9"));
        }

        [Fact]
        public void SetNameSendsAPermanentDcpSet()
        {
            FindPeer();
            Get<TextBox>("stationNameTextBox").Text = "plc-7";
            Get<CheckBox>("permanentCheckBox").Checked = true;
            Get<Button>("setNameButton").PerformClick();
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("dcp set name plc-7 permanent")));
        }

        [Fact]
        public void ArpProbesListTheEtherNetIPDeviceOnce()
        {
            net.Tell("arp");
            net.Tell("arp");
            Assert.True(PeerNetwork.WaitFor(() => Get<ListView>("eipListView").Items.Count == 1));
            Thread.Sleep(300);
            Assert.True(PeerNetwork.WaitFor(() => Get<ListView>("eipListView").Items.Count == 1));
            Assert.Equal("00-16-22-01-02-03", Row("eipListView")[0]);
        }

        [Fact]
        public void DhcpDiscoverGetsAnOfferAndTheRequestAnAck()
        {
            Get<CheckBox>("dhcpActiveCheckBox").Checked = true;
            net.Tell("dhcp");
            // The peer checks the IP and UDP length fields against the frame it got.
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("dhcp offer 10.251.0.100 mask 255.255.255.0 router 10.251.0.1 from port 67 lengths ok")));
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("dhcp ack 10.251.0.100 mask 255.255.255.0 router 10.251.0.1 from port 67 lengths ok")));
            Assert.True(PeerNetwork.WaitFor(() => Row("offersListView")[2] == "Acknowledged"));
        }

        [Fact]
        public void DhcpSwitchOverEtherNetIPWritesConfigurationControl()
        {
            Get<TextBox>("eipAddressTextBox").Text = "10.251.0.2";
            Get<Button>("dhcpOnButton").PerformClick();
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("cip set ConfigurationControl 2")));
            Assert.True(PeerNetwork.WaitFor(() => Get<ToolStripStatusLabel>("statusLabel").Text == "Powercycle necessary for the selected Device"));
        }

        [Fact]
        public void ARefusedConfigurationControlWriteIsNotReportedAsDone()
        {
            net.Tell("refuse");
            Get<TextBox>("eipAddressTextBox").Text = "10.251.0.2";
            Get<Button>("dhcpOnButton").PerformClick();
            Assert.True(PeerNetwork.WaitFor(() => net.Saw("cip set refused")));
            Assert.True(PeerNetwork.WaitFor(() => !Get<System.Windows.Forms.Timer>("enablerTimer").Enabled));
            Assert.NotEqual("Powercycle necessary for the selected Device", Get<ToolStripStatusLabel>("statusLabel").Text);
        }
    }

    /// <summary>
    /// The window without an open adapter, whose DHCP server answers over UDP; it runs on a thread
    /// of its own, so a reply that never returns fails the test instead of stopping the run.
    /// </summary>
    [Collection("AdministratorWindow")]
    public class UdpDhcpServerTests
    {
        [Fact]
        public void AnOfferWhosePortIsTakenIsGivenUpInsteadOfRetriedForever()
        {
            bool returned = false;
            Thread window = new Thread(() =>
            {
                using (UdpClient taken = new UdpClient())
                using (PSC1_IP_Administrator_Form form = new PSC1_IP_Administrator_Form())
                using (UdpClient client = new UdpClient())
                {
                    // The DHCP client's port, held as another program holds it
                    taken.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, false);
                    taken.Client.Bind(new IPEndPoint(IPAddress.Any, 68));
                    form.Show();
                    Func<string, Control> get = name => (Control)typeof(PSC1_IP_Administrator_Form).GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(form);
                    get("firstAddressTextBox").Text = "10.252.0.100";
                    get("dhcpRouterTextBox").Text = get("dnsTextBox").Text = "10.252.0.1";
                    ((CheckBox)get("dhcpActiveCheckBox")).Checked = true;
                    byte[] discover = new byte[300];
                    discover[0] = 1; discover[1] = 1; discover[2] = 6; discover[4] = 0x12; discover[33] = 9;
                    new byte[] { 0x63, 0x82, 0x53, 0x63, 53, 1, 1, 55, 3, 1, 3, 6, 0xFF }.CopyTo(discover, 236);
                    client.Send(discover, discover.Length, new IPEndPoint(IPAddress.Loopback, 67));
                    ListView offers = (ListView)get("offersListView");
                    // The lease row is written once the reply has returned.
                    returned = PeerNetwork.WaitFor(() => offers.Items.Count == 1);
                }
            });
            window.IsBackground = true;
            window.SetApartmentState(ApartmentState.STA);
            window.Start();
            Assert.True(window.Join(30000), "the offer never returned");
            Assert.True(returned);
        }
    }

    public class FrameDecodingTests
    {
        static byte[] VlanDcp(byte[] destination)
        {
            return destination.Concat(new byte[] { 0x00, 0x16, 0x22, 1, 2, 3, 0x81, 0x00, 0x00, 0x00, 0x88, 0x92, 0xFE, 0xFF, 5, 1, 0, 0, 0, 1, 0, 0, 0, 0 }).ToArray();
        }

        [Fact]
        public void VlanTaggedDcpIsDecodedUnlessSentToTheDcpMulticast()
        {
            // A unicast answer to a MAC that shares bytes with 01-0E-CF-00-00-00 is still a DCP frame.
            Assert.Equal("PN-DCP", new cEthernetStack(VlanDcp(new byte[] { 0x02, 0, 0, 0, 0, 1 }), 0).type);
            Assert.Equal("", new cEthernetStack(VlanDcp(new byte[] { 0x01, 0x0E, 0xCF, 0, 0, 0 }), 0).type);
        }
    }
}
