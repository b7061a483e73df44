using System;
using System.Collections.Generic;
using System.Configuration;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Runtime.InteropServices;
using System.Text;
using System.Threading;
using AlneZo;
using ConnectionClassLibrary;
using Emulator.Animations;
using smx_cfg;

namespace Emulator.Components
{
    /// <summary>
    /// The emulator's end of the link to the device interface (ConnectionClassLibrary's
    /// EmulatorClient). TCP on the loopback address only; the port is the appSettings value
    /// "EmulatorPort" (DefaultPort without it).
    /// A request is a 4-byte header, the reply length and the payload length (both UInt16,
    /// little endian), followed by the payload. The reply is exactly the reply length long,
    /// padded with zeros. Payloads are ASCII commands:
    /// "connect", "start", "stop" (state RUN / STOP), "info" (status packet), "54" (diagnosis:
    /// the process image behind its header), "74", "76", "96" (scope: the first axis and the
    /// outputs);
    /// "cfg:" followed by a compact configuration, "cfgm1:" / "cfgm2:" followed by the two parts
    /// of a modular one, which are loaded as the device interface would load them;
    /// "cmd:" followed by a device command as the device receives it in stop mode (see
    /// deviceCommand), answered with the device's reply frame.
    /// </summary>
    internal class ServerCore
    {
        internal const int DefaultPort = 50321;

        private readonly EmulatorForm form;
        private TcpListener listener;
        private volatile bool stopped;
        private ushort packetCounter;
        private bool connectPending;
        // Standalone: a configuration has been taken; the emulator starts once it is answered.
        private bool configured;

        // Acknowledge codes of the status packet (the device's SYSTEM_CONNECT_ACK, SYSTEM_IDLE_ACK).
        private const byte ConnectAck = 71;
        private const byte IdleAck = 3;

        // The device's own state behind the commands: the lock (verification) of the loaded
        // configuration, its log book, the log book a download reads and the upload under way.
        private bool locked;
        private readonly List<byte[]> logBook = new List<byte[]>();
        private int logBookEntries;
        private int selectedLogBook;
        private readonly DateTime started = DateTime.Now;
        private ushort lastAlarm;
        private int uploadInit = -1;
        private byte[] upload = new byte[0];
        // Configurations sent to the device since the program started; the window's server
        // counts on from the one a first start was given.
        private static int uploadCount;

        // Log book entries: event code, with the severities the device interface names.
        private const ushort LogConfiguration = 1, LogLocked = 2, LogState = 3, LogAlarm = 4;
        private const ushort Alarm = 2, Info = 3;
        private const int LogBookSize = 50;

        /// <summary>
        /// Standalone: StartServer fills Program's start data and sets Program.initialize.
        /// </summary>
        internal ServerCore()
        {
        }

        internal ServerCore(EmulatorForm emulatorForm)
        {
            form = emulatorForm;
        }

        internal static int Port
        {
            get
            {
                int port;
                string value = ConfigurationManager.AppSettings["EmulatorPort"];
                return int.TryParse(value, out port) ? port : DefaultPort;
            }
        }

        /// <summary>
        /// Serves clients one after another until StopServer. Standalone, a stored test
        /// definition starts the emulator at once; without one the emulator waits, as a device
        /// in STOP without a configuration, for one sent over the link ("cfg:" or the device
        /// interface's configuration upload), and returns once its reply has been sent.
        /// </summary>
        internal void StartServer()
        {
            if (form == null && TestHelper.readDefinition())
            {
                Program.initialize = true;
                return;
            }
            try
            {
                listener = new TcpListener(IPAddress.Loopback, Port);
                listener.Start();
            }
            catch (SocketException e)
            {
                Logger.Error("ServerCore.StartServer: " + e.Message);
                return;
            }
            while (!stopped && !configured)
            {
                TcpClient client;
                try
                {
                    client = listener.AcceptTcpClient();
                }
                catch (Exception)
                {
                    break;
                }
                using (client)
                {
                    serve(client.GetStream());
                }
            }
        }

        internal void StopServer()
        {
            stopped = true;
            if (listener != null)
                listener.Stop();
        }

