/*
 * Detaches one element from the XML template held in inputs["LORRITOR-template"]. Parse requires
 * only a NodePath attribute. Evaluate resolves placeholders, strips the "<root>[0]." prefix, looks
 * the element up and removes it from its parent. A path that finds nothing adds a localized error
 * and leaves the template unchanged.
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
    class RemoveNodeFunction : BaseCode
    {
        private string _nodePath = "";
        private string _targetPath = "";
        private string _position = "";

        public string NodePath { get { return _nodePath; } }

        public override Object Evaluate(Dictionary<string, Object> inputs, MVVM.ViewModel.Document.LogicalDeviceVM device, MVVM.ViewModel.Document.ObjectVM item, ref string error)
        {
            var rootElement = (XElement)inputs["LORRITOR-template"];
            var root = (string)inputs["rootElement"];

            var nodePath = NodePath;
            if (nodePath.Contains("{"))
                nodePath = updatePath(inputs, nodePath);
            // Every "<root>[0]." occurrence is stripped first, so with root "Device" the path
            // "Device[0].A.B" is looked up as "A.B".
            var targetElement = LORRITORCompiler.getElementByPath(rootElement.Nodes(), System.Text.RegularExpressions.Regex.Replace(nodePath, root + "\\[0\\]\\.", ""), inputs);
            if (targetElement == null)
            {
                error += "\n\n" + LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", nodePath);
                return null;
            }

            // Remove unlinks the element from its parent, so anything that later reads the same
            // template object no longer finds it.
            targetElement.Remove();
            return null;
        }

        public static RemoveNodeFunction Parse(XElement parentNode, Dictionary<string, Object> inputs, ref string error)
        {
            var retVal = new RemoveNodeFunction();
            retVal.NodeLocationInfo = parentNode.GetLocationInfo();

            // NodePath is the only attribute read; without it Parse returns null.
            if (parentNode.Attribute("NodePath") == null)
            {
                retVal.AddErrorLine(ref error, "Missing NodePath attribute in <CopyNodeFunction> node.");
                return null;
            }
            retVal._nodePath = parentNode.Attribute("NodePath").Value;

            return retVal;
        }
    }
}
