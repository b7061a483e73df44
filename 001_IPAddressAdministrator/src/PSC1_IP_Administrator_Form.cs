using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Windows.Forms;

namespace IPAddressAdministrator
{
    /// <summary>
    /// Main window of the IP administrator: picks the capture adapter, lists the EtherNet/IP and
    /// PROFINET devices the stack finds, sets a PROFINET device's IP or station name, answers DHCP
    /// as a server and switches DHCP on an EtherNet/IP device.
    /// </summary>
    public partial class PSC1_IP_Administrator_Form : Form
    {
        EthernetStack stack;
        EthernetIPDhcpEnabler dhcpEnabler;
        string serverIP = "0.0.0.0";

        /// <summary>
        /// MAC of a client to the address offered to it; the next new client gets the address
        /// after the highest one given so far.
        /// </summary>
        Dictionary<string, string> leases = new Dictionary<string, string>();

        public PSC1_IP_Administrator_Form()
        {
            InitializeComponent();

            stack = new EthernetStack();
            stack.Discover += stack_Discover;
            stack.Request += stack_Request;
            stack.Release += stack_Release;
            stack.PNetDeviceUpdate += stack_PNetDeviceUpdate;
            stack.NetworkTrafficUpdate += stack_NetworkTrafficUpdate;

            try
            {
                foreach (SharpPcap.ILiveDevice adapter in stack.getAdapters())
                {
                    // Items must stay in the order getAdapters returns, because startCapture is
                    // given the combo box index.
                    adapterComboBox.Items.Add(string.IsNullOrEmpty(adapter.Description) ? adapter.Name : adapter.Name + " (" + adapter.Description + ")");
                }
                if (adapterComboBox.Items.Count > 0)
                    adapterComboBox.SelectedIndex = 0;
                statusLabel.Text = adapterComboBox.Items.Count + " adapters found";
            }
            catch (Exception ex)
            {
                // Without a capture library only the UDP DHCP server and the EtherNet/IP DHCP switch work.
                statusLabel.Text = "Packet capture not available: " + ex.Message;
            }
        }

        private void openAdapterButton_Click(object sender, EventArgs e)
        {
            if (adapterComboBox.SelectedIndex < 0)
                return;
            try
            {
                serverIP = stack.startCapture(adapterComboBox.SelectedIndex);
                statusLabel.Text = "Capturing on " + adapterComboBox.SelectedItem + ", " + serverIP;
                // An enabled Search button also marks an open adapter; the DHCP check box handler
                // reads it.
                searchButton.Enabled = true;
                // Defaults are only filled while the first address is empty, so values the user
                // typed survive reopening an adapter. They are skipped when the adapter yields
                // 0.0.0.0.
                if (firstAddressTextBox.Text == "" && serverIP != "0.0.0.0")
                {
                    byte[] first = IPAddress.Parse(serverIP).GetAddressBytes();
                    first[3] = (byte)(first[3] == 100 ? 101 : 100);
                    firstAddressTextBox.Text = new IPAddress(first).ToString();
                    dhcpRouterTextBox.Text = serverIP;
                    dnsTextBox.Text = serverIP;
                    logServerTextBox.Text = serverIP;
                }
            }
            catch (Exception ex)
            {
                statusLabel.Text = "Cannot open adapter: " + ex.Message;
            }
        }

        private void searchButton_Click(object sender, EventArgs e)
        {
            stack.SendDCPRequest();
            statusLabel.Text = "DCP identify sent";
        }

        /// <summary>
        /// Runs an action on the window's thread; the stack raises its events on the capture thread.
        /// </summary>
        private void onWindow(Action action)
        {
            // BeginInvoke needs a window handle; events that arrive before the handle exists or
            // after disposal are dropped.
            if (IsHandleCreated && !IsDisposed)
                BeginInvoke(action);
        }

        private void stack_PNetDeviceUpdate()
        {
            // The copy is taken on the capture thread, which alone changes the list.
            List<EthernetDevice> devices = stack.DeviceList_PN.ToList();
            // The copy is made before BeginInvoke, so the window never reads the live list.
            onWindow(() => fillList(pnListView, devices, d => new string[] {
                d.mac, d.pdev.nameofstation, d.ip, "" + d.pdev.subnetmask, "" + d.pdev.gateway }));
        }

        private void stack_NetworkTrafficUpdate(int size)
        {
            trafficLabel.Text = size + " bytes/s";
            // EtherNet/IP devices are only added to the list, without an event.
            fillList(eipListView, stack.DeviceList_EI.ToList(), d => new string[] { d.mac, d.ip });
        }

