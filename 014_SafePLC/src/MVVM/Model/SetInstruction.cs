/*
 * Assigns the evaluated Right text of a Set node to one target: a script variable in inputs (Acc
 * by default), a property of the current element object, or a variable that is also copied into an
 * export element's configuration cache. Parse reads the To, ToConfigurationCache, Type and
 * Property attributes and passes them to CreateSetInstructionFromString. That method resolves
 * conflicts between the attributes and checks that property writes are allowed in this scope.
 * Evaluate converts Right to the target's current type and stores it; it always returns null, so
 * its effect is only the assignment.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Document;
using System;
using SafePLC.MVVM.ViewModel.Document.Export;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    internal class SetInstruction : BaseInstruction
    {
        #region Variables
        /// <summary>
        /// The inputs key to write. It is "Acc" when no target attribute was given and "_" plus the
        /// cache name when only ToConfigurationCache was given.
        /// </summary>
        string _targetVariable;
        /// <summary>
        /// The Type attribute. "Object" stores the raw value, and other names go through
        /// GetDefaultVariableValue to pick a conversion type; it is cleared for property targets.
        /// </summary>
        string _targetType;
        /// <summary>
        /// Property path relative to CurrentObject; when set, _targetVariable is null.
        /// </summary>
        string _targetProperty;
        /// <summary>
        /// Cache key on the export element; only set when there is no property target.
        /// </summary>
        string _targetConfigurationCache;
        #endregion

        #region Methods

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            var rightAcc = Right;
            // With Type="Object", no conversion is done and the evaluated object is stored as it
            // is.
            if (_targetType == "Object")
            {
                // Set value directly as object
                inputs[_targetVariable] = EvaluateInputAsObject(rightAcc, inputs, ref error);
                return null;
            }

            // Try to set property values
            if (!string.IsNullOrEmpty(_targetProperty))
            {
                inputs.TryGetValue("CurrentObject", out object currentObject);
                // Property writes need an ElementObjectVM in inputs["CurrentObject"]; otherwise an
                // error is added and nothing is written.
                if (currentObject == null || !(currentObject is ElementObjectVM))
                {
                    AddErrorLine(ref error, "Missing CurrentObject in inputs");
                    return null;
                }
                ElementObjectVM vM = (ElementObjectVM)currentObject;
                ElementObjectVM targetObject = null;
                // Resolves the path from the current object; targetObject receives the object that
                // actually owns the property, which is then written through its indexer with the
                // property's Id.
                var property = vM.GetPropertyFromPropertyPath(_targetProperty, out targetObject, false);
                if(property == null || targetObject == null)
                {
                    AddErrorLine(ref error, "Cannot obtain property from property path: " + _targetProperty);
                    return null;
                }

                var currentPropertyValue = property.Value;
                // The property's current value supplies the conversion type, so a property that is
                // currently null cannot be set.
                if(currentPropertyValue == null)
                {
                    AddErrorLine(ref error, "Cannot obtain property type for property: " + _targetProperty);
                    return null;
                }
                var targetType = currentPropertyValue.GetType();
                // Right is evaluated toward the property's runtime type. A bool result is
                // unwrapped, a double is narrowed to that type, and anything else is stored as it
                // is.
                var rightItem = EvaluateInputAsType(rightAcc, inputs, targetType, ref error);
                if (rightItem == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to property {" + _targetProperty + "}. Right side is: " + rightAcc);
                }
                else if (rightItem is bool?)
                {
                    targetObject[property.Id] = ((bool?)rightItem).Value;
                }
                else if (rightItem is double?)
                {
                    // Narrowing casts truncate toward zero, e.g. 7.9 into an int property becomes
                    // 7. Supported targets here are short, ushort, uint, int, long and double; any
                    // other type adds an error and leaves the property unchanged.
                    if (targetType == typeof(short))
                    {
                        targetObject[property.Id] = (short)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(ushort))
                    {
                        targetObject[property.Id] = (ushort)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(uint))
                    {
                        targetObject[property.Id] = (uint)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(int))
                    {
                        targetObject[property.Id] = (int)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(long))
                    {
                        targetObject[property.Id] = (long)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(double))
                    {
                        targetObject[property.Id] = ((double?)rightItem).Value;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Unknown target type: " + targetType.ToString());
                    }
                }
                else
                {
                    targetObject[property.Id] = rightItem;
                }
                
            }
            else
            {
                // Try to set variable
                System.Type targetType = null;
                // The conversion type is chosen in this order: the type of GetDefaultVariableValue
                // for the Type attribute, then the type of the variable's existing value, then the
                // type of inputs["AccDefault"], which must then be present and non-null.
                if (!string.IsNullOrEmpty(_targetType) && GetDefaultVariableValue(_targetType) != null)
                {
                    targetType = GetDefaultVariableValue(_targetType).GetType();
                }
                else if(inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] != null)
                {
                    targetType = inputs[_targetVariable].GetType();
                }
                else
                {
                    targetType = inputs["AccDefault"].GetType();
                }
                // For example, with To="Count" holding int 5 and Right evaluating to 7.8, the int
                // branch stores 7.
                var rightItem = EvaluateInputAsType(rightAcc, inputs, targetType, ref error);
                // A null result adds an error and leaves the variable as it was.
                if (rightItem == null)
                {
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + rightAcc);
                }
                else if(rightItem is bool?)
                {
                    inputs[_targetVariable] = ((bool?)rightItem).Value;
                }
                else if (rightItem is double?)
                {
                    // Variable targets accept short, ushort, int, uint, long, ulong and double,
                    // with truncation toward zero; other types add an error and store nothing.
                    if (targetType == typeof(short))
                    {
                        inputs[_targetVariable] = (short)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(ushort))
                    {
                        inputs[_targetVariable] = (ushort)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(int))
                    {
                        inputs[_targetVariable] = (int)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(uint))
                    {
                        inputs[_targetVariable] = (uint)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(long))
                    {
                        inputs[_targetVariable] = (long)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(ulong))
                    {
                        inputs[_targetVariable] = (ulong)((double?)rightItem).Value;
                    }
                    else if (targetType == typeof(double))
                    {
                        inputs[_targetVariable] = ((double?)rightItem).Value;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Unknown target type: " + targetType.ToString());
                    }
                }
                else
                {
                    inputs[_targetVariable] = rightItem;
                }
                // The cache is written only after the variable assignment, and only if the
                // variable exists in inputs. A first Set whose Right evaluated to null therefore
                // skips the cache.
                if(!string.IsNullOrEmpty(_targetConfigurationCache) && inputs.ContainsKey(_targetVariable))
                {
                    inputs.TryGetValue("CurrentObject", out object currentObject);
                    // The cache needs an ExportElementVM as CurrentObject. When it is missing, the
                    // variable has already been set, but the cache is not.
                    if (currentObject == null || !(currentObject is ExportElementVM))
                    {
                        AddErrorLine(ref error, "Missing CurrentObject in inputs, or current object is not ExportElementVM.");
                        return null;
                    }
                    ((ExportElementVM)currentObject).SetConfigurationCache(_targetConfigurationCache, inputs[_targetVariable]);
                }
            }
            // Every path returns null, so a Set never supplies a function result directly.
            return null;
        }

        /// <summary>
        /// Reads the target attributes. Type is passed on only when a variable target exists, so
        /// Type with neither To nor ToConfigurationCache is dropped here.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            string property = null;
            if (parentNode.Attribute("Property") != null)
            {
                property = parentNode.Attribute("Property").Value;
            }
            string targetVariable = null;
            if (parentNode.Attribute("To") != null)
            {
                targetVariable = parentNode.Attribute("To").Value;
            }
            // With ToConfigurationCache="Speed" and no To, the variable becomes "_Speed"; when To
            // is present, it names the variable and the cache key stays separate.
            if (parentNode.Attribute("ToConfigurationCache") != null)
            {
                if(targetVariable == null)
                {
                    targetVariable = "_" + parentNode.Attribute("ToConfigurationCache").Value;
                }
            }
            if (targetVariable != null)
            {
                string type = null;
                if (parentNode.Attribute("Type") != null)
                {
                    type = parentNode.Attribute("Type").Value;
                }
                // Property is passed in both branches; CreateSetInstructionFromString decides
                // which target wins.
                return SetInstruction.CreateSetInstructionFromString(parentNode, inputs, ref error, targetVariable, type, property);
            }
            else
            {
                return SetInstruction.CreateSetInstructionFromString(parentNode, inputs, ref error, null, null, property);
            }
        }

        /// <summary>
        /// Returns null when a property target is not allowed in this scope or the body is empty
        /// for a non-String type. Attribute conflicts only add warnings.
        /// </summary>
        public static BaseCode CreateSetInstructionFromString(XElement parentNode, Dictionary<string, object> inputs, ref string error, string targetVariable = null, string targetType = null, string targetProperty = null)
        {
            var result = new SetInstruction() { NodeLocationInfo = parentNode.GetLocationInfo() };
            if (!string.IsNullOrEmpty(targetVariable))
            {
                // To takes priority over Property, and Property is ignored with a warning.
                if (!string.IsNullOrEmpty(targetProperty))
                {
                    result.AddErrorLine(ref error, "Property=\"" + targetProperty + "\" attribute is ignored. " +
                        "If you want to set property value you have not use To attribute.");
                }
                result._targetVariable = targetVariable;
            }
            else if (!string.IsNullOrEmpty(targetProperty))
            {
                // Type has no effect on property targets, because the property's current value
                // decides the type, so it is cleared.
                if (!string.IsNullOrEmpty(targetType))
                {
                    result.AddErrorLine(ref error, "Type=\"" + targetType + "\" is ignored, it has no effect if target is Property.");
                    targetType = null;
                }
                // Property writes parse only when inputs holds AllowToSetPropertyValuesFromCode as
                // bool true; ConfigurationFunction.Parse sets it before parsing its code.
                if(!inputs.TryGetValue("AllowToSetPropertyValuesFromCode", out object val) || !(val is bool b) || !b)
                {
                    result.AddErrorLine(ref error, "Cannot change object property: " + targetProperty + " in this scope. " +
                        "Object properties can be changed only in GetDataFromConfiguration functions.");
                    return null;
                }
                result._targetProperty = targetProperty;
            }
            else
            {
                // With neither To nor Property, the value goes to the accumulator.
                result._targetVariable = "Acc";
            }
            result._targetType = targetType;
            // ToConfigurationCache is ignored with a warning when a property target is set. With
            // To also present, the variable and cache are both used.
            if (parentNode.Attribute("ToConfigurationCache") != null)
            {
                if (!string.IsNullOrEmpty(result._targetProperty))
                {
                    result.AddErrorLine(ref error, "Cannot use both Property and ToConfigurationCache. ToConfigurationCache ignored.");
                }
                else
                {
                    result._targetConfigurationCache = parentNode.Attribute("ToConfigurationCache").Value;
                }
            }

            // Right holds the untrimmed text of the node and its descendants.
            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                // An empty body is allowed only with Type="String", where it stands for the empty
                // string.
                if(result._targetType == "String")
                {
                    result.Right = "";
                }
                else
                {
                    result.AddErrorLine(ref error, "Empty SetInstruction instruction.");
                    return null;
                }
            }
            // FillInputs receives Right with the shared inputs dictionary.
            BaseCode.FillInputs(result.Right, inputs, ref error, result);
            return result;
        }

        #endregion
    }
}
