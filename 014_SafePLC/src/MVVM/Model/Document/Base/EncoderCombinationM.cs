/*
 * Stores one encoder combination: its axis number, id, connection triples, property pairs, and the
 * ids used when a property value is true or false. The constructor fixes all of them, and they are
 * serialized as data members. Clone makes a shallow copy, gives the clone its own connections list
 * and records the original and clone pair in the clone manager.
 */
namespace SafePLC.MVVM.Model.Document.Base
{
    using System;
    using System.Collections.Generic;
    using System.Linq;
    using System.Runtime.Serialization;
    using Core;

    [DataContract(IsReference = false)]
    internal class EncoderCombinationM : ICloneableObj
    {
        [DataMember] private readonly int _axisNumber;
        [DataMember] private readonly string _id;

        [DataMember] private List<Tuple<string,string,string>> _connections;
        [DataMember] private List<Tuple<string, string>> _properties;

        [DataMember] private readonly string _propertyValueIsTrueId;
        [DataMember] private readonly string _propertyValueIsFalseId;

        public EncoderCombinationM(int axisNumber, string id, IEnumerable<Tuple<string,string,string>> connections, IEnumerable<Tuple<string, string>> properties, string propertyValueIsTrueId, string propertyValueIsFalseId)
        {
            _axisNumber = axisNumber;
            _id = id;
            // Both sequences are copied into new lists, so the caller's collections can change
            // later without affecting this object.
            _connections = new List<Tuple<string,string, string>>(connections);
            _properties = new List<Tuple<string, string>>(properties);
            _propertyValueIsTrueId = propertyValueIsTrueId;
            _propertyValueIsFalseId = propertyValueIsFalseId;
        }

        public int AxisNumber => _axisNumber;

        public string Id => _id;

        public IEnumerable<Tuple<string, string, string>> Connections => _connections;

        public IEnumerable<Tuple<string, string>> Properties => _properties;

        public string PropertyValueIsTrueId => _propertyValueIsTrueId;

        public string PropertyValueIsFalseId => _propertyValueIsFalseId;

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            var clone = (EncoderCombinationM)MemberwiseClone();
            clone._connections = _connections.ToList();
            // Registers the original and the clone as a pair with the manager.
            mgr.AddMap(this, clone);
            return clone;
        }
    }
}
