using System;
using System.Runtime.Serialization;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.UndoFw;
using SafePLC.MVVM.ViewModel.Library;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Pairs a parent connector with a child connector. Both default to empty strings, and every
    /// setter goes through undo.
    /// </summary>
    [DataContract(IsReference = false)]
	internal class ConnectionData : ICloneableObj
    {
        [DataMember]
        private ICloneableObj _owner;

        /// <summary>
        /// Name (Id) of parent connector where the child should connect to.
        /// </summary>
        [DataMember]
        private string _parentConnector;

        [DataMember]
        private string _childConnector;

		/// <summary>
		/// Owner may be null; Clone leaves it null for the clone manager to reassign.
		/// </summary>
		public ConnectionData(ICloneableObj owner)
		{
            _owner = owner;
            _parentConnector = String.Empty;
            _childConnector = String.Empty;
		}

        /// <summary>
        /// Name (Id) of parent connector where the child should connect to.
        /// </summary>
        public string ParentConnector
        {
            get { return _parentConnector; }
            set 
            {
                if(string.Equals(_parentConnector, value))
                {
                    return;
                }
                Undo.OnChangingField(this, "_parentConnector", _parentConnector, value);
                _parentConnector = value;
            }
        }

        /// <summary>
        /// Name (Id) of child connector where the child should connect to.
        /// </summary>
        public string ChildConnector
        {
            get { return _childConnector; }
            set 
            {
                if(string.Equals(_childConnector, value))
                {
                    return;
                }
                Undo.OnChangingField(this, "_childConnector", _childConnector, value);
                _childConnector = value;
            }
        }

        public ICloneableObj Owner
        {
        	get { return _owner; }
            set
            {
                if(_owner == value)
                {
                    return;
                }
                // Owner changes are recorded with two extra false flags, unlike the connector
                // fields.
                Undo.OnChangingField(this, "_owner", _owner, value, false, false);
                _owner = value;
            }
        }

        /// <summary>
        /// The clone keeps the connector strings and is registered in the manager so references to
        /// this object map to the clone. The owner is cleared because the owning library is cloned
        /// separately and relinked.
        /// </summary>
        public virtual ICloneableObj Clone(CloneMgr mgr)
        {
            ConnectionData clone = (ConnectionData)this.MemberwiseClone();	// shallow copy
			mgr.AddMap(this, clone);

            // fix owner reference explicitly - library cloned by normal process
            clone._owner = null;
            return clone;
        }
    }
}
