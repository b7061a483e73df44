/*
 * Stores one encoder combination: an axis number, an id, a list of string triples for connections,
 * and the ids chosen when a property value is true or false. All state is set in the constructor
 * and serialized as data members. Cloning copies the object, gives the clone its own connections
 * list, then registers the pair with the clone manager.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;
using SafePLC.Core;

namespace SafePLC.MVVM.Model.Document.Base
{
    [DataContract]
    class EncoderCombinationM : ICloneableObj
    {
        #region Members

        // ctor
        [DataMember]
        private readonly int _axisNumber;
        [DataMember]
        private readonly String _id;
        [DataMember]
        private List<Tuple<String, String, String>> _connections;

        // results
        [DataMember]
        private readonly String _propertyValueIsTrueId;
        [DataMember]
        private readonly String _propertyValueIsFalseId;

        #endregion

        #region ctor

        public EncoderCombinationM(int axisNumber, String id, IEnumerable<Tuple<String, String, String>> connections, String propertyValueIsTrueId, String propertyValueIsFalseId)
        {
            _axisNumber = axisNumber;
            _id = id;
            // Copies the passed sequence, so later changes to the caller's collection do not reach
            // this object; a null argument throws.
            _connections = new List<Tuple<String, String, String>>(connections);
            _propertyValueIsTrueId = propertyValueIsTrueId;
            _propertyValueIsFalseId = propertyValueIsFalseId;
        }

        #endregion

        #region Public Properties

        public int AxisNumber
        {
            get { return _axisNumber; }
        }

        public string Id
        {
            get { return _id; }
        }

        public IEnumerable<Tuple<string, string, string>> Connections
        {
            get { return _connections; }
        }

        public string PropertyValueIsTrueId
        {
            get { return _propertyValueIsTrueId; }
        }

        public string PropertyValueIsFalseId
        {
            get { return _propertyValueIsFalseId; }
        }

        #endregion

        #region Clone

        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            var result = (EncoderCombinationM)this.MemberwiseClone();
            // Without this copy, MemberwiseClone would leave both objects sharing one connections
            // list.
            result._connections = this._connections.ToList();
            mgr.AddMap(this, result);
            return result;
        }

        #endregion
    }
}
