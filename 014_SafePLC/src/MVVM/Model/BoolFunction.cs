/*
 * Resolves a nullable bool from one of four sources that Parse sets up: a literal default, a
 * reference to a single input property (which can be negated with a leading '!'), a parsed code
 * tree, or a DLL function. Parse reads the XML node, registers in Inputs the names the source
 * uses, and stores the source it recognised. GetBoolValue then checks the sources in that order.
 * Errors do not throw; they are appended to the ref error string and the result becomes null. The
 * two static factories build ready-made functions without any XML.
 */
using System;
using System.Linq;
using System.Xml;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Configuration.AdditionalData;
using SafePLC.Core.Configuration.ExtraOptions;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Common.ElectricalCircuitComponent;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Code language extension. Return bool value or Null.
    /// I can have DLL function, code or values.
    /// </summary>
	class BoolFunction : BaseFunction
	{
		/// <summary>
		/// Literal result taken from XML text "True"/"False" or set by GetFalseFunction; when it is
		/// set it wins over every other source.
		/// </summary>
		private bool? _defaultValue;
		/// <summary>
		/// Raw reference text such as "{Name}" or "!{Name}". It is stored only when Parse found
		/// trimmed, non-empty text that TestForExpression accepted as a single reference.
		/// </summary>
		private string _propertyReference;

        /// <summary>
        /// false, if all is falsed. And true, if all is true.
        /// </summary>
        public static BoolFunction GetInputValidationCloseRange()
        {
            // Builds an And of two conditions that compare {Value} with {Minimum} and with
            // {Maximum}, so both bounds are inclusive: Value 5 with Minimum 0 and Maximum 5 gives
            // true. The three names must be present in Inputs when GetBoolValue runs.
            var function = new BoolFunction();

            var code = new AndCode();
            function.Code = code;

            var if1 = new IfCondition();
            if1.Left = "{Value}";
            if1.Operator = Operators.MoreEqual;
            if1.Right = "{Minimum}";
            code.Codes.Add(if1);

            var if2 = new IfCondition();
            if2.Left = "{Value}";
            if2.Operator = Operators.LessEqual;
            if2.Right = "{Maximum}";
            code.Codes.Add(if2);

            return function;
        }

        /// <summary>
        /// return false
        /// </summary>
        public static BoolFunction GetFalseFunction()
        {
            // Only _defaultValue is set, so GetBoolValue returns false at once and never reads
            // Inputs.
            var function = new BoolFunction();
            function._defaultValue = false;

            return function;
        }


        /// <summary>
        /// Return boolean result instance of nullable.
        /// Execute default value or Code or DLL function.
        /// </summary>
        /// <param name="error">If any error occur, set message to this parameter.</param>
        /// <returns></returns>
        public bool? GetBoolValue( ref string error)
		{
			if (_defaultValue != null)
			{
				return _defaultValue.Value;
			}
            else if (_propertyReference != null)
            {
                string propertyName = null;
                // A leading '!' marks negation and is removed before the braces are stripped.
                if (_propertyReference[0] == '!')
                {
                    propertyName = _propertyReference.Substring(1);
                }
                else
                {
                    propertyName = _propertyReference;
                }

                // Strips the surrounding braces. For example "!{Enabled}" becomes "{Enabled}" in
                // the step above and "Enabled" here. TestForExpression has already ensured that
                // the first and last characters are the braces.
                propertyName = propertyName.Substring(1, propertyName.Length - 2);

                if (Inputs.ContainsKey(propertyName))
                {
                    var propertyValue = Inputs[propertyName];

                    // A bool value is used directly. A string is accepted only as exactly "True"
                    // or "False" (case-sensitive). Either form is inverted when the reference
                    // began with '!'.
                    if (propertyValue is bool)
                    {
                        if (_propertyReference[0] == '!')
                        {
                            return !(bool)propertyValue;
                        }
                        else
                        {
                            return (bool)propertyValue;
                        }

                    }
                    else if (propertyValue is string)
                    {
                        if ((propertyValue as string) == "True")
                        {
                            if (_propertyReference[0] == '!')
                            {
                                return false;
                            }
                            else
                            {
                                return true;
                            }

                        }
                        else if ((propertyValue as string) == "False")
                        {
                            if (_propertyReference[0] == '!')
                            {
                                return true;
                            }
                            else
                            {
                                return false;
                            }

                        }
                        else
                        {
                            // Any other string, for example "1" or "true", is reported and yields
                            // null.
                            AddErrorLine(ref error, "Input property " + propertyName + " is string, but value is not bool. Value is " + (propertyValue != null ? propertyValue.ToString() : null));
                            return null;
                        }
                    }
                    else if (propertyValue != null)
                    {
                        AddErrorLine(ref error, "Input property is " + propertyValue.GetType().ToString() + " which is not supported as Bool input.");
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
                    AddErrorLine(ref error, "Input property " + propertyName + " is not in Inputs dictionary");
					return null;
                }
            }
			else if (Code != null)
			{
				// Acc and AccDefault are reset to false before each evaluation, so a value left by
				// an earlier run cannot carry over. The code tree may write its own value into
				// Acc.
				Inputs["Acc"] = false;
				Inputs["AccDefault"] = false;
				var result = Code.Evaluate(Inputs, ref error);
				// A null result from the code falls back to Acc if the code left a bool there.
				// Otherwise it falls back to AccDefault, which is cast without a check and so must
				// still hold a bool.
				if (result == null)
				{
					if (Inputs["Acc"] is bool)
					{
						return (bool)Inputs["Acc"];
					}
					return (bool)Inputs["AccDefault"];
				}

				// The type check is exact. On a non-bool result the error is added and control
				// falls through to the DLL branch below instead of returning.
				if (result.GetType() == typeof (bool))
				{
					return (bool) result;
				}

				AddErrorLine(ref error, "Code return not bool type. Returned type is: " + result.GetType().ToString() + ".");
            }

			if (DllFunction != null)
			{
                // The DLL function reports problems by writing a string into Inputs["Error"]. The
                // slot is cleared before the call, and any text left afterwards is appended to
                // error.
                Inputs["Error"] = "";
                // Invoked as a static method (null target) with the Inputs dictionary as its only
                // argument.
                var result = DllFunction.Invoke(null, new object[] { Inputs });
                if (!string.IsNullOrEmpty(Inputs["Error"] as string))
                {
                    error += (string)Inputs["Error"];
                }
				if (result == null)
				{
					return null;
				}

				if (result.GetType() == typeof(bool))
				{
					return (bool)result;
				}

                AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then bool type. Returned type is: " + result.GetType().ToString());
				return null;
			}

			return null;
		}

        /// <summary>
        /// <see cref="GetBoolValue"/>
        /// </summary>
        public override object GetValue(ref string error)
        {
            // Boxes the nullable result, so a failed evaluation comes back as a null object.
            return GetBoolValue(ref error);
        }

        /// <summary>
        /// Parse <see cref="BoolFunction"/>.
        /// Expected xml with one child element, if not, than return null.
        ///  - It could be code or function.
        /// </summary>
        public static new BoolFunction Parse(XmlNode parentNode,  ref string error)
		{
		    var function = new BoolFunction();
		    function._xmlPath = parentNode.GetXmlPath();

		    // An element with no child nodes at all is reported and returned with no source, so
		    // GetBoolValue on it returns null.
		    if (parentNode.ChildNodes.Count == 0)
		    {
                function.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Element_No_Children",parentNode.Name));
		    }
			//tohle je tam nutne kvuli ERROR LOG HANDLERu, u kteryho hodnota muze, ale taky nemusi byt vyplnena
		    else if (!parentNode.ChildNodes.OfType<XmlElement>().Any() && parentNode.ChildNodes.OfType<XmlText>().Any())
		    {
		        // Text-only content is handled as follows: "True" or "False" becomes the literal
		        // default, a single property reference is kept and its name registered in Inputs
		        // through FillInputs, and anything else is rejected as an expression.
		        string inner = parentNode.InnerText.Trim();
		        if (inner.Length == 0)
		        {
		            function.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Missing_Value",parentNode.Name));
		        }
		        else if (inner == "True")
		        {
					function._defaultValue = true;
		        }
		        else if (inner == "False")
		        {
                    function._defaultValue = false;
                }
                else if (TestForExpression(inner))
                {
                    function.AddErrorLine(ref error, LocalizationMgr.GetStringFormat("IDS_Error_Xml_Cannot_Parse_Value", inner, "Expression"));
                }
		        else
		        {
		            function._propertyReference = inner;
                    FillInputs(inner, function.Inputs, ref error, function);
		        }
		    }
            
            //je prave 1 element, takze se jedna o DLL funkci nebo code.
			else if (parentNode.ChildNodes.OfType<XmlElement>().Count() == 1)
			{
                // A DllFunction element is loaded as a DLL function; any other element name goes
                // to the generic code parser. If neither produces anything, the error below is
                // added. With two or more child elements none of the branches match, so the
                // function is returned with no source and no error.
                var node = parentNode.ChildNodes.OfType<XmlElement>().First();
				if (node.Name == "DllFunction")
				{
					function.DllFunction = LoadDllFunction(node, function.Inputs, ref error, function);
				}
				else
				{
					function.Code = Parse(node, function.Inputs, ref error, function);
				}

				//pokud nic nenaparsoval NULL je chyba.
				if (function.DllFunction == null && function.Code == null)
				{
					function.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
				}
			}

			return function;
		}

        /// <summary>
        /// Returns false only for a single reference: exactly one '{' and one '}', starting with
        /// '{' or "!{" and ending with '}'. "{A}" and "!{A}" give false, while "{A}+1", "{A}{B}"
        /// and "abc" (no braces at all) give true.
        /// </summary>
        public static bool TestForExpression(string input)
        {
            if (input.ToCharArray().Count(c => c == '{') == 1)
            {
                if (input.ToCharArray().Count(c => c == '}') == 1)
                {
                    if (input.IndexOf('{') == 0 || input.IndexOf("!{") == 0)
                    {
                        if (input.IndexOf('}') == input.Length - 1)
                        {
                            //jedna se o property referenci a ne o expression.
                            return false;
                        }
                    }
                }
            }
            return true;
        }
    }
}
