/*
 * Represents a break statement in parsed script code. Parse stores only the node's location info,
 * and Evaluate ignores all arguments and returns this node, a non-null result, where the
 * instructions in this document return null.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Compiler;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class Break : Code
    {
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            return this;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            Break result = new Break();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            return result;
        }
    }
}
