/*
 * Reads the byte at a given position of a MAC address string and stores it, as an int, in a
 * variable. Parse fixes the target (To or Acc), the Offset (1 to 6, with -1 for missing or
 * unparsable) and the IgnoreErrors flag, which only the exact text "True" enables. Evaluate clears
 * the target first, then resolves the address, checks the offset, splits the text and hex-parses
 * one part. Each check that fails returns early.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;

namespace SafePLC.MVVM.Model
{
    class GetByteFromMACAddressInstruction : BaseInstruction
    {
        private string _targetVariable;
        /// <summary>
        /// The offset is 1-based; -1 is the sentinel Parse stores when Offset is absent, empty or
        /// not an int.
        /// </summary>
        private int _offset;
        private bool _ignoreErrors; //fail silently - target variable stays null

        public override Object Evaluate(Dictionary<string, Object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            string mac = null;
            // Clearing up front is what lets every later return leave the target null.
            inputs[_targetVariable] = null;
            if (this.Right != null && this.Right.Length > 0)
                mac = EvaluateInputAsString(this.Right, inputs, ref error);

            if (mac == null)
            {
                if(!_ignoreErrors)
                    AddErrorLine(ref error, "Missing MAC address for GetByteFromMACAddress instruction.");
                return null;
            }

            // Values outside 1 to 6 abort. -1 is reported as a missing attribute, any other value
            // with the range message, and with IgnoreErrors nothing is reported.
            if (_offset < 1 || _offset > 6)
            {
                if (!_ignoreErrors)
                {
                    if (_offset == -1)
                        AddErrorLine(ref error, "Missing Offset attribute in GetByteFromMACAddress instruction.");
                    else
                        AddErrorLine(ref error, "Offset for GetByteFromMACAddress instruction has to be in range <1, 6>. Found Offset = "+_offset);
                }
                return null;
            }

            // Either ':' or '|' separates bytes, and exactly six parts are required.
            // "AA-BB-CC-DD-EE-FF" yields one part and is rejected.
            var macBytes = mac.Split(new[] { ':', '|' });
            if(macBytes.Length != 6)
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "MAC parsing failed in GetByteFromMACAddress instruction. MAC address = " + mac + ". Found "+macBytes.Length+" bytes, requested 6.");
                return null;
            }

            int result;
            // Example: in "00|1A|2B|3C|4D|5E" Offset 3 picks "2B", giving 43. The index is offset
            // minus one because Offset counts from 1.
            if(!int.TryParse(macBytes[_offset-1], System.Globalization.NumberStyles.HexNumber, System.Globalization.CultureInfo.InvariantCulture, out result))
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "Cannot parse number in GetByteFromMACAddress instruction. Number is: " + macBytes[_offset - 1]);
                return null;
            }
            inputs[_targetVariable] = result;
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new GetByteFromMACAddressInstruction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();
            retVal.Right = parentNode.Value;

            if (parentNode.Attribute("To") != null)
                retVal._targetVariable = parentNode.Attribute("To").Value;
            if (parentNode.Attribute("IgnoreErrors") != null && parentNode.Attribute("IgnoreErrors").Value == "True")
                retVal._ignoreErrors = true;
            if (String.IsNullOrEmpty(retVal._targetVariable))
                retVal._targetVariable = "Acc";

            // FillInputs runs only when there is element text; with none, Evaluate reports the MAC
            // address as missing.
            if (retVal.Right != null && retVal.Right.Length > 0)
                BaseCode.FillInputs(retVal.Right, inputs, ref error, retVal);

            // An unparsable Offset such as "two" also becomes -1, so Evaluate reports it as
            // missing rather than out of range.
            if (parentNode.Attribute("Offset") != null && !String.IsNullOrEmpty(parentNode.Attribute("Offset").Value))
            {
                if (!int.TryParse(parentNode.Attribute("Offset").Value, out retVal._offset))
                    retVal._offset = -1;
            }
            else
                retVal._offset = -1;

            return retVal;
        }
    }
}
