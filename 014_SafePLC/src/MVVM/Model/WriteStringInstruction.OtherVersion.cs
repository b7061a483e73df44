/*
 * Writes a string value into a configuration byte array at a path. Parse requires non-blank
 * element text, which is the value expression, and a Path attribute, and optionally reads a Preset
 * expression. Evaluate uses the Preset expression when the PRESET input is the string "True" and a
 * preset exists, otherwise the element text. It resolves that expression to a string and expands
 * {name} tokens in the path. Both go to SetStringValue on the ConfigurationMapping with the
 * ConfigurationData bytes, unless the data are marked read-only.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class WriteStringInstruction : BaseInstruction
    {
        private string _path;
        /// <summary>
        /// Optional alternative value expression; null when the Preset attribute is absent or
        /// empty.
        /// </summary>
        private string _preset;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            bool applyPreset = false;

            // The indexer needs a PRESET key in inputs. Only the exact string "True" enables
            // preset mode, so a bool true or "true" does not.
            if (inputs["PRESET"] != null && inputs["PRESET"] is string && (string) inputs["PRESET"] == "True") {
                applyPreset = true;
            }

            string text;
            // With PRESET "True" but no Preset attribute, the element text is used just as in
            // normal mode.
            if (applyPreset && _preset != null) {
                text = EvaluateInputAsString(_preset, inputs, ref error);
                if (text == null) {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + _preset);
                    return null;
                }

            } else {
                text = EvaluateInputAsString(Right, inputs, ref error);
                if (text ==null) {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
                    return null;
                }
            }

            // Replace {property} values with the inputs.

            var parsedPath = _path;

            // Example: "Names[{Row}]" with Row = 5 becomes "Names[5]"; a null input is inserted as
            // "null".
            foreach (KeyValuePair<string, object> pair in inputs) {
                parsedPath = parsedPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            }

            // The value is resolved before the path, so an unresolvable value is reported even
            // when the path would also fail.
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
            // Writing is blocked only by a true bool under ConfigurationDataAreReadOnly; a missing
            // key or another type allows it.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out outputDataAreReadOnlyObject) && outputDataAreReadOnlyObject is bool &&
                (bool)outputDataAreReadOnlyObject) {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            ((ConfigurationMapping) configurationMappingObject).SetStringValue(configurationData, parsedPath, text, ref error);

            return null;
        }


        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new WriteStringInstruction();
                       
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
                // FillInputs runs on the preset only when one exists, then on the value and path
                // expressions.
                FillInputs(instruction._preset, inputs, ref error, instruction);
            }

            FillInputs(instruction.Right, inputs, ref error, instruction);
            FillInputs(instruction._path, inputs, ref error, instruction);

            // Resetting PRESET to null also creates the key, which the indexer read in Evaluate
            // requires when the same dictionary is used there.
            inputs["PRESET"] = null;

            return instruction;
        }
    }
}
