/*
 * Models an else-if branch of parsed PLC logic code: ParseElseIf builds it from an XML node into a
 * condition code and a true-block code, and EvaluateElseIf runs the condition and then the block.
 * The condition comes either from Left/Oper/Right attributes, with the node's content parsed as
 * the block, or from the first of two child elements, with the second as the block. Plain Evaluate
 * only reports an error, so callers must use EvaluateElseIf, whose out flag tells whether the
 * branch was taken. Errors are appended to the shared error string, and parse failures return
 * null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;
using System.Windows;

namespace SafePLC.MVVM.Model
{
    class ElseIf : BaseCode
    {
        /// <summary>
        /// Condition code, which must yield a bool when evaluated; ParseElseIf sets it before any
        /// evaluation.
        /// </summary>
        BaseCode _testCode;
        /// <summary>
        /// Block code, run only when the condition evaluates to true.
        /// </summary>
        BaseCode _ifCode;

        /// <summary>
        /// The out flag separates a branch not taken (false with null) from a taken branch whose
        /// block returned null (true with null).
        /// </summary>
        public object EvaluateElseIf(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error, out bool conditionReturn)
        {
            conditionReturn = false;
            object test = _testCode.Evaluate(inputs, device, item, ref error); // value returned by _testCode

            // A null or non-bool condition appends an error and leaves conditionReturn false, so
            // the branch counts as not taken.
            if (test is bool)
            {
                if ((bool)test)
                {  // if
                    conditionReturn = true;
                    return _ifCode.Evaluate(inputs, device, item, ref error);
                }                
            }
            else
            {
                if (test == null)
                    AddErrorLine(ref error, "Test part of ElseIf code return null result.");
                else
                    AddErrorLine(ref error, "Test part of ElseIf code return not bool result. Returned type: " + test.GetType().ToString() + ".");
            }

            return null;
        }

        /// <summary>
        /// Not supported for ElseIf, reports an error and returns null; use EvaluateElseIf
        /// </summary>
        /// <param name="inputs"></param>
        /// <param name="device"></param>
        /// <param name="item"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // A plain Evaluate cannot report whether the condition held, and the caller needs that
            // to decide whether to move on to the next branch.
            AddErrorLine(ref error, "ElseIf should be evaluated using EvaluateElseIf.");
            return null;
        }

        /// <summary>
        /// Hides the static BaseCode.Parse so that an ElseIf reached through this entry point is
        /// built by ParseElseIf.
        /// </summary>
        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            return ParseElseIf(parentNode, inputs, ref error);
        }


        public static ElseIf ParseElseIf(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ElseIf elseIf = new ElseIf();
            elseIf.NodeLocationInfo = XElementExtension.GetLocationInfo(parentNode);

            //three ways to create ElseIf node:

            //(1)         <ElseIf Left="{A40}" Oper="0" Right="#287">          ...
            //            <ElseIf Left="{A40}" Oper="0" Right="#287" IsXml="1">hex((({A40}) bit_and ({E7C})) bit_rshift 1)</ElseIf>
            if (parentNode.Attribute("Left") != null && parentNode.Attribute("Oper") != null && parentNode.Attribute("Right") != null)
            {
                // Attribute form: the three attributes are parsed into the condition.
                elseIf._testCode = IfCondition.Parse(parentNode, inputs, Operators.None, ref error);

                if (elseIf._testCode == null)
                {
                    elseIf.AddErrorLine(ref error, "Missing test code for ElseIf node.");
                    return null;
                }
            }

            //(2) <ElseIf>hex((({A40}) bit_and ({E7C})) bit_rshift 1)
            IEnumerable<XElement> elems = parentNode.Elements().ToArray();
            // The attribute form still needs a child element, because the node's content becomes
            // the block.
            if (elems.Any() == false)
            {
                elseIf.AddErrorLine(ref error, "ElseIf node has to have at least one child node. This node doesn't have child node.");
                return null;
            }

            // Without attributes, a single child would supply only the condition and leave no
            // block.
            if (elems.Count() == 1 && elseIf._testCode == null)
            {
                elseIf.AddErrorLine(ref error, "ElseIf node has to have at least 2 child nodes. This has only one: " + elems.ElementAt(0).Name.LocalName + ".");
                return null;
            }

            int index = 0;
            XElement elem;

            //(3) 
            //<ElseIf>
            //  <Code>({I11} == 1 || {I12} == 1 || {I13} == 1 || {I14} == 1 || {I15} == 1)</Code>
            //  <Code>#0</Code>
            //</ElseIf>            
            if (elseIf._testCode == null)
            {
                elseIf._testCode = BaseCode.Parse(elems.ElementAt(index), inputs, ref error, elseIf);
                if (elseIf._testCode == null)
                {
                    elseIf.AddErrorLine(ref error, "Missing test code for ElseIf node.");
                    return null;
                }
                index++;
            }
            else
            {//case (2)
                // Attribute form: the whole node's content is parsed as the block, and a result
                // with no codes counts as missing.
                elseIf._ifCode = Code.Parse(parentNode, inputs, ref error);
                if (elseIf._ifCode == null || ((Code)elseIf._ifCode).Codes.Count == 0)
                {
                    elseIf.AddErrorLine(ref error, "Missing code for ElseIf.");
                    return null;
                }
                return elseIf;
            }
            // Child form: the element after the condition is the true block.
            elem = elems.ElementAt(index);
            elseIf._ifCode = BaseCode.Parse(elem, inputs, ref error, elseIf);
            if (elseIf._ifCode == null)
            {
                elseIf.AddErrorLine(ref error, "Missing if code node (true block) for ElseIf node.");
                return null;
            }
            index++;

            // Extra children add an error, but the ElseIf is still returned and uses only the
            // first two children.
            if (index == 1 && elems.Count() >= 2)
                elseIf.AddErrorLine(ref error, "ElseIf node with condition in attributes doesn't support more then one child. Found: " + elems.Count() + " nodes.");
            else if (elems.Count() >= 3)
                elseIf.AddErrorLine(ref error, "ElseIf node doesn't support more then 2 children. Found: " + elems.Count() + " nodes.");

            return elseIf;
        }
    }
}
