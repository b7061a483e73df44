/*
 * Evaluates an if / else-if / else chain in function code, passing the device and item through to
 * every block. Parse reads the test from Left, Oper and Right attributes into an IfCondition, or
 * otherwise from the first child element. The next child is the true block, then any ElseIf
 * elements and an optional ElseCode or ElseReturn that must be last. Evaluate runs the test and
 * then at most one branch, returning that branch's value or null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    internal class If : BaseCode
    {
        #region Variables

        /// <summary>
        /// The condition, built from attributes or from the first child element.
        /// </summary>
        BaseCode _testCode;
        /// <summary>
        /// The true block; it is never null in an instance that Parse returns.
        /// </summary>
        BaseCode _ifCode;

        /// <summary>
        /// Stays null until the first ElseIf parses successfully.
        /// </summary>
        List<ElseIf> _elseIfs;
        /// <summary>
        /// Set only from an ElseCode or ElseReturn in last position.
        /// </summary>
        BaseCode _elseCode;

        #endregion

        #region Methods

        /// <summary>
        /// Result is the value of the branch that ran, or null when no branch yields a value or the
        /// test failed.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Evaluate one by one and return the first one with true
            var evaluate = _testCode.Evaluate(inputs, device, item, ref error);
            // Only a boxed bool counts as a test result. A null or any other type adds an error,
            // and no branch runs.
            if (evaluate is bool)
            {
                if ((bool)evaluate)
                {
                    return _ifCode.Evaluate(inputs, device, item, ref error);
                }
                else
                {
                    // Evaluate if there is any ElseIf code
                    if (_elseIfs != null)
                    {
                        foreach (var elseIf in _elseIfs)
                        {
                            bool retSuccess;
                            // retSuccess is the out flag from the ElseIf; device and item are
                            // forwarded unchanged.
                            var ret = elseIf.EvaluateElseIf(inputs, device,  item, ref error, out retSuccess);
                            if (ret != null)
                            {
                                return ret;
                            }
                            // A null value with retSuccess set ends the chain with null, and the
                            // else block is not run.
                            if (retSuccess)
                            {
                                return null;
                            }
                        }
                    }
                    // Reached only when every ElseIf returned null without setting retSuccess.
                    if (_elseCode != null)
                    {
                        return _elseCode.Evaluate(inputs, device, item, ref error);
                    }
                }
            }
            else if (evaluate == null)
            {
                AddErrorLine(ref error, "Test part of if code return null result.");
            }
            else
            {
                AddErrorLine(ref error, "Test part of if code return not bool result. Returned type: " + evaluate.GetType().ToString() + ".");

            }
            return null;
        }


        /// <summary>
        /// Returns null when the attributes are partial, there are no children, the test or true
        /// block fails to parse, or only one child exists without attribute tests.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var result = new If() { NodeLocationInfo = parentNode.GetLocationInfo() };
            // All three attributes are needed for the attribute form; any one of them, or any two,
            // is rejected below, and only the first found, in the order Left, Oper, Right, is
            // named in the error.
            if (parentNode.Attribute("Left") != null
                && parentNode.Attribute("Oper") != null
                && parentNode.Attribute("Right") != null)
            {
                result._testCode = IfCondition.Parse(parentNode, inputs, Operators.None, ref error);
                if (result._testCode == null)
                {
                    result.AddErrorLine(ref error, "Missing test code in If attributes for If node.");
                    return null;
                }
            }
            else
            {
                if (parentNode.Attribute("Left") != null)
                {
                    result.AddErrorLine(ref error, "Found Left in If, but missing the rest attributes Oper and/or Right.");
                    return null;
                }
                if (parentNode.Attribute("Oper") != null)
                {
                    result.AddErrorLine(ref error, "Found Oper in If, but missing the rest attributes Left and/or Right.");
                    return null;
                }
                if (parentNode.Attribute("Right") != null)
                {
                    result.AddErrorLine(ref error, "Found Right in If, but missing the rest attributes Left and/or Oper.");
                    return null;
                }
            }

            // Copied to an array so that the repeated ElementAt and Count calls do not re-walk the
            // children.
            var elements = parentNode.Elements().ToArray();
            if (!elements.Any())
            {
                result.AddErrorLine(ref error, "If node has to have at least one child node. This node doesn't have child node.");
                return null;
            }
            // Test if the count is greater than 1 for If node
            if (elements.Count() == 1 && result._testCode == null)
            {
                result.AddErrorLine(ref error, "If node has to have at least 2 child nodes. This has only one: " + elements.ElementAt(0).Name.LocalName + ".");
                return null;
            }
            // The position of the next child to read; it moves past the test only when the test
            // came from an element.
            int index = 0;
            if (result._testCode == null)
            {
                result._testCode = BaseCode.Parse(elements.ElementAt(0), inputs, ref error, result);
                if (result._testCode == null)
                {
                    result.AddErrorLine(ref error, "Missing test code for If node.");
                    return null;
                }
                index++;
            }
            // The child after the test, or the first child in the attribute form, is always taken
            // as the true block.
            var ifCode = elements.ElementAt(index);
            result._ifCode = BaseCode.Parse(ifCode, inputs, ref error, result);
            if (result._ifCode == null)
            {
                result.AddErrorLine(ref error, "Missing if code node (true block) for If node.");
                return null;
            }
            index++;

            // The remaining children are matched by LocalName, so namespace prefixes do not affect
            // the match.
            for (; index < elements.Count(); index++)
            {
                var element = elements.ElementAt(index);
                if(element.Name.LocalName == "ElseIf")
                {
                    // An ElseIf that fails to parse is dropped, and parsing continues.
                    var elseIf = ElseIf.ParseElseIf(element, inputs, ref error);
                    if (elseIf != null)
                    {
                        if (result._elseIfs == null)
                        {
                            result._elseIfs = new List<ElseIf>();
                        }
                        result._elseIfs.Add(elseIf);
                    }
                }
                else if(element.Name.LocalName == "ElseCode" || element.Name.LocalName == "ElseReturn")
                {
                    // Only an else block in last position is kept. With two ElseCode children, the
                    // first is skipped with an error and the second is used.
                    if (index == elements.Count() - 1)
                    {
                        result._elseCode = BaseCode.Parse(element, inputs, ref error, result);
                    }
                    else
                    {
                        result.AddErrorLine(ref error, element.Name.LocalName + " node is not the last xml element in If xml element. The element is skipped.");
                    }
                }
                else
                {
                    // An unknown child adds an error but does not stop parsing.
                    result.AddErrorLine(ref error, "Found unknown xml element during parsing If element. Allowed child is one from: ElseIf, ElseCode or ElseReturn. The element name is: " + element.Name.LocalName);
                }
            }

            // Returned even if later children produced errors; only failures of the test or the
            // true block give null.
            return result;
        }
        #endregion
    }
}
