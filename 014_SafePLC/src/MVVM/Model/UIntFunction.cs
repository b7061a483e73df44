using System;
using System.Linq;
using System.Xml.Linq;
using System.Reflection;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class UIntFunction : BaseFunction
    {
        /// <summary>
        /// Constant parsed from plain node text. When set it short-circuits every other source.
        /// </summary>
        private uint? _defaultValue;
        /// <summary>
        /// Input name taken from a {Name} node text with the braces removed.
        /// </summary>
        private string _propertyReference;

        /// <summary>
        /// Sources are tried in a fixed order: constant, then property reference, then Code, each
        /// exclusive of the others. DllFunction is checked independently and is also reached after
        /// Code returns a value of the wrong type.
        /// </summary>
        public uint GetUIntValue(ref string error)
        {
            if (_defaultValue.HasValue)
            {
                return _defaultValue.Value;
            }
            else if (_propertyReference != null)
            {
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object o = Inputs[_propertyReference];

                    // A boxed uint is returned directly. A string is parsed with
                    // MathUtils.TryParseUIntegerOrHexNumber, and any other type or null yields 0
                    // with an error line.
                    if (o is uint)
                    {
                        return (uint)o;
                    }
                    else if (o is string)
                    {
                        uint num;
                        if (MathUtils.TryParseUIntegerOrHexNumber(o as string, out num))
                        {
                            return num;
                        }
                        else
                        {
                            AddErrorLine(ref error, "Input property " + _propertyReference +
                                                    " is string, but value is not int. Value is " + o);

                            return 0;
                        }
                    }
                    else if (o != null)
                    {
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is " + o.GetType() +
                                                " which is not supported as Int input.");

                        return 0;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Input property " + _propertyReference +
                                                " is null which is not supported as Int input.");

                        return 0;
                    }
                }
                else
                {
                    AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");

                    return 0;
                }
            }
            else if (Code != null)
            {
                // Both accumulators are seeded as uint 0, so a code run that leaves them untouched
                // yields 0 and earlier results are not reused.
                Inputs["Acc"] = (uint)0;
                Inputs["AccDefault"] = (uint)0;
                object o = Code.Evaluate(Inputs, null, null, ref error);

                // If the code returns nothing, the value comes from Acc when it still holds a
                // uint, and from AccDefault otherwise.
                if (o == null)
                {
                    if ((Inputs["Acc"] is uint))
                    {
                        return (uint)Inputs["Acc"];
                    }

                    return (uint)Inputs["AccDefault"];
                }

                // A returned uint is used directly. Any other type is reported and control falls
                // through to the DllFunction check.
                if (o.GetType() == typeof(uint))
                {
                    return (uint)o;
                }

                AddErrorLine(ref error, "Code return not int type. Returned type is: " + o.GetType() + ".");
            }

            // Error is cleared before the call so only this call's plugin message is appended.
            if (DllFunction != null)
            {
                Inputs["Error"] = "";
                object o = DllFunction.Invoke(null, new object[] {Inputs});

                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                {
                    error += (string)Inputs["Error"];
                }

                // A null plugin result yields 0 with no error line.
                if (o == null)
                {
                    return 0;
                }

                // Only a boxed int is accepted here, and it is unboxed as int before conversion,
                // because a boxed value unboxes only to its exact type.
                if (o.GetType() == typeof(int))
                {
                    return (uint)(int)o;
                }

                AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then int type. Returned type is: " + o.GetType());
                return 0;
            }

            return 0;
        }

        public override object GetValue(ref string error)
        {
            return GetUIntValue(ref error);
        }

        /// <summary>
        /// Parse never returns null. Errors are reported through error, and an instance with no
        /// source evaluates to 0.
        /// </summary>
        public static UIntFunction Parse(XElement parentNode, ref string error)
        {
            UIntFunction result = new UIntFunction();

            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // Whitespace-only text passes this check and is caught after trimming below.
            if (!parentNode.HasElements && string.IsNullOrEmpty(parentNode.Value))
            {
                result.AddErrorLine(ref error, "Empty function definition.");
                return result;
            }

            // When child elements exist, the first one decides the source and the element's text
            // is not examined.
            if (parentNode.Elements().Any(node => node.NodeType == System.Xml.XmlNodeType.Element))
            {
                XElement dll = parentNode.Elements().First(t => t.NodeType == System.Xml.XmlNodeType.Element);

                if (dll.Name.LocalName == "DllFunction")
                {
                    result.DllFunction = LoadDllFunction(dll, result.Inputs, ref error, result);
                }
                else
                {
                    result.Code = BaseCode.Parse(dll, result.Inputs, ref error, result);
                }

                if (result.DllFunction == null && result.Code == null)
                {
                    result.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
                }

                return result;
            }
            else
            {
                string value = parentNode.Value.Trim();

                if (value.Length == 0)
                {
                    result.AddErrorLine(ref error, "Empty function definition.");
                    return result;
                }

                // TestForUIntExpression rejects only a single {...} wrapper. Text it accepts is
                // stored as a constant if MathUtils.TryParseIntegerOrHexNumber succeeds, and
                // otherwise compiled into a SetInstruction from the node.
                if (TestForUIntExpression(value))
                {
                    uint num;
                    if (MathUtils.TryParseIntegerOrHexNumber(value, out num))
                    {
                        result._defaultValue = num;
                    }
                    else
                    {
                        result.Code = SetInstruction.CreateSetInstructionFromString(parentNode, result.Inputs, ref error);
                    }
                }
                else if (IntFunction.TestForIntExpression(value))
                {
                    uint num;
                    if (MathUtils.TryParseIntegerOrHexNumber(value, out num))
                    {
                        result._defaultValue = num;
                    }
                    else
                    {
                        result.Code = SetInstruction.CreateSetInstructionFromString(parentNode, result.Inputs, ref error);
                    }
                }
                else
                {
                    // Reached only when both tests return false. The outer braces are removed, so
                    // {Speed} becomes Speed.
                    result._propertyReference = value.Substring(1, value.Length - 2);
                    BaseCode.FillInputs(value, result.Inputs, ref error, result);
                }

                return result;
            }
        }

        /// <summary>
        /// Example: {Speed} returns false, marking a property reference, while 42, {A}*2 and {A}{B}
        /// return true because they are not one exact brace pair around the whole text.
        /// </summary>
        public static bool TestForUIntExpression(string input)
        {
            if (input.Count(c => c == '{') == 1)
            {
                if (input.Count(c => c == '}') == 1)
                {
                    if (input.IndexOf('{') == 0 && input.IndexOf('}') == input.Length - 1)
                    {
                        return false;
                    }
                }
            }

            return true;
        }
    }
}
