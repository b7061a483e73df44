/*
 * Produces a double from one of three sources fixed at parse time: a literal number, a reference
 * to an input, or a single child that is either script code or a DLL function. Parse inspects the
 * node's children to choose the source. GetDoubleValue tries the sources in the order literal,
 * reference, code, DLL, reports unusable values through the error text and returns 0. GetValue
 * boxes that double.
 */
using System;
using System.Linq;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Function that can hold property reference, sub code or string to be parsed as float
    /// </summary>
    class FloatFunction : BaseFunction
    {
        /// <summary>
        /// Set only when the inline text parses as a number; once set, it takes priority over every
        /// other source.
        /// </summary>
        private double? _defaultValue = null;
        /// <summary>
        /// The input key, taken from text like "{Speed}" without its braces.
        /// </summary>
        private String _propertyReference = null;

        public double GetDoubleValue(ref string error)
        {
            if (_defaultValue != null)
                return (double)_defaultValue;
            else if (_propertyReference != null)
            {
                // An absent key, a null value, an unparsable string and an unsupported type each
                // add an error and return 0.
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object prop = Inputs[_propertyReference];
                    if (prop is double)
                        return (double)prop;
                    else if (prop is String)
                    {
                        double doubleValue;
                        // NumberStyles.Float with InvariantCulture accepts a sign, a decimal point
                        // and an exponent, and always reads "." as the decimal separator, so "2.5"
                        // parses the same under every machine culture.
                        if (Double.TryParse(prop as String, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out doubleValue))
                            return doubleValue;
                        else
                        {
                            AddErrorLine(ref error, "Input property " + _propertyReference + " is string, but value is not Double. Value is " + ((prop == null) ? null : prop.ToString()));
                            return 0;
                        }
                    }
                    else if (prop != null)
                    {
                        AddErrorLine(ref error, "Input property is " + prop.GetType().ToString() + " which is not supported as Double input.");
                        return 0;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Input property is null which is not supported as Double input.");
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
                // Acc and AccDefault are reset to 0.0 before each run, so the code starts from a
                // double accumulator.
                Inputs["Acc"] = 0.0;
                Inputs["AccDefault"] = 0.0;
                object value = Code.Evaluate(Inputs, ref error);
                // A null return means the result is in the accumulator: Acc if it still holds a
                // double, otherwise AccDefault cast to double. An Int32 return is widened, e.g. 3
                // becomes 3.0. Any other type adds an error and falls through to the DLL check
                // below.
                if (value == null)
                {
                    if (Inputs["Acc"] is Double)
                        return (Double)Inputs["Acc"];
                    else
                        return (Double)Inputs["AccDefault"];
                }
                else if (value.GetType() == typeof(Double))
                    return (Double)value;
                else if (value.GetType() == typeof(Int32))
                    return (Int32)value;
                else
                    AddErrorLine(ref error, "Code return not Double type. Returned type is: " + value.GetType().ToString() + ".");
            }

            // This block is also reached after a code result of an unsupported type. With no
            // DllFunction, the method ends at 0.0.
            if (DllFunction != null)
            {
                // Error is cleared first so that only a message written during this call is
                // reported.
                Inputs["Error"] = "";
                // The DLL function is called with a null target and the Inputs dictionary as its
                // only argument.
                object value = DllFunction.Invoke(null, new object[] { Inputs });
                if (!String.IsNullOrEmpty(Inputs["Error"] as String))
                    AddErrorLine(ref error, (String)Inputs["Error"]);
                // A null result returns 0.0 without an error. Any non-double result, an int
                // included, adds an error.
                if (value == null)
                {
                    return 0.0;
                }
                else if (value.GetType() == typeof(Double))
                    return (Double)value;
                else
                {
                    AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then double type. Returned type is: " + value.GetType().ToString());
                    return 0.0;
                }
            }

            return 0.0;
        }

        public override object GetValue(ref string error)
        {
            return GetDoubleValue(ref error);
        }

        /// <summary>
        /// Method to parse function from xml node
        /// </summary>
        /// <param name="parentNode">Xml node with the function definition</param>
        /// <param name="error">Collected error text</param>
        /// <returns>Parsed function</returns>
        public new static FloatFunction Parse(XmlNode parentNode, ref string error)
        {
            // An instance is returned even after errors. A node that matches none of the branches,
            // for example one with two element children, yields a function with no source, whose
            // value is 0.0.
            FloatFunction function = new FloatFunction();
            function._xmlPath = parentNode.GetXmlPath();

            if (parentNode.ChildNodes.Count == 0)
            {
                function.AddErrorLine(ref error, "Empty function definition.");
            }
            else if (!parentNode.ChildNodes.OfType<XmlElement>().Any() && parentNode.ChildNodes.OfType<XmlText>().Any())
            {
                // This branch is taken only when there are text nodes and no element children. The
                // trimmed text is treated either as a number literal or as a braced reference.
                String innerText = parentNode.InnerText.Trim();
                if (innerText.Length == 0)
                {
                    function.AddErrorLine(ref error, "Empty function definition.");
                }
                else if (IntFunction.TestForIntExpression(innerText))
                {
                    double value;
                    // Text that IntFunction.TestForIntExpression accepts but that does not parse
                    // as a double is reported as an unsupported expression.
                    if (Double.TryParse(innerText, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out value))
                        function._defaultValue = value;
                    else
                        function.AddErrorLine(ref error, "FloatFunction.Parse doen't support expression yet. Expression is: " + innerText + ".");
                }
                else
                {
                    // Drops the first and last characters, e.g. "{Speed}" becomes "Speed".
                    // FillInputs then receives the full braced text together with this function's
                    // Inputs.
                    function._propertyReference = innerText.Substring(1, innerText.Length - 2);
                    FillInputs(innerText, function.Inputs, ref error, function);
                }
            }
            else if (parentNode.ChildNodes.OfType<XmlElement>().Count() == 1)
            {
                XmlElement element = parentNode.ChildNodes.OfType<XmlElement>().First();
                // A DllFunction element is loaded as a DLL call; any other element is parsed as
                // code.
                if (element.Name == "DllFunction")
                {
                    function.DllFunction = LoadDllFunction(element, function.Inputs, ref error, function);
                }
                else
                    function.Code = BaseCode.Parse(element, function.Inputs, ref error, function);
                // Neither a loaded DLL call nor parsed code was produced, so an error is added,
                // but the instance is still returned.
                if (function.DllFunction == null && function.Code == null)
                {
                    function.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
                }

            }
            return function;
        }
    }
}
