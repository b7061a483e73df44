using System.Net;

namespace IPAddressAdministrator
{
    /// <summary>
    /// A device found on the wire: its IP and MAC ("00-16-22-01-02-03"); pdev is set for PROFINET
    /// devices only.
    /// </summary>
    public class EthernetDevice
    {
        public string ip;
        public string mac;
        public PNetDeviceInformation pdev;
    }

    /// <summary>
    /// What a PROFINET device tells in its DCP identify response.
    /// </summary>
    public class PNetDeviceInformation
    {
        public string nameofstation;
        public IPAddress ipaddress;
        public IPAddress subnetmask;
        public IPAddress gateway;
    }
}
