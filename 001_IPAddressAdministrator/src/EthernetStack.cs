using SharpPcap;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Text;
using System.Windows.Forms;

namespace IPAddressAdministrator
{
    class EthernetStack
    {
        private CaptureDeviceList devices;
        private cEthernetStack dpacketS;
        public List<IPAddress> notValidIPList;
        public List<EthernetDevice> DeviceList_EI;
        public List<EthernetDevice> DeviceList_PN;
        public struct UdpState
        {
            public IPEndPoint e;
            public UdpClient u;
        }
        private int PortToSendTo = 68; //68
        private clsUDP cUdp;
        bool _winPCAPinstalled = true;
        System.Windows.Forms.Timer trafficTimer = new System.Windows.Forms.Timer();
        public delegate void DiscoveredEventHandler(cEthernetStack d_DHCP, string MacId);
        public event DiscoveredEventHandler Discover;
        public delegate void RequestEventHandler(cEthernetStack d_DHCP, string MacId);
        public event RequestEventHandler Request;
        public delegate void ReleasedEventHandler(cEthernetStack d_DHCP, string MacId);
        public event ReleasedEventHandler Release;
        public delegate void PNetEventHandler();
        public event PNetEventHandler PNetDeviceUpdate;
        public delegate void NetworkTrafficEventHandler(int size);
        public event NetworkTrafficEventHandler NetworkTrafficUpdate;

        public UdpState se;
        private int PortToListenTo;
        private uint xid_PN;
        private int packetSize;
        private ILiveDevice _device;
        private string _deviceIP;
        private ushort ipIdentification;
        private bool packetSizeInProgress;
 
        public void Dispose()
        {
            StopListener();
            if (cUdp != null)
                cUdp.StopListener();
            cUdp = null;

            if (se.u != null)
                se.u.Close();
            se.u = null;
            se.e = null;
            if (trafficTimer != null)
                trafficTimer.Stop();
        }

        ~EthernetStack()
        {
            StopListener();
            if (cUdp != null)
                cUdp = null;
            if (se.u != null)
                se.u.Close();
            se.u = null;
            se.e = null;
        }
        public EthernetStack()
        {
            notValidIPList = new List<IPAddress>();
            DeviceList_EI = new List<EthernetDevice>();
            DeviceList_PN = new List<EthernetDevice>();
        }
        void TimerEventTraffic(Object myObject, EventArgs myEventArgs)
        {
            NetworkTrafficUpdate(packetSize);
            try
            {
                packetSize = 0;
            }
            catch (Exception ex) { }
        }
        public void SendDCPRequest()
        {
            try
            {
                if (_device != null)
                {
                    byte[] destMAC = new byte[6];
                    destMAC[0] = 0x01;
                    destMAC[1] = 0x0E;
                    destMAC[2] = 0xCF;
                    destMAC[3] = 0x00;
                    destMAC[4] = 0x00;
                    destMAC[5] = 0x00;

                    byte[] ethernetType = new byte[2];
                    ethernetType[0] = 0x81;
                    ethernetType[1] = 0x00;

                    byte[] etherType = new byte[4];
                    etherType[0] = 0x00;
                    etherType[1] = 0x00;
                    etherType[2] = 0x88;
                    etherType[3] = 0x92;

                    byte[] FrameID = new byte[2];
                    FrameID[0] = 0xFE; //Frame-Id : 0xFEFE 65278 indentify 
                    FrameID[1] = 0xFE;

                    byte[] ServiceID = new byte[1];
                    ServiceID[0] = 0x05; //identify -get
                    byte[] ServiceType = new byte[1];
                    ServiceType[0] = 0x00; //identify -get

                    //4Byte  Transaction ID 
                    byte[] xids = new byte[4];
                    xid_PN++;
                    xids[3] = (byte)xid_PN;
                    xids[2] = (byte)(xid_PN >> 8);
                    xids[1] = (byte)(xid_PN >> 16);
                    xids[0] = (byte)(xid_PN >> 24);
                    //2 Byte Response Delay
                    byte[] ResponseDelay = new byte[2];
                    ResponseDelay[0] = 0x00;
                    ResponseDelay[1] = 0x01;

                    byte[] DCPDatalength = new byte[4];
                    DCPDatalength[0] = 0xFF;
                    DCPDatalength[1] = 0xFF;
                    DCPDatalength[2] = 0x00;
                    DCPDatalength[3] = 0x00;

                    byte[] DCPDatalength2 = new byte[2];
                    DCPDatalength2[0] = 0x00;
                    DCPDatalength2[1] = 0x04;

                    cEthernetStack cETH = new cEthernetStack();
                    cETH.ethStruct.E_dest = destMAC;
                    cETH.ethStruct.E_src = _device.MacAddress.GetAddressBytes();
                    cETH.ethStruct.E_ptype = ethernetType;
                    cETH.dcpStruct.Ethertype = etherType;
                    cETH.dcpStruct.FrameID = FrameID;
                    cETH.dcpStruct.ServiceID = ServiceID;
                    cETH.dcpStruct.ServiceType = ServiceType;
                    cETH.dcpStruct.xid = xids;
                    cETH.dcpStruct.ResponseDelay = ResponseDelay;
                    cETH.dcpStruct.DCPDataLength = DCPDatalength2;
                    cETH.dcpStruct.Block = DCPDatalength;
                    byte[] packet = BuildDataStructure(cETH);
                    _device.SendPacket(packet);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); ; }
        }

