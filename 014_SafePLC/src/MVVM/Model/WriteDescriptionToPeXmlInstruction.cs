/*
 * Adds one child element under the Description element of a parent XML element. The child is named
 * by the instruction's text content and filled either from a named input or from a literal. Parse
 * reads the content and the Property and Value attributes, requires at least one non-empty
 * attribute, and adds the Property name to the shared inputs with a null value. Evaluate needs an
 * XmlDocument under "XmlDocument" and an XmlElement under "ParentXmlElement" that has a
 * Description child. If any of these is missing, it adds a message to error and returns null
 * without writing anything.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using System.Xml.Linq;
using SafePLC.Core.Xml;
using SafePLC.MVVM.ViewModel.Document;


//<WriteDescriptionToPeXml Property="FuncName_Value">Name</WriteDescriptionToPeXml>
namespace SafePLC.MVVM.Model
{
    class WriteDescriptionToPeXmlInstruction : BaseInstruction
    {
        private string _property;
        private string _value;

        public override object Evaluate(Dictionary<string, object> inputs, LogicalDeviceVM device, ObjectVM item, ref string error)
        {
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

            // The XmlElement indexer returns the first child element named Description, or null
            // when there is none.
            XmlElement xmlParentDescriptionElement = ((XmlElement)inputs["ParentXmlElement"])["Description"];
            #endregion  // ParentXmlElement

            if (xmlParentDescriptionElement == null)
            {
                error += "Missing element Description.\r\n";
                return null;
            }

            // The element is appended before any text is set, so it stays in the output empty when
            // no text applies.
            var descriptionXmlElement = xmlDocument.CreateElement(Right.Trim());
            xmlParentDescriptionElement.AppendChild(descriptionXmlElement);

            // When both attributes are given, Property wins and Value is ignored.
            if (!string.IsNullOrEmpty(_property))
            {
                // The dictionary indexer throws if the key is absent; Parse adds this key to the
                // inputs dictionary it receives.
                var variable =  inputs[_property];
                // A non-empty string is written as is and a bool as "True" or "False"; an empty
                // string or any other type leaves the element empty.
                if (!string.IsNullOrEmpty(variable as string))
                {
                    descriptionXmlElement.InnerText = (string)variable;
                }
                else if (variable is bool)
                {
                    descriptionXmlElement.InnerText = ((bool)variable).ToString();
                }
            }
            else if (!string.IsNullOrEmpty(_value))
            {
                descriptionXmlElement.InnerText = _value;
            }
            // The only effect is the change to the XML, so the result is always null.
            return null;
        }

        public static BaseCode Parse(XElement parentNode, Dictionary<string, object> inputs, ref string error)
        {
            WriteDescriptionToPeXmlInstruction result = new WriteDescriptionToPeXmlInstruction();
            result.NodeLocationInfo = parentNode.GetLocationInfo();

            // Right holds the element's whole text value, which becomes the new element's name.
            result.Right = parentNode.Value;
            // Content made only of whitespace is rejected, because the name would be empty after
            // trimming.
            if (result.Right.Trim().Length == 0)
            {
                result.AddErrorLine(ref error, "WriteDescriptionToPeXmlInstruction instruction - missing content (it defines element name in PeXml).");
                return null;
            }

            // Property
            XAttribute attribute = parentNode.Attribute("Property");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._property = attribute.Value;
            }

            // Value
            attribute = parentNode.Attribute("Value");
            if (attribute != null && !string.IsNullOrEmpty(attribute.Value))
            {
                result._value = attribute.Value;
            }

            if (string.IsNullOrEmpty(result._property) && string.IsNullOrEmpty(result._value))
            {
                result.AddErrorLine(ref error, "Not found not empty attribute Property or Value in WriteDescriptionToPeXmlInstruction instruction.");
                return null;
            }
            
            if (!string.IsNullOrEmpty(result._property))
            {
                // Adds the name with a null placeholder, so the key exists when Evaluate reads it.
                inputs[result._property] = null;
            }
            return result;
        }
    }
}