        private void serve(Stream stream)
        {
            try
            {
                byte[] header = new byte[4];
                while (!stopped && readFully(stream, header))
                {
                    int replyLength = BitConverter.ToUInt16(header, 0);
                    byte[] payload = new byte[BitConverter.ToUInt16(header, 2)];
                    if (!readFully(stream, payload))
                        break;
                    byte[] reply = new byte[replyLength];
                    byte[] answer = Handle(payload);
                    Array.Copy(answer, reply, Math.Min(answer.Length, reply.Length));
                    stream.Write(reply, 0, reply.Length);
                    if (form == null && configured)
                    {
                        Program.initialize = true;
                        break;
                    }
                }
            }
            catch (IOException)
            {
                // The client went away.
            }
        }

        private static bool readFully(Stream stream, byte[] buffer)
        {
            int read = 0;
            while (read < buffer.Length)
            {
                int n = stream.Read(buffer, read, buffer.Length - read);
                if (n <= 0)
                    return false;
                read += n;
            }
            return true;
        }

        /// <summary>
        /// The answer to one request; it is cut or padded to the requested length by the caller.
        /// </summary>
        internal byte[] Handle(byte[] payload)
        {
            byte[] data;
            if (startsWith(payload, "cfgm1:", out data))
                return loadConfiguration(data, 1);
            if (startsWith(payload, "cfgm2:", out data))
                return loadConfiguration(data, 2);
            if (startsWith(payload, "cfg:", out data))
                return loadConfiguration(data, 0);
            // A form made without images has no core to answer from.
            if (form != null && form.CoreCycle == null)
                return new byte[0];
            if (startsWith(payload, "cmd:", out data))
                return deviceCommand(data);

            string command = Encoding.ASCII.GetString(payload);
            if (command == "connect")
                connectPending = true;
            if (command == "info")
                return statusPacket();
            if (form == null)
                return new byte[0];
            switch (command)
            {
                case "start":
                    changeState(OperatingState.RUN);
                    log(LogState, (ushort)OperatingState.RUN, Info);
                    return new byte[0];
                case "stop":
                    changeState(OperatingState.STOP);
                    log(LogState, (ushort)OperatingState.STOP, Info);
                    return new byte[0];
                case "54":
                    return processImage();
                case "74":
                    return speedEncoderScope();
                case "76":
                case "96":
                    return filterScope();
                default:
                    return new byte[0];
            }
        }

        private static bool startsWith(byte[] payload, string prefix, out byte[] rest)
        {
            rest = null;
            if (payload.Length < prefix.Length || Encoding.ASCII.GetString(payload, 0, prefix.Length) != prefix)
                return false;
            rest = new byte[payload.Length - prefix.Length];
            Array.Copy(payload, prefix.Length, rest, 0, rest.Length);
            return true;
        }

        private void changeState(OperatingState state)
        {
            if (form.StatusAnimation != null)
                form.StatusAnimation.changeState(state, null);
        }

        /// <summary>
        /// Loads a configuration (part 0 compact, 1 and 2 modular) into the form on its thread.
        /// Standalone, the configuration is stored and, without a stored definition, the emulator
        /// starts with one device with the compact plain inputs I0.00..I0.13 and outputs A0.1..A0.8.
        /// </summary>
        private byte[] loadConfiguration(byte[] cfg, int part)
        {
            if (form == null)
            {
                TestHelper.storeCFG(part == 0 ? EmulatorForm.CfgFileName : part == 1 ? EmulatorForm.CfgModular1FileName : EmulatorForm.CfgModular2FileName, cfg);
                if (part == 0)
                {
                    Program.names["0"] = "Emulator";
                    Program.imagesPath["0"] = "";
                    Program.devicesIds["0"] = 0;
                    Program.inputs["0"] = standaloneInputs();
                    Program.relays["0"] = standaloneOutputs();
                    TestHelper.storeForTest(Program.names, new Dictionary<string, Bitmap>(), Program.inputs, Program.relays, Program.shift, Program.devicesIds);
                    configured = true;
                }
                return new byte[] { 1 };
            }
            // A new configuration is not verified: it drops the lock.
            locked = false;
            log(LogConfiguration, (ushort)part, Info);
            Action load = () =>
            {
                if (part == 0)
                    form.loadCfg(cfg);
                else if (part == 1)
                    form.loadCfgModular1(cfg);
                else
                    form.loadCfgModular2(cfg);
                form.configurationLoaded = true;
            };
            // The window's server starts before the window has its handle; the load waits for
            // it, so that it runs on the window's thread.
            while (!form.IsHandleCreated && !stopped)
                Thread.Sleep(10);
            if (form.InvokeRequired)
                form.Invoke(load);
            else
                load();
            return new byte[] { 1 };
        }

