using System;
using System.Xml;
using System.Collections.Generic;
using System.Windows.Controls;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.Core;
using SafePLC.Core.Utilities;
#if DEBUG
#endif

namespace SafePLC.Core.Configuration
{
    class ConfigurationParser
    {
        public bool ParseConfiguration(string fileName)
        {
            XmlDocument doc = new XmlDocument();
            doc.XmlResolver = null;
            try
            {
                doc.Load(fileName);
            }
            catch (Exception)
            {
                return false;
            }
            XmlElement root = doc[CfgNames.BaseStruct];
            if (root == null)
            {
                return false;
            }
            XmlNode node;
            XmlNode dataType;

            //go through root elements
            if (GetXmlNode(root, CfgNames.Supervision, out node, out dataType))
            {
                if(ParseFunction("", node, dataType) == false)
                {
                    return false;
                }
            }
            if (GetXmlNode(root, CfgNames.AchsBG, out node, out dataType))
            {
                if (ParseFunction("", node, dataType) == false)
                {
                    return false;
                }
            }
            if (GetXmlNode(root, CfgNames.Timer, out node, out dataType))
            {
                if (ParseFunction("", node, dataType) == false)
                {
                    return false;
                }
            }
            return true;
        }

        bool GetXmlNode(XmlNode parent, string elementName, out XmlNode child, out XmlNode childDataType)
        {
            child = null;
            childDataType = null;
            foreach (XmlNode childNode in parent.ChildNodes)
            {
                if (childNode.Name == elementName)
                {
                    //dataType has not defined ID, Axis property, the core should not go to that, only to values (however GetId is used sometimes, but in value area)
                    if (childNode.Attributes[CfgNames.ID] == null && childNode.Attributes[CfgNames.Axis] == null)
                    {
                        childDataType = childNode;
                    }
                    else
                    {
                        child = childNode;
                    }
                    if (child != null && childDataType != null)
                    {
                        return true;
                    }
                }
            }
            return child != null;
        }

        public bool ParseFunction(string parentPath, XmlNode parentNode, XmlNode parentNodeDataType)
        {
            int axisIndex = -1;
            int id = -1;
            XmlAttribute attribId = parentNode.Attributes[CfgNames.ID];
            if (attribId != null && MathUtils.TryParseIntegerOrHexNumber(attribId.Value, out id) == false)
            {
                id = -1;
            }
            XmlAttribute attribAxis = parentNode.Attributes[CfgNames.Axis];
            if (attribAxis != null && MathUtils.TryParseIntegerOrHexNumber(attribAxis.Value, out axisIndex) == false)
            {
                axisIndex = -1;
            }
            if (axisIndex == -1 && id == -1)
            {
                if (string.IsNullOrEmpty(parentPath))
                {
                    return true;
                }
                return ParseProperty(parentPath, parentNode, parentNodeDataType);
            }
            string path = parentPath + parentNode.Name;
            if (axisIndex != -1)
            {
                path += (" " + CfgNames.Axis + "=" + axisIndex);
            }
            if (id != -1)
            {
                path += (" " + CfgNames.ID + "=" + id);
            }
            path += "/";
            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                XmlNode childNodeDataType = null;
                if (parentNodeDataType != null)
                {
                    childNodeDataType = parentNodeDataType[childNode.Name];
                }
                if (ParseFunction(path, childNode, childNodeDataType) == false)
                {
                    return false;
                }
            }
            return true;
        }



        public Dictionary<string, CfgProperty> _propertyDictionary = new Dictionary<string, CfgProperty>();
        public bool ParseProperty(string parentPath, XmlNode parentNode, XmlNode parentNodeDataType)
        {
            string path = parentPath + parentNode.Name;
            CfgProperty prop = new CfgProperty();
            bool hasByteOffs = false;
            bool hasBitOffs = false;
            bool hasBitLength = false;
            bool hasDataList = false;
            bool hasType = false;

            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                if (childNode.Name == CfgNames.ByteOffs)
                {
                    int offs;
                    if (MathUtils.TryParseIntegerOrHexNumber(childNode.InnerText, out offs) == true)
                    {
                        prop.ByteOffs = offs;
                        hasByteOffs = true;
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (childNode.Name == CfgNames.BitOffs)
                {
                    int offs;
                    if (MathUtils.TryParseIntegerOrHexNumber(childNode.InnerText, out offs) == true)
                    {
                        prop.BitOffs = offs;
                        hasBitOffs = true;
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (childNode.Name == CfgNames.BitLength)
                {
                    int offs;
                    if (MathUtils.TryParseIntegerOrHexNumber(childNode.InnerText, out offs) == true)
                    {
                        prop.BitLength = offs;
                        hasBitLength = true;
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else if (childNode.Name == CfgNames.DataList)
                {
                    prop.DataList = childNode.InnerText;
                    hasDataList = true;
                    continue;
                }
            }

            if(parentNodeDataType != null && parentNodeDataType[CfgNames.Typ] != null)
            {
                int typeTmp = 0;
                if (MathUtils.TryParseIntegerOrHexNumber(parentNodeDataType[CfgNames.Typ].InnerText, out typeTmp) == true)
                {
                    if(Enum.IsDefined(typeof(DataType), typeTmp))
                    {
                        prop.DataType = (DataType)typeTmp;
                        hasType = true;
                    }
                }
            }
            else if(parentNode.Name == CfgNames.General_flags)
            {
                prop.DataType = DataType.TypeShort16Bit;
                hasType = true;
            }
            
            if (_propertyDictionary.ContainsKey(path))
            {
                return false;
            }
            _propertyDictionary.Add(path, prop);
            return true;
        }
    }
}
