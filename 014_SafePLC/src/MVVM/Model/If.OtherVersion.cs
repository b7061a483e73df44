/*
 * Evaluates an if / else-if / else chain in function code. Parse takes the test either from Left,
 * Oper and Right attributes, built into an IfCondition, or from the first child element. The next
 * child is the true block, followed by any ElseIf elements and an optional ElseCode or ElseReturn
 * that must come last. Evaluate runs the test, then the matching block, and returns that block's
 * value; a test that is not a bool adds an error and yields null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// If code to be used in functions
    /// </summary>
    class If : BaseCode
    {
        /// <summary>
        /// Test code, either built from the attributes or parsed from the first child.
        /// </summary>
        BaseCode _testCode = null;
        BaseCode _ifCode = null;
        /// <summary>
        /// Stays null until the first ElseIf child parses successfully.
        /// </summary>
        List<ElseIf> _elseIfs = null;
        BaseCode _elseCode = null;

        /// <summary>
        /// Returns the value of the block that ran, or null when the test is false and no ElseIf or
        /// else block supplies one.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object test = _testCode.Evaluate(inputs, ref error);
            // Only a boxed Boolean counts. A null or any other type adds an error, and no block
            // runs.
            if (test is Boolean)
            {
                if ((Boolean)test)
                    return _ifCode.Evaluate(inputs, ref error);
                else
                {
                    if (_elseIfs != null)
                    {
                        foreach (var elseIf in _elseIfs)
                        {
                            // The ElseIf entries are tried in order, and the first non-null value
                            // is returned.
                            Boolean elseWasTested = false;
                            object valueFromElseIf = elseIf.EvaluateElseIf(inputs, ref error, out elseWasTested);
                            // When an ElseIf returns null but sets elseWasTested, the chain stops,
                            // null is returned and the else block does not run.
                            if (valueFromElseIf != null)
                                return valueFromElseIf;
                            // else if false, continue evaluating
                            if (elseWasTested)
                                return null;
                        }
                    }
                    // This block is reached only when every ElseIf returned null without setting
                    // elseWasTested.
                    if (_elseCode != null)
                        return _elseCode.Evaluate(inputs, ref error);
                }
            }
            else if (test == null)
                AddErrorLine(ref error, "Test part of if code return null result.");
            else
                AddErrorLine(ref error, "Test part of if code return not bool result. Returned type: " + test.GetType().ToString() + ".");

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            If code = new If();
            code._xmlPath = parentNode.GetXmlPath();
            // The attribute form needs all three of Left, Oper and Right. Any one of them alone,
            // or any two, is rejected by the branches below.
            if ((parentNode.Attributes["Left"] != null) && (parentNode.Attributes["Oper"] != null) && (parentNode.Attributes["Right"] != null))
            {
                code._testCode = IfCondition.Parse(parentNode, inputs, Operators.None, ref error);
                if (code._testCode == null)
                {
                    code.AddErrorLine(ref error, "Missing test code in If attributes for If node.");
                    return null;
                }
            }
            else if (parentNode.Attributes["Left"] != null)
            {
                // Only the first attribute found, in the order Left, Oper, Right, is named in the
                // error.
                code.AddErrorLine(ref error, "Found Left in If, but missing the rest attributes Oper and/or Right.");
                return null;
            }
            else if (parentNode.Attributes["Oper"] != null)
            {
                code.AddErrorLine(ref error, "Found Oper in If, but missing the rest attributes Left and/or Right.");
                return null;
            }
            else if (parentNode.Attributes["Right"] != null)
            {
                code.AddErrorLine(ref error, "Found Right in If, but missing the rest attributes Left and/or Oper.");
                return null;
            }

            // Only element children count; text and comments are skipped.
            IEnumerable<XmlElement> elements = parentNode.ChildNodes.OfType<XmlElement>();

            // Without attributes, two children are needed (test and true block); with attributes,
            // one is enough. For example, <If Left=".." Oper=".." Right=".."> with a single Return
            // child passes.
            if (elements.Count() == 0)
            {
                code.AddErrorLine(ref error, "If node has to have at least one child node. This node doesn't have child node.");
                return null;
            }
            else if ((elements.Count() == 1) && (code._testCode == null))
            {
                code.AddErrorLine(ref error, "If node has to have at least 2 child nodes. This has only one: " + elements.ElementAt(0).Name + ".");
                return null;
            }

            // Index of the next child to read; it moves past the test child only when the test
            // came from an element.
            Int32 i = 0;

            if (code._testCode == null)
            {
                code._testCode = BaseCode.Parse(elements.ElementAt(0), inputs, ref error, code);
                if (code._testCode == null)
                {
                    code.AddErrorLine(ref error, "Missing test code for If node.");
                    return null;
                }
                i++;
            }

            // The child right after the test, or the first child in the attribute form, is always
            // the true block.
            XmlElement elementIf = elements.ElementAt(i);
            code._ifCode = BaseCode.Parse(elementIf, inputs, ref error, code);
            if (code._ifCode == null)
            {
                code.AddErrorLine(ref error, "Missing if code node (true block) for If node.");
                return null;
            }
            i++;

            // The remaining children may only be ElseIf, ElseCode or ElseReturn.
            for (; i < elements.Count(); i++)
            {
                XmlElement element = elements.ElementAt(i);
                if (element.Name == "ElseIf")
                {
                    // An ElseIf that fails to parse is dropped, and the loop goes on.
                    ElseIf elseIf = ElseIf.ParseElseIf(element, inputs, ref error);
                    if (elseIf != null)
                    {
                        if (code._elseIfs == null)
                            code._elseIfs = new List<ElseIf>();
                        code._elseIfs.Add(elseIf);
                    }
                }
                else if ((element.Name == "ElseCode") || (element.Name == "ElseReturn"))
                {
                    // An else block is kept only in the last position. With two ElseCode children,
                    // the first is skipped with an error and the second becomes the else block.
                    if (i == elements.Count() - 1)
                    {
                        code._elseCode = BaseCode.Parse(element, inputs, ref error, code);
                    }
                    else
                    {
                        code.AddErrorLine(ref error, element.Name + " node is not the last xml element in If xml element. The element is skipped.");
                    }
                }
                else
                {
                    // An unknown element adds an error but does not stop parsing.
                    code.AddErrorLine(ref error, "Found unknown xml element during parsing If element. The element name is: " + element.Name);
                }
            }

            // Returned even when later children produced errors; only failures of the test or the
            // true block return null.
            return code;
        }
    }
}
