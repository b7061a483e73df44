/*
 * Logical OR over child codes. Parse turns each child element into code, keeping only those that
 * parse. Evaluate runs them in order, forwarding device and item, and returns true at the first
 * true part, false when all are false or there are none, and null with an error when a part
 * returns anything other than a bool.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    internal class OrCode : Code
    {
        #region Methods

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // An empty Or, for example one whose children all failed to parse, evaluates to false.
            if (Codes.Count == 0)
            {
                return false;
            }
            // Later parts are not evaluated once one is true, so their side effects on inputs do
            // not happen.
            foreach (var code in Codes)
            {
                // Break on first true result
                var res = code.Evaluate(inputs, device, item, ref error);
                if(res is bool)
                {
                    if (!(bool)res)
                    {
                        continue;
                    }
                    return true;
                }
                else
                {
                    // A null or non-bool part aborts with null, even when a later part would be
                    // true.
                    if(res == null)
                    {
                        AddErrorLine(ref error, "Part of Or code return null result.");
                    }
                    else
                    {
                        AddErrorLine(ref error, "Part of Or code return not bool result. Returned type: " + res.GetType().ToString() + ".");
                    }
                    return null;
                }
            }
            // Every part returned false.
            return false;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var result = new OrCode() { NodeLocationInfo = parentNode.GetLocationInfo() };
            // Only element children are parsed; a child that fails to parse is dropped without an
            // error added here.
            foreach (var element in parentNode.Elements())
            {
                var resultCode = BaseCode.Parse(element, inputs, ref error, result);
                if (resultCode != null)
                {
                    result.Codes.Add(resultCode);
                }
            }
            return result;
        }
        #endregion
    }
}
