/*
 * Reads one value out of a configuration byte array and stores it in a target variable. Parse
 * requires a non-empty Path attribute and takes the target from To, defaulting to Acc. Evaluate
 * first clears the target, then expands {name} placeholders in the path with the current inputs.
 * It then asks the ConfigurationMapping under the ConfigurationMapping key to read that path from
 * the byte[] under ConfigurationData.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Configuration.ConfigurationMappingTask;
using SafePLC.Core.Module.Provider;
using SafePLC.Core.Utilities;
using SafePLC.Core.Utilities.SimplePackage;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.ConfigurationEditor;

namespace SafePLC.MVVM.Model
{
    class ReadDataInstruction : BaseInstruction
    {
        private string _path;
        private string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            // The target is cleared before any check, so each early exit leaves it null instead of
            // a value from an earlier run.
            inputs[_targetVariable] = null;

            // Replace {property} values with the inputs.

            var parsedPath = _path;

            // Each key's token is replaced by its value's ToString, and null values by the text
            // "null". Example: "Axis[{Index}].Limit" with Index = 2 becomes "Axis[2].Limit";
            // tokens without a matching key stay as written.
            foreach (KeyValuePair<string, object> pair in inputs) {
                parsedPath = parsedPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            }

            // Parse guarantees a non-empty path, so this only fires when substitution erases it,
            // as with a path "{Name}" and Name = "".
            if (string.IsNullOrEmpty(parsedPath)) {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object configurationMappingObject;
            if (!inputs.TryGetValue("ConfigurationMapping", out configurationMappingObject) || !(configurationMappingObject is ConfigurationMapping)) {
                AddErrorLine(ref error, "No Configuration mapping object for reading from configuration.");
                return null;
            }

            object configurationDataObject;
            if (!inputs.TryGetValue("ConfigurationData", out configurationDataObject) || !(configurationDataObject is byte[])) {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }
            var configurationData = (byte[])configurationDataObject;

            // The mapping reads from the byte array in the ConfigurationData input, not from any
            // stored copy, so the value reflects whatever earlier instructions wrote there.
            var result = ((ConfigurationMapping) configurationMappingObject).GetValue(configurationData, parsedPath, ref error);

            // Write the target into Accumulator or to variable.
 
            inputs[_targetVariable] = result;

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new ReadDataInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();


            var pathAttribute = parentNode.Attributes["Path"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._path = pathAttribute.Value;
            } else {
                instruction.AddErrorLine(ref error, "Path attribute in ReadData instruction missing or empty.");
                return null;
            }

            if (parentNode.Attributes["To"] != null) {
                instruction._targetVariable = parentNode.Attributes["To"].InnerText;
            }

            if (string.IsNullOrEmpty(instruction._targetVariable)) {
                instruction._targetVariable = "Acc";
            }

            // Only the path is given to FillInputs, as it is the only expression Evaluate expands.
            FillInputs(instruction._path, inputs, ref error, instruction);

            return instruction;

        }

    }
}
