/*
 * Parses one raw byte array into whichever of the nested structs match its layout, and records the
 * kind that was found in type. In mode 0 the array is a whole Ethernet frame, and the EtherType
 * picks the ARP, IPv4 DHCP or tagged or untagged DCP layout. In any other mode the array begins
 * directly at the DHCP op byte. Every field is left as raw bytes in wire order, and any array the
 * parse never reaches stays null.
 */
using System.IO;

namespace IPAddressAdministrator
{
    public class cEthernetStack
    {
        /// <summary>
        /// Holds the 6-byte destination, the 6-byte source and the 2-byte EtherType, each exactly
        /// as read from the frame.
        /// </summary>
        public struct EthernetStruct
        {
            public byte[] E_dest;
            public byte[] E_src;

            public byte[] E_ptype;
        }

        public struct IPStruct
        {
            public byte Version_IHL;

            public byte TOS;

            public byte[] TotalLength;

            public byte[] Identification;

            public byte[] Flags_FragmentOffset;

            public byte TTL;

            public byte Protocol;

            public byte[] HeaderChecksum;

            public byte[] SourceAddress;

            public byte[] DestinationAddress;

            public byte[] OptionsAndPadding;
        }

        public struct UDPStruct
        {
            public byte[] src_port;

            public byte[] dest_port;

            public byte[] length;

            public byte[] checksum;
        }

        public struct ARPstruct
        {
            public byte[] A_htype; // always 1

            public byte[] A_ptype; // always 0x800 (Internet Protocol)

            public byte A_hlen; // always 6

            public byte A_plen; // always 4

            public byte[] A_opcode; // 1==REQUEST 2==REPLY

            public byte[] A_shaddr;

            public byte[] A_siaddr;

            public byte[] A_thaddr;

            public byte[] A_tiaddr;
        }

        public struct DHCPstruct
        {
            public byte D_op; // always 1

            public byte D_htype; // always 1

            public byte D_hlen; // always 6

            public byte D_hops;

            public byte[] D_xid;

            public byte[] D_secs;

            public byte[] D_flags;

            public byte[] D_ciaddr;

            public byte[] D_yiaddr;

            public byte[] D_siaddr;

            public byte[] D_giaddr;

            public byte[] D_chaddr;

            public byte[] D_sname;

            public byte[] D_file;

            public byte[] M_Cookie;

            public byte[] D_options;
        }

        public struct DHCPData
        {
            public string IPAddr;

            public string SubMask;

            public uint LeaseTime;

            public string ServerName;

            public string MyIP;

            public string RouterIP;

            public string DomainIP;

            public string LogServerIP;
        }

        /// <summary>
        /// Ethertype is filled only for tagged frames, where it holds 4 bytes; untagged frames
        /// leave it null.
        /// </summary>
        public struct DCPStruct
        {
            public byte[] Ethertype;

            public byte[] FrameID;

            public byte[] ServiceID;

            public byte[] ServiceType;

            public byte[] xid;

            public byte[] ResponseDelay;

            public byte[] DCPDataLength;

            public byte[] Block;
        }

        public EthernetStruct ethStruct;
        public ARPstruct arpStruct;
        public DHCPstruct dhcpStruct;
        public DHCPData dhcpData;
        public DCPStruct dcpStruct;
        public IPStruct ipStruct;
        public UDPStruct udpStruct;

        /// <summary>
        /// Fixed DHCP fields from op through file take 236 bytes, and the 4-byte cookie brings the
        /// total to 240, so options start at payload offset 240.
        /// </summary>
        public const int OPTION_OFFSET = 240;
        /// <summary>
        /// Set to "arp", "dhcp" or "PN-DCP" by mode 0. It stays "" when no branch matches or a read
        /// throws, and mode nonzero never sets it.
        /// </summary>
        public string type = "";

        public cEthernetStack()
        {

        }