        public void SendDCPRequest(string mac, string ip, string subnetmask, string gateway, bool permanent)
        {
            try
            {
                if (_device != null)
                {
                    string[] MacArray = mac.Split('-');
                    byte[] destMAC = new byte[6];
                    destMAC[0] = Convert.ToByte(MacArray[0], 16);
                    destMAC[1] = Convert.ToByte(MacArray[1], 16);
                    destMAC[2] = Convert.ToByte(MacArray[2], 16);
                    destMAC[3] = Convert.ToByte(MacArray[3], 16);
                    destMAC[4] = Convert.ToByte(MacArray[4], 16);
                    destMAC[5] = Convert.ToByte(MacArray[5], 16);

                    byte[] ethernetType = new byte[2];
                    ethernetType[0] = 0x81;
                    ethernetType[1] = 0x00;

                    byte[] etherType = new byte[4];
                    etherType[0] = 0x00;
                    etherType[1] = 0x00;
                    etherType[2] = 0x88;
                    etherType[3] = 0x92;

                    byte[] FrameID = new byte[2];
                    FrameID[0] = 0xFE;
                    FrameID[1] = 0xFD;

                    byte[] ServiceID = new byte[1];
                    ServiceID[0] = 0x04; //Request
                    byte[] ServiceType = new byte[1];
                    ServiceType[0] = 0x00; //Request

                    //4Byte Connection ID 
                    byte[] xids = new byte[4];
                    xid_PN++;
                    xids[3] = (byte)xid_PN;
                    xids[2] = (byte)(xid_PN >> 8);
                    xids[1] = (byte)(xid_PN >> 16);
                    xids[0] = (byte)(xid_PN >> 24);
                    //2 Byte Response Delay
                    byte[] ResponseDelay = new byte[2];
                    ResponseDelay[0] = 0x00;
                    ResponseDelay[1] = 0x01;

                    //2 Byte DCPdata leangth
                    byte[] DCPDatalength = new byte[2];
                    DCPDatalength[0] = 0x00;
                    DCPDatalength[1] = 0x18;

                    byte[] Block = new byte[24];

                    Block[0] = 0x01; //option IP
                    Block[1] = 0x02; //suboption
                    Block[2] = 0x00;
                    Block[3] = 0x0e;
                    Block[4] = 0x00; //BlockInformation;    
                    if (permanent)
                        Block[5] = 0x01; //Save to NVM
                    else
                        Block[5] = 0x00; //Don't Save to NVM

                    Buffer.BlockCopy(IPAddress.Parse(ip).GetAddressBytes(), 0, Block, 6, 4);

                    Buffer.BlockCopy(IPAddress.Parse(subnetmask).GetAddressBytes(), 0, Block, 10, 4);

                    Buffer.BlockCopy(IPAddress.Parse(gateway).GetAddressBytes(), 0, Block, 14, 4);

                    Block[18] = 0x05; //option Control
                    Block[19] = 0x02; //suboption
                    Block[20] = 0x00;
                    Block[21] = 0x02;
                    Block[22] = 0x00; //Block Information
                    Block[23] = 0x00;

                    cEthernetStack cETH = new cEthernetStack();
                    cETH.ethStruct.E_dest = destMAC;
                    cETH.ethStruct.E_src = _device.MacAddress.GetAddressBytes();
                    cETH.ethStruct.E_ptype = ethernetType;
                    cETH.dcpStruct.Ethertype = etherType;
                    cETH.dcpStruct.FrameID = FrameID;
                    cETH.dcpStruct.ServiceID = ServiceID;
                    cETH.dcpStruct.ServiceType = ServiceType;
                    cETH.dcpStruct.xid = xids;
                    cETH.dcpStruct.ResponseDelay = ResponseDelay;
                    cETH.dcpStruct.DCPDataLength = DCPDatalength;
                    cETH.dcpStruct.Block = Block;

                    byte[] packet = BuildDataStructure(cETH);
                    _device.SendPacket(packet);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); ; }
        }

        public void SendDCPRequest(string mac, string name, bool permanent)
        {
            try
            {
                if (_device != null)
                {
                    string[] MacArray = mac.Split('-');
                    byte[] destMAC = new byte[6];
                    destMAC[0] = Convert.ToByte(MacArray[0], 16);
                    destMAC[1] = Convert.ToByte(MacArray[1], 16);
                    destMAC[2] = Convert.ToByte(MacArray[2], 16);
                    destMAC[3] = Convert.ToByte(MacArray[3], 16);
                    destMAC[4] = Convert.ToByte(MacArray[4], 16);
                    destMAC[5] = Convert.ToByte(MacArray[5], 16);

                    byte[] ethernetType = new byte[2];
                    ethernetType[0] = 0x81;
                    ethernetType[1] = 0x00;

                    byte[] etherType = new byte[4];
                    etherType[0] = 0x00;
                    etherType[1] = 0x00;
                    etherType[2] = 0x88;
                    etherType[3] = 0x92;

                    byte[] FrameID = new byte[2];
                    FrameID[0] = 0xFE;
                    FrameID[1] = 0xFD;

                    byte[] ServiceID = new byte[1];
                    ServiceID[0] = 0x04; //Request
                    byte[] ServiceType = new byte[1];
                    ServiceType[0] = 0x00; //Request

                    //4Byte Transaction ID 
                    byte[] xids = new byte[4];
                    xid_PN++;
                    xids[3] = (byte)xid_PN;
                    xids[2] = (byte)(xid_PN >> 8);
                    xids[1] = (byte)(xid_PN >> 16);
                    xids[0] = (byte)(xid_PN >> 24);
                    //2 Byte Response Delay
                    byte[] ResponseDelay = new byte[2];
                    ResponseDelay[0] = 0x00;
                    ResponseDelay[1] = 0x01;

                    //2 Byte DCPdata leangth
                    byte[] DCPDatalength = new byte[2] { 0x00, 0x00 };
                    UInt16[] lenBlock = new UInt16[1] { 0 };
                    byte[] lenBlock2 = new byte[2] { 0, 0 };
                    byte[] nameArray = System.Text.Encoding.ASCII.GetBytes(name);
                    UInt16[] value = new UInt16[1] { (UInt16)nameArray.Length };
                    value[0] += 2;

                    lenBlock[0] = value[0];
                    if (value[0] % 2 > 0)//if block is odd 
                        lenBlock[0]++;
                    lenBlock[0] += 4; //plus the 4-Byte Header


                    Buffer.BlockCopy(lenBlock, 0, lenBlock2, 0, 2);
                    Array.Reverse(lenBlock2);


                    byte[] Block = new byte[lenBlock[0]];

                    Block[0] = 0x02; //option device properties
                    Block[1] = 0x02; //suboption
                    byte[] lenvalue = new byte[2];
                    Buffer.BlockCopy(value, 0, lenvalue, 0, 2);
                    Array.Reverse(lenvalue);
                    Buffer.BlockCopy(lenvalue, 0, Block, 2, 2);// lenvalue = Stationname.Length +2
                    Block[4] = 0x00; //BlockInformation;    

                    if (permanent)
                        Block[5] = 0x01; //Save to NVM
                    else
                        Block[5] = 0x00; //Don't Save to NVM

                    Buffer.BlockCopy(nameArray, 0, Block, 6, nameArray.Length);

                    cEthernetStack cETH = new cEthernetStack();
                    cETH.ethStruct.E_dest = destMAC;
                    cETH.ethStruct.E_src = _device.MacAddress.GetAddressBytes();
                    cETH.ethStruct.E_ptype = ethernetType;
                    cETH.dcpStruct.Ethertype = etherType;
                    cETH.dcpStruct.FrameID = FrameID;
                    cETH.dcpStruct.ServiceID = ServiceID;
                    cETH.dcpStruct.ServiceType = ServiceType;
                    cETH.dcpStruct.xid = xids;
                    cETH.dcpStruct.ResponseDelay = ResponseDelay;
                    cETH.dcpStruct.DCPDataLength = lenBlock2;
                    cETH.dcpStruct.Block = Block;

                    byte[] packet = BuildDataStructure(cETH);
                    _device.SendPacket(packet);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); ; }
        }


