/*
 * Logical OR over child codes. Parse turns each child node into code and keeps the ones that
 * parse. Evaluate runs them in order, stops at the first true, and gives null with an error as
 * soon as a child returns anything but a Boolean.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Or operator
    /// </summary>
    class OrCode: Code
    {
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // With no parts at all, the result is false.
            if (Codes.Count == 0)
                return false;
            foreach (var code in Codes)
            {
                object value = code.Evaluate(inputs, ref error);
                // Short-circuits: parts after the first true are not evaluated.
                if (value is Boolean)
                {
                    if ((Boolean)value)
                        return true;
                }
                else
                {
                    // A null or non-bool part ends evaluation with null, even if a later part
                    // would be true.
                    if (value == null)
                        AddErrorLine(ref error, "Part of Or code return null result.");
                    else
                        AddErrorLine(ref error, "Part of Or code return not bool result. Returned type: " + value.GetType().ToString() + ".");
                    return null;
                }
            }
            // Reached only when every part returned false.
            return false;
        }

        public static new BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            OrCode code = new OrCode();
            code._xmlPath = parentNode.GetXmlPath();

            // Every child node, not just elements, is passed to BaseCode.Parse; only non-null
            // results are kept, and nothing is reported for the ones dropped.
            foreach (XmlNode node in parentNode.ChildNodes)
            {
                BaseCode childCode = BaseCode.Parse(node, inputs, ref error, code);
                if (childCode != null)
                    code.Codes.Add(childCode);
            }
            return code;
        }
    }
}
