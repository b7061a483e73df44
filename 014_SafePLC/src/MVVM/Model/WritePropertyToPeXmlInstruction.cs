/*
 * Writes one Parameter element per evaluation into a parent XmlElement, describing a property
 * through a fixed set of typed child elements. Parse takes the Property attribute, which has to
 * end in "_Value", and strips that suffix to get a prefix. It then adds the prefix-derived input
 * keys with null values, plus whatever names the content holds via FillInputs. Evaluate reads
 * those keys back and skips output when the property has no active users or is hidden. It numbers
 * each Parameter from a static counter shared by every instance, and ResetPropertyCounter sets
 * that counter back to 0.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;

//<WritePropertyToPeXml Property="FuncName_Value">Name</WritePropertyToPeXml>
namespace SafePLC.MVVM.Model
{
    class WritePropertyToPeXmlInstruction : BaseInstruction
    {
        private string _propertyPrefix;
        /// <summary>
        /// Static, so numbering runs on across all instances and evaluations and restarts only when
        /// ResetPropertyCounter is called.
        /// </summary>
        static private int _propertyCounter = 0;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
            // Is present?
            if (string.IsNullOrEmpty(inputs[_propertyPrefix + "_Active_Users"] as string))
            {
                // A missing or empty active-users string means nothing is appended and the counter
                // does not advance.
                return null;
            }

            // Only an explicit false hides the property; a null or non-bool Visible value leaves
            // it written.
            if (inputs[_propertyPrefix + "_Value" + ".Visible"] is bool && !(bool)inputs[_propertyPrefix + "_Value" + ".Visible"])
            {
                return null;
            }

            // The content expression is evaluated before the document checks, so the evaluation
            // runs even when no XML is written afterwards.
            string str = EvaluateInputAsString(Right, inputs, ref error);

            #region XmlDocument
            if (!inputs.ContainsKey("XmlDocument") || inputs["XmlDocument"] == null || !(inputs["XmlDocument"] is XmlDocument))
            {
                error += "Missing XmlDocument in inputs.\r\n";
                return null;
            }

            XmlDocument xmlDocument = (XmlDocument)inputs["XmlDocument"];
            #endregion  // XmlDocument

            #region ParentXmlElement
            if (!inputs.ContainsKey("ParentXmlElement") || inputs["ParentXmlElement"] == null || !(inputs["ParentXmlElement"] is XmlElement))
            {
                error += "Missing parent XElement in inputs.\r\n";
                return null;
            }

            XmlElement xmlParentElement = (XmlElement)inputs["ParentXmlElement"];
            #endregion  // ParentXmlElement
            
            // <Parameter Nbr="0">
            XmlElement property = xmlDocument.CreateElement("Parameter");
            // Nbr takes the counter value before the increment, so the first Parameter after a
            // reset is numbered 0, the next 1.
            xmlParentElement.AppendChild(property);
            property.SetAttribute("Nbr", _propertyCounter.ToString());
            ++_propertyCounter;

            // <PMT_ID Type="str">
            XmlElement element = xmlDocument.CreateElement("PMT_ID");
            property.AppendChild(element);
            element.SetAttribute("Type", "str");
            // The evaluated text is wrapped in angle brackets, so "Speed" becomes "<Speed>";
            // InnerText escapes the brackets when serialized.
            element.InnerText = "<" + str + ">";

            // <DispTxt Type="str"></DispTxt>
            element = xmlDocument.CreateElement("DispTxt");
            property.AppendChild(element);
            element.SetAttribute("Type", "str");
            // DispTxt is filled only when IsUsedDefaultValue is explicitly false and the name is a
            // non-empty string; otherwise it stays empty.
            if (inputs[_propertyPrefix + "_" + "Name" + ".IsUsedDefaultValue"] is bool && !(bool)inputs[_propertyPrefix + "_" + "Name" + ".IsUsedDefaultValue"]
                && !string.IsNullOrEmpty(inputs[_propertyPrefix + "_" + "Name"] as string))
            {
                element.InnerText = (string)inputs[_propertyPrefix + "_" + "Name"];
            }

            // <Descr Type="str"></Descr>
            element = xmlDocument.CreateElement("Descr");
            property.AppendChild(element);
            element.SetAttribute("Type", "str");
            if (!string.IsNullOrEmpty(inputs[_propertyPrefix + "_" + "Description"] as string))
            {
                element.InnerText = (string)inputs[_propertyPrefix + "_" + "Description"];
            }

            // <Min Type="dbl"></Min>
            element = xmlDocument.CreateElement("Min");
            property.AppendChild(element);
            element.SetAttribute("Type", "dbl");
            // A string is copied as is, and an int or double goes through ToStringInvariant; null
            // or any other type leaves Min empty.
            if (inputs[_propertyPrefix + "_Minimum"] is string)
            {
                element.InnerText = (string)inputs[_propertyPrefix + "_Minimum"];
            }
            else if (inputs[_propertyPrefix + "_Minimum"] is int)
            {
                element.InnerText = ((int)inputs[_propertyPrefix + "_" + "Minimum"]).ToStringInvariant();
            }
            else if (inputs[_propertyPrefix + "_Minimum"] is double)
            {
                element.InnerText = ((double)inputs[_propertyPrefix + "_" + "Minimum"]).ToStringInvariant();
            }

            // <Max Type="dbl"></Max>
            element = xmlDocument.CreateElement("Max");
            property.AppendChild(element);
            element.SetAttribute("Type", "dbl");
            // Same type order as Min: string first, then int, then double.
            if (inputs[_propertyPrefix + "_" + "Maximum"] is string)
            {
                element.InnerText = (string)inputs[_propertyPrefix + "_" + "Maximum"];
            }
            else if (inputs[_propertyPrefix + "_" + "Maximum"] is int)
            {
                element.InnerText = ((int)inputs[_propertyPrefix + "_" + "Maximum"]).ToStringInvariant();
            }
            else if (inputs[_propertyPrefix + "_" + "Maximum"] is double)
            {
                element.InnerText = ((double)inputs[_propertyPrefix + "_" + "Maximum"]).ToStringInvariant();
            }

            // <Unit Type="str"></Unit>
            element = xmlDocument.CreateElement("Unit");
            property.AppendChild(element);
            element.SetAttribute("Type", "str");
            if (!string.IsNullOrEmpty((inputs[_propertyPrefix + "_" + "Unit"] as string)))
            {
                element.InnerText = (string)inputs[_propertyPrefix + "_" + "Unit"];
            }

            // <IgnoreAttrb Type="str"></IgnoreAttrb>
            element = xmlDocument.CreateElement("IgnoreAttrb");
            property.AppendChild(element);
            element.SetAttribute("Type", "str");
            // IgnoreAttrb always gets the fixed text "Axis".
            element.InnerText = "Axis";
           
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WritePropertyToPeXmlInstruction result = new WritePropertyToPeXmlInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // The content is the PMT_ID expression, which Evaluate resolves with
            // EvaluateInputAsString.
            result.Right = parentNode.Value;
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "PMT_ID is not defined in WritePropertyToPeXmlInstruction instruction.");
                return null;
            }

            // PropertyPrefix
            XAttribute attribute = parentNode.Attribute("Property");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                const string valueString = "_Value";
                // For Property="Speed_Value" the prefix becomes "Speed"; "Speed" alone has no
                // suffix and is rejected.
                if (attribute.Value.EndsWith(valueString))
                {
                    result._propertyPrefix = attribute.Value.Substring(0, attribute.Value.Length - valueString.Length);
                }
                else
                {
                    result.AddErrorLine(ref error, "Property attribute in WritePropertyToPeXmlInstruction must contains property name with _Value postfix.");
                    return null;
                }
            }
            else
            {
                result.AddErrorLine(ref error, "PropertyPrefix attribute in WritePropertyToPeXmlInstruction instruction missing or empty.");
                return null;
            }

            // These are the keys Evaluate reads with the dictionary indexer, which throws on a
            // missing key, so all of them must exist. Any values already stored under them are
            // reset to null.
            inputs[result._propertyPrefix + "_Active_Users"] = null;
            inputs[result._propertyPrefix + "_Name"] = null;
            inputs[result._propertyPrefix + "_Name" + ".IsUsedDefaultValue"] = null;
            inputs[result._propertyPrefix + "_Value" + ".Visible"] = null;
            inputs[result._propertyPrefix + "_Minimum"] = null;
            inputs[result._propertyPrefix + "_Maximum"] = null;
            inputs[result._propertyPrefix + "_Unit"] = null;
            inputs[result._propertyPrefix + "_" + "Description"] = null;

            // Names referenced in the content are added to inputs as well, so
            // EvaluateInputAsString can resolve them.
            BaseInstruction.FillInputs(result.Right, inputs, ref error, result);

            return result;
        }

        public static void ResetPropertyCounter()
        {
            // Restarts Parameter numbering at 0 for the next evaluation.
            _propertyCounter = 0;
        }
    }
}
