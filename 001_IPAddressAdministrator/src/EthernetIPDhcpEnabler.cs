using System;
using System.Threading;
using System.Linq;
using System.Text;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.IO;

namespace IPAddressAdministrator
{
    /// <summary>
    /// Runs one fixed exchange on a worker thread: register a session, read one attribute, then
    /// write it. Most fields are static, so all instances share one connection, one set of buffers
    /// and one connected flag, and only one exchange can run at a time.
    /// </summary>
    public class EthernetIPDhcpEnabler
    {      
        private static TcpClient client = null; //TCP-Client, verbindet sich zu EthernetIP Server mit der IP-Adresse: strServerIpAddr auf Port: iServerPort
        private static NetworkStream netStream = null; //Stream für Lesen/Schreiben über Client
        private static byte[] txENIPBuf = null; //aufzusendendes Buffer-Array für EthernetIP-Paket
        private static byte[] txCIP1Buf = null; //aufzusendendes Buffer-Array für CIP Paket 1 zum lesen
        private static byte[] txCIP2Buf = null;//aufzusendendes Buffer-Array für CIP Paket 2 zum schreiben
        private static byte[] rxENIPBuf = null;//empfangenes Buffer-Array von ENIP
        private static byte[] rxCIP1Buf = null;//empfangenes Buffer-Array von CIP
        private static byte[] rxCIP2Buf = null;//empfangenes Buffer-Array von CIP
        /// <summary>
        /// rxCmd and txCmd alternate. A send clears txCmd and sets rxCmd, and a successful read
        /// does the reverse. The worker thread uses them to tell whether the current step still
        /// needs its request or its reply.
        /// </summary>
        private static bool rxCmd = false;
        private static bool txCmd = true;
        /// <summary>
        /// Set before the connection attempt and cleared only when that attempt fails or when the
        /// worker thread ends, so a second connect call in between does nothing.
        /// </summary>
        private static bool connected = false;
        private ENIPdata rxENIP_Packet;
        private CIPdata rxCIP_Packet;
        private ENIPdata txENIP_Packet;
        private CIPdata txCIP1_Packet;
        private CIPdata txCIP2_Packet;

        private static string strServerIpAddr = "192.168.0.1"; //Server IP-Adresse
        private static int iServerPort = 2000; //Server Port

        public bool loop;
        private bool enableDHCP;
        /// <summary>
        /// Last status text, written by the worker thread. It stays empty while steps succeed, and
        /// any other text from a read ends the sequence. After the last step it holds the final
        /// result message.
        /// </summary>
        public string errorHandle;
        public Thread MainLoop;


    public EthernetIPDhcpEnabler() //Konstruktor von Klasse EthernetIP erstellt Instanzen der ENIP-Struktur-Klasse
        {
            rxENIP_Packet = new ENIPdata();
            rxCIP_Packet = new CIPdata();
            txENIP_Packet = new ENIPdata();
            txCIP1_Packet = new CIPdata();
            txCIP2_Packet = new CIPdata();
        }

        /// <summary>
        /// Methode zum Verbindungaufbau zu einem EthernetIP-Server
        /// unter Angabe von IP-Adresse (host) und TCP Port (port)
        /// </summary>
        public string connect(IPAddress host, int port, bool enable) //Methode
        {
            // While a session is running, the call changes neither the target nor the DHCP choice
            // and still returns "Connected".
            if (!connected)
            {
                connected = true;
                strServerIpAddr = host.ToString(); //Server IP-Adresse
                iServerPort = port; //Server Port
                enableDHCP = enable;

                try
                {
                    // This constructor connects synchronously, so the caller blocks until the
                    // connection is made or fails.
                    client = new TcpClient(strServerIpAddr, iServerPort); //Verbindung erstellen
                }
                catch (Exception) //Wenn keine Verbindung kann möglich ist oder wegen falschen IP-Adressen ect..
                {
                    Console.WriteLine("Connect fail"); //Ausgabe im Debug-Fenster
                    connected = false;
                    errorHandle = "Connect Fail";
                    return errorHandle;
                }
                Console.WriteLine("Connected"); //Ausgabe im Debug-Fenster
                netStream = client.GetStream(); //Stream Variable zum Lesen und schreiben zuweisen
                // Every read below blocks for at most 5000 ms. A timeout throws, and the read
                // methods turn that into "Stream read fail" and end the loop.
                netStream.ReadTimeout = 5000;
                loop = true;  //Funktionen starten

                //buffer Sizes
                txENIPBuf = new byte[28];
                // Buffer sizes are the exact frame lengths. The 24-byte encapsulation header plus
                // 4 bytes of session data gives 28; the read request adds 20 more (48) and the
                // write request another 4 for the value (52). Receive buffers use the same sizes,
                // so one Read returns at most that many bytes.
                rxENIPBuf = new byte[28];
                txCIP1Buf = new byte[48];
                txCIP2Buf = new byte[52];
                rxCIP1Buf = new byte[48];
                rxCIP2Buf = new byte[52];

                // Start in the sending phase so the thread's first pass sends the session request.
                txCmd = true;
                rxCmd = false;

                // The exchange runs on its own thread, so connect returns right after starting it,
                // before any reply has arrived.
                MainLoop = new Thread(new ThreadStart(DHCPEnable_Thread));
                MainLoop.Start();
            }
            errorHandle = "Connected";
            return errorHandle;
        }

