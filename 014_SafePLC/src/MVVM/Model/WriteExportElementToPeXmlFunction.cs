/*
 * Runs a parsed script function that writes a device's export element into a PE XML document.
 * Parse builds the instance and stores the code parsed from the node's first child element in
 * Code, handing the parser the function's Inputs dictionary. WriteExportElementToPeXml then fills
 * Inputs with the master device, target document and parent element, and evaluates Code. Problems
 * are reported by appending lines to the error string.
 */
using System.Linq;
using System.Xml.Linq;
using SafePLC.Core.Utilities;
using SafePLC.Core.Xml;
using System.Xml;
using SafePLC.MVVM.ViewModel.Document;


namespace SafePLC.MVVM.Model
{
    class WriteExportElementToPeXmlFunction : BaseFunction
    {
        public void WriteExportElementToPeXml(LogicalDeviceVM masterDevice, XmlDocument doc, XmlElement parent, ref string error)
        {
            if (Code != null)
            {
                // Acc and AccDefault are reset to zero on every call, so no value left by an
                // earlier evaluation carries over.
                Inputs["Acc"] = 0;
                Inputs["AccDefault"] = 0;
                Inputs["MasterDevice"] = masterDevice;
                Inputs["XmlDocument"] = doc;
                Inputs["ParentXmlElement"] = parent;

                Code.Evaluate(Inputs, masterDevice, null, ref error);
                return;
            }

            // Without parsed code nothing is written; only an error line is appended.
            AddErrorLine(ref error, "Code is null.");
            return;
        }

        /// <summary>
        /// Returns true for every configuration name, including null.
        /// </summary>
        public bool CanBeCalledForConfiguration(string configurationName)
        {
            return true;
        }

        /// <summary>
        /// Always returns null, because the output of this function is the XML it writes.
        /// </summary>
        public override object GetValue(ref string error)
        {
            return null;
        }

        public static WriteExportElementToPeXmlFunction Parse(XElement parentNode, ref string error)
        {
            WriteExportElementToPeXmlFunction result = new WriteExportElementToPeXmlFunction();

            result.NodeLocationInfo = parentNode.GetLocationInfo();


            if (!parentNode.HasElements)
            {
                result.AddErrorLine(ref error, "Empty function definition.");
                // A failed parse yields null rather than a partly built function.
                return null;
            }

            if (parentNode.Elements().All(t => t.NodeType != System.Xml.XmlNodeType.Element))
            {
                return null;
            }

            result.Code = BaseCode.Parse(parentNode.Elements().First(t => t.NodeType == System.Xml.XmlNodeType.Element),
                result.Inputs, ref error, result);
            if (result.Code == null)
            {
                result.AddErrorLine(ref error, "Other nodes than Code nodes not yet supported.");
                return null;
            }

            // CurrentObject is added with a null value, so the key exists before the first
            // evaluation.
            result.Inputs["CurrentObject"] = null;
            return result;
        }
    }
}