        private void fillList(ListView list, List<EthernetDevice> devices, Func<EthernetDevice, string[]> columns)
        {
            // The selection is kept by the MAC in the first column across rebuilds.
            string selected = list.SelectedItems.Count > 0 ? list.SelectedItems[0].Text : null;
            // The lists are refreshed every second; they are only rebuilt when a row changed.
            string rows = string.Join(";", devices.Select(d => string.Join(",", columns(d))));
            // Tag holds the row text of the last build; it starts as null, so the first call
            // always builds.
            if (rows.Equals(list.Tag))
                return;
            list.Tag = rows;
            list.BeginUpdate();
            list.Items.Clear();
            foreach (EthernetDevice device in devices)
            {
                ListViewItem item = new ListViewItem(columns(device));
                item.Tag = device;
                item.Selected = device.mac == selected;
                list.Items.Add(item);
            }
            list.EndUpdate();
        }

        private void pnListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (pnListView.SelectedItems.Count == 0)
                return;
            EthernetDevice device = (EthernetDevice)pnListView.SelectedItems[0].Tag;
            ipTextBox.Text = device.ip;
            subnetMaskTextBox.Text = "" + device.pdev.subnetmask;
            gatewayTextBox.Text = "" + device.pdev.gateway;
            stationNameTextBox.Text = device.pdev.nameofstation;
        }

        private void eipListView_SelectedIndexChanged(object sender, EventArgs e)
        {
            if (eipListView.SelectedItems.Count > 0)
                eipAddressTextBox.Text = ((EthernetDevice)eipListView.SelectedItems[0].Tag).ip;
        }

        private string selectedPNetMac()
        {
            if (pnListView.SelectedItems.Count == 0)
            {
                statusLabel.Text = "Select a PROFINET device first";
                return null;
            }
            return ((EthernetDevice)pnListView.SelectedItems[0].Tag).mac;
        }

        private void setIPButton_Click(object sender, EventArgs e)
        {
            string mac = selectedPNetMac();
            IPAddress ip, mask, gateway;
            if (mac == null)
                return;
            if (!IPAddress.TryParse(ipTextBox.Text, out ip) || !IPAddress.TryParse(subnetMaskTextBox.Text, out mask) || !IPAddress.TryParse(gatewayTextBox.Text, out gateway))
            {
                statusLabel.Text = "IP address, subnet mask and gateway must be IPv4 addresses";
                return;
            }
            // ToString sends the parsed form of each address, so a short form such as "10.1" goes
            // out as 10.0.0.1.
            stack.SendDCPRequest(mac, ip.ToString(), mask.ToString(), gateway.ToString(), permanentCheckBox.Checked);
            statusLabel.Text = "IP " + ip + (permanentCheckBox.Checked ? " (permanent)" : " (temporary)") + " sent to " + mac;
        }

        private void setNameButton_Click(object sender, EventArgs e)
        {
            string mac = selectedPNetMac();
            if (mac == null)
                return;
            stack.SendDCPRequest(mac, stationNameTextBox.Text, permanentCheckBox.Checked);
            statusLabel.Text = "Station name " + stationNameTextBox.Text + (permanentCheckBox.Checked ? " (permanent)" : " (temporary)") + " sent to " + mac;
        }

        private void dhcpActiveCheckBox_CheckedChanged(object sender, EventArgs e)
        {
            // Without an open adapter the server listens on UDP port 67 instead of capturing.
            if (dhcpActiveCheckBox.Checked && !searchButton.Enabled)
                stack.StartDHCPServer();
        }

