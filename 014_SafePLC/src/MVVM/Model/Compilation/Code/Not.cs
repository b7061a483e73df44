/*
 * Logical negation node. Parse takes exactly one element child as the operand, and Evaluate
 * inverts the bool that operand produces. Any other result, including null, records an error and
 * yields null instead of a value.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;
using System.Windows;

namespace SafePLC.MVVM.Model.Compilation.Code {
    internal class Not:BaseCode {
        BaseCode _testCode;

        /// <summary>
        /// Example: an operand returning true gives false, and one returning 1 gives null plus an
        /// error naming System.Int32.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            object testValue = _testCode.Evaluate(inputs, ref error);
            if (testValue is bool) {
                return !(bool)testValue;
            } else {
                if (testValue == null) {
                    AddErrorLine(ref error, "Test code of Not return null result.");
                } else {
                    AddErrorLine(ref error, "Test part of Not return not bool result. Returned type: "
                        + testValue.GetType().ToString() + ".");
                }
                return null;
            }
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error) {
            var notCode = new Not();
            notCode._xmlPath = parentNode.GetXmlPath();
            // ChildNodes counts every node kind, so a comment or kept text node next to the
            // operand element raises the count above one and the parse fails.
            if (parentNode.ChildNodes.Count == 0) {
                notCode.AddErrorLine(ref error, "Not node has to have at least 1 child nodes. This node doesn't have child node.");
                return null;
            } else if (parentNode.ChildNodes.Count == 1
                && parentNode.ChildNodes[0].GetType() == typeof(XmlElement)) {
                notCode._testCode = BaseCode.Parse(parentNode.ChildNodes[0], inputs, ref error, notCode);
                if (notCode._testCode == null) {
                    notCode.AddErrorLine(ref error, "Missing code node for Not node.");
                    return null;
                }
            } else {
                // A single child that is not an element, such as plain text, ends up here.
                if (parentNode.ChildNodes.Count == 1) {
                    notCode.AddErrorLine(ref error, "Not node has to have one code xml node.");
                } else {
                    notCode.AddErrorLine(ref error, "Not node has to have at only one child node. This has "
                        + parentNode.ChildNodes.Count + " nodes.");
                }
                return null;
            }


            return notCode;
        }
    }
}
