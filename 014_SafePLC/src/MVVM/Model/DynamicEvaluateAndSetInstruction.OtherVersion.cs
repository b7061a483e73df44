/*
 * Instruction that resolves a braced property path against the current ElementObjectVM and stores
 * the value, converted, into a target variable in the inputs. Parse and
 * CreateSetInstructionFromString build it from the node text and its optional To and Type
 * attributes, defaulting the target to Acc. Evaluate takes CurrentObject and CurrentPropertyName
 * from the inputs and resolves the path through CascadeEvaluation, which substitutes inner braced
 * segments first and falls back to local variables. Evaluate then picks the target type and
 * converts the value. Successful path lookups also register a change notification from the source
 * property to the current property.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using SafePLC.Core.DebugExport;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Evaluate expression {} and save it to Inputs["Acc"]. Type conversion: Expression result -> Target variable type (looks for target type or argument type).
    /// </summary>
    class DynamicEvaluateAndSetInstruction : BaseInstruction
    {
        /// <summary>
        /// Inputs key that receives the converted value. It is Acc unless a non-empty To attribute
        /// names another key.
        /// </summary>
        string _targetVariable;
        /// <summary>
        /// Type name from the Type attribute. It only counts when GetDefaultVariableValue returns a
        /// non-null default for it.
        /// </summary>
        string _targetType;

        /// <summary>
        /// Every path returns null. The outcome is the write to inputs[_targetVariable] plus any
        /// lines appended to error.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            object currentObject = inputs["CurrentObject"];
            // Any value that is not an ElementObjectVM, null included, stops evaluation with an
            // error and leaves the target variable untouched.
            if (currentObject == null || !(currentObject is ElementObjectVM))
            {
                AddErrorLine(ref error, "Missing CurrentObject in inputs");
                return null;
            }
            object currentPropertyName = inputs["CurrentPropertyName"];
            
            ElementObjectVM currentObjectVM = (ElementObjectVM)currentObject;
            object result = CascadeEvaluation(inputs, currentObjectVM, (string)currentPropertyName, Right, ref error);

            // A null result from a failed lookup or a null property clears the target, so a value
            // from an earlier run is not kept.
            if (result == null)// throw away old value
            {
                inputs[_targetVariable] = null;
                return null;
            }

            //set argument type from target type
            Type setType = null;
            // Type precedence is a known default for _targetType, then the runtime type of the
            // target's current non-null value, then the type of AccDefault. Example: with no Type
            // attribute and inputs["Acc"] holding int 0, int is selected.
            if (!string.IsNullOrEmpty(_targetType) && GetDefaultVariableValue(_targetType) != null)
                setType = GetDefaultVariableValue(_targetType).GetType();
            else if (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] != null)
                setType = inputs[_targetVariable].GetType();
            //else infers from expression
            else
                setType = inputs["AccDefault"].GetType();

            // Conversion branches cover string, bool, and then short, ushort, int, long and
            // double. Any other selected type, uint for instance, reaches the final error and
            // nothing is stored.
            if (setType == typeof(string))
            {
                var convertedValue = result.ToStringInvariant();
                if (convertedValue == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                    inputs[_targetVariable] = convertedValue;
            }
            else if (setType == typeof(bool))
            {
                bool? convertedValue;
                convertedValue = null;
                // Only a real bool or the exact strings True and False convert. Lowercase true or
                // any other type leaves convertedValue null and produces the error.
                if (result.GetType() == typeof(bool))
                    convertedValue = (bool)result;
                else if (result.GetType() == typeof(string))
                {
                    if ((string)result == "True")
                        convertedValue = true;
                    else if ((string)result == "False")
                        convertedValue = false;
                }

                if (convertedValue == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else
                    inputs[_targetVariable] = convertedValue.Value;

                return null;
            }
            else if (setType == typeof(short) || setType == typeof(ushort) || setType == typeof(int) || setType == typeof(long) || setType == typeof(double))
            {
                // Only int or double results convert, so a numeric string such as "5" is rejected.
                // The value passes through double and is then cast explicitly, which truncates
                // toward zero: 3.7 stored into an int target becomes 3.
                double? convertedValue;
                convertedValue = null;
                if (result.GetType() == typeof(int))
                    convertedValue = (int)result;
                else if (result.GetType() == typeof(double))
                    convertedValue = (double)result;
                
                if (convertedValue == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                }
                else if (setType == typeof(short))
                    inputs[_targetVariable] = (short)convertedValue.Value;
                else if (setType == typeof(ushort))
                    inputs[_targetVariable] = (ushort)convertedValue.Value;
                else if (setType == typeof(int))
                    inputs[_targetVariable] = (int)convertedValue.Value;
                else if (setType == typeof(long))
                    inputs[_targetVariable] = (long)convertedValue.Value;
                else if (setType == typeof(double))
                    inputs[_targetVariable] = (double)convertedValue.Value;
                
                return null;
            }
            else
                AddErrorLine(ref error, "Target type is not string, bool, int, int64 and double. Target type is: " + ((setType != null) ? setType.ToString() : "null"));

            return null;
        }

        /// <summary>
        /// Resolves one braced path. Example: {A.{B}} is stripped to A.{B}, the inner {B} is
        /// evaluated (say to 7), the text is rewritten to A.7, and that path is looked up on the
        /// current object.
        /// </summary>
        private object CascadeEvaluation(Dictionary<string, object> inputs, ElementObjectVM currentObjectVM, string currentPropertyName, string right, ref string error)
        {
            if (right.Length < 3 || right[0] != '{' || right[right.Length - 1] != '}')
            {
                AddErrorLine(ref error, "Right side is not property path, cannot evalute it using DynamicEvaluateAndSetInstruction. Right side is: " + right);
                return null;
            }
            right = right.Substring(1, right.Length - 2);

            // Each pass pairs the first '{' with the first '}' of the remaining text, so an inner
            // segment is one brace level deep. After substitution the search restarts from the
            // beginning.
            int start = right.IndexOf('{');
            while (start != -1)
            {
                int end = right.IndexOf('}');
                // A missing '}', or a '}' before the first '{' as in A}.{B, counts as misplaced
                // brackets.
                if (end == -1 || end - start < 1)
                {
                    AddErrorLine(ref error, "Bracked are wrong placed in property path: " + right);
                    return null;
                }

                string subRight = right.Substring(start, end - start + 1);
                object subResult = CascadeEvaluation(inputs, currentObjectVM, currentPropertyName, subRight, ref error);
                if (subResult == null)
                    return null;

                // Replace swaps every occurrence of the inner segment, so a segment like {B} used
                // twice is substituted in both places at once.
                right = right.Replace(subRight, subResult.ToStringInvariant());
                start = right.IndexOf('{');
            }
            
            ElementObjectVM owner;
            string ownerPropName;
            object result = currentObjectVM.GetValueFromPropertyPath(right, out owner, out ownerPropName, false);

            if(result != null)
            {
                // Notification wiring happens only when a value was found, an owner came back and
                // the caller named the current property. Otherwise the value is returned without
                // wiring.
                if (owner != null && !string.IsNullOrEmpty(currentPropertyName))
                {
                    // An owner without a property name is passed to
                    // PropertyEvaluator.AddNotificationForStaticProperty together with the
                    // resolved path text.
                    if (!string.IsNullOrEmpty(ownerPropName))
                        owner.AddPropertyNotification(ownerPropName, currentObjectVM, currentPropertyName, false);
                    else//static property. Has no backing. Property value evaluation starts from right.
                        PropertyEvaluator.AddNotificationForStaticProperty(right, owner, currentObjectVM, currentPropertyName);
                }
            }
            else if (result == null && inputs.ContainsKey(right))
                result = inputs[right];

            // If the path resolves to null, an inputs entry with the same name is used instead. If
            // neither exists, null is returned without an error line.
            return result;
        }

        /// <summary>
        /// Type is read only when To is present. Without To, the target defaults to Acc and no type
        /// is set.
        /// </summary>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            if (parentNode.Attributes["To"] != null)
            {
                string type = null;
                if (parentNode.Attributes["Type"] != null)
                    type = parentNode.Attributes["Type"].InnerText;

                return CreateSetInstructionFromString(parentNode, inputs, ref error, parentNode.Attributes["To"].InnerText, type);
            }
            else
            {
                return CreateSetInstructionFromString(parentNode, inputs, ref error, null, null);
            }
        }
        public static BaseCode CreateSetInstructionFromString(XmlNode parentNode, Dictionary<string, object> inputs, ref string error, string targetVariable = null, string targetType = null)
        {
            DynamicEvaluateAndSetInstruction instr = new DynamicEvaluateAndSetInstruction();
            instr._xmlPath = parentNode.GetXmlPath();

            instr.Right = parentNode.InnerText;
            if (instr.Right.Trim().Length == 0)
            {
                instr.AddErrorLine(ref error, "Empty DynamicEvaluateAndSetInstruction instruction.");
                return null;
            }

            if (!string.IsNullOrEmpty(targetVariable))
                instr._targetVariable = targetVariable;
            else
                instr._targetVariable = "Acc";//we can not specify variable, so lets default produce result to "Acc"

            instr._targetType = targetType;

            // Both keys are registered as null in the inputs dictionary given at parse time.
            // Evaluate's indexer reads therefore find them, but Evaluate reports a missing object
            // until a caller stores an ElementObjectVM in CurrentObject.
            inputs["CurrentObject"] = null;
            inputs["CurrentPropertyName"] = null;

            return instr;
        }
     }
}
