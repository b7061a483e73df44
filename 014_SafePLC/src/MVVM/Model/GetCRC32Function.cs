/*
 * Computes a CRC32 over text rebuilt from a template element's children and stores the result in
 * the inputs dictionary under the key named by To. The element is located the same way as in the
 * other template functions. If it is missing, an error is appended and nothing is stored.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml.Linq;
using System.Text;
using System.Text.RegularExpressions;
using SafePLC.Core;
using SafePLC.Core.Compiler.LORRITOR;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.MVVM.ViewModel.Library;


namespace SafePLC.MVVM.Model
{

    class GetCRC32Function : BaseCode
    {
        public String NodePath
        {
            get { return _nodePath; }
        }
        String _nodePath = "";

        public String To
        {
            get { return _to; }
        }
        String _to = "";

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            XElement lorritorRoot = (XElement)inputs["LORRITOR-template"];
            string rootElement = (string)inputs["rootElement"];
            String path = this.NodePath;
            if (path.Contains("{"))
            {
                path = updatePath(inputs, path);
            }
            XElement targetElement = LORRITORCompiler.getElementByPath(lorritorRoot.Nodes(), Regex.Replace(path, rootElement + "\\[0\\]\\.", ""), inputs);
            if (targetElement == null)
            {
                error += "\n\n" +
                    LocalizationMgr.GetStringFormat("IDS_Error_LORRITOR_element_not_found", path);
                return null;
            }

            // The text starts with a line break. Each child node's XML is then followed by CRLF,
            // and the text ends with a closing "</Module>". The target's own opening tag is not
            // included.
            string CRCValue = "\r\n";
            foreach (XNode node in targetElement.Nodes()) {
                CRCValue += node.ToString() + "\r\n";
            }
            CRCValue += "</Module>";

            StringBuilder sb = new StringBuilder(CRCValue);
            // Every line is indented by eight spaces, which the next replacement turns into four
            // tabs. Any double spaces already in the node text, such as XNode.ToString
            // indentation, also become tabs. For example, "\r\n<A/>" becomes "\r\n\t\t\t\t<A/>",
            // and the closing tag is then pulled back to three tabs.
            sb.Replace("\r\n", "\r\n        ");
            sb.Replace("  ", "\t");
            sb.Replace("\r\n\t\t\t\t</Module>", "\r\n\t\t\t</Module>");
            sb.Replace("\r", "\r");
            sb.Replace("\n", "\n");
            sb.Replace("\t", "\t");
            CRCValue = sb.ToString();
            // Assigning through the indexer overwrites any existing entry under To.
            inputs[To] = Crc32.calculateCRC32(CRCValue);

            return null;
        }

        public new static GetCRC32Function Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            GetCRC32Function result = new GetCRC32Function();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // Both NodePath and To are required; Parse returns null if either is missing.
            if (parentNode.Attribute("NodePath") == null)
            {
                result.AddErrorLine(ref error, "Missing NodePath attribute in <GetCRC32> node.");
                return null;
            }
            if (parentNode.Attribute("To") == null)
            {
                result.AddErrorLine(ref error, "Missing To attribute in <GetCRC32> node.");
                return null;
            }
            result._nodePath = parentNode.Attribute("NodePath").Value;
            result._to = parentNode.Attribute("To").Value;

            return result;
        }
    }
}
