/*
 * Function that yields an unsigned integer from one of four sources chosen while parsing: a
 * numeric constant, a braced reference to an input, parsed code, or a plugin DllFunction. Parse
 * inspects the node's children to decide which source to fill. GetUIntValue tries them in that
 * order, returning 0 with an error line when a reference cannot be read. GetValue boxes the same
 * result for callers that handle plain objects.
 */
using System;
using System.Linq;
using System.Xml;
using SafePLC.MVVM.ViewModel.NetworkConfiguration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library;
using SafePLC.Core.UndoFw;
using SafePLC.Core;
using SafePLC.Core.DebugExport;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;


namespace SafePLC.MVVM.Model
{
    class UIntFunction : BaseFunction
    {
        #region Members to serialize
        /// <summary>
        /// Set only when the node text parses as a number. When present it wins over every other
        /// source.
        /// </summary>
        uint? _defaultValue = null;
        /// <summary>
        /// Input name without braces, for example Speed for {Speed}.
        /// </summary>
        string _propertyReference = null;
        #endregion

        public UIntFunction() : base() { }


        public uint GetUIntValue(ref string error)
        {
            if (_defaultValue != null)
                return _defaultValue.Value;

            // A property reference always returns inside this block, either with the value or with
            // 0 and an error, so Code and DllFunction are never consulted.
            if (_propertyReference != null)
            {
                if (Inputs.ContainsKey(_propertyReference))
                {
                    object value = Inputs[_propertyReference];
                    // A boxed uint is returned as is. Strings go through
                    // MathUtils.TryParseUIntegerOrHexNumber, and any other type or null is an
                    // error.
                    if (value is uint)
                        return (uint)value;
                    else if (value is string)
                    {
                        uint number;
                        if (MathUtils.TryParseUIntegerOrHexNumber((string)value, out number))
                            return number;

                        AddErrorLine(ref error, "Input property " + _propertyReference + " is string, but value is not int. Value is " + ((value != null) ? value.ToString() : null));
                        return 0; 
                    }
                    else if (value != null)
                    {
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is " + value.GetType().ToString() + " which is not supported as Int input.");
                        return 0; 
                    }
                    else
                    {
                        AddErrorLine(ref error, "Input property " + _propertyReference + " is null which is not supported as Int input.");
                        return 0; 
                    }
                }
                else
                {
                    AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");
                    return 0; 
                }
            }

            if (Code != null)
            {
                // Acc and AccDefault are reset to int 0 before each run so an earlier evaluation's
                // values are not reused.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                var result = Code.Evaluate(Inputs, ref error);
                
                if (result == null)
                {
                    if (Inputs["Acc"] is int)
                        return (uint)Inputs["Acc"];
                    else
                        return (uint)Inputs["AccDefault"];
                }
                else if (result.GetType() == typeof(int))
                    return (uint)result;
                else
                    AddErrorLine(ref error, "Code return not int type. Returned type is: " + result.GetType().ToString() + ".");
            }//code != null

            // Also reached after Code returned an unusable type, because that branch only records
            // an error.
            if (DllFunction != null)//from plugin
            {
                // Error is cleared first so that only this call's plugin message is appended to
                // error.
                Inputs["Error"] = "";
                var result = DllFunction.Invoke(null, new object[] { Inputs });
                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                    error += (string)Inputs["Error"];

                // A null plugin result yields 0 without an error line.
                if(result == null)
                    return 0;
                else if (result.GetType() == typeof(int))
                    return (uint)result;
                else
                    AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then int type. Returned type is: " + result.GetType().ToString());
            }
            return 0;
        }

        public override object GetValue(ref string error)
        {
            return GetUIntValue(ref error);
        }

        #region Parsing
        /// <summary>
        /// Return null if node is not usable.
        /// </summary>
        public static UIntFunction Parse(XmlNode parentNode, ref string error)
        {
            UIntFunction func = new UIntFunction();
            func._xmlPath = parentNode.GetXmlPath();

            // Parse returns the instance on every path, even after reporting an error. A function
            // with no source filled evaluates to 0.
            if (parentNode.ChildNodes.Count == 0)
            {
                func.AddErrorLine(ref error, "Empty function definition.");
            }
            else if (!parentNode.ChildNodes.OfType<XmlElement>().Any() && parentNode.ChildNodes.OfType<XmlText>().Any())//only XML text nodes
            {
                // This branch runs only when the node has text but no element children.
                string funcStr = parentNode.InnerText.Trim();

                if (funcStr.Length == 0)
                    func.AddErrorLine(ref error, "Empty function definition.");
                else if (TestForUIntExpression(funcStr))
                {
                    uint resultNumber;
                    // Example: 42 is stored as the constant. Text such as {A}+1 fails the number
                    // parse and becomes a SetInstruction built from the node.
                    if (MathUtils.TryParseUIntegerOrHexNumber(funcStr, out resultNumber))
                        func._defaultValue = resultNumber;
                    else
                    {
                        func.Code = SetInstruction.CreateSetInstructionFromString(parentNode, func.Inputs, ref error, null, null, null);
                    }
                }
                else//must be property
                {
                    // TestForUIntExpression returned false, so the text is exactly one {...} pair,
                    // and cutting the first and last characters leaves the name.
                    func._propertyReference = funcStr.Substring(1, funcStr.Length - 2);//remove {}
                    BaseCode.FillInputs(funcStr, func.Inputs, ref error, func);
                }
            }
            else if (parentNode.ChildNodes.OfType<XmlElement>().Count() == 1)//must be code or DllFunction
            {
                // With exactly one element child, a DllFunction element loads a plugin method and
                // any other element is parsed as code. Two or more element children match no
                // branch and leave the function empty.
                XmlElement codeNode = parentNode.ChildNodes.OfType<XmlElement>().First();
                if (codeNode.Name == "DllFunction")
                    func.DllFunction = BaseFunction.LoadDllFunction(codeNode, func.Inputs, ref error, func);
                else
                    func.Code = BaseCode.Parse(codeNode, func.Inputs, ref error, func);

                if (func.DllFunction == null && func.Code == null)
                    func.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
            }

            return func;
        }

        /// <summary>
        /// Returns false only for text that starts with '{', ends with '}' and contains exactly one
        /// of each. Example: {Speed} gives false, while 42, {A}+1 and {A}{B} give true.
        /// </summary>
        public static bool TestForUIntExpression(string input)
        {
            char[] chars = input.ToCharArray();
            if (chars.Count(c => (c == '{')) == 1)
            {
                if (chars.Count(c => (c == '}')) == 1)
                {
                    if (input.IndexOf('{') == 0 &&
                        input.IndexOf('}') == input.Length - 1)
                    {
                        return false;
                    }
                }
            }
            return true;
        }
        #endregion
    }
}
