/*
 * Implements an integer-valued function parsed from an XmlNode. Parse gives the function one
 * source: a literal constant, a "{Name}" reference to an input, an inline expression turned into a
 * set instruction, or a single child element that becomes a DLL method or a code block.
 * GetIntValue checks those sources in a fixed order. It returns 0 after reporting an error
 * whenever the chosen source yields no usable int.
 */
using System;
using System.Linq;
using System.Xml;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
	internal class IntFunction : BaseFunction
	{
		/// <summary>
		/// Set only when the text parsed with TryParseIntegerOrHexNumber; it takes priority over
		/// every other source.
		/// </summary>
		private int? _defaultValue = null;
		/// <summary>
		/// Holds the name between the braces, so "{Speed}" stores "Speed"; the value is read from
		/// Inputs at evaluation time.
		/// </summary>
		private string _propertyReference = null;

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
					object value = Inputs[_propertyReference];
					// An int passes through. A string is parsed with the same helper as literals,
					// so "12" gives 12. Any other type, or null, is reported and gives 0.
					if (value is int)
					{
						return (int)value;
					}
					else if (value is string)
					{
						int outInt;
						if (MathUtils.TryParseIntegerOrHexNumber(value as string, out outInt))
						{
							return outInt;
						}
						AddErrorLine(ref error, "Input property " + _propertyReference + " is string, but value is not int. Value is " + (value != null ? value.ToString() : null));
						return 0;
					}
					else if (value != null)
					{
						AddErrorLine(ref error, "Input property " + _propertyReference + " is " + value.GetType() + " which is not supported as Int input.");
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
				// Acc and AccDefault are reset to 0 before each run so values from an earlier
				// evaluation cannot leak in. If the code returns null, Acc is used when it still
				// holds an int, otherwise AccDefault.
				Inputs["Acc"] = 0;
				Inputs["AccDefault"] = 0;
				object accObject = Code.Evaluate(Inputs, ref error);
				if (accObject == null)
				{
					if (Inputs["Acc"] is int)
					{
						return (int)Inputs["Acc"];
					}
					else
					{
						return (int)Inputs["AccDefault"];
					}
				}
				if (accObject.GetType() == typeof(int))
				{
					return (int)accObject;
				}
				else
				{
					// There is no return after this error, so control continues to the DLL check
					// and then the final return 0.
					AddErrorLine(ref error, "Code return not int type. Returned type is: " + accObject.GetType() + ".");
				}
			}

			if (DllFunction != null)
			{
				// Error is cleared before the call because the DLL reports problems by writing
				// text into Inputs["Error"]. That text is appended to error as it is, without the
				// node's location.
				Inputs["Error"] = "";
				object dllFunctionReturn = DllFunction.Invoke(null, new object[] { Inputs });
				if (!String.IsNullOrEmpty(Inputs["Error"] as string))
				{
					error += (string)Inputs["Error"];
				}
				// A null return gives 0 with no error.
				if (dllFunctionReturn == null)
				{
					return 0;
				}
				if (dllFunctionReturn.GetType() == typeof(int))
				{
					return (int)dllFunctionReturn;
				}
				else
				{
					AddErrorLine(ref error, "DllFunction " + DllFunction.Name + " returned other then int type. Returned type is: " + dllFunctionReturn.GetType());
					return 0;
				}
			}

			return 0;
		}

		public override object GetValue(ref string error)
		{
			return GetIntValue(ref error);
		}

		/// <summary>
		/// Content decides the branch. A node with no child nodes is an error, and text-only
		/// content is parsed inline. Exactly one child element becomes a DllFunction or a code
		/// block. Content matching none of these, such as two elements, sets no source and reports
		/// nothing, so evaluation returns 0.
		/// </summary>
		public static IntFunction Parse(XmlNode parentNode, ref string error)
		{
			IntFunction intFunction = new IntFunction();
			intFunction._xmlPath = parentNode.GetXmlPath();


			if (parentNode.ChildNodes.Count == 0)
			{
				intFunction.AddErrorLine(ref error, "Empty function definition.");
			}
			else if (!parentNode.ChildNodes.OfType<XmlElement>().Any() && parentNode.ChildNodes.OfType<XmlText>().Any())
			{
				string functionStr = parentNode.InnerText.Trim();
				if (functionStr.Length == 0)
				{
					intFunction.AddErrorLine(ref error, "Empty function definition.");
				}
				else if (TestForIntExpression(functionStr))
				{
					int outInt;
					if (MathUtils.TryParseIntegerOrHexNumber(functionStr, out outInt))
					{
						intFunction._defaultValue = outInt;
					}
					else
					{
						intFunction.Code = SetInstruction.CreateSetInstructionFromString(parentNode, intFunction.Inputs, ref error);
					}
				}
				else
				{
					// The text here is exactly "{Name}", so dropping the first and last character
					// leaves Name. FillInputs then registers the reference in Inputs.
					intFunction._propertyReference = functionStr.Substring(1, functionStr.Length - 2);
					BaseCode.FillInputs(functionStr, intFunction.Inputs, ref error, intFunction);
				}
			}
			else if (parentNode.ChildNodes.OfType<XmlElement>().Count() == 1)
			{
				XmlElement childElement = parentNode.ChildNodes.OfType<XmlElement>().First();
				if (childElement.Name == "DllFunction")
				{
					intFunction.DllFunction = LoadDllFunction(childElement, intFunction.Inputs, ref error, intFunction);
				}
				else
				{
					intFunction.Code = BaseCode.Parse(childElement, intFunction.Inputs, ref error, intFunction);
				}

				if (intFunction.DllFunction == null && intFunction.Code == null)
				{
					intFunction.AddErrorLine(ref error, "Other nodes than Code nodes and DllFunction not yet supported.");
				}
			}


			return intFunction;
		}

		/// <summary>
		/// Returns false only for text with exactly one '{' at the start and one '}' at the end,
		/// such as "{Speed}". Text such as "5", "{A}+1" or "{A}{B}" returns true.
		/// </summary>
		public static bool TestForIntExpression(string input)
		{
			if (!(input.Count(c => c == '{') == 1 &&
				input.Count(c => c == '}') == 1 &&
				input.IndexOf('{') == 0 &&
				input.IndexOf('}') == input.Length - 1))
			{
				return true;
			}

			return false;
		}

	}
}
