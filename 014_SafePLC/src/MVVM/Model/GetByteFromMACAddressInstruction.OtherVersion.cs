/*
 * Extracts one byte of a MAC address as an integer into a target variable. Parse takes the address
 * expression from the element text, the target from To (Acc when absent or empty), and a 1-based
 * Offset. It also reads an IgnoreErrors flag, set only by the exact text "True". Evaluate first
 * clears the target, then validates address, offset and format in that order. Any failure
 * therefore leaves the target null, with an error line unless errors are ignored.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Net.NetworkInformation;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.Core.Module.Provider;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class GetByteFromMACAddressInstruction : BaseInstruction
    {
        private string _targetVariable;
        /// <summary>
        /// 1-based byte position, valid from 1 to 6; -1 marks an Offset attribute that was missing,
        /// empty or not an integer.
        /// </summary>
        private int _offset;
        private bool _ignoreErrors;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            string macAddress = null;

            // The target is cleared before any check, so each early return below leaves it null.
            inputs[_targetVariable] = null;

            // Right:
            if (Right != null && Right.Length > 0) {
                macAddress = EvaluateInputAsString(Right, inputs, ref error);
            }

            if (macAddress == null) {

                if (!_ignoreErrors) {
                    AddErrorLine(ref error, "Missing MAC address for GetByteFromMACAddress instruction.");
                }
                return null;
            }

            // The sentinel -1 and every other out-of-range value both stop evaluation, but only -1
            // gets the missing-attribute message. An Offset of "abc" is therefore reported as
            // missing, while "7" or "0" report the range.
            if (_offset < 1 || _offset > 6) {
                if (!_ignoreErrors) {
                    if (_offset == -1) {
                        AddErrorLine(ref error, "Missing Offset attribute in GetByteFromMACAddress instruction.");
                    } else {
                        AddErrorLine(ref error, "Offset for GetByteFromMACAddress instruction has to be in range <1, 6>. Found Offset = " + _offset);
                    }
                }
                return null;
            }

            // Bytes may be separated by ':' or '|', so exactly five separators are needed. A
            // dash-separated address stays one piece and fails the count check.
            var split = macAddress.Split(':','|');

            if (split.Length != 6) {
                if (!_ignoreErrors) {
                    AddErrorLine(ref error, "MAC parsing failed in GetByteFromMACAddress instruction. MAC address = " + macAddress + ". Found " + split.Length + " bytes, requested 6." );
                }
                return null;
            }

            int resultParsing;
            // Example: "00:1A:2B:3C:4D:5E" with Offset 2 selects "1A", which parses as hex to 26.
            // HexNumber accepts no "0x" prefix.
            if (!int.TryParse(split[_offset - 1], NumberStyles.HexNumber, CultureInfo.InvariantCulture, out resultParsing)) {
                if (!_ignoreErrors) {
                    AddErrorLine(ref error, "Cannot parse number in GetByteFromMACAddress instruction. Number is: " + split[_offset - 1]);
                }
                return null;

            }

            inputs[_targetVariable] = resultParsing;

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new GetByteFromMACAddressInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            instruction.Right = parentNode.InnerText;

            if (parentNode.Attributes["To"] != null) {
                instruction._targetVariable = parentNode.Attributes["To"].InnerText;
            }

            // The comparison is case-sensitive, so "true" leaves errors reported.
            if (parentNode.Attributes["IgnoreErrors"] != null && parentNode.Attributes["IgnoreErrors"].InnerText == "True") {
                instruction._ignoreErrors = true;
            }

            if (string.IsNullOrEmpty(instruction._targetVariable)) {
                instruction._targetVariable = "Acc";
            }

            // Empty element text skips FillInputs; Evaluate then leaves the address null and
            // reports it as missing.
            if (instruction.Right != null && instruction.Right.Length > 0) {
                FillInputs(instruction.Right, inputs, ref error, instruction);
            }

            if (parentNode.Attributes["Offset"] != null && !string.IsNullOrEmpty(parentNode.Attributes["Offset"].InnerText)) {
                if (!int.TryParse(parentNode.Attributes["Offset"].InnerText, out instruction._offset)) {
                    instruction._offset = -1;
                }
            } else {
                instruction._offset = -1;
            }

            return instruction;
        }
    }
}
