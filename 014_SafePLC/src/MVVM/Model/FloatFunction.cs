/*
 * Produces a double from one of three sources fixed when the node is parsed: a literal number, a
 * braced reference to an input, or a child element that is either script code or a DLL function.
 * Parse picks the source from the node's content. GetDoubleValue tries literal, reference, code
 * and DLL in that order, converting what it finds to double; anything it cannot convert adds to
 * the error text and yields 0. GetValue returns that double boxed.
 */
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using System;
using System.Globalization;

namespace SafePLC.MVVM.Model
{
    internal class FloatFunction : BaseFunction
    {
        /// <summary>
        /// Holds the parsed literal; when non-null, it wins over every other source.
        /// </summary>
        private double? _defaultValue;
        /// <summary>
        /// The input key named by inline text such as "{Speed}", stored without its braces.
        /// </summary>
        private string _propertyReference;

        /// <summary>
        /// For float return code, wrong float type can be returned. Every attempt to convert it to double is tried.
        /// If unsuccessful error is set and 0 is returned. 
        /// </summary>
        /// <param name="error"></param>
        /// <returns></returns>
        public double GetDoubleValue(ref string error)
        {
            if (_defaultValue != null)
            {
                return _defaultValue.Value;
            }
            if (_propertyReference != null)
            {
                // The reference is resolved at call time from Inputs. A missing key, a null, a
                // string that is not a number and any other type each add an error and return 0.
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object outValue = Inputs[_propertyReference];
                    if (outValue is double)
                    {
                        return (double)outValue;
                    }

                    if (outValue is string)
                    {
                        double doubleValue;
                        // Parses with NumberStyles.Float and InvariantCulture, so "." is always
                        // the decimal separator and an exponent like "1e3" gives 1000.
                        if (double.TryParse(outValue as string, NumberStyles.Float, CultureInfo.InvariantCulture, out doubleValue))
                        {
                            return doubleValue;
                        }
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is string, but value is not Double. Value is " + outValue);
                        return 0;
                    }
                    if (outValue != null)
                    {
                        AddErrorLine(ref error, "Input property is " + outValue.GetType() + " which is not supported as Double input.");
                        return 0;
                    }
                    AddErrorLine(ref error, "Input property is null which is not supported as Double input.");
                    return 0;
                }
                AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");
                return 0;
            }
            if (Code != null)
            {
                // Acc and AccDefault are reset to 0.0 before each run, so the code sees a double
                // accumulator.
                Inputs["Acc"] = 0.0;
                Inputs["AccDefault"] = 0.0;
                // Code runs without a device or item, only with Inputs.
                object codeReturn = Code.Evaluate(Inputs, null, null, ref error);
                // A null return means the value lives in the accumulator: Acc while it is still a
                // double, otherwise AccDefault cast to double.
                if (codeReturn == null)
                {
                    if ((Inputs["Acc"] is double))
                    {
                        return (double)Inputs["Acc"];
                    }
                    return (double)Inputs["AccDefault"];
                }
                else if (codeReturn.GetType() == typeof(double))
                {
                    return (double)codeReturn;
                }
                else if (codeReturn.GetType() == typeof(int))
                {
                    // An int result is widened, e.g. 3 becomes 3.0. Other types, long included,
                    // fall to the error below.
                    return (int)codeReturn;
                }
                // After this error, control continues to the DLL check and, with no DllFunction,
                // ends at 0.
                AddErrorLine(ref error, "Code return not Double type. Returned type is: " + codeReturn.GetType() + ".");
            }
            if (DllFunction != null)
            {
                // Error is cleared first, so only a message written during this call is reported.
                Inputs["Error"] = "";
                // The DLL function is called with a null target and Inputs as its single argument.
                object codeReturn = DllFunction.Invoke(null, new[] { Inputs });
                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                {
                    AddErrorLine(ref error, (string)Inputs["Error"]);
                }
                // A null result returns 0 without an error; a result of any type other than double
                // adds an error.
                if (codeReturn == null)
                {
                    return 0;
                }
                if (codeReturn.GetType() == typeof(double))
                {
                    return (double)codeReturn;
                }
                AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then double type. Returned type is: " + codeReturn.GetType());
                return 0;
            }
            return 0;
        }

        public override object GetValue(ref string error)
        {
            return GetDoubleValue(ref error);
        }

        /// <summary>
        /// An instance is always returned, even when errors were added, and a function with no
        /// source evaluates to 0.
        /// </summary>
        public static FloatFunction Parse(XElement parentNode, ref string error)
        {
            FloatFunction newInstance = new FloatFunction();
            newInstance.NodeLocationInfo = parentNode.GetLocationInfo();

            // A node counts as empty only when it has neither child elements nor any text.
            if (!parentNode.HasElements && string.IsNullOrEmpty(parentNode.Value))
            {
                newInstance.AddErrorLine(ref error, "Empty function definition.");
            }
            else if (parentNode.Elements().Any(node => node.NodeType == XmlNodeType.Element))
            {//Elements parentNode like Code, Execute...
                // Only the first child element is used; any later siblings are ignored.
                XElement childNode = parentNode.Elements().First(t => t.NodeType == XmlNodeType.Element);
                if (childNode.Name.LocalName == "DllFunction")
                {
                    newInstance.DllFunction = LoadDllFunction(childNode, newInstance.Inputs, ref error, newInstance);
                }
                else
                {
                    newInstance.Code = BaseCode.Parse(childNode, newInstance.Inputs, ref error, newInstance);
                }
                // Neither a DLL call nor code was produced, so an error is added, but the instance
                // is still returned.
                if (newInstance.DllFunction == null && newInstance.Code == null)
                {
                    newInstance.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
                }
            }
            else
            {//Everything else is parsed as inline code.
                // Value concatenates all descendant text, and it is trimmed before testing.
                string code = parentNode.Value.Trim();
                if (code.Length == 0)
                {
                    newInstance.AddErrorLine(ref error, "Empty function definition.");
                }
                    //if expression not contains "{}", return parent simple expression
                else if (IntFunction.TestForIntExpression(code) || UIntFunction.TestForUIntExpression(code))
                {
                    double value;
                    // Text accepted by the Int or UInt expression test is parsed as an
                    // invariant-culture double; failure is reported as an unsupported expression.
                    if (double.TryParse(code, NumberStyles.Float, CultureInfo.InvariantCulture, out value))
                    {
                        newInstance._defaultValue = value;
                    }
                    else
                    {
                        newInstance.AddErrorLine(ref error, "FloatFunction.Parse doen't support expression yet. Expression is: " + code + ".");
                    }
                }
                else
                {
                    // Strips the first and last characters, e.g. "{Speed}" becomes "Speed".
                    // FillInputs receives the full braced text with this function's Inputs.
                    newInstance._propertyReference = code.Substring(1, code.Length - 2);
                    BaseCode.FillInputs(code, newInstance.Inputs, ref error, newInstance);
                }
            }
            return newInstance;
        }
    }
}
