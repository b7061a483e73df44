/*
 * Implements an integer-valued function parsed from an XElement, or from plain text that is first
 * wrapped in a Func element. Parse picks one source: a child element (a DllFunction or a code
 * block), a literal integer, an inline expression turned into a set instruction, or a "{Name}"
 * input reference. GetIntValue checks constant, reference, code and DLL in that order and returns
 * 0 with an error when no usable int results. A string input equal to "None" maps to -1.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    internal class IntFunction : BaseFunction
    {
        /// <summary>
        /// Set only for text the integer helper accepts; when set, no other source is consulted.
        /// </summary>
        private int? _defaultValue;
        /// <summary>
        /// Holds the input name taken from "{Name}"; it is looked up in Inputs on every evaluation.
        /// </summary>
        private string _propertyReference;

        public int GetIntValue(ref string error)
        {
            if (_defaultValue != null)
            {
                return _defaultValue.Value;
            }
            if (_propertyReference != null)
            {
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object outValue = Inputs[_propertyReference];
                    if (outValue is int)
                    {
                        return (int)outValue;
                    }
                    if (outValue is string)
                    {
                        int intValue;
                        // A string input is parsed with the literal helper first, so "7" gives 7.
                        // Only if that fails does "None" give -1, and any other text is an error
                        // returning 0.
                        if (outValue.ToString().TryParseIntegerOrHexNumber(out intValue))
                        {
                            return intValue;
                        }
                        if (outValue.Equals("None"))
                        {
                            return -1;
                        }
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is string, but value is not int. Value is " + outValue);
                        return 0;
                    }
                    if (outValue != null)
                    {
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is " + outValue.GetType() + " which is not supported as Int input.");
                        return 0;
                    }
                    AddErrorLine(ref error, "Input property " + _propertyReference + " is null which is not supported as Int input.");
                    return 0;
                }
                AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");
                return 0;
            }
            if (Code != null)
            {
                // Acc and AccDefault are reset before each run so results from an earlier
                // evaluation cannot leak into this one.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                object codeReturn = Code.Evaluate(Inputs, null, null, ref error);
                // A null return means the result is in the accumulator: Acc if the code left an
                // int there, otherwise AccDefault, which is 0 unless the code changed it.
                if (codeReturn == null)
                {
                    if ((Inputs["Acc"] is int))
                    {
                        return (int)Inputs["Acc"];
                    }
                    return (int)Inputs["AccDefault"];
                }
                else if (codeReturn.GetType() == typeof(int))
                {
                    return (int)codeReturn;
                }
                // There is no return after this error, so control continues to the DLL check and
                // then the final return 0.
                AddErrorLine(ref error, "Code return not int type. Returned type is: " + codeReturn.GetType() + ".");
            }
            if (DllFunction != null)
            {
                // Error is cleared first because the DLL reports problems by writing text into
                // Inputs["Error"]; that text is appended to error unchanged.
                Inputs["Error"] = "";
                object codeReturn = DllFunction.Invoke(null, new[] { Inputs });
                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                {
                    error += (string)Inputs["Error"];
                }
                // A null return gives 0 with no error.
                if (codeReturn == null)
                {
                    return 0;
                }
                if (codeReturn.GetType() == typeof(int))
                {
                    return (int)codeReturn;
                }
                AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then int type. Returned type is: " + codeReturn.GetType());
                return 0;
            }
            return 0;
        }

        public override object GetValue(ref string error)
        {
            return GetIntValue(ref error);
        }

        /// <summary>
        /// An inline expression given as text (an attribute value), parsed like the text of a Func element.
        /// </summary>
        public static IntFunction Parse(string code, ref string error)
        {
            // Wraps the text so that, for example, "{Speed}" is parsed as <Func>{Speed}</Func> and
            // takes the property-reference branch.
            return Parse(new XElement("Func", code), ref error);
        }

        /// <summary>
        /// A node with no elements and no text is an error. If any child element exists, only the
        /// first is used and the text is ignored; otherwise the trimmed text is parsed inline.
        /// </summary>
        public static IntFunction Parse(XElement parentNode, ref string error)
        {
            IntFunction newInstance = new IntFunction();
            // Set before anything else because every AddErrorLine call below reads it.
            newInstance.NodeLocationInfo = parentNode.GetLocationInfo();
            if (!parentNode.HasElements && string.IsNullOrEmpty(parentNode.Value))
            {
                newInstance.AddErrorLine(ref error, "Empty function definition.");
            }
            else if (parentNode.Elements().Any(node => node.NodeType == XmlNodeType.Element))
            {//Elements parentNode like Code, Execute...
                // Only the first child element is read; later elements are ignored without an
                // error.
                XElement childNode = parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element);
                if (childNode.Name.LocalName == "DllFunction")
                {
                    newInstance.DllFunction = LoadDllFunction(childNode, newInstance.Inputs, ref error, newInstance);
                }
                else
                {
                    newInstance.Code = BaseCode.Parse(childNode, newInstance.Inputs, ref error, newInstance);
                }
                // Reached when the DLL method failed to load or BaseCode.Parse returned null; this
                // message adds to any error already reported.
                if (newInstance.DllFunction == null && newInstance.Code == null)
                {
                    newInstance.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
                }
            }
            else
            {//Everything else is parsed as inline code.
                string code = parentNode.Value.Trim();
                if (code.Length == 0)
                {
                    newInstance.AddErrorLine(ref error, "Empty function definition.");
                }
                    //if expression not contains "{}", return parent simple expression
                else if (IntFunction.TestForIntExpression(code) || UIntFunction.TestForUIntExpression(code))
                {
                    int value;
                    // Text accepted by either expression test arrives here. Text the integer
                    // helper accepts becomes the constant, so "42" gives 42. Anything else, such
                    // as "{A}+1", becomes a set instruction built from the node.
                    if (code.TryParseIntegerOrHexNumber(out value))
                    {
                        newInstance._defaultValue = value;
                    }
                    else
                    {
                        newInstance.Code = SetInstruction.CreateSetInstructionFromString(parentNode, newInstance.Inputs, ref error);
                    }
                }
                else
                {
                    // The text here is exactly "{Name}", so the reference is Name. FillInputs
                    // registers it so evaluation finds the key.
                    newInstance._propertyReference = code.Substring(1, code.Length - 2);
                    BaseCode.FillInputs(code, newInstance.Inputs, ref error, newInstance);
                }
            }
            return newInstance;
        }

        /// <summary>
        /// Returns false only when the text has exactly one '{' at index 0 and one '}' at the last
        /// index, such as "{Speed}". The string and integer parsers read that as an input
        /// reference, and every other text as a literal or expression.
        /// </summary>
        public static bool TestForIntExpression(string input)
        {
            if (input.Count(c => c == '{') == 1)
            {
                if (input.Count(c => c == '}') == 1)
                {
                    if (input.IndexOf('{') == 0 && input.IndexOf('}') == input.Length - 1)
                    {//One section starting at start {OpCode} is not expression but function
                        return false;
                    }
                }
            }
            return true;
        }
    }
}
