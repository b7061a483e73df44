/*
 * Implements a string-valued function parsed from an XElement, or from plain text first wrapped in
 * a Func element. A child element becomes a DLL method or code block. Trimmed text that is exactly
 * "{Name}" becomes an input reference, and any other text is kept as the constant. GetStringValue
 * checks constant, reference, code and DLL in that order, reporting failures through error and
 * returning "" when nothing usable results.
 */
using System;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    internal class StringFunction : BaseFunction
    {
        /// <summary>
        /// Holds text that is not a single "{...}" reference, kept unevaluated; when set, it wins
        /// over every other source.
        /// </summary>
        private string _defaultValue;
        /// <summary>
        /// Holds the input name taken from "{Name}"; it is looked up in Inputs on each evaluation.
        /// </summary>
        private string _propertyReference;

        public string GetStringValue(ref string error)
        {
            if (_defaultValue != null)
            {
                return _defaultValue;
            }
            if (_propertyReference != null)
            {
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object outValue = Inputs[_propertyReference];
                    // A string passes through, an int goes through ToStringInvariant and a Guid
                    // uses its default text. Any other type, or null, is an error returning "".
                    if (outValue is string)
                    {
                        return (string)outValue;
                    }
                    if (outValue is int)
                    {
                        return outValue.ToStringInvariant();
                    }
                    if (outValue is Guid)
                    {
                        return outValue.ToString();
                    }
                    if (outValue != null)
                    {
                        AddErrorLine(ref error, "Input property is " + outValue.GetType() + " which is not supported as string input.");
                        return "";
                    }
                    AddErrorLine(ref error, "Input property is null which is not supported as string input.");
                    return "";
                }
                AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");
                return "";
            }
            if (Code != null)
            {
                // The accumulators are reset to "" before each run. If the code returns null, Acc
                // is used when it still holds a string, otherwise AccDefault.
                Inputs["Acc"] = "";
                Inputs["AccDefault"] = "";
                object codeReturn = Code.Evaluate(Inputs, null, null, ref error);
                if (codeReturn == null)
                {
                    if ((Inputs["Acc"] is string))
                    {
                        return (string)Inputs["Acc"];
                    }
                    return (string)Inputs["AccDefault"];
                }
                else if (codeReturn.GetType() == typeof(string))
                {
                    return (string)codeReturn;
                }
                // A result that is not a string is converted with ToString instead of being
                // reported, so 5 gives "5".
                return codeReturn.ToString();
            }
            if (DllFunction != null)
            {
                // Error is cleared first because the DLL writes its problems into Inputs["Error"].
                // That text goes through AddErrorLine so it carries this node's location.
                Inputs["Error"] = "";
                object codeReturn = null;
                codeReturn = DllFunction.Invoke(null, new[] { Inputs });
                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                {
                    AddErrorLine(ref error, (string)Inputs["Error"]);
                }
                // A null return gives "" with no error.
                if (codeReturn == null)
                {
                    return "";
                }
                if (codeReturn.GetType() == typeof(string))
                {
                    return (string)codeReturn;
                }
                AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then string type. Returned type is: " + codeReturn.GetType());
                return "";
            }
            return "";
        }

        public override object GetValue(ref string error)
        {
            return GetStringValue(ref error);
        }

        /// <summary>
        /// An inline expression given as text (an attribute value), parsed like the text of a Func element.
        /// </summary>
        public static StringFunction Parse(string code, ref string error)
        {
            // Wraps the text so that, for example, "{Name}" is parsed as <Func>{Name}</Func> and
            // becomes an input reference.
            return Parse(new XElement("Func", code), ref error);
        }

        public static StringFunction Parse(XElement parentNode, ref string error)
        {
            StringFunction newInstance = new StringFunction();
            // Set first because every AddErrorLine call below reads it.
            newInstance.NodeLocationInfo = parentNode.GetLocationInfo();

            if (!parentNode.HasElements && string.IsNullOrEmpty(parentNode.Value))
            {
                newInstance.AddErrorLine(ref error, "Empty function definition.");
            }
            else if (parentNode.Elements().Any(node => node.NodeType == XmlNodeType.Element))
            {//Elements parentNode like Code, Execute...
                // Only the first child element is used; the node's text and any further elements
                // are ignored.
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
                else if (IntFunction.TestForIntExpression(code))
                {
                    // Text other than a single "{...}" reference, such as "abc" or "{A}-{B}", is
                    // kept verbatim and is never evaluated.
                    newInstance._defaultValue = code;
                }
                else
                {
                    // The text is exactly "{Name}", so dropping the braces gives Name. FillInputs
                    // adds it to Inputs so evaluation finds the key.
                    newInstance._propertyReference = code.Substring(1, code.Length - 2);
                    BaseCode.FillInputs(code, newInstance.Inputs, ref error, newInstance);
                }
            }
            return newInstance;
        }

        /// <summary>
        /// Creates an instance whose only source is input, skipping parsing and location info. With
        /// a null input there is no source, so the result is "".
        /// </summary>
        public static StringFunction GetSimpleStringFunction(string input)
        {
            return new StringFunction() { _defaultValue = input };
        }
    }
}