        private static string standaloneOutputs()
        {
            StringBuilder names = new StringBuilder();
            for (int i = 1; i <= 8; i++)
                names.Append("A0." + i + "[A0." + i + "];");
            return names.ToString();
        }

        private static string standaloneInputs()
        {
            StringBuilder names = new StringBuilder();
            for (int i = 0; i < 14; i++)
                names.Append("I0." + i.ToString("00") + "[I0." + i.ToString("00") + "];");
            return names.ToString();
        }

        /// <summary>
        /// The 32-byte status packet of a compact device: start sign, packet counter, command
        /// acknowledge (connect once after "connect", else idle), operating state, alarm, error
        /// and ticker words (high byte first), one reserved byte and the first 20 bytes of the
        /// process image; the connect acknowledge carries the device's subtype instead, which
        /// the device interface reads from its first data byte (0: a compact device).
        /// </summary>
        private byte[] statusPacket()
        {
            packetCounter++;
            // The first packet after "connect" acknowledges the connection, every other one is an
            // idle acknowledge.
            byte[] packet = replyFrame(32, connectPending ? ConnectAck : IdleAck, packetCounter);
            if (!connectPending && form != null)
                Array.Copy(form.CoreCycle.GetProcessImage(), 0, packet, 12, 20);
            connectPending = false;
            return packet;
        }

        /// <summary>
        /// A reply frame of the device: start sign, packet counter, acknowledge, operating state
        /// (bit 0x80: the configuration is verified, i.e. locked), alarm, error and ticker words
        /// (high byte first), one reserved byte; the data follow from byte 12. A new alarm is
        /// written to the log book. Standalone, before its window opens, the device is in STOP.
        /// </summary>
        private byte[] replyFrame(int length, byte ack, ushort counter)
        {
            byte[] packet = new byte[length];
            packet[0] = 0xC3;
            packet[1] = (byte)counter;
            packet[2] = (byte)(counter >> 8);
            packet[3] = ack;
            var status = form == null ? null : form.StatusAnimation;
            OperatingState state = status == null ? OperatingState.STOP : status.getState();
            packet[4] = (byte)((byte)state | (locked ? 0x80 : 0));
            ushort alarm = 0;
            if (status != null && status.getAlarm() != null)
                ushort.TryParse(status.getAlarm().ToString(), out alarm);
            if (alarm != 0 && alarm != lastAlarm)
                log(LogAlarm, alarm, Alarm);
            lastAlarm = alarm;
            packet[5] = (byte)(alarm >> 8);
            packet[6] = (byte)alarm;
            ushort ticker = (ushort)(form == null ? 0 : form.CoreCycle.getTickerInt());
            packet[9] = (byte)(ticker >> 8);
            packet[10] = (byte)ticker;
            return packet;
        }

