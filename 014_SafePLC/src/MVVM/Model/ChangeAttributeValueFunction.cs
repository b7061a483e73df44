/*
 * Builds, from a script XML node, a step that writes one attribute onto an element of the LORRITOR
 * template held in the shared inputs dictionary. Parse runs first: it reads the Path and
 * AttributeName attributes and keeps the node's text as the value expression. Evaluate runs later
 * against the inputs. It resolves "{" placeholders in the path through updatePath, evaluates the
 * value through EvaluateInput, strips the root prefix and locates the element with
 * LORRITORCompiler.getElementByPath. Evaluate returns null on both of its paths, so its only
 * effects are the changed template and any text appended to error.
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

    class ChangeAttributeValueFunction : BaseCode
    {
        public String Path
        {
            get { return _path; }
        }
        String _path = "";

        public string AttributeName
        {
            get { return _attributeName; }
        }
        String _attributeName = "";

        public string Value
        {
            get { return _value; }
        }
        String _value = "";

        /// <summary>
        /// Sets the named attribute on the element found at Path in the LORRITOR template, or adds it
        /// when absent. The "rootElement[0]." prefix is stripped because lookup starts below the
        /// root. A missing element adds an error and nothing changes.
        /// </summary>
        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            bool found = false;
            // Throws when "LORRITOR-template" or "rootElement" is missing from inputs.
            XElement lorritorRoot = (XElement)inputs["LORRITOR-template"];
            string rootElement = (string)inputs["rootElement"];
            String path = this.Path;
            // Only a path containing "{" goes through updatePath; any other path is used exactly
            // as parsed.
            if (path.Contains("{"))
            {
                path = updatePath(inputs, path);
            }
            string attributeName = this.AttributeName;
            // The value is evaluated before the element lookup, so errors from evaluating it are
            // appended even when the element is then not found.
            string attributeValue = EvaluateInput(Value, inputs, ref error).ToString();
            // Regex.Replace removes every occurrence of the prefix, not only a leading one. For
            // example, rootElement "Module" turns "Module[0].Config[0].Item" into
            // "Config[0].Item". rootElement is inserted into the pattern unescaped.
            XElement result = LORRITORCompiler.getElementByPath(lorritorRoot.Nodes(), Regex.Replace(path, rootElement + "\\[0\\]\\.", ""), inputs);
            if (result != null)
            {
                //jednotlive atributy
                foreach (XAttribute xAttribute in result.Attributes())
                {
                    // Matching uses the local name only, so attributes in any namespace match, and
                    // every match gets the new value.
                    if (xAttribute.Name.LocalName.Equals(attributeName))
                    {
                        xAttribute.Value = attributeValue;
                        found = true;
                    }
                }
                if (!found)
                {
                    // The added attribute has no namespace and is appended after the element's
                    // existing attributes.
                    result.Add(new XAttribute(attributeName, attributeValue));
                }
            }
            else
            {
                // The message reports the path after placeholder substitution, not the text from
                // Path.
                error += "\n\n" +
                    LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", path);
                return null;
            }
            return null;
        }

        public new static ChangeAttributeValueFunction Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            ChangeAttributeValueFunction result = new ChangeAttributeValueFunction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // If either required attribute is missing, Parse adds an error line and returns null,
            // so no step object is produced.
            if (parentNode.Attribute("Path") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <GetDataFromConfiguration> node.");
                return null;
            }
            result._path = parentNode.Attribute("Path").Value;

            if (parentNode.Attribute("AttributeName") == null)
            {
                result.AddErrorLine(ref error, "Missing Name attribute in <GetDataFromConfiguration> node.");
                return null;
            }
            result._attributeName = parentNode.Attribute("AttributeName").Value;

            // XElement.Value joins all descendant text, so the whole text content of the node
            // becomes the value expression.
            result._value = parentNode.Value;

            return result;
        }
    }
}
