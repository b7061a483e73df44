/*
 * Keeps one collection of DynDict objects per device in a static list. Reset creates a default set
 * with a null device id, which serves as the fallback. Parse fills or extends a device's set.
 * Lookups search the device's set for the dictionary first, then the default set, and then read
 * the key's value list. Reset must run before any lookup so that DefaultSet exists.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AlneZo { 
    public class DynDicts : Dictionary<string, DynDict> {
        static readonly List<DynDicts> _deviceSets = new List<DynDicts>();
        public static List<DynDicts> DeviceSets { get { return _deviceSets; } }

        public static DynDicts DefaultSet { get; private set; }

        public string DeviceId { get; set; }

        private DynDicts(string deviceId) { DeviceId = deviceId; }

        public static void Reset() {
            _deviceSets.Clear();

            DefaultSet = new DynDicts(null);
            _deviceSets.Add (DefaultSet);
        }

        /// <summary>
        /// A null deviceId targets the default set, since its DeviceId is null. A dictionary that
        /// fails to parse is skipped, and a name already present in the set makes Add throw.
        /// </summary>
        public static void Parse (XElement node, string deviceId, ref string error) {
            if (null == node) return;

            var eSet = _deviceSets.FirstOrDefault (s => s.DeviceId == deviceId);
            if (null == eSet) { 
                eSet = new DynDicts (deviceId);
                _deviceSets.Add (eSet);
            }
            foreach (var c in node.Elements().Where (t => t.NodeType == XmlNodeType.Element)) {
                var d = DynDict.Parse(c, deviceId, ref error);
                if (null != d) { 
                    eSet.Add (d.Name, d);
                }
            }
        }

        /// <summary>
        /// valIdx selects one item in the key's list, and int.MinValue means the dictionary, key or
        /// index is missing. For the list {4, 7}, valIdx 1 gives 7 and valIdx 2 gives int.MinValue.
        /// </summary>
        public static int ValueOf (string deviceId, string dictName, int entryKeyInt, int valIdx = 0) {
            DynDict d = FindDynDict (dictName, deviceId);
            if (null != d) {
                if (d.ContainsKey (entryKeyInt)) {
                    var l = d[entryKeyInt];
                    if (l.Count > valIdx) return l[valIdx];
                }
            }
            return int.MinValue;
        }

        public static bool ContainsKey (string deviceId, string dictName, int entryKeyIdx) {
            DynDict d = FindDynDict (dictName, deviceId);
            if (null != d) {
                return d.ContainsKey (entryKeyIdx);
            }
            return false;
        }

        /// <summary>
        /// Null is rejected explicitly because the default set's id is null and would otherwise
        /// always match.
        /// </summary>
        public static bool ContainsSet (string deviceId) {
            return deviceId != null && _deviceSets.Any (s => s.DeviceId == deviceId);
        }

        public static DynDict FindDynDict (string dictName, string deviceId)
        {
            // An unknown device id falls through to the default set.
            var set = _deviceSets.FirstOrDefault(s => s.DeviceId == deviceId)
                       ?? DefaultSet;

            var dict = set.GetDynDict(dictName);

            if (null == dict && set != DefaultSet && DefaultSet != null)
                dict = DefaultSet.GetDynDict(dictName);

            return dict;
        }

        /// <summary>
        /// Only exactly 1 maps to true; 0, negatives, 2 and the int.MinValue sentinel all give
        /// false.
        /// </summary>
        static public bool IntToBool(int val) {
            if (val == 0) return false;
            if (val == 1) return true;
            return false;
        }

        DynDict GetDynDict (string name) {
            DynDict d;
            if (TryGetValue (name, out d)) 
                return d;
            return null;
        }
    }
}