        private void device_OnPacketArrival(object sender, PacketCapture capture)
        {
            RawCapture packet = capture.GetPacket();
            DateTime time = packet.Timeval.Date;
            try
            {
                packetSize += packet.Data.Length;
            }
            catch (Exception ex) { }
            dpacketS = new cEthernetStack(packet.Data, 0);

            if (dpacketS.type == "arp")
            {
                if (dpacketS.arpStruct.A_shaddr[0] == 0x00 && dpacketS.arpStruct.A_shaddr[1] == 0x16 && dpacketS.arpStruct.A_shaddr[2] == 0x22 || dpacketS.arpStruct.A_shaddr[0] == 0x14 && dpacketS.arpStruct.A_shaddr[1] == 0xC3 && dpacketS.arpStruct.A_shaddr[2] == 0xC2)
                {
                    //device IP
                    string[] IPAddressArray = new IPAddress(dpacketS.arpStruct.A_tiaddr).ToString().Split(new Char[] { '.' });
                    IPAddress targetAdress = new IPAddress(dpacketS.arpStruct.A_tiaddr);
                    IPAddress srcAdress = new IPAddress(dpacketS.arpStruct.A_siaddr);
                    //device MAC
                    string rDMac = ByteToString(dpacketS.arpStruct.A_shaddr, dpacketS.arpStruct.A_hlen);

                    char[] macCharArray = rDMac.ToCharArray();
                    rDMac = macCharArray[0].ToString() + macCharArray[1] + "-" + macCharArray[2] + macCharArray[3] + "-" + macCharArray[4] + macCharArray[5] + "-" + macCharArray[6] + macCharArray[7] + "-" + macCharArray[8] + macCharArray[9] + "-" + macCharArray[10] + macCharArray[11];

                    //New Device! Add to List

                    if (notValidIPList.Where(o => o.ToString() == targetAdress.ToString()).Count() == 0 && srcAdress.ToString() == "0.0.0.0")
                    {
                        {
                            EthernetDevice newProfu = new EthernetDevice();
                            newProfu.ip = targetAdress.ToString();
                            newProfu.mac = rDMac;
                            DeviceList_EI.RemoveAll(o => o.mac == rDMac);
                            DeviceList_EI.Add(newProfu);
                            CheckAlive(targetAdress);
                        }
                    }
                }
            }
            else if (dpacketS.type == "dhcp")
            {
                string rDMac = ByteToString(dpacketS.dhcpStruct.D_chaddr, dpacketS.dhcpStruct.D_hlen);

                DHCPType dht = GetMsgType(dpacketS.dhcpStruct);
                switch (dht)
                {
                    case DHCPType.DHCPDISCOVER:
                        Discover(dpacketS, rDMac);
                        break;
                    case DHCPType.DHCPREQUEST:
                        Request(dpacketS, rDMac);
                        break;
                    case DHCPType.DHCPRELEASE:
                        Release(dpacketS, rDMac);
                        break;
                }

            }
            else if (dpacketS.type == "PN-PTCP")
            {
            }
            else if (dpacketS.type == "PN-DCP")
            {
                bool modExist = false, subModExist = false, savedInNVM = false;

                if (dpacketS.ethStruct.E_src[0] == 0x00 && dpacketS.ethStruct.E_src[1] == 0x16 && dpacketS.ethStruct.E_src[2] == 0x22 || dpacketS.ethStruct.E_src[0] == 0x14 && dpacketS.ethStruct.E_src[1] == 0xC3 && dpacketS.ethStruct.E_src[2] == 0xC2)
                {
                    EthernetDevice dev = new EthernetDevice();
                    dev.pdev = new PNetDeviceInformation();

                    string rDMac = ByteToString(dpacketS.ethStruct.E_src, 6);

                    char[] macCharArray = rDMac.ToCharArray();
                    rDMac = macCharArray[0].ToString() + macCharArray[1] + "-" + macCharArray[2] + macCharArray[3] + "-" + macCharArray[4] + macCharArray[5] + "-" + macCharArray[6] + macCharArray[7] + "-" + macCharArray[8] + macCharArray[9] + "-" + macCharArray[10] + macCharArray[11];

                    dev.ip = "0.0.0.0";
                    dev.mac = rDMac;

                    byte[] compareByte = new byte[] { 0x00, 0x00, 0x00, (byte)xid_PN };
                    compareByte[2] = (byte)(xid_PN >> 8);
                    compareByte[1] = (byte)(xid_PN >> 16);
                    compareByte[0] = (byte)(xid_PN >> 24);
                    if (dpacketS.dcpStruct.xid != null && compareByte.SequenceEqual(dpacketS.dcpStruct.xid)
                        && dpacketS.dcpStruct.DCPDataLength != null && dpacketS.dcpStruct.DCPDataLength.Length >= 2
                        && dpacketS.dcpStruct.Block != null)
                    {
                        int[] lenBlock = new int[1];
                        Array.Reverse(dpacketS.dcpStruct.DCPDataLength);
                        Buffer.BlockCopy(dpacketS.dcpStruct.DCPDataLength, 0, lenBlock, 0, 2);
                        bool foundIP = false;
                        int blockLength = dpacketS.dcpStruct.Block.Length;
                        for (int i = 0; i < lenBlock[0] && i + 4 <= blockLength;)
                        {
                            int lenValue = BitConverter.ToInt16(new byte[2] { dpacketS.dcpStruct.Block[i + 3], dpacketS.dcpStruct.Block[i + 2] }, 0);
                            if (lenValue < 0)
                                break;

                            if (dpacketS.dcpStruct.Block[i] == 0x02 && dpacketS.dcpStruct.Block[i + 1] == 0x02
                                && lenValue >= 2 && i + 4 + lenValue <= blockLength) //DeviceProperty_NameofStation {2,2}
                            {
                                byte[] Name = new byte[lenValue - 2];
                                Array.Copy(dpacketS.dcpStruct.Block, i + 6, Name, 0, lenValue - 2);
                                dev.pdev.nameofstation = System.Text.Encoding.ASCII.GetString(Name, 0, lenValue - 2);
                            }
                            if (dpacketS.dcpStruct.Block[i] == 0x01 && dpacketS.dcpStruct.Block[i + 1] == 0x02
                                && i + 18 <= blockLength) //DeviceProperty_IPAdress  {1,2}
                            {
                                byte[] IP = new byte[4];

                                IP[0] = dpacketS.dcpStruct.Block[i + 6];
                                IP[1] = dpacketS.dcpStruct.Block[i + 7];
                                IP[2] = dpacketS.dcpStruct.Block[i + 8];
                                IP[3] = dpacketS.dcpStruct.Block[i + 9];
                                dev.pdev.ipaddress = new IPAddress(IP);
                                dev.ip = dev.pdev.ipaddress.ToString();

                                IP[0] = dpacketS.dcpStruct.Block[i + 10];
                                IP[1] = dpacketS.dcpStruct.Block[i + 11];
                                IP[2] = dpacketS.dcpStruct.Block[i + 12];
                                IP[3] = dpacketS.dcpStruct.Block[i + 13];
                                dev.pdev.subnetmask = new IPAddress(IP); ;

                                IP[0] = dpacketS.dcpStruct.Block[i + 14];
                                IP[1] = dpacketS.dcpStruct.Block[i + 15];
                                IP[2] = dpacketS.dcpStruct.Block[i + 16];
                                IP[3] = dpacketS.dcpStruct.Block[i + 17];
                                dev.pdev.gateway = new IPAddress(IP);
                                foundIP = true;
                            }
                            //Type 05(Control) Subtype 04(Setit Response) {2,2}
                            if (dpacketS.dcpStruct.Block[i] == 0x05 && dpacketS.dcpStruct.Block[i + 1] == 0x04
                                && i + 6 <= blockLength)
                            {
                                if (dpacketS.dcpStruct.Block[i + 4] == 0x01) //del response
                                {
                                    modExist = true;
                                }
                                if (dpacketS.dcpStruct.Block[i + 4] == 0x05) //permanent is false
                                {
                                    subModExist = true;
                                }
                                if (dpacketS.dcpStruct.Block[i + 4] == 0x02 && dpacketS.dcpStruct.Block[i + 5] == 0x02) //saved to nvm is true
                                {
                                    savedInNVM = true;
                                }

                            }
                            if (lenValue % 2 > 0) //if block is odd 
                                i++;
                            i += lenValue + 4; //plus the 4-Byte Header


                            if (foundIP)
                            {
                                int index = 0;
                                index = DeviceList_PN.FindIndex(o => o.mac == dev.mac);
                                if (index != -1)
                                    DeviceList_PN.RemoveAt(index);
                                DeviceList_PN.Add(dev);
                            }
                            PNetDeviceUpdate();
                        }
                        if ((modExist && subModExist) || savedInNVM)
                            SendDCPRequest();
                    }
                }
            }
        }