        /// <summary>
        /// Methode zur trennung der Verbindung
        /// </summary>
        public void disconnect() //Methode
        {
            // Only stops the loop. The thread closes stream and client and clears connected once
            // its current blocking read returns, which can take up to the 5 s read timeout.
            loop = false;
        }

        /// <summary>
        /// Sends the 28-byte RegisterSession request (command 0x0065). Returns an empty string and
        /// switches to the receiving phase on success; on a write exception it returns the message
        /// and ends the loop.
        /// </summary>
        public string SendENIP()
        {
            string sReturnString = "";
            if (netStream.CanWrite) //Wenn ein schreiben in den Stream möglich ist, wird das Buffer-Array gefüllt und in den Stream geschrieben
            {
                try
                {
                    // Encode the data string into a byte array.
                    txENIP_Packet.Command = 0x0065;
                    // Length counts only the bytes after the 24-byte header: protocol version 2 +
                    // option flags 2 = 4.
                    txENIP_Packet.Length = 0x0004;
                    // Zero because the device assigns the session handle in its reply.
                    txENIP_Packet.SessionHandle = 0x00000000;
                    txENIP_Packet.Status = 0x00000000;
                    txENIP_Packet.SenderContext = 0x0000000000000000;
                    txENIP_Packet.Options = 0x00000000;
                    txENIP_Packet.ProtocolVersion = 0x0001;
                    txENIP_Packet.OptionFlags = 0x0000;

                    // BitConverter writes in host byte order and EtherNet/IP fields are
                    // little-endian, so these frames are correct only on a little-endian host.
                    // Fields go in at the running index: 2+2+4+4+8+4 = 24 header bytes, then 2+2.
                    byte[] byteArray;
                    int index = 0;
                    byteArray = BitConverter.GetBytes(txENIP_Packet.Command);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txENIP_Packet.Length);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txENIP_Packet.SessionHandle);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; // byte index +4
                    byteArray = BitConverter.GetBytes(txENIP_Packet.Status);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txENIP_Packet.SenderContext);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +8
                    byteArray = BitConverter.GetBytes(txENIP_Packet.Options);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txENIP_Packet.ProtocolVersion);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txENIP_Packet.OptionFlags);
                    Buffer.BlockCopy(byteArray, 0, txENIPBuf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2

                    //Write command to stream
                    netStream.Write(txENIPBuf, 0, txENIPBuf.Length);
                    txCmd = false;
                    rxCmd = true;
                }

                catch (Exception e)
                {
                    sReturnString = "Stream write fail: " + e.ToString();
                    loop = false;
                }
            }
            else
            {
                sReturnString = "Stream cant write!"; //Ausgabe falls kein Schreiben in den Stram möglich ist.
            }
            return sReturnString;
        }

        /// <summary>
        /// Sends a SendRRData request (0x006F) carrying Get_Attribute_Single (0x0E) for class 0xF5,
        /// instance 1, attribute 3. It needs the session handle that ReadENIP copied in.
        /// </summary>
        public string SendCIP1()
        {
            string sReturnString = "";
            if (netStream.CanWrite) //Wenn ein schreiben in den Stream möglich ist, wird das Buffer-Array gefüllt und in den Stream geschrieben
            {
                try
                {
                    // Encode the data string into a byte array.
                    txCIP1_Packet.Command = 0x006F;
                    // 0x18 = 24 bytes after the header: interface handle 4 + timeout 2 + item
                    // count 2 + two item headers 4+4 + 8 bytes of request data.
                    txCIP1_Packet.Length = 0x0018;
                    //txCIP1_Packet.SessionHandle has been read in ReadENIP
                    txCIP1_Packet.Status = 0x00000000;
                    txCIP1_Packet.SenderContext = 0x0000000000000000;
                    txCIP1_Packet.Options = 0x00000000;
                    txCIP1_Packet.InterfaceHandle = 0x00000000;
                    txCIP1_Packet.Timeout = 0x0400;
                    // Two items: an empty null-address item (type 0, length 0) and an unconnected
                    // data item (type 0xB2) holding the request.
                    txCIP1_Packet.ItemCount = 0x0002;
                    txCIP1_Packet.TypeID_NAI = 0x0000;
                    txCIP1_Packet.Length_NAI = 0x0000;
                    txCIP1_Packet.TypeID_UDI = 0x00B2;
                    // 8 = service 1 + path size 1 + three 2-byte path segments.
                    txCIP1_Packet.Length_UDI = 0x0008;
                    txCIP1_Packet.Service = 0x0E;
                    // Path size counts 16-bit words: 3 words are the 6 path bytes.
                    txCIP1_Packet.RequestPathSize = 0x03;
                    // Written little-endian, 0xF520 goes out as 20 F5 (class 0xF5), 0x0124 as 24
                    // 01 (instance 1) and 0x0330 as 30 03 (attribute 3).
                    txCIP1_Packet.PathSegment1 = 0xF520;
                    txCIP1_Packet.PathSegment2 = 0x0124;
                    txCIP1_Packet.PathSegment3 = 0x0330;

                    byte[] byteArray;
                    int index = 0;
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Command);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Length);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.SessionHandle); //read from ENIP previously set
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Status);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.SenderContext);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +8
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Options);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.InterfaceHandle);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Timeout);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.ItemCount);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.TypeID_NAI);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Length_NAI);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.TypeID_UDI);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.Length_UDI);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    // Widened to UInt16 only for BitConverter; copying 1 byte keeps the low byte
                    // on a little-endian host.
                    byteArray = BitConverter.GetBytes((UInt16)txCIP1_Packet.Service);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, 1);
                    index++; //byte index +1
                    byteArray = BitConverter.GetBytes((UInt16)txCIP1_Packet.RequestPathSize);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, 1);
                    index++; //byte index +1
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.PathSegment1);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.PathSegment2);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP1_Packet.PathSegment3);
                    Buffer.BlockCopy(byteArray, 0, txCIP1Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2

                    //Write command to stream
                    netStream.Write(txCIP1Buf, 0, txCIP1Buf.Length);
                    txCmd = false;
                    rxCmd = true;
                }

                catch (Exception e)
                {
                    sReturnString = "Stream write fail: " + e.ToString();
                    loop = false;
                }
            }
            else
            {
                sReturnString = "Stream cant write!"; //Ausgabe falls kein Schreiben in den Stram möglich ist.
            }
            return sReturnString;
        }

        /// <summary>
        /// Same frame as SendCIP1, but with Set_Attribute_Single (0x10) and a 4-byte value
        /// appended, so it is 52 bytes.
        /// </summary>
        public string SendCIP2()
        {
            string sReturnString = "";
            if (netStream.CanWrite) //Wenn ein schreiben in den Stream möglich ist, wird das Buffer-Array gefüllt und in den Stream geschrieben
            {
                try
                {
                    // Encode the data string into a byte array.
                    txCIP2_Packet.Command = 0x006F;
                    // 0x1C = 28: the 24 bytes of the read request plus the 4-byte value.
                    // Length_UDI grows by the same 4, to 12.
                    txCIP2_Packet.Length = 0x001C;
                    //txCIP1_Packet.SessionHandle has been read in ReadENIP
                    txCIP2_Packet.Status = 0x00000000;
                    txCIP2_Packet.SenderContext = 0x0000000000000000;
                    txCIP2_Packet.Options = 0x00000000;
                    txCIP2_Packet.InterfaceHandle = 0x00000000;
                    txCIP2_Packet.Timeout = 0x0400;
                    txCIP2_Packet.ItemCount = 0x0002;
                    txCIP2_Packet.TypeID_NAI = 0x0000;
                    txCIP2_Packet.Length_NAI = 0x0000;
                    txCIP2_Packet.TypeID_UDI = 0x00B2;
                    txCIP2_Packet.Length_UDI = 0x000C;
                    txCIP2_Packet.Service = 0x10;
                    txCIP2_Packet.RequestPathSize = 0x03;
                    txCIP2_Packet.PathSegment1 = 0xF520;
                    txCIP2_Packet.PathSegment2 = 0x0124;
                    txCIP2_Packet.PathSegment3 = 0x0330;
                    // Value 2 selects DHCP in the start-up configuration bits; 0 selects the
                    // stored configuration.
                    if (enableDHCP)
                        txCIP2_Packet.ConfigurationControl = 0x00000002;
                    else
                        txCIP2_Packet.ConfigurationControl = 0x00000000;



                    byte[] byteArray;
                    int index = 0;
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Command);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Length);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.SessionHandle); //read from ENIP previously set
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Status);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.SenderContext);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +8
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Options);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.InterfaceHandle);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Timeout);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.ItemCount);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.TypeID_NAI);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Length_NAI);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.TypeID_UDI);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.Length_UDI);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes((UInt16)txCIP2_Packet.Service);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, 1);
                    index++; //byte index +1
                    byteArray = BitConverter.GetBytes((UInt16)txCIP2_Packet.RequestPathSize);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, 1);
                    index++; //byte index +1
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.PathSegment1);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.PathSegment2);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.PathSegment3);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +2
                    byteArray = BitConverter.GetBytes(txCIP2_Packet.ConfigurationControl);
                    Buffer.BlockCopy(byteArray, 0, txCIP2Buf, index, byteArray.Length);
                    index = index + byteArray.Length; //byte index +4

                    //Write command to stream
                    netStream.Write(txCIP2Buf, 0, txCIP2Buf.Length);
                    txCmd = false;
                    rxCmd = true;
                }

                catch (Exception e)
                {
                    sReturnString = "Stream write fail: " + e.ToString();
                    loop = false;
                }
            }
            else
            {
                sReturnString = "Stream cant write!"; //Ausgabe falls kein Schreiben in den Stram möglich ist.
            }
            return sReturnString;
        }

        /// <summary>
        /// Reads the RegisterSession reply. The session handle sits at bytes 4-7, right after
        /// command and length, and the status at bytes 8-11.
        /// </summary>
        public string ReadENIP()
        {
            string sReturnString = "";
            try
            {
                UInt32 Status = 0; //Status-Variable
                int response = netStream.Read(rxENIPBuf, 0, rxENIPBuf.Length); //in RX-Buffer schreiben und Anzahl der Rx-Daten nach response
                // The handle is copied into both later requests before the status is checked. On
                // failure the loop ends, so it is never sent.
                txCIP1_Packet.SessionHandle = BitConverter.ToUInt32(rxENIPBuf, 4); //set TX from ReadENIP
                txCIP2_Packet.SessionHandle = txCIP1_Packet.SessionHandle; //set TX from ReadCIP1
                Status = BitConverter.ToUInt32(rxENIPBuf, 8);
                // A read of zero bytes means the peer closed the connection.
                if ((response > 0) && (Status == 0x00000000)) //Nur wenn das 1. Array-Element =/= 0 und Statusbyte == 0
                {
                    
                    txCmd = true; //ready to send
                    rxCmd = false; //waiting for answer, answer will be received by SendENIP() first
                }
                else
                {
                    sReturnString = "Invalid Status";
                    loop = false;
                }
            }
            catch (Exception e)
            {
                sReturnString = "Stream read fail: " + e.ToString();
                loop = false;
            }
            return sReturnString;

        }

        /// <summary>
        /// Reads the reply to the Get request. Only the encapsulation header is examined: the
        /// handle must match the registered one and the status must be zero. The reply data itself
        /// is not used.
        /// </summary>
        public string ReadCIP1()
        {
            string sReturnString = "";
            try
            {
                UInt32 SessionH = 0;
                UInt32 Status = 0; //Status-Variable
                int response = netStream.Read(rxCIP1Buf, 0, rxCIP1Buf.Length); //in RX-Buffer schreiben und Anzahl der Rx-Daten nach response
                SessionH = BitConverter.ToUInt32(rxCIP1Buf, 4);
                Status = BitConverter.ToUInt32(rxCIP1Buf, 8);
                if ((response > 0) && (SessionH == txCIP1_Packet.SessionHandle) && (Status == 0x00000000)) //Nur wenn das 1. Array-Element =/= 0 und Statusbyte == 0
                {
                    
                    txCmd = true; //ready to send
                    rxCmd = false; //waiting for answer, answer will be received by SendCIP1() first
                }
                else
                {
                    // Also returned when nothing was read or the status is nonzero.
                    sReturnString = "Wrong Session Handle";
                    loop = false;                   
                }
            }
            catch (Exception e)
            {
                sReturnString = "Stream read fail: " + e.ToString();
                loop = false;
            }
            return sReturnString;

        }

        public string ReadCIP2()
        {
            string sReturnString = "";
            try
            {
                UInt32 SessionH = 0;
                UInt32 Status = 0; //Status-Variable
                int response = netStream.Read(rxCIP2Buf, 0, rxCIP2Buf.Length); //in RX-Buffer schreiben und Anzahl der Rx-Daten nach response
                SessionH = BitConverter.ToUInt32(rxCIP2Buf, 4);
                Status = BitConverter.ToUInt32(rxCIP2Buf, 8);
                // txCIP1_Packet and txCIP2_Packet hold the same handle, both set in ReadENIP.
                // The CIP general status follows the reply service byte and a reserved byte, at offset 42.
                if ((response > 42) && (SessionH == txCIP1_Packet.SessionHandle) && (Status == 0x00000000) && (rxCIP2Buf[42] == 0x00)) //Nur wenn das 1. Array-Element =/= 0 und Statusbyte == 0
                {

                    txCmd = true; //ready to send
                    rxCmd = false; //waiting for answer, answer will be received by SendCIP1() first
                }
                else
                {
                    sReturnString = "Wrong Session Handle";
                    loop = false;
                }
            }
            catch (Exception e)
            {
                sReturnString = "Stream read fail: " + e.ToString();
                loop = false;
            }
            return sReturnString;

        }

        /// <summary>
        /// Worker loop. States 0-2 are register, read and write; each is one send followed by one
        /// read. The state advances only when the read succeeded and set txCmd again. State 3 sends
        /// nothing: it sets the final message and stops the loop.
        /// </summary>
        private void DHCPEnable_Thread()
        {
            errorHandle = "";
            int state = 0;
            while (loop)
            {
                if (txCmd == true)
                {
                    switch (state)
                    {
                        case 0:
                            errorHandle = SendENIP();
                            break;
                        case 1:
                            errorHandle = SendCIP1();
                            break;
                        case 2:
                            errorHandle = SendCIP2();
                            break;
                        case 3:
                            if (enableDHCP)
                                errorHandle = "Powercycle necessary for the selected Device";
                            else
                                errorHandle = "DHCP disabled";
                            disconnect();
                            break;
                    }
                }
                // Runs in the same pass as a successful send, so each reply is read right after
                // its request.
                if (rxCmd == true)
                {
                    switch (state)
                    {
                        case 0:
                            errorHandle = ReadENIP();
                            if (txCmd) //txCmd can be true after read command, ready to send new command
                                state++; //next step
                            break;
                        case 1:
                            errorHandle = ReadCIP1();
                            if (txCmd)
                                state++;
                            break;
                        case 2:
                            errorHandle = ReadCIP2();
                            if (txCmd)
                                state++;
                            break;
                    }
                    // Any nonempty text from a read ends the sequence. Send failures end it by
                    // clearing loop themselves.
                    if (errorHandle != "")
                    {
                        disconnect();
                    }
                }
            }
            // Cleanup runs after the loop ends, and clearing connected lets a later connect call
            // start a new session.
            connected = false;
            netStream.Close();
            client.Close();
        }
    }
}
