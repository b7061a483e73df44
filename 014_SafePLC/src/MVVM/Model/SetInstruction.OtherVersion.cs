using SafePLC.Core;
using SafePLC.MVVM.ViewModel.Document.Base;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Instruction to set a value to a variable (Acc by default) or to an object property
    /// </summary>
    class SetInstruction : BaseInstruction
    {
        /// <summary>
        /// Exactly one target mode applies. With Type "Object", the evaluated object is stored in
        /// the To variable unchanged. With Property, a property of CurrentObject is set. Otherwise
        /// a variable is set, which is Acc when To is absent.
        /// </summary>
        private String _targetVariable = null;
        private String _targetType = null;
        private String _targetProperty = null;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            if (_targetType == "Object")
            {
                inputs[_targetVariable] = EvaluateInputAsObject(Right, inputs, ref error);
            }
            else if (!String.IsNullOrEmpty(_targetProperty))
            {
                // Reading "CurrentObject" needs the key to be present. ConfigurationFunction.Parse
                // adds it.
                object value = inputs["CurrentObject"];
                if (value == null || !(value is ElementObjectVM))
                {
                    AddErrorLine(ref error, "Missing CurrentObject in inputs");
                    return null;
                }

                ElementObjectVM properties = (ElementObjectVM)value;
                ElementObjectVM prop = null;
                BaseProperty targetProp = properties.GetPropertyFromPropertyPath(_targetProperty, out prop, false);
                if (targetProp == null || prop == null)
                {
                    AddErrorLine(ref error, "Cannot obtain property from property path: " + _targetProperty);
                    return null;
                }

                var propValue = targetProp.Value;

                // The target type is taken from the property's current value, so a property
                // holding null cannot be set.
                if (propValue == null)
                {
                    AddErrorLine(ref error, "Cannot obtain property type for property: " + _targetProperty);
                    return null;
                }
                Type propType = propValue.GetType();

                // Right is evaluated with the property's type as the requested type, and the result is stored
                // according to its runtime type.
                object right = EvaluateInputAsType(Right, inputs, propType, ref error);
                if (right == null)
                    AddErrorLine(ref error, "Cannot Set null to property {" + _targetProperty + "}. Right side is: " + Right);
                else if (right is Boolean?)
                {
                    prop[targetProp.Id] = ((Boolean?)right).Value;
                }
                else if (right is double?)
                {
                    // Casts from Double truncate toward zero, for example 3.9 becomes 3 for Int32.
                    if (propType == typeof(Int16))
                        prop[targetProp.Id] = (Int16)((double?)right).Value;
                    else if (propType == typeof(UInt16))
                        prop[targetProp.Id] = (UInt16)((double?)right).Value;
                    else if (propType == typeof(UInt32))
                        prop[targetProp.Id] = (UInt32)((double?)right).Value;
                    else if (propType == typeof(Int32))
                        prop[targetProp.Id] = (Int32)((double?)right).Value;
                    else if (propType == typeof(Int64))
                        prop[targetProp.Id] = (Int64)((double?)right).Value;
                    else if (propType == typeof(double))
                        prop[targetProp.Id] = (double)((double?)right).Value;
                    else
                        AddErrorLine(ref error, "Unknown target type: " + propType.ToString());
                }
                else
                    prop[targetProp.Id] = right;
            }
            else
            {
                //use modeling type for value, if it's not set, use value of current variable
                Type targetType = null;
                // The target type comes first from the default value of the declared Type, then
                // from the variable's current value, then from AccDefault. This means AccDefault
                // must hold a non-null value in inputs.
                if (!String.IsNullOrEmpty(_targetType) && GetDefaultVariableValue(_targetType) != null)
                    targetType = GetDefaultVariableValue(_targetType).GetType();
                else if (inputs.ContainsKey(_targetVariable) && inputs[_targetVariable] != null)
                    targetType = inputs[_targetVariable].GetType();
                else
                    targetType = inputs["AccDefault"].GetType();

                object right = EvaluateInputAsType(Right, inputs, targetType, ref error);
                // A null result leaves the target unchanged.
                if (right == null)
                    AddErrorLine(ref error, "Cannot Set null to {" + _targetVariable + "}. Right side is: " + Right);
                else if (right is Boolean?)
                {
                    inputs[_targetVariable] = ((Boolean?)right).Value;
                }
                else if (right is double?)
                {
                    if (targetType == typeof(Int16))
                        inputs[_targetVariable] = (Int16)((double?)right).Value;
                    else if (targetType == typeof(UInt16))
                        inputs[_targetVariable] = (UInt16)((double?)right).Value;
                    else if (targetType == typeof(UInt32))
                        inputs[_targetVariable] = (UInt32)((double?)right).Value;
                    else if (targetType == typeof(Int32))
                        inputs[_targetVariable] = (Int32)((double?)right).Value;
                    else if (targetType == typeof(Int64))
                        inputs[_targetVariable] = (Int64)((double?)right).Value;
                    else if (targetType == typeof(double))
                        inputs[_targetVariable] = (double)((double?)right).Value;
                    else
                        AddErrorLine(ref error, "Unknown target type: " + targetType.ToString());
                }
                else
                    inputs[_targetVariable] = right;
            }

            // Always returns null. The effect is only on inputs or on the object property.
            return null;
        }

        public static new BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            String targetProperty = null;
            if (parentNode.Attributes["Property"] != null)
                targetProperty = parentNode.Attributes["Property"].InnerText;

            if (parentNode.Attributes["To"] != null)
            {
                String targetType = null;
                if (parentNode.Attributes["Type"] != null)
                    targetType = parentNode.Attributes["Type"].InnerText;
                return SetInstruction.CreateSetInstructionFromString(parentNode, inputs, ref error, parentNode.Attributes["To"].InnerText, targetType, targetProperty);
            }

            return SetInstruction.CreateSetInstructionFromString(parentNode, inputs, ref error, null, null, targetProperty);

        }

        public static BaseCode CreateSetInstructionFromString(XmlNode parentNode, Dictionary<string, object> inputs, ref string error, String targetVariable = null, String targetType = null, String targetProperty = null)
        {
            SetInstruction code = new SetInstruction();
            code._xmlPath = parentNode.GetXmlPath();

            // To takes precedence over Property, and the Property attribute is then reported and
            // ignored.
            if (!String.IsNullOrEmpty(targetVariable))
            {
                if (!String.IsNullOrEmpty(targetProperty))
                    code.AddErrorLine(ref error, "Property=\"" + targetProperty + "\" attribute is ignored. If you want to set property value you have not use To attribute.");
                code._targetVariable = targetVariable;
            }
            else if (!String.IsNullOrEmpty(targetProperty))
            {
                if (!String.IsNullOrEmpty(targetType))
                {
                    code.AddErrorLine(ref error, "Type=\"" + targetType + "\" is ignored, it has no effect if target is Property.");
                    targetType = null;
                }
                object pn;
                // The permission is checked at parse time. Property targets are only accepted when
                // the inputs hold a Boolean true under AllowToSetPropertyValuesFromCode.
                if(!inputs.TryGetValue("AllowToSetPropertyValuesFromCode", out pn) || !(pn is Boolean) || !(Boolean)pn)
                {
                    code.AddErrorLine(ref error, "Cannot change object property: " + targetProperty + " in this scope. Object properties can be changed only in GetDataFromConfiguration functions.");
                    return null;
                }

                code._targetProperty = targetProperty;
            }
            else
                code._targetVariable = "Acc";

            code._targetType = targetType;

            code.Right = parentNode.InnerText;

            // Whitespace-only text is accepted only for Type "String", where it is cleared. Any
            // other type rejects the instruction.
            if (code.Right.Trim().Length == 0)
            {
                if (code._targetType == "String")
                    code.Right = "";
                else
                {
                    code.AddErrorLine(ref error, "Empty SetInstruction instruction.");
                    return null;
                }
            }

            BaseCode.FillInputs(code.Right, inputs, ref error, code);

            return code;
        }
    }
}
