/*
 * Keeps named configuration byte arrays in a serializable dictionary. It returns null for unknown
 * names, overwrites on repeated writes and clears everything on Reset.
 */
using System.Collections.Generic;
using System.Runtime.Serialization;

namespace SafePLC.MVVM.Model
{
    [DataContract(IsReference = false)]
    class DeviceConfigurationM
    {
        [DataMember]
        private Dictionary<string, byte[]> _mapConfigurations = new Dictionary<string, byte[]>();

        public byte[] this[string key]
        {
            get
            {
                if (!_mapConfigurations.ContainsKey(key))
                {
                    return null;
                }

                return _mapConfigurations[key];
            }
            // Writing an existing name replaces its array. Storing a null array is allowed, and a
            // later read then also returns null.
            set { _mapConfigurations[key] = value; }
        }

        public void Reset()
        {
            _mapConfigurations.Clear();
        }
    }
}
