/*
 * Builds a step that inserts a new element next to or inside a LORRITOR template element. Parse
 * reads TargetPath, Name and an optional Position, and keeps the node's text as the content.
 * Evaluate resolves placeholders and the root prefix as the sibling functions do, finds the target
 * and adds the new element there. The placement depends on Position. A missing target only appends
 * a localized error.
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

    class CreateNodeFunction : BaseCode
    {
        public String TargetPath
        {
            get { return _targetPath; }
        }
        String _targetPath = "";

        public String Position
        {
            get { return _position; }
        }
        String _position = "";

        public string Value
        {
            get { return _value; }
        }
        String _value = "";

        public String Name
        {
            get { return _name; }
        }
        String _name = "";

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            XElement lorritorRoot = (XElement)inputs["LORRITOR-template"];
            string rootElement = (string)inputs["rootElement"];
            string newValue;
            String targetPath = this.TargetPath;
            if (targetPath.Contains("{"))
            {
                targetPath = updatePath(inputs, targetPath);
            }
            // Content shorter than three characters is inserted literally and never reaches
            // EvaluateInput. For example, "5" or "ab" goes in unchanged, while "abc" is evaluated.
            if (Value.Length >= 3)
            {
                newValue = EvaluateInput(Value, inputs, ref error).ToString();
            }
            else {
                newValue = Value;
            }
            XElement targetElement = LORRITORCompiler.getElementByPath(lorritorRoot.Nodes(), Regex.Replace(targetPath, rootElement + "\\[0\\]\\.", ""), inputs);
            if (targetElement != null)
            {
                // Name must be a valid XML name or the XElement constructor throws. newValue
                // becomes the element's text, and an empty string gives an element with empty
                // content.
                XElement node = new XElement(Name, newValue);
                switch (Position)
                {
                    // AddBeforeSelf and AddAfterSelf need the target to have a parent; on a
                    // parentless element they throw InvalidOperationException.
                    case "Before": targetElement.AddBeforeSelf(node);
                        break;
                    case "After": targetElement.AddAfterSelf(node);
                        break;
                    // Covers "Inside", the value set when Position is absent or unrecognized, and
                    // appends the node as the target's last child.
                    default: targetElement.Add(node);
                        break;
                }
            }
            else
            {
                error += "\n\n" +
                    LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", targetPath);
                return null;
            }
            return null;
        }

        public new static CreateNodeFunction Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            CreateNodeFunction result = new CreateNodeFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            if (parentNode.Attribute("TargetPath") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <CreateNodeFunction> node.");
                return null;
            }
            result._targetPath = parentNode.Attribute("TargetPath").Value;

            if (parentNode.Attribute("Name") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <CreateNodeFunction> node.");
                return null;
            }
            result._name = parentNode.Attribute("Name").Value;

            // Only the exact strings "After" and "Before" change the default. Any other value,
            // including "after", leaves "Inside".
            result._position = "Inside";
            if (parentNode.Attribute("Position") != null)
            {
                if(parentNode.Attribute("Position").Value == "After") { result._position = "After"; }
                if (parentNode.Attribute("Position").Value == "Before") { result._position = "Before"; }
            }

            result._value = parentNode.Value;

            return result;
        }
    }
}