        /// <summary>
        /// A device command in the frame the device interface sends in stop mode: byte 1 the
        /// packet counter (low byte), byte 3 the command code, byte 4 the high nibble of the
        /// counter, the payload from byte 5 and an XOR checksum last; 32 bytes for a compact
        /// device, 140 for a modular one. The command codes and acknowledges are the device
        /// link's (Devices/Connection/DiDyn). Served from the emulator's state: the configuration
        /// is read (DL_REQDATABLOCK_CFG) and sent (the Upload_Sequence steps of the
        /// configuration; other uploads are acknowledged), the system information is read
        /// (FL_SYSTEM_INFO), the log books are selected (FL_DIAGDEVICE0..8)
        /// and read (FL_PASS1_PT), and SYSTEM_VERIFY locks the loaded configuration. The reply
        /// carries the packet counter of the request; a command the device does not know gets
        /// no reply (zeros).
        /// </summary>
        private byte[] deviceCommand(byte[] frame)
        {
            if (DynEnums.DefaultSet == null)
                ConnectClass.LoadDynDefinitions();
            if (frame.Length < 6)
                return new byte[0];
            bool modular = frame.Length == ConnectionConfig.ModularPacketLen;
            int deviceType = DynEnums.ValueOf(modular ? "Connected_Device_Type.Modular" : "Connected_Device_Type.Compact");
            int code = frame[3];
            if (!ConnectionConfig.ContainsCommand_Ack(code, deviceType, null))
                return new byte[0];
            ushort counter = (ushort)(frame[1] | ((frame[4] & 0x0F) << 8));
            byte[] payload = new byte[frame.Length - 6];
            Array.Copy(frame, 5, payload, 0, payload.Length);
            byte[] reply = replyFrame(frame.Length, (byte)ConnectionConfig.Command_Ack(code, deviceType, null), counter);
            byte[] data = null;

            for (int book = 0; book <= 8; book++)
                if (code == DynEnums.ValueOf("Command_Code.FL_DIAGDEVICE" + book))
                    selectedLogBook = book;
            int stage, init;
            if (code == DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG") || code == DynEnums.ValueOf("Command_Code.FL_PASS1_PT"))
            {
                // The block asked for (Datenblock_Typ: frame length, block offset, block length).
                byte[] source = code == DynEnums.ValueOf("Command_Code.FL_PASS1_PT") ? logBookImage() : (runningConfiguration ?? new byte[0]);
                int offset = BitConverter.ToUInt16(payload, 4), length = Math.Min(BitConverter.ToUInt16(payload, 6), reply.Length - 12);
                if (offset < source.Length)
                    Array.Copy(source, offset, reply, 12, Math.Min(length, source.Length - offset));
            }
            else if (code == DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO"))
                data = systemInformation();
            else if (code == DynEnums.ValueOf("Command_Code.SYSTEM_VERIFY"))
            {
                // Only a loaded configuration can be verified; byte 0 is 0 when it is.
                bool loaded = runningConfiguration != null;
                if (loaded && !locked)
                    log(LogLocked, 0, Info);
                locked |= loaded;
                reply[4] |= (byte)(locked ? 0x80 : 0);
                data = new byte[] { (byte)(loaded ? 0 : 1) };
            }
            else if (uploadStep(code, out stage, out init))
            {
                if (stage == 0)
                {
                    // Initialize: the flash is erased at once (byte 0 = 2: erase done).
                    uploadInit = init;
                    upload = new byte[0];
                    data = new byte[] { 2 };
                }
                else if (stage == 1 && uploadInit == init && counter > 0)
                {
                    // The block length of the device interface's upload packets.
                    int block = modular ? 128 : 26;
                    int at = (counter - 1) * block;
                    if (upload.Length < at + block)
                        Array.Resize(ref upload, at + block);
                    Array.Copy(payload, 0, upload, at, block);
                }
                else if (stage == 2 && uploadInit == init)
                {
                    uploadInit = -1;
                    // A compact configuration becomes the running one; other uploads are taken only.
                    if (init == DynDicts.ValueOf(null, "Upload_Sequence", DynEnums.ValueOf("UploadCommand.Config"), 0) && !modular)
                    {
                        uploadCount++;
                        Array.Resize(ref upload, Marshal.SizeOf(typeof(SMXTransfer_TYP_NoHeader)));
                        loadConfiguration(upload, 0);
                    }
                }
            }
            if (data != null)
                Array.Copy(data, 0, reply, 12, Math.Min(data.Length, reply.Length - 12));
            return reply;
        }

        /// <summary>
        /// The loaded configuration, compact or the first part of a modular one; none before the
        /// window opens.
        /// </summary>
        private byte[] runningConfiguration
        {
            get { return form == null ? null : form.CoreCycle.CFGcompact ?? form.CoreCycle.CFGmodular1; }
        }

        /// <summary>
        /// The system information of a compact device: the CRCs of the running configuration
        /// (total, configuration, PLC program: the three words at its end), the number of
        /// configurations sent to it, serial number (none) and firmware version (the emulator's).
        /// </summary>
        private byte[] systemInformation()
        {
            byte[] info = new byte[18];
            byte[] cfg = form == null ? null : form.CoreCycle.CFGcompact;
            if (cfg != null && cfg.Length >= 6)
            {
                Array.Copy(cfg, cfg.Length - 2, info, 0, 2);
                Array.Copy(cfg, cfg.Length - 6, info, 2, 4);
            }
            BitConverter.GetBytes((ushort)uploadCount).CopyTo(info, 6);
            Version version = typeof(ServerCore).Assembly.GetName().Version;
            info[12] = (byte)version.Major;
            info[13] = (byte)version.Minor;
            BitConverter.GetBytes((ushort)version.Build).CopyTo(info, 14);
            info[16] = (byte)version.Revision;
            return info;
        }

        /// <summary>
        /// Finds the code among the Upload_Sequence steps (0 initialize, 1 packet, 2 finalize);
        /// init is the upload's initialize code, which names the upload.
        /// </summary>
        private static bool uploadStep(int code, out int stage, out int init)
        {
            foreach (int kind in new[] { "Config", "Offset_Table", "CRC", "Firmware", "SMF", "PRF", "DVID", "Chk_Offset_Table" }.Select(n => DynEnums.ValueOf("UploadCommand." + n)))
            {
                for (stage = 0; stage < 3; stage++)
                {
                    if (DynDicts.ContainsKey(null, "Upload_Sequence", kind) && DynDicts.ValueOf(null, "Upload_Sequence", kind, stage) == code)
                    {
                        init = DynDicts.ValueOf(null, "Upload_Sequence", kind, 0);
                        return true;
                    }
                }
            }
            stage = init = -1;
            return false;
        }

        /// <summary>
        /// Writes an entry to the emulator's log book (device 0): seconds since the start, event
        /// code, value and severity. The book keeps the last 50 entries.
        /// </summary>
        internal void log(ushort eventCode, ushort value, ushort severity)
        {
            byte[] entry = new byte[10];
            BitConverter.GetBytes((int)DateTime.Now.Subtract(started).TotalSeconds).CopyTo(entry, 0);
            BitConverter.GetBytes(eventCode).CopyTo(entry, 4);
            BitConverter.GetBytes(value).CopyTo(entry, 6);
            BitConverter.GetBytes(severity).CopyTo(entry, 8);
            lock (logBook)
            {
                if (logBook.Count == LogBookSize)
                    logBook[logBookEntries % LogBookSize] = entry;
                else
                    logBook.Add(entry);
                logBookEntries++;
            }
        }

        /// <summary>
        /// The selected log book as the device delivers it (504 bytes): the index of the next
        /// entry, two reserved bytes, then 50 entries of 10 bytes. Devices 1..8 are not there:
        /// their books are empty.
        /// </summary>
        private byte[] logBookImage()
        {
            byte[] image = new byte[4 + LogBookSize * 10];
            if (selectedLogBook != 0)
                return image;
            lock (logBook)
            {
                BitConverter.GetBytes((ushort)(logBookEntries % LogBookSize)).CopyTo(image, 0);
                for (int i = 0; i < logBook.Count; i++)
                    logBook[i].CopyTo(image, 4 + i * 10);
            }
            return image;
        }

        /// <summary>
        /// The process image as the diagnosis reads it (code 54): a 16-byte header of a compact
        /// device (the ticker, a UInt16, at byte 10) and the image behind it.
        /// </summary>
        private byte[] processImage()
        {
            byte[] image = form.CoreCycle.GetProcessImage();
            byte[] data = new byte[16 + image.Length];
            BitConverter.GetBytes((ushort)form.CoreCycle.getTickerInt()).CopyTo(data, 10);
            image.CopyTo(data, 16);
            return data;
        }

        /// <summary>
        /// The speed encoder scope of the first axis (code 74), as the device interface reads it:
        /// speed of channel A and B, their difference and the outputs (Int16 each), then the
        /// positions of channel A and B (Int32). The emulated axis has one encoder, which both
        /// channels read.
        /// </summary>
        private byte[] speedEncoderScope()
        {
            short speed = (short)form.CoreCycle.getAxisSpeed(form.CoreCycle.FirstAxisId);
            int position = (int)form.CoreCycle.getAxisPos(form.CoreCycle.FirstAxisId);
            byte[] data = new byte[16];
            BitConverter.GetBytes(speed).CopyTo(data, 0);
            BitConverter.GetBytes(speed).CopyTo(data, 2);
            BitConverter.GetBytes((short)form.CoreCycle.getOutputs()).CopyTo(data, 6);
            BitConverter.GetBytes(position).CopyTo(data, 8);
            BitConverter.GetBytes(position).CopyTo(data, 12);
            return data;
        }

        /// <summary>
        /// The MSC and PSC filter scopes of the first axis (codes 76, 96): its speed (UInt16) and
        /// the outputs (Int16, at byte 10); limit, integral and status are not emulated.
        /// </summary>
        private byte[] filterScope()
        {
            byte[] data = new byte[12];
            BitConverter.GetBytes((ushort)Math.Abs(form.CoreCycle.getAxisSpeed(form.CoreCycle.FirstAxisId))).CopyTo(data, 0);
            BitConverter.GetBytes((short)form.CoreCycle.getOutputs()).CopyTo(data, 10);
            return data;
        }
    }
}
