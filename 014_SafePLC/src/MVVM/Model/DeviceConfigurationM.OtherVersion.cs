/*
 * Serializable store that maps configuration names to raw byte arrays. Looking up an unknown name
 * yields null instead of throwing. Writes add or overwrite entries, and Reset empties the map.
 */
using System;
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Hold device configuration. Useful when dynamic re-configuration is supported
    /// </summary>
    [DataContract]
    class DeviceConfigurationM
    {
        #region Members to serialize
        /// <summary>
        /// mapping of configurationName: Byte[]
        /// </summary>
        [DataMember]
        Dictionary<string, byte[]> _mapConfigurations = new Dictionary<string, byte[]>();
        #endregion

        public byte[] this[string key]
        {
            get 
            {
                // ContainsKey guards the read because the Dictionary indexer throws
                // KeyNotFoundException for a missing key. A null key still throws
                // ArgumentNullException.
                if (_mapConfigurations.ContainsKey(key))
                    return _mapConfigurations[key];
                else
                    return null;
            }
            set
            {
                _mapConfigurations[key] = value;
            } 
        }

        public void Reset()
        {
            _mapConfigurations.Clear();
        }
    }
}
