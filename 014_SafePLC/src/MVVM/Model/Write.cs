/*
 * Three instructions that write a computed value into a configuration byte buffer: a single bit, a
 * header value taken from a string, or an integer. Each Parse takes the element text as the value
 * expression and the required Path attribute as the target path, and passes both to FillInputs
 * with the shared inputs dictionary. Each Evaluate first turns the value expression into a number
 * or a string. It then substitutes every {Key} in the path with the current input value. Finally
 * it writes through the ConfigurationMapping found in inputs into the ConfigurationData byte
 * array, unless ConfigurationDataAreReadOnly is true.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Writes one bit from the integer part of the evaluated number: 0.7 truncates to 0 and clears
    /// the bit, while 2 sets it.
    /// </summary>
    class WriteBitInstruction : BaseInstruction
    {
        /// <summary>
        /// Target path with {Key} placeholders. It is kept unresolved so that each evaluation
        /// substitutes the current inputs.
        /// </summary>
        private string _path;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // A value that cannot be converted stops the instruction here, before the path or the
            // configuration is looked at.
            double? numValue = this.EvaluateInputAsDouble(this.Right, inputs, ref error);
            if (!numValue.HasValue)
            {
                this.AddErrorLine(ref error, "Cannot convert configuration parameter: " + this.Right);
                return null;
            }

            string path = this._path;

            // Each input key replaces its {Key} token by plain text substitution, and a null value
            // becomes the text "null". With path "Axis{Index}.Enable" and Index = 2 this yields
            // "Axis2.Enable". Tokens with no matching key stay in the path.
            foreach (KeyValuePair<string, object> input in inputs)
            {
                path = path.Replace("{" + input.Key + "}", (input.Value == null) ? "null" : input.Value.ToString());
            }

            if (string.IsNullOrEmpty(path))
            {
                this.AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object oConfig;
            // The mapping object must be in inputs under ConfigurationMapping; if it is absent or
            // of another type, the write stops.
            if (!inputs.TryGetValue("ConfigurationMapping", out oConfig) || !(oConfig is ConfigurationMapping))
            {
                this.AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object data;
            // The target buffer comes from ConfigurationData and must be a byte[]. This check
            // returns false and writes its message straight into error.
            if (!inputs.TryGetValue("ConfigurationData", out data) || !(data is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            byte[] configData = (byte[])data;

            object read;
            // Writes are refused only when ConfigurationDataAreReadOnly holds the bool true; a
            // missing or non-bool entry counts as writable.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out read) && read is bool && ((bool)read))
            {
                this.AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            ((ConfigurationMapping)oConfig).SetPropertyBit(configData, path, ((int)numValue.Value) != 0, ref error);

            // A completed write returns null, as several failure paths also do, so error is where
            // success or failure shows.
            return null;
        }

        /// <summary>
        /// Returns null with an error when the text is blank or Path is missing or empty. Otherwise
        /// it returns the instruction with both strings registered through FillInputs.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {

            var retValue = new WriteBitInstruction();
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();
            retValue.Right = parentNode.Value;

            if (retValue.Right.Trim().Length == 0)
            {
                retValue.AddErrorLine(ref error, "Empty WriteBitInstruction instruction.");
                return null;
            }

            XAttribute tmpPath = parentNode.Attribute("Path");
            if (tmpPath == null || string.IsNullOrEmpty(tmpPath.Value))
            {
                retValue.AddErrorLine(ref error, "Path attribute in WriteBitInstruction missing or empty.");
                return null;
            }

            retValue._path = tmpPath.Value;

            FillInputs(retValue.Right, inputs, ref error, retValue);
            FillInputs(retValue._path, inputs, ref error, retValue);

            return retValue;
        }
    }

    /// <summary>
    /// Writes a header entry from the value expression evaluated as a string, through
    /// SetHeaderValue.
    /// </summary>
    class WriteHeaderInstruction : BaseInstruction
    {
        private string _path;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // A null string from the conversion stops the instruction before any path or
            // configuration lookup.
            string strValue = this.EvaluateInputAsString(this.Right, inputs, ref error);
            if (strValue == null)
            {
                this.AddErrorLine(ref error, "Cannot convert configuration parameter: " + this.Right + ".");
                return null;
            }

            string path = this._path;

            // Same {Key} substitution as in the bit write, rebuilt from _path on every call.
            foreach (KeyValuePair<string, object> input in inputs)
            {
                path = path.Replace("{" + input.Key + "}", (input.Value == null) ? "null" : input.Value.ToString());
            }

            if (string.IsNullOrEmpty(path))
            {
                this.AddErrorLine(ref error, "Resolving configuration path failed.");
                return null;
            }

            object oConfig;
            if (!inputs.TryGetValue("ConfigurationMapping", out oConfig) || !(oConfig is ConfigurationMapping))
            {
                this.AddErrorLine(ref error, "No Configuration object for writing configuration to.");
                return null;
            }

            object data;
            if (!inputs.TryGetValue("ConfigurationData", out data) || !(data is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            byte[] configData = (byte[])data;

            object read;
            // Read-only buffers are rejected here as well.
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out read) && read is bool && ((bool)read))
            {
                this.AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            ((ConfigurationMapping)oConfig).SetHeaderValue(configData, path, strValue, ref error);

            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {

            var retValue = new WriteHeaderInstruction();
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();
            retValue.Right = parentNode.Value;

            // Only zero-length text is rejected. Whitespace-only text is not trimmed first, as it
            // is in the bit and int parsers, and is kept as the value.
            if (retValue.Right.Length == 0)
            {
                retValue.AddErrorLine(ref error, "Empty WriteHeader instruction.");
                return null;
            }

            XAttribute tmpPath = parentNode.Attribute("Path");
            if (tmpPath == null || string.IsNullOrEmpty(tmpPath.Value))
            {
                retValue.AddErrorLine(ref error, "Path attribute in WriteHeader instruction missing or empty.");
                return null;
            }

            retValue._path = tmpPath.Value;

            FillInputs(retValue.Right, inputs, ref error, retValue);
            FillInputs(retValue._path, inputs, ref error, retValue);

            return retValue;
        }
    }

    /// <summary>
    /// Writes an integer, taking the value from the Right text or, when presetting is requested,
    /// from the Preset attribute.
    /// </summary>
    class WriteIntInstruction : BaseInstruction
    {
        private string _path;

        /// <summary>
        /// Optional alternative value expression from the Preset attribute; it stays null when the
        /// attribute is missing or empty.
        /// </summary>
        private string _preset;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Presetting is on only when inputs["PRESET"] is exactly the string "True"; a bool
            // true or "true" leaves it off. When it is on but no Preset attribute was given, Right
            // is used.
            bool presetToBeUsed = false;
            if (inputs["PRESET"] != null && (inputs["PRESET"]) is string && (string)inputs["PRESET"] == "True")
            {
                presetToBeUsed = true;
            }

            double? numValue;
            if (presetToBeUsed && this._preset != null)
            {
                numValue = this.EvaluateInputAsDouble(this._preset, inputs, ref error);
                if (!numValue.HasValue)
                {
                    this.AddErrorLine(ref error, "Cannot convert configuration parameter: " + this._preset);
                    return null;
                }
            }
            else
            {
                numValue = this.EvaluateInputAsDouble(this.Right, inputs, ref error);
                if (!numValue.HasValue)
                {
                    this.AddErrorLine(ref error, "Cannot convert configuration parameter: " + this.Right);
                    return null;
                }
            }

            string path = this._path;

            foreach (KeyValuePair<string, object> input in inputs)
            {
                path = path.Replace("{" + input.Key + "}", (input.Value == null) ? "null" : input.Value.ToString());
            }
            if (string.IsNullOrEmpty(path))
            {
                this.AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            object oConfig;
            if (!inputs.TryGetValue("ConfigurationMapping", out oConfig) || !(oConfig is ConfigurationMapping))
            {
                this.AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }

            object data;
            if (!inputs.TryGetValue("ConfigurationData", out data) || !(data is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            byte[] configData = (byte[])data;

            object read;
            if (inputs.TryGetValue("ConfigurationDataAreReadOnly", out read) && read is bool && ((bool)read))
            {
                this.AddErrorLine(ref error, "Cannot write to configuration data because they are read only. Probably caused by writing to configuration in export element.");
                return false;
            }

            // Values above int.MaxValue go through the uint overload, so 3000000000 is written as
            // a uint, while 100 or -5 go through the int overload. Both casts drop the fractional
            // part, so 7.9 is written as 7.
            if (numValue > int.MaxValue)
            {
                ((ConfigurationMapping)oConfig).SetPropertyValue(configData, path, (uint)numValue.Value, ref error);
            }
            else
            {
                ((ConfigurationMapping)oConfig).SetPropertyValue(configData, path, (int)numValue.Value, ref error);
            }
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {

            var retValue = new WriteIntInstruction();
            retValue.NodeLocationInfo = parentNode.GetLocationInfo();
            retValue.Right = parentNode.Value;

            if (retValue.Right.Trim().Length == 0)
            {
                retValue.AddErrorLine(ref error, "Empty WriteInt instruction.");
                return null;
            }

            XAttribute attr = parentNode.Attribute("Path");
            if (attr != null && !string.IsNullOrEmpty(attr.Value))
            {
                retValue._path = attr.Value;
            }
            else
            {
                retValue.AddErrorLine(ref error, "Path attribute in WriteInt instruction missing or empty.");
                return null;
            }

            // Preset is optional; when present it is registered with FillInputs, like Right and
            // Path.
            attr = parentNode.Attribute("Preset");
            if (attr != null && !string.IsNullOrEmpty(attr.Value))
            {
                retValue._preset = parentNode.Attribute("Preset").Value;
                FillInputs(retValue._preset, inputs, ref error, retValue);
            }

            FillInputs(retValue.Right, inputs, ref error, retValue);
            FillInputs(retValue._path, inputs, ref error, retValue);


            // Sets the PRESET key to null in this inputs dictionary, replacing any earlier value.
            // Evaluate reads that key through the indexer, which requires the key to exist.
            inputs["PRESET"] = null;
            return retValue;
        }
    }
}
