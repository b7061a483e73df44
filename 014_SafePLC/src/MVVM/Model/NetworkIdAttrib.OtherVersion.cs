/*
 * Attribute carrying a network Guid fixed at construction. Cloning relies on the base shallow
 * copy, so the clone keeps the same Guid value and gets a remapped parent.
 */
using System;
using System.Windows;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract]
    class NetworkIdAttrib : BaseObjAttrib
    {
        [DataMember]
        readonly Guid _networkId;

        #region Construction
        #endregion // Construction

        public NetworkIdAttrib(Guid networkId)
            : base()
        {
            _networkId = networkId;
        }

        public Guid NetworkId { get { return _networkId; } }

        public override ICloneableObj Clone(CloneMgr mgr)
        {
            NetworkIdAttrib clone = (NetworkIdAttrib)base.Clone(mgr);
            return clone;
        }
    }
}
