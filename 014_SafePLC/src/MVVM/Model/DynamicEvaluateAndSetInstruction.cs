/*
 * Instruction that evaluates a braced property path on the current ElementObjectVM and writes the
 * converted value into a target variable of the inputs dictionary. Parsing takes the path from the
 * element's text, the target from To (default Acc) and an optional type name from Type. Evaluate
 * reads CurrentObject and CurrentPropertyName from the inputs and calls CascadeEvaluation, which
 * replaces inner braced segments with their values before resolving the outer path and falls back
 * to a same-named local variable. The resolved value is then converted to the selected type.
 * Resolved lookups register a notification from the source property to the current object's
 * property.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class DynamicEvaluateAndSetInstruction : BaseInstruction
    {
        /// <summary>
        /// Key in inputs that receives the result. It is Acc unless a non-empty To attribute gives
        /// another name.
        /// </summary>
        private string _targetVariable;
        /// <summary>
        /// Type name taken from the Type attribute. It decides the conversion only when
        /// GetDefaultVariableValue yields a non-null default for it.
        /// </summary>
        private string _targetType;

        /// <summary>
        /// All paths return null. The result is the write to inputs[_targetVariable], and failures
        /// add lines to error.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // The indexer throws KeyNotFoundException if the key was never added.
            // CreateSetInstructionFromString adds it as null to the parse-time inputs.
            object objectVM = inputs["CurrentObject"];

            // Null or any non-ElementObjectVM value aborts before the target is touched.
            if (objectVM == null || !(objectVM is ElementObjectVM))
            {
                AddErrorLine(ref error, "Missing CurrentObject in inputs");
                return null;
            }

            object currentPropertyName = inputs["CurrentPropertyName"];

            ElementObjectVM eovm = (ElementObjectVM)objectVM;

            object acc = CascadeEvaluation(inputs, eovm, (string)currentPropertyName, Right, ref error);

            // A null value clears the target, so a stale value from an earlier evaluation is not
            // kept.
            if (acc == null)
            {
                inputs[_targetVariable] = null;
                return null;
            }

            Type t = null;

            // Type precedence is a known default for _targetType, then the type of the target's
            // current non-null value, then the type of AccDefault. Example: with no Type and
            // inputs["Acc"] holding uint 0, the result is converted to uint.
            if (!string.IsNullOrEmpty(_targetType) && GetDefaultVariableValue(_targetType) != null)
            {
                t = GetDefaultVariableValue(_targetType).GetType();
            }
            else if (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] != null)
            {
                t = inputs[_targetVariable].GetType();
            }
            else
            {
                t = inputs["AccDefault"].GetType();
            }

            // Each supported type returns inside its branch. Only a type outside string, bool and
            // the numeric list, such as float, reaches the error at the end.
            if (t == typeof(string))
            {
                var value = acc.ToStringInvariant();

                if (value == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                    return null;
                }

                inputs[_targetVariable] = value;
                return null;
            }

            if (t == typeof(bool))
            {
                bool? value = null;

                // Only a bool or the exact strings True and False are accepted. "true", 1 or any
                // other value produces the error and stores nothing.
                if (acc.GetType() == typeof(bool))
                {
                    value = (bool)acc;
                }
                else if (acc.GetType() == typeof(string))
                {
                    if (((string)acc) == "True")
                    {
                        value = true;
                    }
                    else if (((string)acc) == "False")
                    {
                        value = false;
                    }
                }

                if (value == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                    return null;
                }

                inputs[_targetVariable] = value.Value;

                return null;
            }

            // Only int or double results convert, so a numeric string like "5" is rejected. The
            // value goes through double and is cast explicitly, which truncates toward zero: 3.7
            // stored into a UInt32 target becomes 3.
            if (t == typeof(Int16) || t == typeof(UInt16) || t == typeof(UInt32) || t == typeof(int) || t == typeof(Int64) || t == typeof(double))
            {
                double? value = null;

                if (acc.GetType() == typeof(int))
                {
                    value = (int)acc;
                }
                else if (acc.GetType() == typeof(double))
                {
                    value = (double) acc;
                }

                if (value == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                    return null;
                }

                if (t == typeof(Int16))
                {
                    inputs[_targetVariable] = (Int16)(value.Value);
                }
                else if (t == typeof(UInt16))
                {
                    inputs[_targetVariable] = (UInt16)(value.Value);
                }
                else if (t == typeof(UInt32))
                {
                    inputs[_targetVariable] = (UInt32)value.Value;
                }
                else if (t == typeof(int))
                {
                    inputs[_targetVariable] = (int)(value.Value);
                }
                else if (t == typeof(Int64))
                {
                    inputs[_targetVariable] = (Int64)(value.Value);
                }
                else if (t == typeof(double))
                {
                    inputs[_targetVariable] = value.Value;
                }

                return null;
            }

            AddErrorLine(ref error, "Target type is not string, bool, int, int64 and double. Target type is: " + (t != null ? t.ToString() : "null"));
            return null;
        }

        /// <summary>
        /// Resolves one braced path. Example: {A.{B}} becomes A.{B}, the segment {B} is evaluated
        /// (say to 7), the text becomes A.7, and A.7 is resolved on the current object.
        /// </summary>
        private object CascadeEvaluation(Dictionary<string, object> inputs, ElementObjectVM currentObjectVM, string currentPropertyName, string right, ref string error)
        {
            // Text shorter than three characters or not wrapped in braces, such as {} or Speed, is
            // rejected.
            if (right.Length < 3 || right[0] != '{' || right[right.Length - 1] != '}')
            {
                AddErrorLine(ref error, "Right side is not property path, cannot evalute it using DynamicEvaluateAndSetInstruction. Right side is: " + right);
                return null;
            }

            right = right.Substring(1, right.Length - 2);

            // Each pass pairs the first '{' with the first '}' in the current text, so inner
            // segments are one brace level deep. The scan restarts after every substitution.
            int openIndex = right.IndexOf('{');
            while (openIndex != -1)
            {
                int closeIndex = right.IndexOf('}');

                // A missing '}', or a '}' that comes before the first '{' as in A}.{B, is reported
                // as misplaced brackets.
                if (closeIndex == -1 || (closeIndex - openIndex) < 1)
                {
                    AddErrorLine(ref error, "Bracked are wrong placed in property path: " + right);
                    return null;
                }

                var inner = right.Substring(openIndex, (closeIndex - openIndex) + 1);

                var innerresult = CascadeEvaluation(inputs, currentObjectVM, currentPropertyName, inner, ref error);

                if (innerresult == null)
                {
                    return null;
                }

                // Replace substitutes every occurrence of the segment, so a repeated {B} is
                // resolved once and replaced everywhere.
                right = right.Replace(inner, innerresult.ToStringInvariant());

                openIndex = right.IndexOf('{');
            }

            // try to evaluate right as property path
            ElementObjectVM leftObjectVM;
            string leftPropertyName;
            var acc = currentObjectVM.GetValueFromPropertyPath(right, out leftObjectVM, out leftPropertyName, false);

            // Wiring needs a found value, a reported owner object and a named current property.
            // Without CurrentPropertyName the value is returned but no notification is registered.
            if (acc != null && leftObjectVM != null && !string.IsNullOrEmpty(currentPropertyName))
            {
                if (!string.IsNullOrEmpty(leftPropertyName))
                {
                    leftObjectVM.AddPropertyNotification(leftPropertyName, currentObjectVM, currentPropertyName, false);
                }
                else
                {
                    // An owner with no property name is passed with the resolved path text to
                    // PropertyEvaluator.AddNotificationForStaticProperty.
                    PropertyEvaluator.AddNotificationForStaticProperty(right, leftObjectVM, currentObjectVM, currentPropertyName);
                }
            }

            // try to evaluate right as local variable
            if (acc == null && inputs.ContainsKey(right))
            {
                // If neither the path nor a local variable yields a value, null is returned with
                // no error line, and Evaluate then clears the target.
                acc = inputs[right];
            }

            return acc;
        }

        /// <summary>
        /// Type is read only alongside To. Without To, both target and type fall back to the
        /// defaults.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            if (parentNode.Attribute("To") != null)
            {
                string targetType = null;

                if (parentNode.Attribute("Type") != null)
                {
                    targetType = parentNode.Attribute("Type").Value;
                }

                return CreateSetInstructionFromString(parentNode, inputs, ref error, parentNode.Attribute("To").Value, targetType);
            }

            return CreateSetInstructionFromString(parentNode, inputs, ref error);
        }

        /// <summary>
        /// The element's text becomes Right. Whitespace-only text is an error and returns null.
        /// </summary>
        public static BaseCode CreateSetInstructionFromString(XElement parentNode, Dictionary<string, object> inputs, ref string error, string targetVariable = null, string targetType = null)
        {
            DynamicEvaluateAndSetInstruction result = new DynamicEvaluateAndSetInstruction();

            result.NodeLocationInfo = parentNode.GetLocationInfo();

            result.Right = parentNode.Value;

            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty DynamicEvaluateAndSetInstruction instruction.");
                return null;
            }

            if (!string.IsNullOrEmpty(targetVariable))
            {
                result._targetVariable = targetVariable;
            }
            else
            {
                result._targetVariable = "Acc";
            }

            result._targetType = targetType;

            // Both keys are added as null to the parse-time inputs, so Evaluate's indexer reads
            // find them. Evaluate reports a missing object until a caller stores an
            // ElementObjectVM in CurrentObject.
            inputs["CurrentObject"] = null;
            inputs["CurrentPropertyName"] = null;

            return result;
        }
    }
}
