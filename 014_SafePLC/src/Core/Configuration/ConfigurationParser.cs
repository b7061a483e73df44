/*
 * Reads a configuration XML file into _propertyDictionary, which maps a path to the position and
 * type of one property. Under the root element named by CfgNames.BaseStruct, GetXmlNode splits
 * each of the Supervision, AchsBG and Timer sections into a value node, marked by an Id or Axis
 * attribute, and an optional data-type node of the same name. ParseFunction walks the value tree
 * and the data-type tree side by side, adding each Id or Axis level to the path, and ParseProperty
 * stores each leaf. The first failure returns false and leaves the entries added so far.
 */
using System;
using System.Collections.Generic;
using System.Xml;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Configuration
{
    class ConfigurationParser
    {
        #region New Config

        /// <summary>
        /// Key example: "AchsBG Axis=1/Limit Id=2/Speed". A repeated key makes ParseProperty fail.
        /// </summary>
        public Dictionary<string, CfgProperty> _propertyDictionary = new Dictionary<string, CfgProperty>();

        public bool ParseConfiguration(string fileName)
        {
            XmlDocument parserDocument = new XmlDocument();
            // With no resolver, DTDs or entities that point to external resources are not fetched
            // while loading.
            parserDocument.XmlResolver = null;
            try
            {
                parserDocument.Load(fileName);
            }
            catch (Exception)
            {
                // A load error of any kind simply returns false.
                return false;
            }

            XmlElement dataElement = parserDocument[CfgNames.BaseStruct];
            if (dataElement == null)
            {
                return false;
            }

            XmlNode dataNode = null;
            XmlNode dataNodeDataType = null;
            
            //Supervisions
            if (GetXmlNode(dataElement, CfgNames.Supervision, out dataNode, out dataNodeDataType))
            {
                // Sections missing from the file are skipped, not treated as errors.
                if (!ParseFunction("", dataNode, dataNodeDataType))
                {
                    return false;
                }
            }

            //AchsBG V2
            if (GetXmlNode(dataElement, CfgNames.AchsBG, out dataNode, out dataNodeDataType))
            {
                if (!ParseFunction("", dataNode, dataNodeDataType))
                {
                    return false;
                }
            }

            //Timer
            if (GetXmlNode(dataElement, CfgNames.Timer, out dataNode, out dataNodeDataType))
            {
                if (!ParseFunction("", dataNode, dataNodeDataType))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// Gets the node corresponding to element name (child of parent).
        /// if not found, we set the xmlNode and xmlNodeDatatype to null
        /// </summary>
        /// <param name="parent">Xml parent node.</param>
        /// <param name="elementName">Element name.</param>
        /// <param name="childDataType">Xml node datatype.</param>
        /// <param name="child">Xml node child.</param>
        /// <returns>True if node was found.</returns>
        private bool GetXmlNode(XmlNode parent, string elementName, out XmlNode child, out XmlNode childDataType)
        {
            child = null;
            childDataType = null;

            // A child without Id and Axis is the data-type node and any other is the value node, a
            // later one replacing an earlier. The scan stops at the first complete pair and
            // returns true whenever a value node was found, with or without a data-type node.
            foreach (XmlNode xmlNode in parent.ChildNodes)
            {
                if (xmlNode.Name == elementName)
                {
                    if (xmlNode.Attributes[CfgNames.ID] == null && xmlNode.Attributes[CfgNames.Axis] == null)
                    {
                        childDataType = xmlNode;
                    }
                    else
                    {
                        child = xmlNode;
                    }

                    if (child != null && childDataType != null)
                    {   
                        return true;
                    }
                }
            }

            return (child != null);
        }

        /// <summary>
        /// Parserfunction.
        /// </summary>
        /// <param name="parentPath">Path to reach parent node.</param>
        /// <param name="parentNode">Parent node.</param>
        /// <param name="parentNodeDataType">Datatype node to get property info.()</param>
        /// <returns>true if success. false if error occours.</returns>
        public bool ParseFunction(string parentPath, XmlNode parentNode, XmlNode parentNodeDataType)
        {
            // Id and Axis values that fail to parse count as absent, as does a written value of
            // -1.
            int axis = -1;
            int id = -1;

            XmlAttribute idAttrib = parentNode.Attributes[CfgNames.ID];
            if (idAttrib != null)
            {
                if (!MathUtils.TryParseIntegerOrHexNumber(idAttrib.Value, out id))
                {
                    id = -1;
                }
            }

            XmlAttribute axisAttrib = parentNode.Attributes[CfgNames.Axis];
            if (axisAttrib != null)
            {
                if (!MathUtils.TryParseIntegerOrHexNumber(axisAttrib.Value, out axis))
                {
                    axis = -1;
                }
            }

            //On a une propriété --> on l'ajoute dans notre dictionnaire
            if (axis == -1 && id == -1)
            {
                // A node with neither attribute is a leaf property, except at the top, where an
                // empty parent path means there is nothing to store.
                if (String.IsNullOrEmpty(parentPath))
                {
                    //UnknownDataStructure root node
                    return true;
                }

                return ParseProperty(parentPath, parentNode, parentNodeDataType);
            }

            //On a un Axis ou BG.
            string newParentPath = parentPath + parentNode.Name;
            // Example: <Limit Axis="1" Id="2"> under "AchsBG Axis=0/" gives "AchsBG Axis=0/Limit
            // Axis=1 Id=2/".
            if (axis != -1)
            {
                newParentPath = newParentPath + " Axis=" + axis.ToString();
            }

            if (id != -1)
            {
                newParentPath = newParentPath + " Id=" + id.ToString();
            }
            newParentPath += "/";

            //On parcours chaque sous noeud.
            foreach (XmlNode childNode in parentNode.ChildNodes)
            {
                XmlNode childNodeDataType = null;
                // The data-type tree is followed by element name: the first child of the same
                // name, or null when there is none.
                if (parentNodeDataType != null)
                {
                    childNodeDataType = parentNodeDataType[childNode.Name];
                }

                if (!ParseFunction(newParentPath, childNode, childNodeDataType))
                {
                    return false;
                }
            }

            return true;
        }

        public bool ParseProperty(string parentPath, XmlNode parentNode, XmlNode parentNodeDataType)
        {
            // The key is the parent path plus the node name, for example "Timer Id=3/Delay".
            string propertyName = parentPath + parentNode.Name;

            CfgProperty prop = new CfgProperty();

            //Flags pour savoir si on a eu les infos. (Ex: Un export def est valable sans datatype associé)
            bool writeByteOffs = false;
            bool writeBitOffs = false;
            bool writeBitLength = false;
            bool writeDataList = false;
            bool writeDataType = false;

            // ByteOffs, BitOffs and BitLength must parse as numbers, or the whole parse fails.
            // DataList is kept as text, and values the XML does not give stay 0 or null.
            foreach (XmlNode checkNode in parentNode.ChildNodes)
            {
                int outInt;
                if (checkNode.Name == CfgNames.ByteOffs)
                {
                    if (MathUtils.TryParseIntegerOrHexNumber(checkNode.InnerText, out outInt))
                    {
                        prop.ByteOffs = outInt;
                        writeByteOffs = true;
                    }
                    else
                    {
                        return false;
                    }
                    continue;
                }

                if (checkNode.Name == CfgNames.BitOffs)
                {
                    if (MathUtils.TryParseIntegerOrHexNumber(checkNode.InnerText, out outInt))
                    {
                        prop.BitOffs = outInt;
                        writeBitOffs = true;
                    }
                    else
                    {
                        return false;
                    }
                    continue;
                }

                if (checkNode.Name == CfgNames.BitLength)
                {
                    if (MathUtils.TryParseIntegerOrHexNumber(checkNode.InnerText, out outInt))
                    {
                        prop.BitLength = outInt;
                        writeBitLength = true;
                    }
                    else
                    {
                        return false;
                    }
                    continue;
                }

                if (checkNode.Name == CfgNames.DataList)
                {
                    prop.DataList = checkNode.InnerText;
                    writeDataList = true;
                }
            }


            //On cherche le datatype dans la struture dataTypes
            if (parentNodeDataType != null && parentNodeDataType[CfgNames.Typ] != null)
            {
                // The type comes from the Typ child of the data-type node and is used only if it
                // names a DataType value. A General_flags node gets a 16-bit short only when there
                // is no Typ at all.
                int typeInt = 0;
                if (MathUtils.TryParseIntegerOrHexNumber(parentNodeDataType[CfgNames.Typ].InnerText, out typeInt) && Enum.IsDefined(typeof(DataType), typeInt))
                {
                    prop.DataType = (DataType)typeInt;
                    writeDataType = true;
                }
            }
            else if (parentNode.Name == CfgNames.General_flags)
            {
                prop.DataType = DataType.TypeShort16Bit;
                writeDataType = true;
            }

            // A path already stored fails the parse instead of being overwritten.
            if (_propertyDictionary.ContainsKey(propertyName))
            {
                return false;
            }

            _propertyDictionary.Add(propertyName, prop);
            return true;
        }

        #endregion New Config
    }


}
