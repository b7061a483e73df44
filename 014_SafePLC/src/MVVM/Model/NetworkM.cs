/*
 * Models a network element whose instance logical type is always "Network"; its network kind and
 * connection type are fixed at construction and exposed read-only.
 */
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class NetworkM : LogicalElementM
    {
        [DataMember]
        private readonly string _networkKind;
        [DataMember]
        private readonly string _connectionType; 

        /// <summary>
        /// Both values are stored as given, without checks.
        /// </summary>
        public NetworkM(int version, string networkKind, string connectionType, ElementData elementData) : base(version, elementData, "Network")
        {
            _networkKind = networkKind;
            _connectionType = connectionType;
        }

        public string NetworkKind { get { return _networkKind; } }
        public string ConnectionType { get { return _connectionType; } }
    }
}
