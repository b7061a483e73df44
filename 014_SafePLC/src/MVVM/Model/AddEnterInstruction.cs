/*
 * Adds a CR-LF line break to the end of a string variable in the inputs dictionary. Parse stores
 * the target name from the To attribute, falling back to Acc. Evaluate replaces that entry with
 * the extended text and reports missing, null or non-string values through error.
 */
using System.Collections.Generic;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;


namespace SafePLC.MVVM.Model
{
    class AddEnterInstruction : BaseInstruction
    {
        private string _targetVariable;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            if (!inputs.ContainsKey(_targetVariable))
            {
                AddErrorLine(ref error, "Missing input variable: {" + _targetVariable + "}");
                return null;
            }
            var target = inputs[_targetVariable];
            // A null Acc is replaced by the AccDefault value, which then must be present in
            // inputs. The result still lands in Acc.
            if (target == null && _targetVariable == "Acc")
            {
                target = inputs["AccDefault"];
            }

            if (target == null)
            {
                AddErrorLine(ref error, "{" + _targetVariable + "} is null");
                return null;
            }
            if (target.GetType() == typeof(string))
            {
                // Example: "Line" becomes "Line\r\n" under the same key. The type test is an exact
                // match on string.
                inputs[_targetVariable] = ((string)target) + "\r\n";
            }
            else
            {
                // A non-string value only adds an error line; control then reaches the same null
                // return as the success path.
                AddErrorLine(ref error, "Cannot add enter to {" + _targetVariable + "}. Type: " + target.GetType().ToString());
            }

            return null;
        }

        public new static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            AddEnterInstruction result = new AddEnterInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();
            if (parentNode.Attribute("To") != null)
            {
                result._targetVariable = parentNode.Attribute("To").Value;
            }
            else
            {
                result._targetVariable = "Acc";
            }

            return result;
        }
    }
}