        public static bool CheckAlive(IPAddress address)
        {
            Ping p = new Ping();
            PingOptions options = new PingOptions();
            options.DontFragment = true;
            string data = "aaaaaaaaaaaaaaaaaaaaaaaaaaaaaaaa";
            byte[] buffer = Encoding.ASCII.GetBytes(data);
            int timeout = 90;
            try { 
            PingReply reply = p.Send(address, timeout, buffer, options);
            if (reply.Status == IPStatus.Success)
                return true;
            else
                return false;
            }
            catch (Exception ex) { return false; }
            finally
            {
                if (p != null)
                    p.Dispose();

                buffer = null;
                p = null;
                options = null;
                address = null;
            }
        }

        public static ushort ComputeHeaderIpChecksum(byte[] header, int start, int length)
        {
            ushort word16;
            long sum = 0;
            for (int i = start; i < length + start; i += 2)
            {
                int low = (i + 1 < length + start) ? header[i + 1] : 0;
                word16 = (ushort)(((header[i] << 8) & 0xFF00) + (low & 0xFF));
                sum += word16;
            }

            while ((sum >> 16) != 0)
                sum = (sum & 0xFFFF) + (sum >> 16);

            sum = ~sum;
            return (ushort)sum;
        }

        public string ByteToString(byte[] dByte, byte hLength)
        {
            string result = null;
            try
            {
                result = string.Empty;
                if (dByte != null)
                {
                    for (int i = 0; i < hLength; i++)
                        result += dByte[i].ToString("x2");
                }
                return result;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return string.Empty; }
            finally
            {
                result = null;
            }
        }

