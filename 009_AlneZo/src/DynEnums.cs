/*
 * Holds named DynEnum sets per device in a static list, in the same way as DynDicts. Reset creates
 * the default set with a null device id, and Parse adds enums to a device's set. Lookups try the
 * device's set before falling back to the default one. Values are addressed either as
 * "EnumName.EntryName" strings or as separate names, and KeyOf maps a value back to its name.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AlneZo { 
    public class DynEnums : Dictionary<string, DynEnum> {
        /// <summary>
        /// Shared with DynDict.GetIntFromExpression, which treats int.MinValue as failure.
        /// </summary>
        public const int NotFound = int.MinValue;

        static readonly List<DynEnums> _deviceSets = new List<DynEnums>();
        public static List<DynEnums> DeviceSets { get { return _deviceSets; } }

        public static DynEnums DefaultSet { get; private set; }

        public string DeviceId { get; set; }

        private DynEnums(string deviceId) { DeviceId = deviceId; }

        public static void Reset() {
            _deviceSets.Clear();

            DefaultSet = new DynEnums(null);
            _deviceSets.Add (DefaultSet);
        }

        public static void Parse (XElement node, string deviceId, ref string error)
        {
            if (null == node) return;

            var eSet = _deviceSets.FirstOrDefault (s => s.DeviceId == deviceId);
            if (null == eSet) {
                eSet = new DynEnums (deviceId);
                _deviceSets.Add (eSet);
            }
            // Each child element is one enum. Enums that fail to parse are left out, and a
            // repeated enum name in the same set makes Add throw.
            foreach (var c in node.Elements().Where (t => t.NodeType == XmlNodeType.Element)) {
                var e = DynEnum.Parse (c, ref error);
                if (null != e) {
                    eSet.Add (e.Name, e);
                }
            }
        }

        public static int ValueOf (string enumName, string entryName, string deviceId) {
            DynEnum e = FindDynEnum (enumName, deviceId);
            if (null != e) {
                int v;
                if (e.TryGetValue (entryName, out v))
                    return v;
            }
            return NotFound;
        }

        /// <summary>
        /// "Mode.Fast" splits into enum "Mode" and entry "Fast". "Fast" or "A.B.C" return -1,
        /// unlike the NotFound returned for a null path or an unknown name.
        /// </summary>
        public static int ValueOf (string enumPath, string deviceId = null) {
            if (null == enumPath) return NotFound;

            var tokens = enumPath.Split ('.').ToList();
            if (tokens.Count != 2)
                return -1;

            var enumName = tokens [0];
            var entryName = tokens [1];

            return ValueOf (enumName, entryName, deviceId);
        }

        /// <summary>
        /// If several entries share a value, the first one met during enumeration is returned. A
        /// miss returns the literal string "NULL", not null.
        /// </summary>
        public static string KeyOf (string enumName, int value, string deviceId)
        {
            DynEnum e = FindDynEnum (enumName, deviceId);
            if (null != e) {
                if (e.ContainsValue (value)) {
                    return e.First (p => p.Value == value).Key;
                }
            }
            return "NULL";
        }

        /// <summary>
        /// Null is excluded because the default set's id is null.
        /// </summary>
        public static bool ContainsSet (string deviceId) {
            return deviceId != null && _deviceSets.Any (s => s.DeviceId == deviceId);
        }

        public static DynEnum FindDynEnum (string enumName, string deviceId)
        {
            var set = _deviceSets.FirstOrDefault (s => s.DeviceId == deviceId) 
                       ?? DefaultSet;

            var enu = set.GetDynEnum(enumName);

            if (null == enu && set != DefaultSet && DefaultSet != null)
                enu = DefaultSet.GetDynEnum (enumName);

            return enu;
        }

        DynEnum GetDynEnum (string name) {
            DynEnum e;
            if (TryGetValue (name, out e)) 
                return e;
            return null;
        }
    }
}
