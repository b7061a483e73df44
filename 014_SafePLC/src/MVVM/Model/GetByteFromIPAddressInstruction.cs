/*
 * Instruction that picks one part of a dotted four-part address and stores it as an int in a
 * target variable. Parse reads the text source and the To, IgnoreErrors and Offset attributes, and
 * hands the text to FillInputs. Evaluate resolves the text with EvaluateInputAsString, checks the
 * one-based offset, splits on '.', parses the chosen part and accepts 0 to 255. The target is
 * nulled up front, so any failure leaves null, and IgnoreErrors only silences the messages.
 */
using System;
using System.Collections.Generic;
using System.Xml.Linq;
using System.Globalization;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.MVVM.Model
{
    class GetByteFromIPAddressInstruction : BaseInstruction
    {
        private string _targetVariable;
        /// <summary>
        /// One-based index from 1 to 4. Parse stores -1 when Offset is absent, empty or not an
        /// integer.
        /// </summary>
        private int _offset;
        private bool _ignoreErrors;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            string stringValue = null;

            // Reset before any check so that a failed evaluation never leaves an older value in
            // the target.
            inputs[_targetVariable] = null;

            if (Right != null && Right.Length > 0)
            {
                stringValue = EvaluateInputAsString(Right, inputs, ref error);
            }

            // An empty Right skips resolution entirely, so stringValue stays null and this branch
            // runs.
            if (stringValue == null)
            {
                if (!_ignoreErrors)
                {
                    AddErrorLine(ref error, "Missing MAC address for GetByteFromMACAddress instruction.");
                }

                return null;
            }

            if (_offset < 1 || _offset > 4)
            {
                if (!_ignoreErrors)
                {
                    if (_offset == -1)
                    {
                        AddErrorLine(ref error, "Missing Offset attribute in GetByteFromIPAddress instruction.");
                    }
                    else
                    {
                        AddErrorLine(ref error, "Offset for GetByteFromIPAddress instruction has to be in range <1, 4>. Found Offset = " + _offset);
                    }
                }

                return null;
            }

            string[] inputParts = stringValue.Split('.');

            // Any count other than four fails, including an empty trailing part such as "1.2.3.".
            if (inputParts.Length != 4)
            {
                if (!_ignoreErrors)
                {
                    AddErrorLine(ref error, "IP parsing failed in GetByteFromIPAddress instruction. IP address = " + stringValue + ". Found " + inputParts.Length + " bytes, requested 4.");
                }

                return null;
            }

            int number;

            // NumberStyles.Integer accepts surrounding whitespace and a leading sign. "-3"
            // therefore parses and is caught by the range check, while "0x1" fails here.
            if (!int.TryParse(inputParts[_offset - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                if (!_ignoreErrors)
                {
                    AddErrorLine(ref error, "Cannot parse number in GetByteFromIPAddress instruction. Number is: " + inputParts[_offset - 1]);
                }
                
                return null;
            }

            if (number < 0 || number > 255)
            {
                if (!_ignoreErrors)
                {
                    AddErrorLine(ref error, "Number in GetByteFromIPAddress is out of range <0, 255>. Number is: " + number);
                }
                
                return null;
            }

            inputs[_targetVariable] = number;

            // Always null. Callers read the octet from inputs[_targetVariable].
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            GetByteFromIPAddressInstruction result = new GetByteFromIPAddressInstruction();

            result.NodeLocationInfo = parentNode.GetLocationInfo();
            
            result.Right = parentNode.Value;

            if (parentNode.Attribute("To") != null)
            {
                result._targetVariable = parentNode.Attribute("To").Value;
            }

            // Only the exact value True turns error suppression on.
            if (parentNode.Attribute("IgnoreErrors") != null &&
                parentNode.Attribute("IgnoreErrors").Value == "True")
            {
                result._ignoreErrors = true;
            }

            if (string.IsNullOrEmpty(result._targetVariable))
            {
                result._targetVariable = "Acc";
            }

            if (result.Right != null && result.Right.Length > 0)
            {
                FillInputs(result.Right, inputs, ref error, result);
            }

            // int.TryParse sets 0 when it fails, so -1 is assigned explicitly to mark the missing
            // case. An Offset of 0 parses successfully and is reported as out of range instead.
            if (parentNode.Attribute("Offset") != null && !string.IsNullOrEmpty(parentNode.Attribute("Offset").Value))
            {
                if (!(int.TryParse(parentNode.Attribute("Offset").Value, out result._offset)))
                {
                    result._offset = -1;
                }
            }
            else
            {
                result._offset = -1;
            }

            return result;
        }
    }
}
