/*
 * Attribute holding a readonly network Guid set once in the constructor and serialized as a data
 * member. The base memberwise clone copies the Guid value unchanged.
 */
using System;
using System.Runtime.Serialization;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class NetworkIdAttrib : BaseObjAttrib
    {
        public NetworkIdAttrib(Guid networkId)
        {
            _networkId = networkId;
        }

        [DataMember]
        private readonly Guid _networkId;
        public Guid NetworkId
        {
            get { return _networkId; }
        }

        #region IRCloneable implementation

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            return (NetworkIdAttrib) base.Clone(mgr);
        }
        #endregion

    }
}
