/*
 * Appends a value to a byte buffer kept in inputs under a target name, either directly or through
 * a path in the configuration mapping. Parse records the target (To, else "Acc"), Path and
 * Parameter, and seeds an explicit target with "". Evaluate substitutes {name} placeholders from
 * inputs into Path and Parameter. It then either converts Parameter to bytes with GetBytes and
 * concatenates them, or hands the work to ConfigurationMappingToc.AddValueByPath. Either result
 * replaces the target entry.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using System.Xml.Linq;
using SafePLC.Core.Configuration;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class StoreDataInstruction : BaseInstruction
    {
        private string _targetVariable;
        private string _path;
        private string _parameter; 

        public override Object Evaluate(Dictionary<string, Object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            Object config;
            if (!inputs.TryGetValue("ConfigurationMapping", out config) || !(config is ConfigurationMapping))
            {
                AddErrorLine(ref error, "No Configuration mapping object for writing configuration to");
                return null;
            }
            var realPath = _path;
            var parameter = _parameter;
            // Every input key is tried as a "{key}" placeholder, and a null value becomes the text
            // "null". With the input Index = 3 and Parameter "{Index}", parameter becomes "3".
            foreach (var pair in inputs)
            {
                realPath = realPath.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
                parameter = parameter.Replace("{" + pair.Key + "}", pair.Value == null ? "null" : pair.Value.ToString());
            }
            // Direct appending happens only when Path resolves to empty and Parameter has no '['.
            // Anything else goes through the mapping, which is then cast to
            // ConfigurationMappingToc.
            if (realPath.Equals(string.Empty) && !parameter.Contains("["))
                inputs[_targetVariable] = addValueToArray(inputs[_targetVariable], parameter);
            else
            {
                var mapping = config as ConfigurationMappingToc;
                inputs[_targetVariable] = mapping.AddValueByPath(inputs[_targetVariable], realPath, parameter, ref error);
            }
            return null;
        }

        /// <summary>
        /// A null or "" target, as seeded by Parse, yields just the new bytes. Otherwise the target
        /// is read as byte[] and the new bytes follow it: a target of {0x01} with the value "3"
        /// gives {0x01, 0x03}.
        /// </summary>
        private byte[] addValueToArray(object targetValue, object newValue)
        {
            var newBytes = GetBytes(newValue);
            if (targetValue == null || "".Equals(targetValue))
                return newBytes;
            var targetBytes = targetValue as byte[];
            var resultArray = new byte[targetBytes.Length + newBytes.Length];
            Buffer.BlockCopy(targetBytes,0,resultArray, 0, targetBytes.Length);
            Buffer.BlockCopy(newBytes,0,resultArray, targetBytes.Length, newBytes.Length);
            return resultArray;
        }


        /// <summary>
        /// Uses the first type whose TryParse, under the current culture, accepts the text, and
        /// returns its BitConverter bytes in machine byte order. "7" gives 1 byte; "300" and "-1"
        /// give 2 bytes as Int16; a single non-digit character such as "A" gives its 2-byte char;
        /// "70000" gives 4 bytes as int; "1.5" gives 4 bytes as float. Because float is tried
        /// before Int64, "5000000000" also gives 4 float bytes. Text no type accepts, such as "",
        /// gives an empty array.
        /// </summary>
        private byte[] GetBytes(object value)
        {
            if (value == null)
                return new byte[0];
            byte testByte;
            if (byte.TryParse(value.ToString(), out testByte))
            {
                if (testByte <= 255)
                    return new[] {testByte};
                return BitConverter.GetBytes((Int16) testByte);
            }
            short testInt16;
            if (Int16.TryParse(value.ToString(), out testInt16))
                return BitConverter.GetBytes(testInt16);
            ushort testUInt16;
            if (UInt16.TryParse(value.ToString(), out testUInt16))
                return BitConverter.GetBytes(testUInt16);
            char testChar;
            if (char.TryParse(value.ToString(), out testChar))
                return BitConverter.GetBytes(testChar);
            int testInt32;
            if (int.TryParse(value.ToString(), out testInt32))
                return BitConverter.GetBytes(testInt32);
            uint testUInt32;
            if (uint.TryParse(value.ToString(), out testUInt32))
                return BitConverter.GetBytes(testUInt32);
            float testFloat;

            if (float.TryParse(value.ToString(), out testFloat))
                return BitConverter.GetBytes(testFloat);
            long testInt64;
            if (Int64.TryParse(value.ToString(), out testInt64))
                return BitConverter.GetBytes(testInt64);
            ulong testUInt64;
            if (UInt64.TryParse(value.ToString(), out testUInt64))
                return BitConverter.GetBytes(testUInt64);
            double testDouble;
            if (double.TryParse(value.ToString(), out testDouble))
                return BitConverter.GetBytes(testDouble);
    
            return new byte[0];
        }

        /// <summary>
        /// A missing Path or Parameter adds an error line, but Parse still returns the instance
        /// with that field left null.
        /// </summary>
        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new StoreDataInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();

            if (parentNode.Attribute("To") != null)
            {
                retVal._targetVariable = parentNode.Attribute("To").Value;
                // Seeding with "" at parse time makes the first Evaluate start a fresh buffer; the
                // default "Acc" target is not seeded here.
                inputs[retVal._targetVariable] = "";
            }
            else
                retVal._targetVariable = "Acc";

            if (parentNode.Attribute("Path") != null)
                retVal._path = parentNode.Attribute("Path").Value;
            else
                retVal.AddErrorLine(ref error, "{Path} is null");

            if (parentNode.Attribute("Parameter") != null)
                retVal._parameter = parentNode.Attribute("Parameter").Value;
            else
                retVal.AddErrorLine(ref error, "{Parameter} is null");

            return retVal;
        }
    }
}
