/*
 * Models a network element, whose instance logical type is always "Network"; the kind of network
 * and the connection type are fixed at construction and read-only afterwards.
 */
using System.Runtime.Serialization;
using Scope.SMX;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.Model.Document.Base;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class NetworkM : LogicalElementM
    {
        /// <summary>
        /// The instance logical type is passed to the base as "Network" no matter which kind is
        /// given.
        /// </summary>
        public NetworkM(int version, string networkKind, string connectionType, ElementData elementData)
            : base(version, elementData, "Network")
        {
            _networkKind = networkKind;
            _connectionType = connectionType;
        }

        public string NetworkKind
        {
            get
            {
                return _networkKind;
            }
        }

        public string ConnectionType
        {
            get
            {
                return _connectionType;
            }
        }

        /// <summary>
        /// Readonly and serialized, so only construction or loading sets it; the same holds for the
        /// connection type.
        /// </summary>
        [DataMember]
        private readonly string _networkKind;

        [DataMember]
        private readonly string _connectionType;
    }
}
