/*
 * Subtracts a numeric expression from a variable and keeps the variable's type. Parse takes the
 * inner text as the right-hand expression, rejecting blank text, takes the target from To or
 * defaults to Acc, and registers the expression's variables through FillInputs. Evaluate requires
 * the target to exist and hold an Int32, Int64 or Double. It evaluates the right side as a double
 * and writes the difference back converted to the original type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class SubtractInstruction : BaseInstruction
    {
        /// <summary>
        /// The target is not registered in inputs by Parse, so it must be created by an earlier
        /// instruction.
        /// </summary>
        String _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // Evaluation stops with an error when the target is missing, null or of an unsupported
            // type.
            if(!inputs.ContainsKey(_targetVariable))
            {
                AddErrorLine(ref error, "Missing input variable: {" + _targetVariable + "}");
                return null;
            }

            object parameter = inputs[_targetVariable];

            if (parameter == null)
            {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
                return null;
            }

            // Exact type tests: other numeric types such as UInt32 or Single are rejected with an
            // error.
            if (parameter.GetType() == typeof(Int32) || parameter.GetType() == typeof(Int64) || parameter.GetType() == typeof(Double))
            {
                // The right side is always evaluated as a double, whatever the target type.
                double? d2 = EvaluateInputAsDouble(Right, inputs, ref error);
                if (!d2.HasValue)
                {
                    AddErrorLine(ref error, "Cannot Subtract null from {" + _targetVariable + "}. Right side is: " + Right);
                    return null;
                }

                // An integer target is converted back by an explicit cast, which truncates toward
                // zero. Example: Int32 10 minus 2.7 gives 7.3, stored as 7.
                if (parameter.GetType() == typeof(Int32))
                    inputs[_targetVariable] = (Int32)((Int32)parameter - d2);
                else if (parameter.GetType() == typeof(Int64))
                    inputs[_targetVariable] = (Int64)((Int64)parameter - d2);
                else if (parameter.GetType() == typeof(Double))
                    inputs[_targetVariable] = ((Double)parameter - d2);
            }
            else
            {
                AddErrorLine(ref error, "Cannot Subtract from {" + _targetVariable + "}. Type: " + parameter.GetType().ToString());
                return null;
            }

            return null;
        }

        public static new BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            SubtractInstruction subtractInstruction = new SubtractInstruction();
            subtractInstruction._xmlPath = SafePLC.Core.Utilities.XmlExtension.GetXmlPath(parentNode);

            subtractInstruction.Right = parentNode.InnerText;

            // Whitespace-only inner text is rejected because there is nothing to subtract.
            if (subtractInstruction.Right.Trim().Length == 0)
            {
                subtractInstruction.AddErrorLine(ref error, "Empty SubtractInstruction instruction.");
                return null;
            }

            // Without To, the instruction works on Acc.
            if (parentNode.Attributes["To"] != null)
                subtractInstruction._targetVariable = parentNode.Attributes["To"].InnerText;
            else
                subtractInstruction._targetVariable = "Acc";

            // Variables referenced in the right side are registered before the instruction is
            // returned.
            FillInputs(subtractInstruction.Right, inputs, ref error, subtractInstruction);

            return subtractInstruction;
        }
    }
}
