/*
 * Reads one configuration value from a byte array through a ConfigurationMapping and stores it in
 * a variable, in the current export element's configuration cache, or in both. Parse requires a
 * non-empty Path, reads To and ToConfigurationCache, and chooses Acc as the target only when
 * neither is given. Evaluate expands {name} tokens in the path with current input values, fetches
 * the mapping and the ConfigurationData bytes, and calls GetValue. It then distributes the result
 * to the chosen destinations.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class ReadDataInstruction : BaseInstruction
    {
        private string _path;
        private string _targetVariable;
        /// <summary>
        /// Cache key for SetConfigurationCache on the current export element; set from
        /// ToConfigurationCache and null when that attribute is absent.
        /// </summary>
        private string _targetConfigurationCache;

        public override Object Evaluate(Dictionary<string, Object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // The target can be null when only ToConfigurationCache was given, so both writes to
            // it are guarded.
            if (!String.IsNullOrEmpty(_targetVariable))
                inputs[_targetVariable] = null;

            var realPath = _path;
            foreach (var pair in inputs)
                realPath = realPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            // A path that substitution reduces to nothing, such as "{Name}" with Name = "", is
            // reported as unresolved.
            if(String.IsNullOrEmpty(realPath))
            {
                AddErrorLine(ref error, "Resolving configuration path failed");
                return null;
            }

            Object config;
            if (!inputs.TryGetValue("ConfigurationMapping", out config) || !(config is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration mapping object for reading from configuration.");
                return null;
            }

            Object data;
            if (!inputs.TryGetValue("ConfigurationData", out data) || !(data is byte[]))
            {
                error += "No data object for writing configuration to.\r\n";
                return false;
            }

            var dataToUse = (byte[])data;
            var configMapper = (ConfigurationMapping) config;
            var configValue = configMapper.GetValue(dataToUse, realPath, ref error);

            if (!String.IsNullOrEmpty(_targetVariable))
                inputs[_targetVariable] = configValue;

            // The cache write comes after the variable write. A missing or wrong-typed
            // CurrentObject still leaves the read value in the target while an error is reported.
            if(!String.IsNullOrEmpty(_targetConfigurationCache))
            {
                object currentObjObj;
                inputs.TryGetValue("CurrentObject", out currentObjObj);
                if(currentObjObj == null || !(currentObjObj is MVVM.ViewModel.Document.Export.ExportElementVM))
                {
                    AddErrorLine(ref error, "Missing CurrentObject in inputs, or current object is not ExportElementVM.");
                    return null;
                }
                ((MVVM.ViewModel.Document.Export.ExportElementVM) currentObjObj).SetConfigurationCache(_targetConfigurationCache, configValue);
            }
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new ReadDataInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();

            var path = parentNode.Attribute("Path");
            if (path != null && !String.IsNullOrEmpty(path.Value))
                retVal._path = path.Value;
            else
            {
                retVal.AddErrorLine(ref error, "Path attribute in ReadData instruction missing or empty.");
                return null;
            }

            if (parentNode.Attribute("To") != null)
                retVal._targetVariable = parentNode.Attribute("To").Value;

            // Acc becomes the default target only when no ToConfigurationCache attribute exists.
            // With the cache attribute and no To, the value goes to the cache alone; with both
            // attributes, it goes to each.
            if (parentNode.Attribute("ToConfigurationCache") != null)
                retVal._targetConfigurationCache = parentNode.Attribute("ToConfigurationCache").Value;
            else if(String.IsNullOrEmpty(retVal._targetVariable))
                retVal._targetVariable = "Acc";

            BaseCode.FillInputs(retVal._path, inputs, ref error, retVal);
            return retVal;
        }
    }
}
