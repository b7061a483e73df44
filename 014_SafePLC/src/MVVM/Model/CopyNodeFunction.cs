/*
 * Copies one element of the XML template held in inputs["LORRITOR-template"] to a place next to or
 * inside another element of that template. Parse reads NodePath, TargetPath and an optional
 * Position from the instruction node. Evaluate later resolves both paths against the template and
 * inserts the source element. Failures are reported only by appending to the error string, and
 * Evaluate returns null in every case.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text.RegularExpressions;
using SafePLC.Core;
using SafePLC.Core.Xml;
using SafePLC.Core.Compiler.LORRITOR;

namespace SafePLC.MVVM.Model
{
    class CopyNodeFunction : BaseCode
    {
        private string _nodePath = "";
        private string _targetPath = "";
        /// <summary>
        /// Holds "Inside", "After" or "Before"; Parse never stores any other value.
        /// </summary>
        private string _position = "";

        public string NodePath { get { return _nodePath; } }
        public string TargetPath { get { return _targetPath; } }
        public string Position { get { return _position; } }

        public override Object Evaluate(Dictionary<string, Object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            // The template is searched and changed in place; rootElement supplies the prefix
            // stripped from each path.
            var rootElement = (XElement) inputs["LORRITOR-template"];
            var root = (string) inputs["rootElement"];

            var nodePath = NodePath;
            var targetPath = TargetPath;

            if (targetPath.Contains("{"))
                targetPath = updatePath(inputs, targetPath);
            if (nodePath.Contains("{"))
                nodePath = updatePath(inputs, nodePath);
            // Every occurrence of "<root>[0]." is removed before lookup, so with root "Device" the
            // path "Device[0].Params.Item" is looked up as "Params.Item". root is inserted into
            // the pattern as regex text.
            var element = LORRITORCompiler.getElementByPath(rootElement.Nodes(), System.Text.RegularExpressions.Regex.Replace(nodePath, root + "\\[0\\]\\.", ""), inputs);
            var targetElement = LORRITORCompiler.getElementByPath(rootElement.Nodes(), System.Text.RegularExpressions.Regex.Replace(targetPath, root + "\\[0\\]\\.", ""), inputs);

            // Both lookups run before either result is checked, so a missing source is reported
            // first and a missing target then goes unmentioned.
            if (element == null)
            {
                error += "\n\n" + LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", nodePath);
                return null;
            }
            if (targetElement == null)
            {
                error += "\n\n" + LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", targetPath);
                return null;
            }

            // The source stays where it is, because LINQ to XML clones a node that already has a
            // parent when it is added elsewhere; this is a copy, not a move. Any Position other
            // than Before or After appends the copy as the last child.
            switch(Position)
            {
                case "Before": targetElement.AddBeforeSelf(element);  break;
                case "After": targetElement.AddAfterSelf(element);  break;
                default: targetElement.Add(element);  break;
            }

            return null;
        }

        public static CopyNodeFunction Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new CopyNodeFunction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();

            if (parentNode.Attribute("NodePath") == null)
            {
                retVal.AddErrorLine(ref error, "Missing NodePath attribute in <CopyNodeFunction> node.");
                return null;
            }
            retVal._nodePath = parentNode.Attribute("NodePath").Value;

            if (parentNode.Attribute("TargetPath") == null)
            {
                retVal.AddErrorLine(ref error, "Missing Name attribute in <CopyNodeFunction> node.");
                return null;
            }
            retVal._targetPath = parentNode.Attribute("TargetPath").Value;

            // Default when Position is absent or holds anything other than the exact,
            // case-sensitive "After" or "Before".
            retVal._position = "Inside";

            if (parentNode.Attribute("Position") != null)
            {
                if(parentNode.Attribute("Position").Value == "After")
                    retVal._position = "After";
                if (parentNode.Attribute("Position").Value == "Before")
                    retVal._position = "Before";
            }

            return retVal;
        }


    }
}
