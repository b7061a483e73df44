/*
 * Stores a string in a configuration byte array through a ConfigurationMapping path. Parse keeps
 * the element text as the value expression, requires Path, and records an optional Preset
 * expression. In Evaluate, a PRESET input equal to the string "True" switches the value source to
 * the preset when one was parsed. The path gets its {name} tokens expanded from the inputs, and
 * the mapping, data and read-only flag are checked before SetStringValue runs.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core.Compiler;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core.Configuration;

namespace SafePLC.MVVM.Model
{
    class WriteStringInstruction : BaseInstruction
    {
        private string _path;
        /// <summary>
        /// Preset value expression; stays null when the attribute is missing or empty.
        /// </summary>
        private string _preset;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            var preset = false;
            // inputs must contain PRESET, since the indexer is used. Only the string "True" turns
            // preset mode on; "TRUE" or a bool true leave it off.
            if (inputs["PRESET"] != null && inputs["PRESET"] is string && (string)inputs["PRESET"] == "True")
            {
                preset = true;
            }
            string str;

            // Preset mode without a Preset attribute still writes the normal element value.
            if (preset && _preset != null)
            {
                str = EvaluateInputAsString(_preset, inputs, ref error);
                if (str == null)
                {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + _preset);
                    return null;
                }
            }
            else
            {
                str = EvaluateInputAsString(Right, inputs, ref error);
                if (str == null)
                {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
                    return null;
                }
            }

            string path = _path;
            foreach (var input in inputs)
            {
                path = path.Replace("{" + input.Key + "}", (input.Value == null) ? "null" : input.Value.ToString());
            }

            if (string.IsNullOrEmpty(path))
            {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object mappingObject;
            if (!inputs.TryGetValue("ConfigurationMapping", out mappingObject) ||
                !(mappingObject is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object dataObject;
            if (!inputs.TryGetValue("ConfigurationData", out dataObject) ||
                !(dataObject is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }
            byte[] data = (byte[])dataObject;

            object dataReadOnlyObject;
            // Only a bool true under ConfigurationDataAreReadOnly stops the write.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out dataReadOnlyObject) &&
                (dataReadOnlyObject is bool) && (bool)dataReadOnlyObject)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            ((ConfigurationMapping)mappingObject).SetStringValue(data, path, str, ref error);
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WriteStringInstruction result = new WriteStringInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "Empty WriteInt instruction.");
                return null;
            }

            XAttribute attribute = parentNode.Attribute("Path");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._path = attribute.Value;
            }
            else
            {
                result.AddErrorLine(ref error, "Path attribute in WriteInt instruction missing or empty.");
                return null;
            }

            attribute = parentNode.Attribute("Preset");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._preset = parentNode.Attribute("Preset").Value;
                // The preset expression reaches FillInputs only when present; the value and path
                // expressions always do.
                FillInputs(result._preset, inputs, ref error, result);
            }

            BaseInstruction.FillInputs(result.Right, inputs, ref error, result);
            BaseInstruction.FillInputs(result._path, inputs, ref error, result);
	        // PRESET is set to null here, so the key exists for the indexer read in Evaluate when
	        // the same dictionary is passed there.
	        inputs["PRESET"] = null;

            return result;
        }
    }
}
