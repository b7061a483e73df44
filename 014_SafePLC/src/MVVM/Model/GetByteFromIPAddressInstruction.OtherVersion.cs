/*
 * Instruction that extracts one octet of a dotted address string and stores it as an int in a
 * target variable. Parse takes the node text as the address source and reads the To, IgnoreErrors
 * and Offset attributes. Evaluate resolves the text to a string, validates the one-based offset,
 * splits on dots and range-checks the selected part. Any failure leaves the target null, and
 * IgnoreErrors suppresses only the error lines.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Xml;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.Core;
using SafePLC.Core.DebugExport;
using System.Globalization;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;

namespace SafePLC.MVVM.Model
{
    /// <summary>
    /// Evaluate expression {} and save it to Inputs["Acc"].
    /// </summary>
    class GetByteFromIPAddressInstruction : BaseInstruction
    {
        #region Members to serialize
        #endregion

        string _targetVariable;
        /// <summary>
        /// One-based octet index from 1 to 4. The value -1 marks a missing, empty or unparsable
        /// Offset attribute.
        /// </summary>
        int _offset;
        bool _ignoreErrors;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            string ipAddress = null;

            // Cleared first so that every failure path leaves null rather than the previous
            // result.
            inputs[_targetVariable] = null;

            if (Right != null && Right.Length > 0)
                ipAddress = EvaluateInputAsString(Right, inputs, ref error);

            if (ipAddress == null)
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "Missing MAC address for GetByteFromMACAddress instruction.");
                return null;
            }
            else if (_offset < 1 || _offset > 4)
            {
                if (!_ignoreErrors)
                {
                    if (_offset == -1)
                        AddErrorLine(ref error, "Missing Offset attribute in GetByteFromIPAddress instruction.");
                    else
                        AddErrorLine(ref error, "Offset for GetByteFromIPAddress instruction has to be in range <1, 4>. Found Offset = " + _offset);
                }
                return null;
            }
            
            string[] ipParts = ipAddress.Split(new char[] { '.' });
            if (ipParts.Length != 4)
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "IP parsing failed in GetByteFromIPAddress instruction. IP address = " + ipAddress + ". Found " + ipParts.Length.ToString() + " bytes, requested 4.");
                return null;
            }

            int number;
            // NumberStyles.Integer allows surrounding whitespace and a leading sign, so "-1"
            // parses and is then rejected by the range check below.
            if (!int.TryParse(ipParts[_offset - 1], NumberStyles.Integer, CultureInfo.InvariantCulture, out number))
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "Cannot parse number in GetByteFromIPAddress instruction. Number is: " + ipParts[_offset - 1]);
                return null;
            }

            if (number < 0 || number > 255)
            {
                if (!_ignoreErrors)
                    AddErrorLine(ref error, "Number in GetByteFromIPAddress is out of range <0, 255>. Number is: " + number);
                return null;
            }

            // The int is stored only after every check has passed.
            inputs[_targetVariable] = number;

            // The return value is always null, and the octet is delivered only through inputs.
            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            GetByteFromIPAddressInstruction instr = new GetByteFromIPAddressInstruction();
            instr._xmlPath = parentNode.GetXmlPath();

            instr.Right = parentNode.InnerText;
            if (parentNode.Attributes["To"] != null)
                instr._targetVariable = parentNode.Attributes["To"].InnerText;

            // Only the exact text True enables it. Values such as true or 1 leave error reporting
            // on.
            if (parentNode.Attributes["IgnoreErrors"] != null)
            {
                if (parentNode.Attributes["IgnoreErrors"].InnerText == "True")
                    instr._ignoreErrors = true;
            }

            if (string.IsNullOrEmpty(instr._targetVariable))
                instr._targetVariable = "Acc";//we can not specify variable, so lets default produce result to "Acc"
            
            if(instr.Right != null && instr.Right.Length > 0)
                BaseCode.FillInputs(instr.Right, inputs, ref error, instr);

            // int.TryParse writes 0 on failure, so -1 is set explicitly. An explicit Offset of 0
            // parses successfully and is later reported as out of range rather than missing.
            if (parentNode.Attributes["Offset"] != null && !string.IsNullOrEmpty(parentNode.Attributes["Offset"].InnerText))
            {
                if(!int.TryParse(parentNode.Attributes["Offset"].InnerText, out instr._offset))
                    instr._offset = -1;
            }
            else
                instr._offset = -1;

            return instr;
        }
    }
}
