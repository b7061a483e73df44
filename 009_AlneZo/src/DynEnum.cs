/*
 * Parses one XML element into a named set of string-to-int entries. An entry without a value takes
 * the previous value plus one, counting from 0, as in C# enums. The enum is returned only when at
 * least one entry was read.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;

namespace AlneZo { 
    public class DynEnum : Dictionary<string, int> {
        public string Name { get; private set; }

        public static DynEnum Parse (XElement node, ref string error)
        {
            var d = new DynEnum ();
            d.Name = node.HasAttributes 
                ? node.Attribute ("Name")?.Value 
                : null;

            // Starting at -1 makes the first unvalued entry 0. For example, <A/><B>5</B><C/>
            // yields A=0, B=5, C=6.
            var prevVal = -1; 
            foreach (var cn in node.Elements().Where (t => t.NodeType == XmlNodeType.Element)) {
                // Element text, which includes the text of any descendants, wins over a Value
                // attribute.
                var s = cn.Value;
                if (string.IsNullOrEmpty(s) && cn.HasAttributes) {
                    s = cn.Attribute ("Value")?.Value;
                }
                if (string.IsNullOrEmpty(s)) {
                    d.Add (cn.Name.LocalName, ++prevVal);
                }
                else {
                    int val;
                    if (int.TryParse(s, out val)) {
                        d.Add (cn.Name.LocalName, val);
                        prevVal = val;
                    }
                    else {
                        // A null error turns off reporting. An unparsable entry is dropped and
                        // does not advance prevVal.
                        if (null != error) {
                            error += "Cannot parse value of DynEnum " + node.Name.LocalName + ", key = " + cn.Name.LocalName + ", value = " + s +  Environment.NewLine;
                        }
                    }
                }
            }
            if (!d.Any()) {
                if (null != error) {
                    error += "DynEnum " + d.Name + " has no values! " + Environment.NewLine;
                }
                return null;
            }
            return d;
        }
    }
}
