using System;
using System.Collections.Generic;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Emulator.Animations;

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
    /// the process image), "74", "76", "96" (scope: speed and position of each axis);
    /// "cfg:" followed by a compact configuration, "cfgm1:" / "cfgm2:" followed by the two parts
    /// of a modular one, which are loaded as the device interface would load them.
    /// </summary>
    internal class ServerCore
    {
        internal const int DefaultPort = 50321;

        private readonly EmulatorForm form;
        private TcpListener listener;
        private volatile bool stopped;
        private ushort packetCounter;
        private bool connectPending;

        // Acknowledge codes of the status packet (the device's SYSTEM_CONNECT_ACK, SYSTEM_IDLE_ACK).
        private const byte ConnectAck = 71;
        private const byte IdleAck = 3;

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
        /// definition starts the emulator at once; without one the emulator waits for a
        /// configuration sent over the link.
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
            while (!stopped)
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

            string command = Encoding.ASCII.GetString(payload);
            if (form == null || form.CoreCycle == null)
                return new byte[0];
            switch (command)
            {
                case "connect":
                    connectPending = true;
                    return new byte[0];
                case "start":
                    changeState(OperatingState.RUN);
                    return new byte[0];
                case "stop":
                    changeState(OperatingState.STOP);
                    return new byte[0];
                case "info":
                    return statusPacket();
                case "54":
                    return form.CoreCycle.GetProcessImage();
                case "74":
                case "76":
                case "96":
                    return scopeData();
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
                    Program.initialize = true;
                }
                return new byte[] { 1 };
            }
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
        /// process image.
        /// </summary>
        private byte[] statusPacket()
        {
            byte[] packet = new byte[32];
            packet[0] = 0xC3;
            packetCounter++;
            packet[1] = (byte)packetCounter;
            packet[2] = (byte)(packetCounter >> 8);
            // The first packet after "connect" acknowledges the connection, every other one is an
            // idle acknowledge.
            packet[3] = connectPending ? ConnectAck : IdleAck;
            connectPending = false;
            OperatingState state = form.StatusAnimation == null ? OperatingState.STOP : form.StatusAnimation.getState();
            packet[4] = (byte)state;
            ushort alarm = 0;
            if (form.StatusAnimation != null && form.StatusAnimation.getAlarm() != null)
                ushort.TryParse(form.StatusAnimation.getAlarm().ToString(), out alarm);
            packet[5] = (byte)(alarm >> 8);
            packet[6] = (byte)alarm;
            ushort ticker = (ushort)form.CoreCycle.getTickerInt();
            packet[9] = (byte)(ticker >> 8);
            packet[10] = (byte)ticker;
            Array.Copy(form.CoreCycle.GetProcessImage(), 0, packet, 12, 20);
            return packet;
        }

        /// <summary>
        /// Per axis: speed and position as Int32, little endian, for up to 27 axes.
        /// </summary>
        private byte[] scopeData()
        {
            byte[] data = new byte[220];
            for (int axis = 0; axis < 27; axis++)
            {
                int id = axis + (form.CoreCycle.CFGcompact != null ? 1 : 3);
                BitConverter.GetBytes((int)form.CoreCycle.getAxisSpeed(id)).CopyTo(data, axis * 8);
                BitConverter.GetBytes((int)form.CoreCycle.getAxisPos(id)).CopyTo(data, axis * 8 + 4);
            }
            return data;
        }
    }
}
