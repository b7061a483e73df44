using System.Runtime.Serialization;

namespace SafePLC.Core.Settings
{
    /// <summary>
    /// Device interface preferences kept in the user settings XML file: the scope window's last
    /// access ID, axis and splitter position.
    /// </summary>
    [DataContractAttribute(IsReference = false)]
    public class DeviceInterfaceSettings
    {
        #region Private Fields
        [DataMemberAttribute]
        private byte _bScopeAccessID;
        [DataMemberAttribute]
        private byte _bScopeAxis;
        [DataMemberAttribute]
        private int _iScopeSplitterDistance;
        #endregion

        public DeviceInterfaceSettings()
        {
            Initialize();
        }

        private void Initialize()
        {
            _bScopeAccessID = 0;
            _bScopeAxis = 0;
            // The scope's own layout starts with this splitter position.
            _iScopeSplitterDistance = 516;
        }

        /// <summary>
        /// Restores the defaults before deserialization, so members missing from the file keep
        /// them.
        /// </summary>
        [OnDeserializing]
        void OnDeserializing(StreamingContext context)
        {
            Initialize();
        }

        public byte bScopeAccessID { get { return _bScopeAccessID; } set { _bScopeAccessID = value; } }
        public byte bScopeAxis { get { return _bScopeAxis; } set { _bScopeAxis = value; } }
        public int iScopeSplitterDistance { get { return _iScopeSplitterDistance; } set { _iScopeSplitterDistance = value; } }
    }
}