        /// <summary>
        /// Mode 0 treats Data as an Ethernet frame; any other value treats it as a bare DHCP
        /// payload.
        /// </summary>
        public cEthernetStack(byte[] Data, int mode)
        {
            BinaryReader tmp;
            MemoryStream ms = new MemoryStream(Data, 0, Data.Length);

            if (mode == 0)
            {
                try
                {
                    tmp = new BinaryReader(ms);

                    ethStruct.E_dest = tmp.ReadBytes(6);

                    ethStruct.E_src = tmp.ReadBytes(6);

                    ethStruct.E_ptype = tmp.ReadBytes(2);



                    // EtherType 0x0806 selects ARP, which reads 28 bytes after the 14-byte
                    // Ethernet header.
                    if (ethStruct.E_ptype[0] == 0x08 && ethStruct.E_ptype[1] == 0x06)
                    {
                        arpStruct.A_htype = tmp.ReadBytes(2);
                        arpStruct.A_ptype = tmp.ReadBytes(2);
                        arpStruct.A_hlen = tmp.ReadByte();
                        arpStruct.A_plen = tmp.ReadByte();

                        arpStruct.A_opcode = tmp.ReadBytes(2);

                        arpStruct.A_shaddr = tmp.ReadBytes(6);
                        arpStruct.A_siaddr = tmp.ReadBytes(4);
                        arpStruct.A_thaddr = tmp.ReadBytes(6);
                        arpStruct.A_tiaddr = tmp.ReadBytes(4);

                        type = "arp";
                    }
                    else
                        if (ethStruct.E_ptype[0] == 0x08 && ethStruct.E_ptype[1] == 0x00)
                    {
                        // Only frames of exactly these sizes count as DHCP; after 42 bytes of
                        // Ethernet, IP and UDP headers they leave 300 or 552 payload bytes. Any
                        // other IPv4 frame leaves type as "".
                        if (Data.Length == 594 || Data.Length == 342)
                        {
                            // Skips a 20-byte IP header, which assumes it carries no options, and
                            // then the 8-byte UDP header; neither is kept.
                            tmp.ReadBytes(20); //IP packet
                            tmp.ReadBytes(8); //udpstruct

                            dhcpStruct.D_op = tmp.ReadByte();
                            dhcpStruct.D_htype = tmp.ReadByte();

                            // Requires op 1 and hardware type 1; otherwise parsing stops with only
                            // these two bytes set.
                            if (dhcpStruct.D_op == 0x01 && dhcpStruct.D_htype == 0x01)
                            {
                                dhcpStruct.D_hlen = tmp.ReadByte();
                                dhcpStruct.D_hops = tmp.ReadByte();

                                dhcpStruct.D_xid = tmp.ReadBytes(4);

                                dhcpStruct.D_secs = tmp.ReadBytes(2);

                                dhcpStruct.D_flags = tmp.ReadBytes(2);

                                dhcpStruct.D_ciaddr = tmp.ReadBytes(4);
                                dhcpStruct.D_yiaddr = tmp.ReadBytes(4);
                                dhcpStruct.D_siaddr = tmp.ReadBytes(4);
                                dhcpStruct.D_giaddr = tmp.ReadBytes(4);


                                dhcpStruct.D_chaddr = tmp.ReadBytes(16);
                                dhcpStruct.D_sname = tmp.ReadBytes(64);
                                dhcpStruct.D_file = tmp.ReadBytes(128);

                                dhcpStruct.M_Cookie = tmp.ReadBytes(4);

                                // The reader is already at byte 282, which is 42 plus 240.
                                // ReadBytes stops at the end of the stream, so this yields
                                // Data.Length - 282 bytes, for example 60 for a 342-byte frame.
                                dhcpStruct.D_options = tmp.ReadBytes(Data.Length - OPTION_OFFSET);
                                type = "dhcp";
                            }
                        }
                    }
                    else
                            if (ethStruct.E_ptype[0] == 0x88 && ethStruct.E_ptype[1] == 0x92)
                    {
                        dcpStruct.FrameID = tmp.ReadBytes(2);
                        dcpStruct.ServiceID = tmp.ReadBytes(1);
                        dcpStruct.ServiceType = tmp.ReadBytes(1);
                        dcpStruct.xid = tmp.ReadBytes(4);
                        dcpStruct.ResponseDelay = tmp.ReadBytes(2);
                        dcpStruct.DCPDataLength = tmp.ReadBytes(2);
                        // The block length is read big-endian from two bytes; for example, 0x01
                        // and 0x04 give 260 bytes.
                        dcpStruct.Block = tmp.ReadBytes((dcpStruct.DCPDataLength[0] << 8) | dcpStruct.DCPDataLength[1]);

                        type = "PN-DCP";
                    }
                    else
                                if (ethStruct.E_ptype[0] == 0x81 && ethStruct.E_ptype[1] == 0x00 &&
                        !(ethStruct.E_dest[0] == 0x01 && ethStruct.E_dest[1] == 0x0e && ethStruct.E_dest[2] == 0xcf &&
                        ethStruct.E_dest[3] == 0x00 && ethStruct.E_dest[4] == 0x00 && ethStruct.E_dest[5] == 0x00))

                    {

                        // Reads the 4 tag bytes that come before the same DCP fields used in the
                        // untagged branch.
                        dcpStruct.Ethertype = tmp.ReadBytes(4);
                        dcpStruct.FrameID = tmp.ReadBytes(2);
                        dcpStruct.ServiceID = tmp.ReadBytes(1);
                        dcpStruct.ServiceType = tmp.ReadBytes(1);
                        dcpStruct.xid = tmp.ReadBytes(4);
                        dcpStruct.ResponseDelay = tmp.ReadBytes(2);
                        dcpStruct.DCPDataLength = tmp.ReadBytes(2);
                        dcpStruct.Block = tmp.ReadBytes((dcpStruct.DCPDataLength[0] << 8) | dcpStruct.DCPDataLength[1]);

                        type = "PN-DCP";
                    }
                }
                catch
                {

                }
                finally
                {
                    // Runs after the empty catch above too, so a short or malformed array ends
                    // parsing silently with earlier fields already set.
                    if (ms != null)
                        ms.Dispose();

                    ms = null;
                    tmp = null;
                }
            }
            else
            {
                // In this mode Data begins at the op byte with no Ethernet, IP or UDP headers in
                // front.
                try
                {
                    tmp = new BinaryReader(ms);

                    dhcpStruct.D_op = tmp.ReadByte();
                    dhcpStruct.D_htype = tmp.ReadByte();

                    if (dhcpStruct.D_op == 0x01 && dhcpStruct.D_htype == 0x01)
                    {
                        dhcpStruct.D_hlen = tmp.ReadByte();
                        dhcpStruct.D_hops = tmp.ReadByte();

                        dhcpStruct.D_xid = tmp.ReadBytes(4);

                        dhcpStruct.D_secs = tmp.ReadBytes(2);

                        dhcpStruct.D_flags = tmp.ReadBytes(2);

                        dhcpStruct.D_ciaddr = tmp.ReadBytes(4);
                        dhcpStruct.D_yiaddr = tmp.ReadBytes(4);
                        dhcpStruct.D_siaddr = tmp.ReadBytes(4);
                        dhcpStruct.D_giaddr = tmp.ReadBytes(4);


                        dhcpStruct.D_chaddr = tmp.ReadBytes(16);
                        dhcpStruct.D_sname = tmp.ReadBytes(64);
                        dhcpStruct.D_file = tmp.ReadBytes(128);

                        dhcpStruct.M_Cookie = tmp.ReadBytes(4);

                        // Here the reader sits exactly at offset 240, so this takes every
                        // remaining byte as options.
                        dhcpStruct.D_options = tmp.ReadBytes(Data.Length - OPTION_OFFSET);
                    }
                }
                catch
                {

                }
                finally
                {
                    // Disposes the memory stream whether parsing finished or threw.
                    if (ms != null)
                        ms.Dispose();

                    ms = null;
                    tmp = null;
                }
            }
        }
    }
}
