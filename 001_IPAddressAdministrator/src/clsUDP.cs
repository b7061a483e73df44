using System;
using System.Net;
using System.Net.Sockets;

namespace IPAddressAdministrator
{
    /// <summary>
    /// UDP listener for the DHCP server without packet capture: receives broadcasts on listenPort
    /// of localIp and hands each datagram on through DataRcvd.
    /// </summary>
    public class clsUDP
    {
        public delegate void DataRcvdEventHandler(byte[] DData, IPEndPoint RIpEndPoint);
        public event DataRcvdEventHandler DataRcvd;

        private UdpClient listener;

        public clsUDP(int listenPort, int sendPort, string localIp)
        {
            listener = new UdpClient();
            // ReuseAddress only takes effect when set before Bind. It lets this socket share the
            // port with another socket bound to it.
            listener.Client.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.EnableBroadcast = true;
            listener.Client.Bind(new IPEndPoint(IPAddress.Parse(localIp), listenPort));
            listener.BeginReceive(OnReceive, null);
        }

        private void OnReceive(IAsyncResult result)
        {
            // The field is copied once, so a StopListener call that clears it partway through
            // cannot leave this callback holding null.
            UdpClient client = listener;
            if (client == null)
                return;
            IPEndPoint remote = new IPEndPoint(IPAddress.Any, 0);
            try
            {
                byte[] data = client.EndReceive(result, ref remote);
                if (DataRcvd != null)
                    DataRcvd(data, remote);
                // Receiving resumes only after DataRcvd returns, so handlers never overlap. After
                // a SocketException nothing re-arms the receive and listening ends.
                client.BeginReceive(OnReceive, null);
            }
            catch (ObjectDisposedException) { }
            catch (SocketException ex) { Console.WriteLine(ex.Message); }
        }

        public void StopListener()
        {
            UdpClient client = listener;
            // The field is cleared before Close, so any later OnReceive returns early. A receive
            // already pending ends in the ObjectDisposedException that OnReceive catches.
            listener = null;
            if (client != null)
                client.Close();
        }
    }
}