        private byte[] BuildUDPIPPacket(cEthernetStack dcp, byte[] dhcpData)
        {
            dcp.ethStruct.E_src = _device.MacAddress.GetAddressBytes();
            byte[] ethData = BuildEthStructure(dcp);

            dcp.ipStruct.Version_IHL = 0x45;
            dcp.ipStruct.TOS = 0x00;

            dcp.ipStruct.TotalLength = new byte[2];
            dcp.ipStruct.TotalLength[0] = (byte)((20 + 8 + dhcpData.Length) >> 8);
            dcp.ipStruct.TotalLength[1] = (byte)(20 + 8 + dhcpData.Length);

            dcp.ipStruct.Identification = new byte[2];
            ipIdentification++;
            dcp.ipStruct.Identification = BitConverter.GetBytes(ipIdentification);
            Array.Reverse(dcp.ipStruct.Identification);
            dcp.ipStruct.Flags_FragmentOffset = new byte[2];
            dcp.ipStruct.Flags_FragmentOffset[0] = 0x00;
            dcp.ipStruct.Flags_FragmentOffset[1] = 0x00;
            dcp.ipStruct.TTL = 0x80;
            dcp.ipStruct.Protocol = 0x11;
            dcp.ipStruct.HeaderChecksum = new byte[2];
            dcp.ipStruct.HeaderChecksum[0] = 0x00;
            dcp.ipStruct.HeaderChecksum[1] = 0x00;
            dcp.ipStruct.SourceAddress = new byte[4];

            string[] localIP = _deviceIP.Split(new char[] { '.' });

            dcp.ipStruct.SourceAddress[0] = Convert.ToByte(localIP[0]);
            dcp.ipStruct.SourceAddress[1] = Convert.ToByte(localIP[1]);
            dcp.ipStruct.SourceAddress[2] = Convert.ToByte(localIP[2]);
            dcp.ipStruct.SourceAddress[3] = Convert.ToByte(localIP[3]);
            dcp.ipStruct.DestinationAddress = new byte[4];
            dcp.ipStruct.DestinationAddress[0] = 0xFF;
            dcp.ipStruct.DestinationAddress[1] = 0xFF;
            dcp.ipStruct.DestinationAddress[2] = 0xFF;
            dcp.ipStruct.DestinationAddress[3] = 0xFF;
            byte[] ipData = BuildIPStructure(dcp);

            byte[] data = new byte[2];
            data = BitConverter.GetBytes(ComputeHeaderIpChecksum(ipData, 0, ipData.Length));
            dcp.ipStruct.HeaderChecksum[0] = data[1];
            dcp.ipStruct.HeaderChecksum[1] = data[0];
            ipData = BuildIPStructure(dcp);

            dcp.udpStruct.src_port = new byte[2];
            dcp.udpStruct.src_port[0] = 0x00;
            dcp.udpStruct.src_port[1] = 0x43;
            dcp.udpStruct.dest_port = new byte[2];
            dcp.udpStruct.dest_port[0] = 0x00;
            dcp.udpStruct.dest_port[1] = 0x44;
            dcp.udpStruct.length = new byte[2];
            dcp.udpStruct.length[0] = (byte)((8 + dhcpData.Length) >> 8);
            dcp.udpStruct.length[1] = (byte)(8 + dhcpData.Length);
            dcp.udpStruct.checksum = new byte[2];
            dcp.udpStruct.checksum[0] = 0x00;
            dcp.udpStruct.checksum[1] = 0x00;
            byte[] udpData = BuildUDPStructure(dcp);

            //make a special checksump for udp
            byte[] udpHead = new byte[12];
            System.Buffer.BlockCopy(dcp.ipStruct.SourceAddress, 0, udpHead, 0, dcp.ipStruct.SourceAddress.Length);
            System.Buffer.BlockCopy(dcp.ipStruct.DestinationAddress, 0, udpHead, dcp.ipStruct.SourceAddress.Length, dcp.ipStruct.DestinationAddress.Length);
            udpHead[9] = dcp.ipStruct.Protocol;
            udpHead[10] = dcp.udpStruct.length[0];
            udpHead[11] = dcp.udpStruct.length[1];

            byte[] udpCheck = new byte[udpHead.Length + udpData.Length + dhcpData.Length];


            System.Buffer.BlockCopy(udpHead, 0, udpCheck, 0, udpHead.Length);
            System.Buffer.BlockCopy(udpData, 0, udpCheck, udpHead.Length, udpData.Length);
            System.Buffer.BlockCopy(dhcpData, 0, udpCheck, udpHead.Length + udpData.Length, dhcpData.Length);

            data = BitConverter.GetBytes(ComputeHeaderIpChecksum(udpCheck, 0, udpCheck.Length));
            dcp.udpStruct.checksum[0] = data[1];
            dcp.udpStruct.checksum[1] = data[0];
            udpData = BuildUDPStructure(dcp);

            byte[] complete = new byte[ethData.Length + ipData.Length + udpData.Length + dhcpData.Length];

            System.Buffer.BlockCopy(ethData, 0, complete, 0, ethData.Length);
            System.Buffer.BlockCopy(ipData, 0, complete, ethData.Length, ipData.Length);
            System.Buffer.BlockCopy(udpData, 0, complete, ethData.Length + ipData.Length, udpData.Length);
            System.Buffer.BlockCopy(dhcpData, 0, complete, ethData.Length + ipData.Length + udpData.Length, dhcpData.Length);

            return complete;
        }
        private byte[] BuildEthStructure(cEthernetStack dcp)
        {
            byte[] retDcp = null;
            try
            {
                retDcp = new byte[0];

                AddOptionElement(dcp.ethStruct.E_dest, ref retDcp);
                AddOptionElement(dcp.ethStruct.E_src, ref retDcp);
                AddOptionElement(dcp.ethStruct.E_ptype, ref retDcp);

                return retDcp;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return null; }
            finally
            {
                retDcp = null;
            }
        }
        private byte[] BuildIPStructure(cEthernetStack dcp)
        {
            byte[] retDcp = null;
            try
            {
                retDcp = new byte[0];

                AddOptionElement(new byte[1] { dcp.ipStruct.Version_IHL }, ref retDcp);
                AddOptionElement(new byte[1] { dcp.ipStruct.TOS }, ref retDcp);
                AddOptionElement(dcp.ipStruct.TotalLength, ref retDcp);
                AddOptionElement(dcp.ipStruct.Identification, ref retDcp);
                AddOptionElement(dcp.ipStruct.Flags_FragmentOffset, ref retDcp);
                AddOptionElement(new byte[1] { dcp.ipStruct.TTL }, ref retDcp);
                AddOptionElement(new byte[1] { dcp.ipStruct.Protocol }, ref retDcp);
                AddOptionElement(dcp.ipStruct.HeaderChecksum, ref retDcp);
                AddOptionElement(dcp.ipStruct.SourceAddress, ref retDcp);
                AddOptionElement(dcp.ipStruct.DestinationAddress, ref retDcp);

                return retDcp;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return null; }
            finally
            {
                retDcp = null;
            }
        }
        private byte[] BuildUDPStructure(cEthernetStack dcp)
        {
            byte[] retDcp = null;
            try
            {
                retDcp = new byte[0];

                AddOptionElement(dcp.udpStruct.src_port, ref retDcp);
                AddOptionElement(dcp.udpStruct.dest_port, ref retDcp);
                AddOptionElement(dcp.udpStruct.length, ref retDcp);
                AddOptionElement(dcp.udpStruct.checksum, ref retDcp);

                return retDcp;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return null; }
            finally
            {
                retDcp = null;
            }
        }
        /// <summary>
        /// Lists the capture adapters of this machine; startCapture takes an index into this list.
        /// </summary>
        public CaptureDeviceList getAdapters()
        {
            devices = CaptureDeviceList.New();
            return devices;
        }

