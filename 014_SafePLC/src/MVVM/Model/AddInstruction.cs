/*
 * Implements the Add instruction for XElement-based code. Parse stores the element's text as the
 * right side and the To attribute, or "Acc", as the target, and registers the braced names in the
 * right side. Evaluate updates the target entry in inputs according to its runtime type: it
 * appends to strings, ORs into bools, and adds to Int32, Int64 or double while keeping that type.
 * It ignores the device and item arguments and always returns null.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class AddInstruction : BaseInstruction
    {
        /// <summary>
        /// Key of the inputs entry that is both read and overwritten. Parse sets it to the To
        /// attribute value, or to "Acc" when the attribute is absent.
        /// </summary>
        string _targetVariable;

        #region Callback
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            if (!inputs.ContainsKey(_targetVariable))
            {
                AddErrorLine(ref error, "Missing input variable: {" + _targetVariable + "}");
                return null;
            }
            object variable = inputs[_targetVariable];
            // A null Acc is replaced by the AccDefault entry as the starting value. The sum is
            // still written back under Acc.
            if(variable == null && _targetVariable == "Acc")
            {
                //If the acc default is set
                variable = inputs["AccDefault"];
            }
            if (variable == null)
            {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
            }
            else if (variable.GetType() == typeof(string))
            {
                string inputString = EvaluateInputAsString(Right, inputs, ref error);
                if (inputString == null)
                {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                {
                    // Concatenation example: "ab" plus a right side that evaluates to "c" gives
                    // "ab" + "c" = "abc".
                    inputs[_targetVariable] = ((string)variable) + inputString;
                }
            }
            else if (variable.GetType() == typeof(bool))
            {
                bool? inputBool = EvaluateInputAsBool(Right, inputs, ref error);
                if (inputBool == null)
                {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                {
                    // A bool target becomes true as soon as either side is true; it never becomes
                    // false through this instruction.
                    inputs[_targetVariable] = ((bool)variable) || inputBool.Value;
                }
            }
            else if (variable.GetType() == typeof(Int32) || variable.GetType() == typeof(Int64) || variable.GetType() == typeof(Double))
            {
                // The right side is parsed as a double for all three numeric target types, so it
                // can be a literal, a single {name}, or an expression handled by the parser.
                double? inputDouble = EvaluateInputAsDouble(Right, inputs, ref error);
                if (inputDouble == null)
                {
                    AddErrorLine(ref error, "Cannot Add null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                {
                    if (variable.GetType() == typeof(Int32))
                    {
                        // The double? sum is cast back to Int32, truncating toward zero: 10 + 0.9
                        // = 10.9 is stored as 10.
                        inputs[_targetVariable] = (Int32)(((Int32)variable) + inputDouble);
                    }
                    else if (variable.GetType() == typeof(Int64))
                    {
                        inputs[_targetVariable] = (Int64)(((Int64)variable) + inputDouble);
                    }
                    else if (variable.GetType() == typeof(Double))
                    {
                        inputs[_targetVariable] = ((Double)variable) + inputDouble;
                    }
                }
            }
            else
            {
                AddErrorLine(ref error, "Cannot Add to {" + _targetVariable + "}. Type: " + variable.GetType().ToString());
            }
            // Null tells an enclosing Code sequence to keep running its remaining children.
            return null;
        }
        #endregion

        #region Parse
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            AddInstruction instruction = new AddInstruction();
            // The location is set before any AddErrorLine call, because AddErrorLine reads its
            // file name and line number.
            instruction.NodeLocationInfo = parentNode.GetLocationInfo();
            // Value joins the text of the element and all its descendants, so the right side is
            // the element's full text content.
            instruction.Right = parentNode.Value;

            if (instruction.Right.Trim().Length == 0)
            {
                instruction.AddErrorLine(ref error, "Empty AddInstruction instruction.");
                return null;
            }

            if (parentNode.Attribute("To") != null)
            {
                instruction._targetVariable = parentNode.Attribute("To").Value;
            }
            else
            {
                instruction._targetVariable = "Acc";
            }

            // Registers each braced name in the right side as a null entry in inputs at parse
            // time.
            BaseCode.FillInputs(instruction.Right, inputs, ref error, instruction);
            return instruction;
        }
        #endregion
    }
}
