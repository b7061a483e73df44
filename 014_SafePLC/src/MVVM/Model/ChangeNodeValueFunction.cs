/*
 * Builds a step that replaces the content of one LORRITOR template element with an evaluated
 * value. Parse reads only the Path attribute and the node's text. Evaluate substitutes "{"
 * placeholders, strips the "rootElement[0]." prefix and finds the element through
 * LORRITORCompiler.getElementByPath. A missing element only appends a localized error.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using SafePLC.Core;
using SafePLC.Core.UndoFw;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;


namespace SafePLC.MVVM.Model
{

    class ChangeNodeValueFunction : BaseCode
    {
        public String Path
        {
            get { return _path; }
        }
        String _path = "";

        public string Value
        {
            get { return _value; }
        }
        String _value = "";

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            XElement lorritorRoot = (XElement)inputs["LORRITOR-template"];
            string rootElement = (string)inputs["rootElement"];
            String path = this.Path;
            if (path.Contains("{"))
            {
                path = updatePath(inputs, path);
            }
            // Unlike CreateNodeFunction, the value is always passed through EvaluateInput,
            // whatever its length.
            string value = EvaluateInput(Value, inputs, ref error).ToString();
            // Placeholders are resolved before the root prefix is stripped, so a placeholder may
            // expand to text that contains the prefix.
            XElement result = LORRITORCompiler.getElementByPath(lorritorRoot.Nodes(), Regex.Replace(path, rootElement + "\\[0\\]\\.", ""), inputs);
            if (result != null)
            {
                // Setting XElement.Value removes all child nodes, including child elements, and
                // leaves a single text node. Attributes stay untouched.
                result.Value = value;
            }
            else
            {
                error += "\n\n" +
                    LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", path);
                return null;
            }
            return null;
        }

        public new static ChangeNodeValueFunction Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ChangeNodeValueFunction result = new ChangeNodeValueFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // Only Path is required; a node with no text gives an empty value expression.
            if (parentNode.Attribute("Path") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <GetDataFromConfiguration> node.");
                return null;
            }
            result._path = parentNode.Attribute("Path").Value;
            result._value = parentNode.Value;

            return result;
        }
    }
}
