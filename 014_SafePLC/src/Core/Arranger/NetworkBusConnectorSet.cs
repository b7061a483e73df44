/*
 * A connector set tagged with a network Guid and a usage string, both changeable after
 * construction.
 */
using System;

namespace SafePLC.Core.Arranger
{
    internal class NetworkBusConnectorSet : ConnectorSet
    {
        public NetworkBusConnectorSet(Guid netId, string name = "")
            : base(name)
        {
            NetID = netId;
        }

        public Guid NetID { get; set; }

        public string Usage { get; set; }
    }
}
