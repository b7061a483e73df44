/*
 * Writes an unsigned 32-bit number into a configuration byte array at a mapped path. Parse takes
 * the value expression from the element text, requires Path, and may record a Preset expression.
 * Evaluate resolves the Preset when the PRESET input is the string "True" and a preset exists,
 * otherwise the element text, as a double. It then expands the path, checks the mapping, data and
 * read-only flag, range-checks the number, and calls SetPropertyValue with a UInt32.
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
    class WriteUIntInstruction : BaseInstruction
    {
        private string _path;
        /// <summary>
        /// Alternative value expression used in preset mode; null when the attribute is missing or
        /// empty.
        /// </summary>
        private string _preset;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            var preset = false;
            // A PRESET key must exist in inputs; only the exact string "True" selects the preset.
            if (inputs["PRESET"] != null && inputs["PRESET"] is string && (string)inputs["PRESET"] == "True")
            {
                preset = true;
            }
            double? number;

            // Without a parsed Preset, preset mode falls back to the element text.
            if (preset && _preset != null)
            {
                number = EvaluateInputAsDouble(_preset, inputs, ref error);
                if (number == null)
                {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + _preset);
                    return null;
                }
            }
            else
            {
                number = EvaluateInputAsDouble(Right, inputs, ref error);
                if (number == null)
                {
                    AddErrorLine(ref error, "Cannot convert configuration parameter: " + Right);
                    return null;
                }
            }

            string path = _path;
            foreach (var input in inputs)
            {
                // Example: "Timers[{Slot}]" with Slot = 3 becomes "Timers[3]"; null inputs are
                // inserted as "null".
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
            // A true bool under ConfigurationDataAreReadOnly blocks writing; missing or non-bool
            // values do not.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out dataReadOnlyObject) && 
                (dataReadOnlyObject is bool) && (bool)dataReadOnlyObject)
            {
                AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            // The range check runs after the path and data checks. The cast then truncates, so
            // 42.9 writes 42, while -1, -0.5 and 4294967296 are rejected.
            if (number < 0 || number > UInt32.MaxValue)
            {
                AddErrorLine(ref error, "Value out of range for unsigned 32-bit configuration parameter: " + path);
                return null;
            }
            else
            {
                ((ConfigurationMapping)mappingObject).SetPropertyValue(data, path, (UInt32)number.Value, ref error);
            }
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WriteUIntInstruction result = new WriteUIntInstruction();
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
                // The preset is sent to FillInputs only when present; the value and path
                // expressions always are.
                result._preset = parentNode.Attribute("Preset").Value;
                FillInputs(result._preset, inputs, ref error, result);
            }

            BaseInstruction.FillInputs(result.Right, inputs, ref error, result);
            BaseInstruction.FillInputs(result._path, inputs, ref error, result);
	        // PRESET is set to null at parse time, which also creates the key that Evaluate's
	        // indexer read requires when the same dictionary is used there.
	        inputs["PRESET"] = null;
			
            return result;
        }
    }
}
