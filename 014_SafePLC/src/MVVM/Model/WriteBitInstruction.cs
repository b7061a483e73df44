/*
 * Writes a single bit into a configuration byte array. Parse keeps the element text as the value
 * expression and the Path attribute as a path template, and registers the names in both with
 * FillInputs. Evaluate computes the value and fills the path template from the inputs. It then
 * passes both to the ConfigurationMapping found in the inputs, which writes into the
 * ConfigurationData byte array unless ConfigurationDataAreReadOnly is true.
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
    /// Write BIT value to configuration
    /// </summary>
	class WriteBitInstruction : BaseInstruction
	{
	    /// <summary>
	    /// Path template that may contain {Name} placeholders; Parse guarantees that it is
	    /// non-empty.
	    /// </summary>
	    private string _path;


		/// <summary>
		/// Evaluate <see cref="BaseInstruction"/> against inputs.
		/// If <see cref="Left"/> isn't set, than value from Right is returned, otherwise ExpressionEvaluator is called to resolve the calculation.
		/// </summary>
		/// <param name="inputs">Dictionary of inputs parameters</param>
		/// <param name="error">String, to where error messages are set.</param>
		/// <returns>Result of returning instruction</returns>
		public override object Evaluate(Dictionary<string, object> inputs, ref string error)
		{
		    double? value = EvaluateInputAsDouble(Right, inputs, ref error);

            if (value == null)
            {
                AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
                return null;
            }


            string localPath = _path;
            // Each input whose name appears in braces is replaced by its ToString text, with null
            // becoming "null": "Out{Index}" with Index 3 becomes "Out3". Placeholders without a
            // matching input stay as written.
            foreach (var v in inputs)
            {
                localPath = localPath.Replace("{" + v.Key + "}", (v.Value == null ? "null" : v.Value.ToString()));
            }
            // The template is non-empty after Parse, so this triggers only when the replacement
            // empties it, for example path "{Name}" with Name set to "".
            if (string.IsNullOrEmpty(localPath))
            {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object configObject;
            // The mapping is looked up under the key "ConfigurationMapping". Failures up to this
            // point return null, while the missing-data and read-only checks below return false.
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
            // The write is refused only when the flag is present and is a bool true; if it is
            // absent or not a bool, the data counts as writable.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out readOnlyValue) && readOnlyValue is bool && (bool)readOnlyValue)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

		    var configurationMapping = (ConfigurationMapping) configObject;
		    // The value is truncated to int before the test, so 0.7 writes false, while 1 or -1
		    // writes true. A successful write returns null.
		    configurationMapping.SetPropertyBit(dataBytes, localPath, (int)value != 0, ref error);

			return null;
		}

		public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
		{
            var instruction = new WriteBitInstruction();
            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            // Text made only of whitespace counts as empty.
            if (instruction.Right.Trim().Length == 0)
            {
                instruction.AddErrorLine(ref error, "Empty WriteBitInstruction instruction.");
                return null;
            }


            XmlAttribute attribute = parentNode.Attributes["Path"];
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                instruction._path = attribute.Value;
            }
            else
            {
                instruction.AddErrorLine(ref error, "Path attribute in WriteBitInstruction missing or empty.");
                return null;
            }

            FillInputs(instruction.Right, inputs, ref error, instruction);
            // Registers the names used in the path template as well, so the placeholders can be
            // resolved from the inputs at evaluation time.
            FillInputs(instruction._path, inputs, ref error, instruction);

            return instruction;
		}
	}
}
