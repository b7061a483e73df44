/*
 * Builds and runs one else-if branch of the compiled code tree from an XML node. ParseElseIf
 * accepts two shapes. In the first, the node has Left, Oper and Right attributes:
 * IfCondition.Parse builds the condition and Code.Parse turns the node's children into the body.
 * In the second, the first element child is the test and the second is the true block. The plain
 * Evaluate refuses to run, so the branch has to be driven through EvaluateElseIf, which reports
 * through conditionReturn whether the test held. Problems are added to the shared error string
 * rather than thrown.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.Core.Utilities;
using System.Windows;

namespace SafePLC.MVVM.Model.Compilation.Code
{
    /// <summary>
    /// Else-if code either takes its test as a child node or as a condition in attributes.
    /// </summary>
    internal class ElseIf : BaseCode
    {
        /// <summary>
        /// Must produce a bool at run time. Both parse shapes set it before the body is parsed.
        /// </summary>
        BaseCode _testCode;
        BaseCode _ifCode;

        /// <summary>
        /// Example: a test that evaluates to true sets conditionReturn and returns the body's
        /// result, while false returns null with conditionReturn left false. The body's own result
        /// may also be null, so conditionReturn is the only way to tell a taken branch from a
        /// skipped one.
        /// </summary>
        public object EvaluateElseIf(Dictionary<string, object> inputs, ref string error, out bool conditionReturn)
        {
            conditionReturn = false;
            object testValue = _testCode.Evaluate(inputs, ref error);

            if (testValue is bool) {
                // Run Code if test was true.
                if ((bool)testValue) {
                    conditionReturn = true;
                    return _ifCode.Evaluate(inputs, ref error);
                } else {
                    // Code did not run.
                    return null;
                }
            } else {
                // A null or non-bool test is treated as an error, not as a false condition:
                // conditionReturn stays false and null is returned.
                if (testValue == null) {
                    AddErrorLine(ref error, "Test part of ElseIf code return null result.");
                } else {
                    AddErrorLine(ref error, "Test part of ElseIf code return not bool result. Returned type: "
                        + testValue.GetType().ToString() + ".");
                }
                return null;
            }
        }

        /// <summary>
        /// Calling this only records an error, because this signature has no way to report whether
        /// the branch was taken.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error) {
            AddErrorLine(ref error, "ElseIf should be evaluated using EvaluateElseIf.");
            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error) {
            return ParseElseIf(parentNode, inputs, ref error);
        }
        public static ElseIf ParseElseIf(XmlNode parentNode, Dictionary<string, object> inputs, ref string error) {
            var elseCode = new ElseIf();
            elseCode._xmlPath = parentNode.GetXmlPath();
            // All three attributes must be present for the attribute shape. If any one is missing,
            // the node is read as the child-element shape.
            if (parentNode.Attributes["Left"] != null && parentNode.Attributes["Oper"] != null && parentNode.Attributes["Right"] != null) {
                elseCode._testCode = IfCondition.Parse(parentNode, inputs, Operators.None, ref error);
                if (elseCode._testCode == null) {
                    elseCode.AddErrorLine(ref error, "Missing test code for ElseIf node.");
                    return null;
                }
            }

            // Only element children are counted, so text, whitespace and comment nodes are ignored
            // by the count checks below.
            var validNodes = parentNode.ChildNodes.OfType<XmlElement>();
            // Zero elements fails in both shapes, because even the attribute shape needs a body.
            if (validNodes.Count() == 0) {
                elseCode.AddErrorLine(ref error, "ElseIf node has to have at least one child node. This node doesn't have child node.");
                return null;
            } else if (validNodes.Count() == 1 && elseCode._testCode == null) {
                elseCode.AddErrorLine(ref error, "ElseIf node has to have at least 2 child nodes. This has only one: " + validNodes.ElementAt(0).Name + ".");
                return null;
            }

            int childCounter = 0;

            // Child shape: the first element is the test, so childCounter moves past it to reach
            // the body.
            if (elseCode._testCode == null) {
                var testNode = validNodes.ElementAt(0);
                elseCode._testCode = BaseCode.Parse(testNode, inputs, ref error, elseCode);
                if (elseCode._testCode == null) {
                    elseCode.AddErrorLine(ref error, "Missing test code for ElseIf node.");
                    return null;
                }
                childCounter++;
            } else {
                // Attribute shape: the whole node is parsed as a code block and returned at once.
                // An empty block is rejected, so the extra-children checks below apply only to the
                // child shape.
                elseCode._ifCode = Code.Parse(parentNode, inputs, ref error);
                if (elseCode._ifCode == null || ((Code)elseCode._ifCode).Codes.Count == 0) {
                    elseCode.AddErrorLine(ref error, "Missing code for ElseIf.");
                    return null;
                } else {
                    return elseCode;
                }
            }

            var ifNode = validNodes.ElementAt(childCounter);
            elseCode._ifCode = BaseCode.Parse(ifNode, inputs, ref error, elseCode);
            if (elseCode._ifCode == null) {
                elseCode.AddErrorLine(ref error, "Missing if code node (true block) for ElseIf node.");
                return null;
            }
            childCounter++;

            if (childCounter == 1 && validNodes.Count() >= 2) {
                elseCode.AddErrorLine(ref error, "ElseIf node with condition in attributes doesn't support more then one child. Found: "
                    + validNodes.Count() + " nodes.");
            } else if (validNodes.Count() >= 3) {
                // Three or more elements only records an error. The first two are kept and the
                // node is still returned.
                elseCode.AddErrorLine(ref error, "ElseIf node doesn't support more then 2 children. Found: "
                    + validNodes.Count() + " nodes.");
            }
            return elseCode;



        }
    }

}