        /// <summary>
        /// Opens the adapter promiscuously and starts capture and the one-second traffic count.
        /// The adapter's first IPv4 address becomes the source of the DHCP replies and is returned.
        /// </summary>
        public string startCapture(int adapterIndex)
        {
            stopCapture();
            _device = devices[adapterIndex];
            SharpPcap.LibPcap.LibPcapLiveDevice pcapDevice = _device as SharpPcap.LibPcap.LibPcapLiveDevice;
            SharpPcap.LibPcap.PcapAddress address = pcapDevice == null ? null : pcapDevice.Addresses.FirstOrDefault(a => a.Addr != null && a.Addr.ipAddress != null && a.Addr.ipAddress.AddressFamily == AddressFamily.InterNetwork);
            _deviceIP = address == null ? "0.0.0.0" : address.Addr.ipAddress.ToString();
            _device.OnPacketArrival -= device_OnPacketArrival;
            _device.OnPacketArrival += device_OnPacketArrival;
            _device.Open(DeviceModes.Promiscuous, 100);
            _device.StartCapture();
            _winPCAPinstalled = true;
            trafficTimer.Tick -= TimerEventTraffic;
            trafficTimer.Tick += TimerEventTraffic;
            trafficTimer.Interval = 1000;
            trafficTimer.Start();
            return _deviceIP;
        }

        public void stopCapture()
        {
            if (devices != null)
            {
                foreach (ICaptureDevice dev in devices)
                {
                    try
                    {
                        ICaptureDevice device = dev;

                        // Stop capturing packets on this device
                        device.StopCapture();

                        // Close the pcap device
                        device.Close();
                    }
                    catch (Exception ex) { }
                }
            }


        }


