using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Writes a number as uint at a configuration path. When the "PRESET" input is the string
    /// "True" and a Preset attribute exists, the preset expression is written instead of the body.
    /// </summary>
    class WriteUIntInstruction : BaseInstruction
    {
        private string _path;
        private string _preset;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            bool applyPreset = false;

            // The indexer throws if "PRESET" is absent. Parse adds the key with null, which leaves
            // preset mode off until something sets it to "True".
            if (inputs["PRESET"] != null && inputs["PRESET"] is string && (string) inputs["PRESET"] == "True") {
                applyPreset = true;
            }

            double? dataNumber;
            // Preset mode without a Preset attribute falls back to the body.
            if (applyPreset && _preset != null) {
                dataNumber = EvaluateInputAsDouble(_preset, inputs, ref error);
                if (!dataNumber.HasValue) {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + _preset);
                    return null;
                }

            } else {
                dataNumber = EvaluateInputAsDouble(Right, inputs, ref error);
                if (!dataNumber.HasValue) {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
                    return null;
                }
            }

            // Replace {property} values with the inputs.

            var parsedPath = _path;

            // Each "{key}" is replaced by the input's ToString(), and null becomes "null". For
            // example, "Out[{n}]" with n = 3 gives "Out[3]".
            foreach (KeyValuePair<string, object> pair in inputs) {
                parsedPath = parsedPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            }

            if (string.IsNullOrEmpty(parsedPath)) {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object configurationMappingObject;
            if (!inputs.TryGetValue("ConfigurationMapping", out configurationMappingObject) || !(configurationMappingObject is ConfigurationMapping)) {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object configurationDataObject;
            if (!inputs.TryGetValue("ConfigurationData", out configurationDataObject) || !(configurationDataObject is byte[])) {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }
            var configurationData = (byte[])configurationDataObject;

            object outputDataAreReadOnlyObject;
            // Only a true bool flag blocks the write. A missing or non-bool flag allows it.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out outputDataAreReadOnlyObject) && outputDataAreReadOnlyObject is bool &&
                (bool)outputDataAreReadOnlyObject) {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            // The number is cast to uint, which drops the fraction, so 5.9 is written as 5. A
            // negative or out-of-range double has no defined uint result in an unchecked cast.
            if (dataNumber.Value < 0 || dataNumber.Value > uint.MaxValue) {
                AddErrorLine(ref error, "Configuration parameter value out of range for uint: " + dataNumber.Value);
                return null;
            } else {
                ((ConfigurationMapping) configurationMappingObject).SetPropertyValue(configurationData, parsedPath, (uint) dataNumber.Value, ref error);
            }

            return null;
        }


        /// <summary>
        /// A non-whitespace body and a non-empty Path are required. Preset is optional.
        /// </summary>
        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new WriteUIntInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            if (instruction.Right.Trim().Length == 0) {
                instruction.AddErrorLine(ref error, "Empty WriteInt instruction.");
                return null;
            }

            var pathAttribute = parentNode.Attributes["Path"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._path = pathAttribute.Value;
            } else {
                instruction.AddErrorLine(ref error, "Path attribute in WriteInt instruction missing or empty.");
                return null;
            }

            pathAttribute = parentNode.Attributes["Preset"];
            if (pathAttribute != null && !string.IsNullOrEmpty(pathAttribute.Value)) {
                instruction._preset = parentNode.Attributes["Preset"].Value;
                FillInputs(instruction._preset, inputs, ref error, instruction);
            }

            FillInputs(instruction.Right, inputs, ref error, instruction);
            FillInputs(instruction._path, inputs, ref error, instruction);

            inputs["PRESET"] = null;

            return instruction;
        }
    }
}
