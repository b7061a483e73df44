/*
 * Subtracts a numeric expression from a variable while keeping the variable's numeric type. Parse
 * takes the inner text as the right-hand expression, rejecting blank text, takes the target from
 * To or Acc, and registers the expression's variables through FillInputs. Evaluate needs the
 * target to exist and hold an Int32, Int64 or Double. It evaluates the right side as a double and
 * stores the difference back in the original type, adding errors rather than stopping early.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using System.Xml.Linq;

namespace SafePLC.MVVM.Model
{
    class SubtractInstruction : BaseInstruction
    {
        /// <summary>
        /// Parse does not add this name to inputs, so an earlier instruction must have created the
        /// variable.
        /// </summary>
        private string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // A missing target is the only case that leaves early; the other failures fall through
            // to the final return.
            if (!inputs.ContainsKey(_targetVariable))
            {
                AddErrorLine(ref error, @"Missing input variable: {" + _targetVariable + "}");
                return null;
            }

            object val = inputs[_targetVariable];

            // A null value only adds an error; the target stays null.
            if (val == null)
            {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
            }
            else if (val.GetType() == typeof(Int32) || val.GetType() == typeof(Int64) || val.GetType() == typeof(Double))
            {
                // The right side is evaluated as a double for all three target types.
                double? valInc = EvaluateInputAsDouble(Right, inputs, ref error);

                if (!valInc.HasValue)
                {
                    AddErrorLine(ref error, "Cannot Subtract null from {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                {
                    // Integer targets are converted back with an explicit cast that truncates
                    // toward zero. Example: Int64 10 minus 2.5 gives 7.5, stored as 7.
                    if (val.GetType() == typeof(Int32))
                    {
                        inputs[_targetVariable] = (Int32)((Int32)val - valInc);
                    }
                    else if (val.GetType() == typeof(Int64))
                    {
                        inputs[_targetVariable] = (Int64)((Int64)val - valInc);
                    }
                    else if (val.GetType() == typeof(Double))
                    {
                        inputs[_targetVariable] = (Double)((Double)val - valInc);
                    }
                }
            }
            else
            {
                AddErrorLine(ref error, "Cannot Subtract from {" + _targetVariable + "}. Type: " + val.GetType().ToString());
            }
            // The difference is stored in inputs; the return value is always null.
            return null;
        }

        public static new BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            SubtractInstruction result = new SubtractInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            result.Right = parentNode.Value;

            // Whitespace-only inner text means there is nothing to subtract.
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty SubtractInstruction instruction.");
                return null;
            }

            if (parentNode.Attribute("To") != null)
            {
                result._targetVariable = parentNode.Attribute("To").Value;
            }
            else
            {
                result._targetVariable = "Acc";
            }

            // Variables referenced by the right side are registered in inputs before the
            // instruction is returned.
            FillInputs(result.Right, inputs, ref error, result);
            return result;
        }
    }
}