        /// <summary>
        /// Fills the reply settings for a client and returns the address it gets, or null when the
        /// server is off or the settings are no addresses.
        /// </summary>
        private string prepareReply(cEthernetStack d_DHCP, string MacId, bool newLease)
        {
            IPAddress first;
            uint leaseTime;
            // Nothing is sent while the server is off or while the first address or lease time
            // cannot be parsed.
            if (!dhcpActiveCheckBox.Checked || !IPAddress.TryParse(firstAddressTextBox.Text, out first) || !uint.TryParse(leaseTimeTextBox.Text, out leaseTime))
                return null;
            string ip;
            if (!leases.TryGetValue(MacId, out ip))
            {
                // A request only gets an answer from a MAC that already holds an offer or lease;
                // unknown clients get no reply at all.
                if (!newLease)
                    return null;
                uint next = leases.Values.Select(toNumber).Where(n => n >= toNumber(first.ToString())).Select(n => n + 1).DefaultIfEmpty(toNumber(first.ToString())).Max();
                // Turns the number back into bytes in the order toNumber used, so the last byte is
                // the last octet.
                ip = new IPAddress(Enumerable.Reverse(BitConverter.GetBytes(next)).ToArray()).ToString();
                leases[MacId] = ip;
            }
            // The settings are read again for every reply, so edits apply to the next offer or
            // acknowledge.
            d_DHCP.dhcpData.IPAddr = ip;
            d_DHCP.dhcpData.SubMask = dhcpMaskTextBox.Text;
            d_DHCP.dhcpData.LeaseTime = leaseTime;
            d_DHCP.dhcpData.ServerName = domainNameTextBox.Text;
            d_DHCP.dhcpData.MyIP = serverIP;
            d_DHCP.dhcpData.RouterIP = dhcpRouterTextBox.Text;
            d_DHCP.dhcpData.DomainIP = dnsTextBox.Text;
            d_DHCP.dhcpData.LogServerIP = logServerTextBox.Text;
            return ip;
        }

        private static uint toNumber(string ip)
        {
            return BitConverter.ToUInt32(Enumerable.Reverse(IPAddress.Parse(ip).GetAddressBytes()).ToArray(), 0);
        }

        private void showLease(string MacId, string ip, string state)
        {
            // There is one row per MAC; later states overwrite the same row.
            ListViewItem item = offersListView.Items.Cast<ListViewItem>().FirstOrDefault(i => i.Text == MacId);
            if (item == null)
                item = offersListView.Items.Add(new ListViewItem(new string[] { MacId, "", "" }));
            item.SubItems[1].Text = ip;
            item.SubItems[2].Text = state;
        }

        private void stack_Discover(cEthernetStack d_DHCP, string MacId)
        {
            onWindow(() =>
            {
                string ip = prepareReply(d_DHCP, MacId, true);
                if (ip == null)
                    return;
                stack.SendDHCPMessage(DHCPType.DHCPOFFER, d_DHCP, serverIP);
                showLease(MacId, ip, "Offered");
            });
        }

        private void stack_Request(cEthernetStack d_DHCP, string MacId)
        {
            onWindow(() =>
            {
                string ip = prepareReply(d_DHCP, MacId, false);
                if (ip == null)
                    return;
                stack.SendDHCPMessage(DHCPType.DHCPACK, d_DHCP, serverIP);
                showLease(MacId, ip, "Acknowledged");
            });
        }

        private void stack_Release(cEthernetStack d_DHCP, string MacId)
        {
            onWindow(() =>
            {
                string ip;
                if (leases.TryGetValue(MacId, out ip))
                {
                    // Removing the lease frees its MAC, so a later discover from it is treated as
                    // a new client.
                    leases.Remove(MacId);
                    showLease(MacId, ip, "Released");
                }
            });
        }

        private void dhcpOnButton_Click(object sender, EventArgs e)
        {
            switchDeviceDhcp(true);
        }

        private void dhcpOffButton_Click(object sender, EventArgs e)
        {
            switchDeviceDhcp(false);
        }

        private void switchDeviceDhcp(bool enable)
        {
            IPAddress ip;
            int port;
            if (!IPAddress.TryParse(eipAddressTextBox.Text, out ip) || !int.TryParse(portTextBox.Text, out port))
            {
                statusLabel.Text = "Enter the device's IP address and TCP port";
                return;
            }
            // Every click starts a new enabler, and the timer only follows the latest one.
            dhcpEnabler = new EthernetIPDhcpEnabler();
            statusLabel.Text = dhcpEnabler.connect(ip, port, enable);
            enablerTimer.Start();
        }

        private void enablerTimer_Tick(object sender, EventArgs e)
        {
            // The exchange ends with a result text in errorHandle once its thread has stopped.
            if (dhcpEnabler == null || dhcpEnabler.MainLoop == null || dhcpEnabler.MainLoop.IsAlive)
                return;
            enablerTimer.Stop();
            statusLabel.Text = dhcpEnabler.errorHandle;
        }

        private void PSC1_IP_Administrator_Form_FormClosing(object sender, FormClosingEventArgs e)
        {
            // The timer stops first so no tick reads the enabler during teardown, and capture
            // stops before the stack is disposed.
            enablerTimer.Stop();
            stack.stopCapture();
            stack.Dispose();
        }
    }
}
