/*
 * Negates a single boolean code parsed from the first child element of a Not XML node. Parse
 * builds that child through BaseCode.Parse with the Not as its parent, and Evaluate runs it and
 * inverts its bool. A null or non-bool result, like any parse failure, appends a message to the
 * shared error string and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Logical negation of a single test code
    /// </summary>
    class Not : BaseCode
    {
        /// <summary>
        /// Single operand, set by Parse and required to evaluate to a bool.
        /// </summary>
        BaseCode _testCode;

        /// <summary>
        /// Evaluates the negation, returns bool or null if error
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="device"></param>
        /// <param name="item"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            object test = _testCode.Evaluate(inputs, device, item, ref error); // value returned by _testCode

            if (test is bool)
            {
                // For example, a child result of true returns false.
                return !(bool)test;               
            }
            else
            {
                if (test == null)
                    AddErrorLine(ref error, "Test code of Not return null result.");
                else
                    AddErrorLine(ref error, "Test part of Not return not bool result. Returned type: " + test.GetType().ToString() + ".");
            }

            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            Not notCode = new Not();
            notCode.NodeLocationInfo = XElementExtension.GetLocationInfo(parentNode);
            
            //<Not><Code>({I11} == 1 || {I12} == 1 || {I13} == 1 || {I14} == 1 || {I15} == 1)</Code></Not>
            if (parentNode.HasElements == false)
            {
                notCode.AddErrorLine(ref error, "Not node has to have at least 1 child nodes. This node doesn't have child node.");
                return null;
            }

            // FirstNode includes text and comment nodes, so a node whose first content is not an
            // element takes the else branch even when child elements follow.
            XNode node1 = parentNode.FirstNode;
            if (node1 != null && node1.NodeType == System.Xml.XmlNodeType.Element)
            {
                // Only this first element is parsed, and any further children are not examined.
                notCode._testCode = BaseCode.Parse((XElement)parentNode.FirstNode, inputs, ref error, notCode);
                if (notCode._testCode == null)
                {
                    notCode.AddErrorLine(ref error, "Missing code node for Not node.");
                    return null;
                }
            }
            else
            {
                if (parentNode.HasElements)
                    notCode.AddErrorLine(ref error, "Not node has to have one code xml node.");
                else
                    notCode.AddErrorLine(ref error, "Not node has to have at only one child node. This has " + parentNode.Elements().Count() + " nodes.");
                return null;
            }

            return notCode;
        }
    }
}
