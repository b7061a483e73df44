/*
 * Appends a CR-LF line break to a string held in the shared inputs dictionary. Parse records which
 * variable to extend: the To attribute, or Acc when To is absent. Evaluate later rewrites that
 * dictionary entry in place, so the dictionary it receives must already hold that key.
 */
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Common.Code;
using SafePLC.Core.Utilities;

namespace SafePLC.MVVM.Model
{
    class AddEnterInstruction : BaseInstruction
    {
        private string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, ref string error)
        {
            if (!inputs.ContainsKey(_targetVariable)) {
                AddErrorLine(ref error, "Missing input variable: {" + _targetVariable + "}");
                return null;
            }

            var input = inputs[_targetVariable];
            // When Acc holds null, the AccDefault value becomes the text to extend, so an
            // AccDefault key must exist in that case. The extended text is still written back
            // under Acc, not under AccDefault.
            if (input == null && _targetVariable == "Acc") {
                input = inputs["AccDefault"];
            }
            if (input == null) {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
                return null;
            }
            // String input.
            if (input.GetType() == typeof(string)) {
                 // Example: "ab" is stored back as "ab\r\n". Every path returns null, so this
                 // dictionary write is the method's only output.
                 inputs[_targetVariable] = (string)input + "\r\n";
            } else {
                AddErrorLine(ref error, "Cannot add enter to {" + _targetVariable + "}. Type: " + input.GetType()); 
                return null;
            }

            return null;
        }

        public static BaseCode Parse(XmlNode parentNode, Dictionary<string, object> inputs, ref string error)
        {
            var instruction = new AddEnterInstruction();

            instruction._xmlPath = parentNode.GetXmlPath();

            // Target variable is not {}, the value is read.

            if (parentNode.Attributes["To"] != null) {
                instruction._targetVariable = parentNode.Attributes["To"].InnerText;
            } else {
                instruction._targetVariable = "Acc";
            }


            return instruction; 

        }
    }
}
