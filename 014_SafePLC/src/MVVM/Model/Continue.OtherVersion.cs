/*
 * Marks a loop continue. Parsing only records the node's XML path, and Evaluate returns the node
 * itself, non-null, rather than the null that the instructions in this document produce.
 */
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class Continue: Code
    {
        public override object Evaluate(System.Collections.Generic.Dictionary<string, object> inputs, ref string error)
        {
            return this;
        }

        public static BaseCode Parse(XmlNode parentNode, System.Collections.Generic.Dictionary<string, object> inputs, ref string error)
        {
            var res = new Continue();
            res._xmlPath = parentNode.GetXmlPath();
            return res;
        }
    }
}
