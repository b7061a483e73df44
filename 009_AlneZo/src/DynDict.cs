/*
 * Reads one named XML dictionary that maps integer keys to lists of integers for a device. Each
 * key or value may be a literal or a {Enum.Entry} reference, which is resolved through DynEnums.
 * Parse walks the Entry children, converts every number with GetIntFromExpression, and returns
 * null at the first bad one.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AlneZo { 
    public class DynDict : Dictionary<int, List<int>> {
        public string Name { get; set; }

        /// <summary>
        /// Returns null on any failure. Only the missing-attribute cases append text to error; an
        /// unresolvable key or value returns null silently. A repeated Key makes Dictionary.Add
        /// throw.
        /// </summary>
        public static DynDict Parse (XElement node, string deviceId, ref string error) {
            var d = new DynDict();
            if (!node.HasAttributes) {
                error += $"Attributes must not be null!";
                return null;
            }
            var attrib = node.Attribute("Name");
            if (null == attrib) {
                error += $"Name attribute is missing on DynDict!";
                return null;
            }
            d.Name = attrib.Value;
            foreach (var c in node.Elements().Where (t => t.NodeType == XmlNodeType.Element)) {
                if (c.Name.LocalName != "Entry") continue;
                attrib = c.Attribute("Key"); // key attr is required
                if (null == attrib) {
                    error += $"Entry is missing key attribute!";
                    return null;
                }
                int key;
                key = GetIntFromExpression(attrib.Value, deviceId);
                if (key == int.MinValue) return null;

                var l = new List<int>();

                // With a Value attribute the list holds exactly one number. Otherwise it holds
                // every Value child in document order, and it may be empty.
                attrib = c.Attribute ("Value"); // value attr not required
                if (null != attrib) {
                    var val = GetIntFromExpression(attrib.Value, deviceId);
                    if (val == int.MinValue) return null;

                    l.Add (val);
                }
                else {
                    foreach (var c1 in c.Elements().Where (t => t.NodeType == XmlNodeType.Element)) {
                        if (c1.Name.LocalName != "Value") continue;

                        var val = GetIntFromExpression(c1.Value, deviceId);
                        if (val == int.MinValue) return null;

                        l.Add (val);
                    }
                }

                d.Add(key, l);
            }
            return d;
        }

        /// <summary>
        /// int.MinValue is the failure sentinel and equals DynEnums.NotFound. Examples:
        /// "{Mode.Fast}" has its braces stripped and "Mode.Fast" is looked up for the device, "12"
        /// gives 12, and "abc" gives int.MinValue.
        /// </summary>
        public static int GetIntFromExpression(string s, string deviceId)
        {
            if (string.IsNullOrEmpty(s)) return int.MinValue;

            int val;
            if (s.StartsWith("{") && s.EndsWith("}"))
            {
                val = DynEnums.ValueOf(s.Substring(1, s.Length - 2), deviceId);
            }
            else if (!int.TryParse(s, out val)) return int.MinValue;

            return val;
        }
    }
}
