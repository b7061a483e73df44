/*
 * Evaluates boolean settings read from XML, and supplies two helpers that back them: an all-of
 * combinator over code nodes and a resolver that turns named inputs into doubles for an expression
 * parser. BoolFunction.Parse decides once, from the element content, which source a function has:
 * a literal True or False, a {Property} or !{Property} reference, a nested code node, or a
 * DllFunction element. GetBoolValue then tries those sources in a fixed order against the
 * function's Inputs dictionary. Callers fill Inputs with values before evaluation. Problems are
 * appended to a ref error string rather than thrown, and a failed evaluation yields null.
 */
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Boolean-valued function. Parse and the two factory methods set at most one source, but
    /// GetBoolValue checks them in priority order if several were set.
    /// </summary>
    class BoolFunction : BaseFunction
    {
        /// <summary>
        /// Literal value taken from a True or False element text; when set it wins over every other
        /// source.
        /// </summary>
        private bool? _defaultValue;
        /// <summary>
        /// Reference text kept as written, such as "{Speed}" or "!{Speed}", with braces and leading
        /// '!' included; GetBoolValue strips them on each call.
        /// </summary>
        private string _propertyReference;

        /// <summary>
        /// Returns null when no source yields a bool; the reasons are appended to error.
        /// </summary>
        public bool? GetBoolValue(ref string error)
        {
            // try to read default value
            if (this._defaultValue != null)
            {
                return new bool?(this._defaultValue.Value);
            }
            if (this._propertyReference != null)
            {
                string variable;
                // A leading '!' marks negation. For "!{Run}" the '!' is dropped here and the
                // braces below, which leaves the key "Run"; whatever value is found is then
                // inverted.
                if (this._propertyReference[0] == '!')
                {
                    variable = this._propertyReference.Substring(1);
                }
                else
                {
                    variable = this._propertyReference;
                }

                // remove "{ }"
                variable = variable.Substring(1, variable.Length - 2);

                // Only keys already present in Inputs are resolved; a missing key is reported, not
                // defaulted.
                if (Inputs.ContainsKey(variable))
                {
                    object value = Inputs[variable];
                    if (value is bool)
                    {
                        if (this._propertyReference[0] == '!')
                        {
                            return new bool?(!((bool)value));
                        }
                        else
                        {
                            return new bool?((bool)value);
                        }
                    }
                    else if (value is string)
                    {
                        // String values are accepted only as the exact, case-sensitive texts
                        // "True" and "False", so "true" ends in the error branch below.
                        if ((value as string) == "True")
                        {
                            if (this._propertyReference[0] == '!')
                            {
                                return new bool?(false);
                            }
                            else
                            {
                                return new bool?(true);
                            }
                        }
                        else if ((value as string) == "False")
                        {
                            if (this._propertyReference[0] == '!')
                            {
                                return new bool?(true);
                            }
                            else
                            {
                                return new bool?(false);
                            }
                        }
                        else
                        {
                            AddErrorLine(ref error, "Input property " + variable + " is string, but value is not bool. Value is " + (value != null ? value.ToString() : null));
                            return null;
                        }
                    }
                    else if (value != null)
                    {
                        AddErrorLine(ref error, "Input property is " + value.GetType() + " which is not supported as Bool input.");
                        return null;
                    }
                    else
                    {
                        AddErrorLine(ref error, "Input property is null which is not supported as Bool input.");
                        return null;
                    }
                }
                else
                {
                    AddErrorLine(ref error, "Input property " + variable + " is not in Inputs dictionary");
                    return null;
                }
            }
            // Code branch, reached only when neither a literal nor a reference is set.
            if (this.Code != null)
            {
                // Acc and AccDefault are reset to false before each run so that a code node
                // producing no return value can leave its answer in Acc. If Acc has been replaced
                // by a non-bool, the AccDefault entry is returned instead.
                this.Inputs["Acc"] = false;
                this.Inputs["AccDefault"] = false;
                object result = this.Code.Evaluate(this.Inputs, null, null, ref error);

                if (result == null)
                {
                    if (this.Inputs["Acc"] is bool)
                    {
                        return new bool?((bool)this.Inputs["Acc"]);
                    }
                    return new bool?((bool)this.Inputs["AccDefault"]);
                }
                if (result.GetType() == typeof(bool))
                {
                    return new bool?((bool)result);
                }
                // A non-bool result is recorded here and control continues to the DllFunction
                // check below, ending in null if none is set.
                AddErrorLine(ref error, "Code return not bool type. Returned type is: " + result.GetType().ToString() + ".");
            }
            // The DLL method is invoked with a null target, as a static method, and receives the
            // whole Inputs dictionary as its only argument. It reports problems by writing into
            // Inputs["Error"], which is cleared first so that an earlier call's message is not
            // appended again.
            if (this.DllFunction != null)
            {
                this.Inputs["Error"] = "";
                object result = this.DllFunction.Invoke(null, new object[] { this.Inputs });
                if (!string.IsNullOrEmpty(this.Inputs["Error"] as string))
                {
                    error += (string)this.Inputs["Error"];
                }
                if (result == null)
                {
                    return null;
                }
                if (result.GetType() == typeof(bool))
                {
                    return new bool?((bool)result);
                }
                this.AddErrorLine(ref error, string.Concat(new string[]
		        {
			        "DllFunction ",
			        this.DllFunction.Name,
			        " returned other then bool type. Returned type is: ",
			        result.GetType().ToString()
		        }));
                return null;
            }

            return null;
        }

        public override object GetValue(ref string error)
        {
            return GetBoolValue(ref error);
        }

        /// <summary>
        /// Builds a BoolFunction from an element. Errors are collected, and the partly built object
        /// is still returned, never null.
        /// </summary>
        public static BoolFunction Parse(XElement parentNode, ref string error)
        {
            var retValue = new BoolFunction();
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();
            if (!parentNode.HasElements && string.IsNullOrEmpty(parentNode.Value))
            {
                retValue.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children", parentNode.Name.LocalName));
            }
            else if (parentNode.Elements().Any((XElement t) => t.NodeType == System.Xml.XmlNodeType.Element))
            {
                // Only the first child element is used; any further siblings are ignored.
                var codeElement = parentNode.Elements().First((XElement t) => t.NodeType == System.Xml.XmlNodeType.Element);

                if (codeElement.Name.LocalName == "DllFunction")
                {
                    retValue.DllFunction = LoadDllFunction(codeElement, retValue.Inputs, ref error, retValue);
                }
                else
                {
                    retValue.Code = BaseCode.Parse(codeElement, retValue.Inputs, ref error, retValue);
                }

                // Both stay null when parsing the child produced no node, and that case is
                // reported here.
                if (retValue.DllFunction == null && retValue.Code == null)
                {
                    retValue.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
                }
            }
            else
            {
                // Plain text content is trimmed, then classified in this order: missing value,
                // literal, malformed expression, or property reference.
                string text = parentNode.Value.Trim();
                if (text.Length == 0)
                {
                    retValue.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Value", parentNode.Name.LocalName));
                }
                else if (text == "True")
                {
                    retValue._defaultValue = new bool?(true);
                }
                else if (text == "False")
                {
                    retValue._defaultValue = new bool?(false);
                }
                else if (TestForExpression(text))
                {
                    //incorrect format
                    retValue.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", text, "Expression"));
                }
                else
                {
                    retValue._propertyReference = text;
                    // The reference is stored verbatim and also handed to FillInputs together with
                    // this function's Inputs.
                    BaseCode.FillInputs(text, retValue.Inputs, ref error, retValue);
                }
            }

            return retValue;
        }

        /// <summary>
        /// Returns false when the text has the shape of a single reference: equal counts of '{' and
        /// '}', a start of "{" or "!{", and a '}' at the end. "{Speed}" and "!{Speed}" give false.
        /// "Speed" gives true because it has no leading brace, and "{Speed" gives true because the
        /// counts are 1 and 0.
        /// </summary>
        public static bool TestForExpression(string input)
        {
            //count of "{" has to be equal to count of "}" also these characters can not be in middle of the input
            if (input.Count(c => c == '{') == input.Count(c => c == '}') && ((input.IndexOf('{') == 0 || input.IndexOf("!{") == 0) /* zero => we want back the value of some propety but with possibility of negation*/ && input.LastIndexOf('}') == input.Length - 1)) // property in the format "{Property}" or in the format "!{Property}"
            {
                return false;
            }
            else
            {
                return true;
            }
        }

        /// <summary>
        /// Builds an inclusive range check, Value &gt;= Minimum and Value &lt;= Maximum, joined by
        /// an AndCode. With Minimum 0 and Maximum 10, a Value of 10 passes and 11 fails.
        /// </summary>
        public static BoolFunction GetInputValidationCloseRange()
        {
            var ret = new BoolFunction();

            var and = new AndCode();
            ret.Code = and;

            var greEqual = new IfCondition();
            greEqual.Left = "{Value}";
            greEqual.Operator = Operators.MoreEqual;
            greEqual.Right = "{Minimum}";

            and.Codes.Add(greEqual);

            var lowEqual = new IfCondition();
            lowEqual.Left = "{Value}";
            lowEqual.Operator = Operators.LessEqual;
            lowEqual.Right = "{Maximum}";

            and.Codes.Add(lowEqual);

            return ret;
        }

        /// <summary>
        /// Constant false function, served through the literal default so it needs no Inputs.
        /// </summary>
        public static BoolFunction GetFalseFunction()
        {
            var ret = new BoolFunction();
            ret._defaultValue = false;
            return ret;
        }
    }

    /// <summary>
    /// All-of combinator over the child codes held in Codes.
    /// </summary>
    class AndCode : Code
    {
        /// <summary>
        /// Evaluates the children in order and stops at the first false, so later children are not
        /// run. An empty list gives false, not true. A null or non-bool child result records an
        /// error and yields null, even if earlier children were true. True is returned only when
        /// every child returns true.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            if (this.Codes.Count == 0)
            {
                return false;
            }

            foreach (var code in this.Codes)
            {
                object retValue = code.Evaluate(inputs, device, item, ref error);

                if (retValue is bool)
                {
                    if (!((bool)retValue))
                    {
                        return false;
                    }
                }
                else
                {
                    if (retValue == null)
                    {
                        AddErrorLine(ref error, "Part of And code return null result.");
                    }
                    else
                    {
                        AddErrorLine(ref error, "Part of And code return not bool result. Returned type: " + retValue.GetType().ToString() + ".");
                    }
                    return null;
                }
            }
            
            return true;
        }

        /// <summary>
        /// Parses every child element into a code node in document order and passes the new AndCode
        /// as the parent of each; children whose parse returned null are skipped.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            AndCode retValue = new AndCode();
            
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();

            foreach (XElement item in parentNode.Elements())
            {
                BaseCode code = BaseCode.Parse(item, inputs, ref error, retValue);
                if (code != null)
                {
                    retValue.Codes.Add(code);
                }
            }
            return retValue;
        }
    }

    /// <summary>
    /// Callback target through which an expression parser reads a named variable from inputs as a
    /// double. Error collects one CRLF-terminated line per problem across calls and is never
    /// cleared here.
    /// </summary>
    class UserVariableHolder
    {
        public Dictionary<string, object> inputs { get; set; }

        public string Error { get; set; }

        /// <summary>
        /// Accepts double, int and uint values and numeric strings. Anything else, a null value or
        /// a missing name appends to Error and yields 0.0, so parsing can go on.
        /// </summary>
        public double UserVariableHandler(string name)
        {
            if (this.inputs.ContainsKey(name))
            {
                object value = this.inputs[name];
                // A null value is reported and then falls through to the final 0.0 return.
                if (value == null)
                {
                    this.Error += "Expression Parser: Variable has null value. Using 0 instead null. Variable name: " + name + "\r\n";
                }
                else
                {
                    if (value.GetType() == typeof(double))
                    {
                        return (double)value;
                    }
                    if (value.GetType() == typeof(int))
                    {
                        return (double)((int)value);
                    }
                    if (value.GetType() == typeof(uint))
                    {
                        return (double)((uint)value);
                    }
                    if (value.GetType() == typeof(string))
                    {
                        double result;
                        // Parsing uses the invariant culture with NumberStyles.Float. "1.5" gives
                        // 1.5 and "1e3" gives 1000, while "1,5" fails because thousands separators
                        // are not allowed, and yields 0.
                        if (double.TryParse((string)value, System.Globalization.NumberStyles.Float, System.Globalization.CultureInfo.InvariantCulture, out result))
                        {
                            return result;
                        }
                        else
                        {
                            this.Error = this.Error + "Expression Parser: Cannot parse value to double. Using 0 as replacement. Variable name: " + name + " Value: " + value.ToString() + "\r\n";
                        }
                    }
                    else
                    {
                        this.Error = this.Error + "Expression Parser: Variable has not supported type. Using 0 as replacement. Variable name: " + name + " Type: " + value.GetType().ToString() + "\r\n";
                    }
                }
            }
            else
            {
                this.Error = this.Error + "Expression Parser: Missing variable in inputs. Using 0 as replacement. Variable name: " + name + "\r\n";
            }
            return 0.0;
        }
    }
}
