/*
 * Writes a whole-number value into a configuration byte array and can use a separate preset
 * expression instead. Parse stores the element text, the Path attribute and the optional Preset
 * attribute, registers their names with FillInputs, and seeds the PRESET input with null. Evaluate
 * picks the preset expression when PRESET is the string "True" and a preset exists, and the normal
 * expression otherwise. It then resolves the path template and calls
 * ConfigurationMapping.SetPropertyValue on the ConfigurationData byte array.
 */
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
    /// Write int value to configuration
    /// </summary>
	class WriteIntInstruction : BaseInstruction
	{
	    /// <summary>
	    /// Path template with {Name} placeholders; Parse requires it to be non-empty.
	    /// </summary>
	    private string _path;
		/// <summary>
		/// Optional preset expression; it stays null when the Preset attribute is missing or empty.
		/// </summary>
		private string _preset;

		/// <summary>
		/// Evaluate <see cref="BaseInstruction"/> against inputs.
		/// If <see cref="BaseInstruction.Left"/> isn't set, than value from Right is returned, otherwise ExpressionEvaluator is called to resolve the calculation.
		/// </summary>
		/// <param name="inputs">Dictionary of inputs parameters</param>
		/// <param name="error">String, to where error messages are set.</param>
		/// <returns>Result of returning instruction</returns>
		public override object Evaluate(Dictionary<string, object> inputs, ref string error)
		{
			bool usePreset = false;
			// PRESET is read with the indexer, so the key must exist in the inputs, and Parse
			// seeds it. Only the exact string "True" enables the preset; a bool true does not.
			if (inputs["PRESET"] != null && inputs["PRESET"] is string && ((string)inputs["PRESET"]) == "True")
			{
				usePreset = true;
			}
			double? value;
			// With PRESET set to "True" but no Preset attribute, the normal Right expression is
			// used.
			if (usePreset && _preset != null)
			{
				value = EvaluateInputAsDouble(_preset, inputs, ref error);
				if (value == null)
				{
					AddErrorLine(ref error, "Cannot convert configuration parameter: " + _preset);
					return null;
				}
			}
			else
			{
				value = EvaluateInputAsDouble(Right, inputs, ref error);
				if (value == null)
				{
					AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
					return null;
				}
			}


            string localPath = _path;
            foreach (var v in inputs)
            {
                // Fills placeholders from the inputs, with null values written as "null": "Par{N}"
                // with N 4 becomes "Par4".
                localPath = localPath.Replace("{" + v.Key + "}", (v.Value == null ? "null" : v.Value.ToString()));
            }
            if (string.IsNullOrEmpty(localPath))
            {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object configObject;
            // Failures up to this point return null, while the missing-data and read-only checks
            // below return false.
            if (!inputs.TryGetValue(nameof(ConfigurationMapping), out configObject) || !(configObject is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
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
            // Writing is refused only when the flag is present and is a bool true.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out readOnlyValue) && readOnlyValue is bool && (bool)readOnlyValue)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

		    var configurationMapping = (ConfigurationMapping) configObject;
		    // Values above int.MaxValue go to the uint overload, so 3000000000 is written as a
		    // uint. Anything else is truncated to int, so 2.9 becomes 2 and -1 stays -1.
		    if (value > int.MaxValue)
		    {
		        configurationMapping.SetPropertyValue(dataBytes, localPath, (uint)value, ref error);
		    }
		    else
		    {
		        configurationMapping.SetPropertyValue(dataBytes, localPath, (int)value, ref error);
		    }
		    return null;
		}


		public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
		{
			var instruction = new WriteIntInstruction();
			instruction._xmlPath = parentNode.GetXmlPath();

			instruction.Right = parentNode.InnerText;
			// Text made only of whitespace is rejected as an empty instruction.
			if (instruction.Right.Trim().Length == 0)
			{
				instruction.AddErrorLine(ref error, "Empty WriteInt instruction.");
				return null;
			}

			XmlAttribute attribute = parentNode.Attributes["Path"];
			if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
			{
				instruction._path = attribute.Value;
			}
			else
			{
				instruction.AddErrorLine(ref error, "Path attribute in WriteInt instruction missing or empty.");
				return null;
			}


			attribute = parentNode.Attributes["Preset"];
			if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
			{
				instruction._preset = parentNode.Attributes["Preset"].Value;
                FillInputs(instruction._preset, inputs, ref error, instruction);
			}

			FillInputs(instruction.Right, inputs, ref error, instruction);
            FillInputs(instruction._path, inputs, ref error, instruction);

			// Seeds PRESET with null so that the indexer read in Evaluate finds the key; setting
			// it to the string "True" before evaluation switches to the preset expression.
			inputs["PRESET"] = null;
			return instruction;
		}
	}
}
