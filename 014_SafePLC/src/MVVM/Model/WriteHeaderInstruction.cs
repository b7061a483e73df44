/*
 * Writes a string value into a configuration header field. Parse stores the element text as the
 * value expression and the Path attribute as a path template, and registers the names in both with
 * FillInputs. Evaluate turns the expression into a string and fills the {Name} placeholders in the
 * path from the inputs. It then calls ConfigurationMapping.SetHeaderValue on the ConfigurationData
 * byte array held in the inputs.
 */
using System;
using System.Collections.Generic;
using System.Xml;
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
    /// Write string/bool to specific configuration property.
    /// </summary>
	class WriteHeaderInstruction : BaseInstruction
	{
	    /// <summary>
	    /// Path template with {Name} placeholders; it is non-empty after Parse.
	    /// </summary>
	    private string _path;
		/// <summary>
		/// Evaluate <see cref="BaseInstruction"/> against inputs.
		/// If <see cref="BaseInstruction.Left"/> isn't set, than value from Right is returned, otherwise ExpressionEvaluator is called to resolve the calculation.
		/// </summary>
		/// <param name="inputs">Dictionary of inputs parameters</param>
		/// <param name="error">String, to where error messages are set.</param>
		/// <returns>Result of returning instruction</returns>
		public override object Evaluate(Dictionary<string, object> inputs, ref string error)
		{
		    // The value is evaluated as a string rather than a number, and a null result ends the
		    // evaluation with an error.
		    string value = EvaluateInputAsString(Right, inputs, ref error);
		    if (value == null)
		    {
		        AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right + ".");
				return null;
		    }


            string localPath = _path;
            foreach (var v in inputs)
            {
                // Replaces each {Key} with the input's ToString text, or "null" for a null value:
                // "Hdr{Slot}" with Slot 2 becomes "Hdr2". Names that have no input stay
                // unreplaced.
                localPath = localPath.Replace("{" + v.Key + "}", (v.Value == null ? "null" : v.Value.ToString()));
            }
            // Because Parse rejects an empty template, this triggers only when the replacement
            // leaves nothing, as with "{Name}" and Name set to "".
            if (string.IsNullOrEmpty(localPath))
            {
                AddErrorLine(ref error, "Resolving configuration path failed.");
                return null;
            }

            object configObject;
            // Failures up to this point return null, while the missing-data and read-only checks
            // below return false.
            if (!inputs.TryGetValue(nameof(ConfigurationMapping), out configObject) || !(configObject is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration object for writing configuration to.");
                return null;
            }

            object data;
            if (!inputs.TryGetValue("ConfigurationData", out data) || !(data is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            var dataBytes = (byte[])data;

            object readOnlyValue;
            // The write is blocked only when the flag exists and is a bool true.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out readOnlyValue) && readOnlyValue is bool && (bool)readOnlyValue)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

		    var configurationMapping = (ConfigurationMapping) configObject;
		    // SetHeaderValue reports its own problems through error, and the instruction returns
		    // null either way.
		    configurationMapping.SetHeaderValue(dataBytes, localPath, value, ref error);

			return null;
		}

		public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
		{
            var instruction = new WriteHeaderInstruction();
            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

		    // Only completely empty text is rejected here, so whitespace-only text is kept as the
		    // value expression.
		    if (instruction.Right.Length == 0)
		    {
		        instruction.AddErrorLine(ref error, "Empty WriteHeader instruction.");
				return null;
		    }

            XmlAttribute attribute = parentNode.Attributes["Path"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                instruction._path = attribute.Value;
            }
            else
            {
                instruction.AddErrorLine(ref error, "Path attribute in WriteHeader instruction missing or empty.");
                return null;
            }

            FillInputs(instruction.Right, inputs, ref error, instruction );
            FillInputs(instruction._path, inputs, ref error, instruction);

			return instruction;
		}
	}
}
