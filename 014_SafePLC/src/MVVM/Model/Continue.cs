/*
 * Represents a continue statement in parsed script code. Parse records only the node's location
 * info, and Evaluate ignores its inputs and returns this very node, a non-null result, where the
 * document's instructions return null.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Compiler;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class Continue : Code
    {
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            return this;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            Continue result = new Continue();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            return result;
        }
    }
}
