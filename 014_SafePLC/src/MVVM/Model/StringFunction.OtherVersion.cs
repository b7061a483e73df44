/*
 * Implements a string-valued function parsed from an XmlNode. Plain text that is not a single
 * "{...}" reference is kept as the constant value, "{Name}" reads an input, and a single child
 * element becomes a DLL method or code block. GetStringValue checks constant, reference, code and
 * DLL in that order, and failures are reported through error with an empty string as the result.
 * GetSimpleStringFunction builds a constant-only instance without parsing.
 */
using System;
using System.Linq;
using System.Xml;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model.Library.LibraryObjects.LibraryProperties.PropertyContent;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
	internal class StringFunction : BaseFunction
	{
		private string _defaultValue = null;
		private string _propertyReference = null;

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
					object value = Inputs[_propertyReference];
					// A string passes through, an int goes through ToStringInvariant and a Guid
					// uses its default text. Any other type, or null, is an error returning "".
					if (value is string)
					{
						return (string)value;
					}
					else if (value is int)
					{
						return value.ToStringInvariant();
					}
					else if (value is Guid)
					{
						return value.ToString();
					}
					else if (value != null)
					{
						AddErrorLine(ref error, "Input property is " + value.GetType() + " which is not supported as string input.");
						return "";
					}
					else
					{
						AddErrorLine(ref error, "Input property is null which is not supported as string input.");
						return "";
					}
				}
				else
				{
					AddErrorLine(ref error, "Input property " + _propertyReference + " is not in Inputs dictionary");
					return "";
				}
			}

			if (Code != null)
			{
				// Acc and AccDefault start as empty strings. A null result falls back to Acc if it
				// still holds a string, otherwise AccDefault, and a result of another type is
				// converted with ToString rather than reported.
				Inputs["Acc"] = "";
				Inputs["AccDefault"] = "";
				object accObject = Code.Evaluate(Inputs, ref error);
				if (accObject == null)
				{
					if (Inputs["Acc"] is string)
					{
						return (string)Inputs["Acc"];
					}
					else
					{
						return (string)Inputs["AccDefault"];
					}
				}
				if (accObject.GetType() == typeof(string))
				{
					return (string)accObject;
				}
				return accObject.ToString();
			}

			if (DllFunction != null)
			{
				// The DLL reports problems through Inputs["Error"], cleared first. That text is
				// passed through AddErrorLine, so it gets this node's location.
				Inputs["Error"] = "";
				object dllFunctionReturn = DllFunction.Invoke(null, new object[] { Inputs });
				if (!String.IsNullOrEmpty(Inputs["Error"] as string))
				{
					AddErrorLine(ref error, (string)Inputs["Error"]);
				}
				if (dllFunctionReturn == null)
				{
					return "";
				}
				if (dllFunctionReturn.GetType() == typeof(string))
				{
					return (string)dllFunctionReturn;
				}
				else
				{
					AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then string type. Returned type is: " + dllFunctionReturn.GetType());
					return "";
				}
			}

			return "";
		}

		public override object GetValue(ref string error)
		{
			return GetStringValue(ref error);
		}

		public static StringFunction Parse(XmlNode parentNode, ref string error)
		{
			StringFunction stringFunction = new StringFunction();
			stringFunction._xmlPath = parentNode.GetXmlPath();


			// Content decides the branch. No child nodes is an error, text-only content is a
			// constant or reference, and exactly one child element is a DllFunction or code block.
			// Content matching none of these sets no source and reports nothing, so evaluation
			// returns "".
			if (parentNode.ChildNodes.Count == 0)
			{
				stringFunction.AddErrorLine(ref error, "Empty function definition.");
			}
			else if (!parentNode.ChildNodes.OfType<XmlElement>().Any() && parentNode.ChildNodes.OfType<XmlText>().Any())
			{
				string functionStr = parentNode.InnerText.Trim();
				if (functionStr.Length == 0)
				{
					stringFunction.AddErrorLine(ref error, "Empty function definition.");
				}
				else if (IntFunction.TestForIntExpression(functionStr))
				{
					// Any text other than a single "{...}" reference is stored as it is, so "{A}
					// mm" stays literal and nothing inside it is evaluated.
					stringFunction._defaultValue = functionStr;
				}
				else
				{
					// The text here is exactly "{Name}", so the reference is Name. FillInputs
					// registers it in Inputs.
					stringFunction._propertyReference = functionStr.Substring(1, functionStr.Length - 2);
					BaseCode.FillInputs(functionStr, stringFunction.Inputs, ref error, stringFunction);
				}
			}
			else if (parentNode.ChildNodes.OfType<XmlElement>().Count() == 1)
			{
				XmlElement childElement = parentNode.ChildNodes.OfType<XmlElement>().First();
				if (childElement.Name == "DllFunction")
				{
					stringFunction.DllFunction = LoadDllFunction(childElement, stringFunction.Inputs, ref error, stringFunction);
				}
				else
				{
					stringFunction.Code = BaseCode.Parse(childElement, stringFunction.Inputs, ref error, stringFunction);
				}

				if (stringFunction.DllFunction == null && stringFunction.Code == null)
				{
					stringFunction.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
				}
			}


			return stringFunction;
		}

		/// <summary>
		/// The only source is input. A null input leaves no source at all, so GetStringValue
		/// returns "".
		/// </summary>
		public static StringFunction GetSimpleStringFunction(string input)
		{
			StringFunction stringFunction = new StringFunction();
			stringFunction._defaultValue = input;
			return stringFunction;
		}
	}
}
