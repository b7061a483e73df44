/*
 * Produces a function's return value from the Right text, typed to match the current Acc input.
 * Parse and ParseAsPropertyValueInstruction both store the node's text as Right, reject text that
 * is only whitespace, and call FillInputs. Evaluate looks at Acc's runtime type and evaluates
 * Right as string, bool or number accordingly; a number is cast back to Acc's type.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;
using SafePLC.Core;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Return code to be used in functions as return value or in If codes
    /// </summary>
    class ReturnInstruction : BaseInstruction
    {
        /// <summary>
        /// Returns null when Acc is null, when Right cannot be evaluated, or when Acc's type is not
        /// string, bool, Int32, Int64 or Double.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // "Acc" must be a key in inputs, since the indexer throws KeyNotFoundException for a
            // missing key.
            object acc = inputs["Acc"];
            if (acc == null)
                return acc;
            else if (acc.GetType() == typeof(String))
                return EvaluateInputAsString(Right, inputs, ref error);
            else if (acc.GetType() == typeof(Boolean))
            {
                // A bool Acc makes Right be evaluated as a bool; a null result adds an error and
                // yields null.
                Boolean? right = EvaluateInputAsBool(Right, inputs, ref error);
                if (right == null)
                    AddErrorLine(ref error, "Cannot evaluate Return as bool. Right side is: " + Right);
                else
                    return right.Value;
            }
            else if ((acc.GetType() == typeof(Int32)) ||
                (acc.GetType() == typeof(Int64)) ||
                (acc.GetType() == typeof(Double)))
            {
                // The numeric types share one double evaluation, and its error text says int for
                // all three.
                Double? right = EvaluateInputAsDouble(Right, inputs, ref error);
                if (right == null)
                    AddErrorLine(ref error, "Cannot evaluate Return as int. Right side is: " + Right);
                else
                {
                    // Casting back truncates toward zero: with an Int32 Acc, 7.9 becomes 7 and
                    // -2.7 becomes -2, while a Double Acc keeps 7.9.
                    if (acc.GetType() == typeof(Int32))
                        return (Int32)right.Value;
                    else if (acc.GetType() == typeof(Int64))
                        return (Int64)right.Value;
                    else if (acc.GetType() == typeof(Double))
                        return (Double)right.Value;
                }
            }
            else
                AddErrorLine(ref error, "Cannot evaluate Return for {Acc}. Type: " + acc.GetType().ToString());

            return null;
        }

        public static new BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ReturnInstruction code = new ReturnInstruction();
            code._xmlPath = parentNode.GetXmlPath();
            // Right keeps the untrimmed text; only the emptiness check trims it.
            code.Right = parentNode.InnerText;

            if (code.Right.Trim().Length == 0)
            {
                code.AddErrorLine(ref error, "Empty ReturnInstruction instruction.");
                return null;
            }

            // FillInputs receives Right with the shared inputs dictionary.
            BaseCode.FillInputs(code.Right, inputs, ref error, code);

            return code;
        }

        /// <summary>
        /// Builds the same instruction from a PropertyValue node; whitespace-only text is rejected
        /// with a PropertyValue error.
        /// </summary>
        public static BaseCode ParseAsPropertyValueInstruction(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ReturnInstruction code = new ReturnInstruction();
            code.Right = parentNode.InnerText;

            if (code.Right.Trim().Length == 0)
            {
                code.AddErrorLine(ref error, "Empty PropertyValue instruction.");
                return null;
            }

            BaseCode.FillInputs(code.Right, inputs, ref error, code);

            return code;
        }
    }
}
