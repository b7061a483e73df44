using System;
using System.Configuration;
using System.IO;
using System.Net;
using System.Net.Sockets;

namespace SEW_emulator_project
{
    /// <summary>
    /// Client end of the link to the emulator's ServerCore (004_Emulator). The link is TCP on the
    /// loopback address, on the port of the appSettings value "EmulatorPort" (DefaultPort without
    /// it), the same setting the server reads. A request is a 4-byte header, the reply length and
    /// the payload length (both UInt16, little endian), followed by the payload: ASCII "connect",
    /// "start", "stop", "info", a decimal command code, or "cmd:" and a command's frame. The reply
    /// is exactly the reply length long; for "info" and "cmd:" it is a device frame.
    /// </summary>
    public class EmulatorClient
    {
        private readonly object _lock = new object();
        private TcpClient _client;
        private NetworkStream _stream;

        public const int DefaultPort = 50321;

        public int Port { get; set; }

        public EmulatorClient()
        {
            int port;
            Port = int.TryParse(ConfigurationManager.AppSettings["EmulatorPort"], out port) ? port : DefaultPort;
        }

        /// <summary>
        /// Opens the link when it is not open yet. False when no emulator listens on the port.
        /// </summary>
        public bool _CheckConnection()
        {
            lock (_lock)
            {
                if (_client != null && _client.Connected)
                {
                    return true;
                }
                Close();
                try
                {
                    _client = new TcpClient(AddressFamily.InterNetwork);
                    if (!_client.ConnectAsync(IPAddress.Loopback, Port).Wait(1000))
                    {
                        Close();
                        return false;
                    }
                    // A reply that does not come within the timeout fails the request instead
                    // of blocking the caller, for example while the emulator serves another client.
                    _client.ReceiveTimeout = _client.SendTimeout = 3000;
                    _stream = _client.GetStream();
                    return true;
                }
                catch (Exception)
                {
                    Close();
                    return false;
                }
            }
        }

        /// <summary>
        /// Sends the first len bytes of req and asks for no reply.
        /// </summary>
        public void _SendRequest(UInt16 len, byte[] req)
        {
            Exchange(0, len, req);
        }

        /// <summary>
        /// Sends req and returns the len bytes of the reply. When the link fails, len zero bytes
        /// are returned, the frame of a device that did not answer.
        /// </summary>
        public byte[] _ReadData(int len, byte[] req)
        {
            return Exchange((UInt16)len, (UInt16)req.Length, req) ?? new byte[len];
        }

        private byte[] Exchange(UInt16 replyLength, UInt16 len, byte[] req)
        {
            lock (_lock)
            {
                if ((_stream == null) && !_CheckConnection())
                {
                    return null;
                }
                try
                {
                    byte[] frame = new byte[4 + len];
                    frame[0] = (byte)replyLength;
                    frame[1] = (byte)(replyLength >> 8);
                    frame[2] = (byte)len;
                    frame[3] = (byte)(len >> 8);
                    Buffer.BlockCopy(req, 0, frame, 4, len);
                    _stream.Write(frame, 0, frame.Length);
                    return ReadExactly(replyLength);
                }
                catch (Exception)
                {
                    // A broken link is closed, so the next _CheckConnection tries it anew.
                    Close();
                    return null;
                }
            }
        }

        private byte[] ReadExactly(int count)
        {
            byte[] buffer = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = _stream.Read(buffer, read, count - read);
                if (n <= 0)
                {
                    throw new IOException("The emulator closed the link.");
                }
                read += n;
            }
            return buffer;
        }

        /// <summary>
        /// Closes the link. The emulator serves one client at a time, so another program can
        /// connect only once it is closed.
        /// </summary>
        public void Close()
        {
            if (_stream != null)
            {
                _stream.Close();
                _stream = null;
            }
            if (_client != null)
            {
                _client.Close();
                _client = null;
            }
        }
    }
}