        public void StartDHCPServer()
        {
            try
            {
                _winPCAPinstalled = false;

                if (cUdp == null)
                {
                    cUdp = new clsUDP(67, 68, "0.0.0.0"); //67
                    cUdp.DataRcvd += new clsUDP.DataRcvdEventHandler(cUdp_DataRcvd);
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
        public void StopListener()
        {
            try
            {
                if (se.u != null)
                    se.u.Close();
                se.u = null;
                se.e = null;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
        /// <summary>
        /// A failed open (port in use, no address) is tried again a second later, attempts times
        /// in all; after that se.u stays null and the send fails with its message.
        /// </summary>
        public void StartSendListener(string ip, int attempts = 3)
        {
            IPEndPoint iPEndPoints;
            try
            {
                iPEndPoints = new IPEndPoint(IPAddress.Parse(ip), PortToSendTo);

                if (se.u != null)
                    se.u.Close();
                se.u = null;
                se.e = null;
                se = new UdpState();
                se.e = iPEndPoints;
                se.u = new UdpClient(iPEndPoints);
            }
            catch (Exception Exp)
            {
                Console.WriteLine(Exp.Message);
            }
            finally
            {
                if (se.u == null && attempts > 1)
                {
                    System.Threading.Thread.Sleep(1000);
                    this.StartSendListener(ip, attempts - 1);
                }
                else
                    iPEndPoints = null;
            }
        }
        public void SendData(byte[] Data, string ip)
        {

            this.StartSendListener(ip);
            try
            {
                se.u.BeginSend(Data, Data.Length, "255.255.255.255", PortToSendTo, new AsyncCallback(this.OnDataSent), se);
            }
            catch (Exception socketException)
            {
                Console.WriteLine(socketException.Message);
            }
        }


        public void OnDataSent(IAsyncResult asyn)
        {
            try
            {
                ((UdpState)asyn.AsyncState).u.EndSend(asyn);
            }
            catch (Exception ex) { }
        }
        public void cUdp_DataRcvd(byte[] DData, IPEndPoint RIpEndPoint)
        {
            try
            {
                dpacketS = new cEthernetStack(DData, 1);

                //mac address
                string rDMac = ByteToString(dpacketS.dhcpStruct.D_chaddr, dpacketS.dhcpStruct.D_hlen);

                DHCPType dht = GetMsgType(dpacketS.dhcpStruct);
                switch (dht)
                {
                    case DHCPType.DHCPDISCOVER:
                        Discover(dpacketS, rDMac);
                        break;
                    case DHCPType.DHCPREQUEST:
                        Request(dpacketS, rDMac);
                        break;
                    case DHCPType.DHCPRELEASE:
                        Release(dpacketS, rDMac);
                        break;
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        public void SendDHCPMessage(DHCPType msgType, cEthernetStack ddHcpS, string ip)
        {
            byte[] Msg;
            try
            {
                ddHcpS.dhcpStruct.D_op = 2;
                byte[] subMask = IPAddress.Parse(ddHcpS.dhcpData.SubMask).GetAddressBytes();
                byte[] dIP = IPAddress.Parse(ddHcpS.dhcpData.IPAddr).GetAddressBytes();
                ddHcpS.dhcpStruct.D_yiaddr = dIP;
                byte[] serverName = Encoding.ASCII.GetBytes(ddHcpS.dhcpData.ServerName);

                CreateOptionStruct(ref ddHcpS, msgType);
                Msg = BuildDataStructure(ddHcpS.dhcpStruct);
                if (_winPCAPinstalled)
                {
                    Msg = BuildUDPIPPacket(ddHcpS, Msg);
                    _device.SendPacket(Msg);
                }
                else
                    this.SendData(Msg, ip);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            finally
            {
                Msg = null;
            }
        }

        private byte[] BuildDataStructure(cEthernetStack.DHCPstruct ddHcpS)
        {
            byte[] retDcp = null;
            try
            {
                retDcp = new byte[0];
                AddOptionElement(new byte[1] { ddHcpS.D_op }, ref retDcp);
                AddOptionElement(new byte[1] { ddHcpS.D_htype }, ref retDcp);
                AddOptionElement(new byte[1] { ddHcpS.D_hlen }, ref retDcp);
                AddOptionElement(new byte[1] { ddHcpS.D_hops }, ref retDcp);
                AddOptionElement(ddHcpS.D_xid, ref retDcp);
                AddOptionElement(ddHcpS.D_secs, ref retDcp);
                AddOptionElement(ddHcpS.D_flags, ref retDcp);
                AddOptionElement(ddHcpS.D_ciaddr, ref retDcp);
                AddOptionElement(ddHcpS.D_yiaddr, ref retDcp);
                AddOptionElement(ddHcpS.D_siaddr, ref retDcp);
                AddOptionElement(ddHcpS.D_giaddr, ref retDcp);
                AddOptionElement(ddHcpS.D_chaddr, ref retDcp);
                AddOptionElement(ddHcpS.D_sname, ref retDcp);
                AddOptionElement(ddHcpS.D_file, ref retDcp);

                AddOptionElement(ddHcpS.M_Cookie, ref retDcp);
                AddOptionElement(ddHcpS.D_options, ref retDcp);

                return retDcp;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return null; }
            finally
            {
                retDcp = null;
            }
        }

        private byte[] BuildDataStructure(cEthernetStack dcp)
        {

            byte[] retDcp = null;
            try
            {
                retDcp = new byte[0];

                AddOptionElement(dcp.ethStruct.E_dest, ref retDcp);
                AddOptionElement(dcp.ethStruct.E_src, ref retDcp);
                AddOptionElement(dcp.ethStruct.E_ptype, ref retDcp);
                AddOptionElement(dcp.dcpStruct.Ethertype, ref retDcp);
                AddOptionElement(dcp.dcpStruct.FrameID, ref retDcp);
                AddOptionElement(dcp.dcpStruct.ServiceID, ref retDcp);
                AddOptionElement(dcp.dcpStruct.ServiceType, ref retDcp);
                AddOptionElement(dcp.dcpStruct.xid, ref retDcp);
                AddOptionElement(dcp.dcpStruct.ResponseDelay, ref retDcp);
                AddOptionElement(dcp.dcpStruct.DCPDataLength, ref retDcp);
                AddOptionElement(dcp.dcpStruct.Block, ref retDcp);
                if (retDcp.Length < 60)
                {
                    byte[] temp = new byte[60 - retDcp.Length];

                    AddOptionElement(temp, ref retDcp);
                }

                return retDcp;
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); return null; }
            finally
            {
                retDcp = null;
            }
        }
        private void AddOptionElement(byte[] FromValue, ref byte[] TargetArray)
        {
            try
            {
                if (TargetArray != null)
                {
                    Array.Resize<byte>(ref TargetArray, TargetArray.Length + FromValue.Length);
                }
                else
                {
                    Array.Resize<byte>(ref TargetArray, FromValue.Length);
                }
                Array.Copy(FromValue, 0, TargetArray, TargetArray.Length - FromValue.Length, FromValue.Length);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }

        private void CreateOptionStruct(ref cEthernetStack ddHcps, DHCPType OptionReplyMsg)
        {


            byte[] ParameterRequest, dt, lTime;
            try
            {

                ParameterRequest = GetOptionData(DHCPOptionEnum.ParameterRequestList, ddHcps.dhcpStruct);

                ddHcps.dhcpStruct.D_options = null;

                CreateOptionElement(DHCPOptionEnum.DHCPMessageTYPE, new byte[] { (byte)OptionReplyMsg }, ref ddHcps.dhcpStruct.D_options);

                byte[] myIP = IPAddress.Parse(ddHcps.dhcpData.MyIP).GetAddressBytes();
                CreateOptionElement(DHCPOptionEnum.ServerIdentifier, myIP, ref ddHcps.dhcpStruct.D_options);

                //foreach requestParameter
                foreach (byte elm in ParameterRequest)
                {
                    dt = null;
                    switch ((DHCPOptionEnum)elm)
                    {
                        case DHCPOptionEnum.SubnetMask:
                            dt = IPAddress.Parse(ddHcps.dhcpData.SubMask).GetAddressBytes();
                            break;
                        case DHCPOptionEnum.Router:
                            dt = IPAddress.Parse(ddHcps.dhcpData.RouterIP).GetAddressBytes();
                            break;
                        case DHCPOptionEnum.DomainNameServer:
                            dt = IPAddress.Parse(ddHcps.dhcpData.DomainIP).GetAddressBytes();
                            break;
                        case DHCPOptionEnum.DomainName:
                            dt = System.Text.Encoding.ASCII.GetBytes(ddHcps.dhcpData.ServerName);
                            break;
                        case DHCPOptionEnum.ServerIdentifier:
                            dt = IPAddress.Parse(ddHcps.dhcpData.MyIP).GetAddressBytes();
                            break;
                        case DHCPOptionEnum.LogServer:
                            dt = IPAddress.Parse(ddHcps.dhcpData.LogServerIP).GetAddressBytes();
                            break;
                        case DHCPOptionEnum.NetBIOSoverTCPIPNameServer:
                            break;
                        default:
                            break;
                    }
                    if (dt != null)
                        this.CreateOptionElement((DHCPOptionEnum)elm, dt, ref ddHcps.dhcpStruct.D_options);
                }
                lTime = new byte[4];
                lTime[3] = (byte)ddHcps.dhcpData.LeaseTime;
                lTime[2] = (byte)(ddHcps.dhcpData.LeaseTime >> 8);
                lTime[1] = (byte)(ddHcps.dhcpData.LeaseTime >> 16);
                lTime[0] = (byte)(ddHcps.dhcpData.LeaseTime >> 24);
                this.CreateOptionElement(DHCPOptionEnum.IPAddressLeaseTime, lTime, ref ddHcps.dhcpStruct.D_options);
                this.CreateOptionElement(DHCPOptionEnum.RenewalTimeValue_T1, lTime, ref ddHcps.dhcpStruct.D_options);
                this.CreateOptionElement(DHCPOptionEnum.RebindingTimeValue_T2, lTime, ref ddHcps.dhcpStruct.D_options);


                Array.Resize<byte>(ref ddHcps.dhcpStruct.D_options, ddHcps.dhcpStruct.D_options.Length + 1);
                Array.Copy(new byte[] { 0xFF }, 0, ddHcps.dhcpStruct.D_options, ddHcps.dhcpStruct.D_options.Length - 1, 1);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            finally { dt = null; ParameterRequest = null; lTime = null; }
        }

        public DHCPType GetMsgType(cEthernetStack.DHCPstruct cdDHCPs)
        {
            try
            {

                byte[] ddHcpOPt;
                ddHcpOPt = GetOptionData(DHCPOptionEnum.DHCPMessageTYPE, cdDHCPs);
                if (ddHcpOPt != null)
                    return (DHCPType)ddHcpOPt[0];
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            return DHCPType.Empty;
        }


        private byte[] GetOptionData(DHCPOptionEnum DHCPTyp, cEthernetStack.DHCPstruct cdDHCPs)
        {
            int ixOption = 0;
            byte lengthRow = 0;
            byte[] data;
            try
            {


                ixOption = (int)DHCPTyp;

                for (int i = 0; i < cdDHCPs.D_options.Length; i++)
                {
                    if (cdDHCPs.D_options[i] == ixOption)
                    {
                        lengthRow = cdDHCPs.D_options[i + 1];
                        data = new byte[lengthRow];
                        Array.Copy(cdDHCPs.D_options, i + 2, data, 0, lengthRow);
                        return data;
                    }
                    else
                    {
                        lengthRow = cdDHCPs.D_options[i + 1];
                        i += 1 + lengthRow;
                    }
                }
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
            finally
            {
                data = null;
            }
            return null;
        }

        private void CreateOptionElement(DHCPOptionEnum Code, byte[] DataToAdd, ref byte[] AddtoMe)
        {
            try
            {
                byte[] result = new byte[DataToAdd.Length + 2];
                result[0] = (byte)Code;
                result[1] = (byte)DataToAdd.Length;
                Array.Copy(DataToAdd, 0, result, 2, DataToAdd.Length);
                if (AddtoMe == null)
                {
                    Array.Resize<byte>(ref AddtoMe, result.Length);
                }
                else
                {

                    Array.Resize<byte>(ref AddtoMe, AddtoMe.Length + result.Length);
                }
                Array.Copy(result, 0, AddtoMe, AddtoMe.Length - result.Length, result.Length);
            }
            catch (Exception ex) { Console.WriteLine(ex.Message); }
        }
    }
}
