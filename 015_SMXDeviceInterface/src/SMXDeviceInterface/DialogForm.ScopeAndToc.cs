/*
 * Builds the oscilloscope control on the dialog's scope tab and fills the shared parameter XML
 * document held by the parent class from table-of-contents structures. BuildTocoffsets walks the
 * TOC tree and hands each structure to BuildXMLCat, which looks up its class-id definition and
 * passes it to AssembleXMLCat. AssembleXMLCat first renders the listed sub-structures through
 * Render_Subdata, then finds or creates a category node under the document root. It then expands
 * the matching StructureDefinitions entry through SubNodeTraverse and SubNodeParameter, which
 * write absolute byte offsets into the generated elements. Every generated node is created by, and
 * appended into, that one document, so repeated passes add to what earlier passes built.
 */
using System;
using System.Xml;
using System.Xml.XPath;
using Microsoft.Win32;
using System.Linq;
using System.Windows.Forms;
using System.Drawing;
using TocExtractor;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        #region Public
        /// <summary>
        /// Returns true without creating anything when the startup parameters disable the scope,
        /// and false if any step throws. After a failure ScopeControl may already be assigned and
        /// added to the tab page, because those steps come first.
        /// </summary>
        public bool initScopeControl(bool InAnalogFunctions = true)
        {
            if (MyParentClass.StartupParameter.DisableScope)
                return true;

            try
            {
                ScopeControl =
                    new Scope.ScopeControl(InAnalogFunctions) {Device_Type = MyParentClass.Device_Type, DeviceSubId = MyParentClass.DeviceId};

                ScopeControl.InitSchemaComboBox(InAnalogFunctions);

                ScopetabPage.Controls.Add(ScopeControl);

                ScopeControl.CurrentAccessID = 1;
                ScopeControl.CurrentAxis = 1;


                // SCP device types get the SCP speed-encoder schema, and every other type gets the
                // plain speed-encoder schema.
                if (MyParentClass.Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
                    ScopeControl.CurrentSchema = Scope.ScopeControl.ScopeType.eSpeedEncoderSCP;
                else
                    ScopeControl.CurrentSchema = Scope.ScopeControl.ScopeType.eSpeedEncoder;

                ScopeControl.Dock = DockStyle.Fill;
                ScopeControl.LanguageID = 0;
                ScopeControl.Location = new Point(0, 0);
                ScopeControl.Name = "ScopeControl";
                ScopeControl.Size = new Size(1028, 523);
                ScopeControl.SplitterDistance = 291;
                ScopeControl.TabIndex = 0;
                ScopeControl.OnDeviceChange += ScopeControl_OnDeviceChange;
                ScopeControl.OnAxisChange += ScopeControl_OnAxisChange;
                ScopeControl.OnAccessIDChange += ScopeControl_OnAccessIDChange;
                ScopeControl.SetConnection = ConnectClass;


                // Add startup parameter to scope
                //

                if (MyParentClass.StartupParameter_Ex != null)
                    ScopeControl.ExtendedPI = MyParentClass.StartupParameter_Ex.ExtendedPI;


                // Set scope parameter according to device type
                //

                if (MyParentClass.DeviceId == "ID_Dev_LTI" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_3A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_3A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_3A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_3A")
                {
                    // Ids ending in _3A allow three axes, _2A two and _1A one, each with one
                    // device and 64 access ids. The three id sets do not overlap, so at most one
                    // block applies. An id in none of them keeps whatever limits the control sets
                    // itself.
                    ScopeControl.MaxDevice = 1;
                    ScopeControl.MaxAccessID = 64;
                    ScopeControl.MaxAxis = 3;
                }
                if (MyParentClass.DeviceId == "ID_Dev_SDC_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_2A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_2A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_2A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_2A")
                {
                    ScopeControl.MaxDevice = 1;
                    ScopeControl.MaxAccessID = 64;
                    ScopeControl.MaxAxis = 2;
                }
                if (MyParentClass.DeviceId == "ID_Dev_SDC_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_HDSL_1A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_SinCos_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_RHDSL_1A" ||
                    MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_1A" || MyParentClass.DeviceId == "ID_Dev_SDC_Resolver_1A")
                {
                    ScopeControl.MaxDevice = 1;
                    ScopeControl.MaxAccessID = 64;
                    ScopeControl.MaxAxis = 1;
                }
                return true;
            }
            catch
            {
                return false;
            }
        }
        #endregion

        #region Private
        /// <summary>
        /// Expands a definition node whose Struct attribute names an entry under
        /// StructureDefinitions, so SubNode must carry that attribute. Children that themselves
        /// carry Struct recurse, and the rest become leaf parameters. ShiftOffset plus this node's
        /// Offset is passed down, so offsets accumulate along the path. For example, an outer
        /// Offset of 8 and an inner struct Offset of 4 give its parameters a ShiftOffset of 12.
        /// </summary>
        private XmlNode SubNodeTraverse(CStruct tocs, XmlNode SubNode, int ShiftOffset = 0, XmlNode item = null)
        {
            // With no target, a fresh element named after the definition node is built.
            // AssembleXMLCat passes its category node instead, so the expanded children land
            // directly inside it.
            if(item == null)
            item = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, SubNode.Name, "");
            
            XmlNode pmt_root = MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode def_root = pmt_root["StructureDefinitions"];
            string att_val = SubNode.Attributes["Struct"].Value;
            int offset = 0;
            // An unknown structure name yields the element unchanged, with no Id and no children.
            if (def_root[att_val] == null)
                return item;

            // TryParse leaves offset at 0 when the attribute is not a number.
            if (SubNode.Attributes["Offset"] != null)
                int.TryParse(SubNode.Attributes["Offset"].Value, out offset);

            // ArrayIndex is copied as an Id attribute on the generated element; a non-numeric
            // value becomes "0".
            if (SubNode.Attributes["ArrayIndex"] != null)
            {
                int aIdx = 0;
                int.TryParse(SubNode.Attributes["ArrayIndex"].Value, out aIdx);
                XmlAttribute new_attr = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                new_attr.InnerText = aIdx.ToString();
                item.Attributes.Append(new_attr);
            }

            foreach (XmlNode child in def_root[att_val])
            {
                // Recursive calls pass no target, so each nested structure gets its own new
                // element appended here.
                if (child.Attributes["Struct"] != null && child.Attributes["Struct"].Value != null)
                    item.AppendChild(SubNodeTraverse(tocs, child, ShiftOffset + offset));
                else
                    item.AppendChild(SubNodeParameter(tocs, child, ShiftOffset + offset));
            }
            return item;
        }

        /// <summary>
        /// Depth-first search for a struct whose type name matches case-insensitively, returning
        /// its offset. It descends only through arrays, not into non-matching structs, and returns
        /// 0 when nothing matches.
        /// </summary>
        private int GetStructureOffset(CStruct tocs, string StructureName)
        {
            int rValue = 0;
            if ((tocs.CDataType == CDataType.Struct) && (tocs.TypeName.ToUpper() == StructureName.ToUpper()))
                return tocs.Offset;
            else if (tocs.CDataType == CDataType.Array)
                foreach (CStruct s in tocs.DataList)
                {
                    rValue = GetStructureOffset(s, StructureName);
                    if (rValue != 0)
                        return rValue;
                }
            return rValue;
        }

        /// <summary>
        /// Builds the leaf element for one parameter definition. ByteOffs is the structure's TOC
        /// offset plus the parameter's own Offset plus the accumulated ShiftOffset. For example,
        /// 100 + 2 + 12 gives "114".
        /// </summary>
        private XmlNode SubNodeParameter(CStruct tocs, XmlNode SubNode, int ShiftOffset = 0)
        {
            XmlNode item = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, SubNode.Name, "");
            XmlNode ByteOffs_Node = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "ByteOffs", "");
            XmlNode BitOffs_Node = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "BitOffs", "");
            
            int byteOffsetValue = 0;
            if (SubNode.Attributes["Offset"] != null)
                int.TryParse(SubNode.Attributes["Offset"].InnerText, out byteOffsetValue);
            
            ByteOffs_Node.InnerText = (tocs.Offset + byteOffsetValue + ShiftOffset).ToString();

            BitOffs_Node.InnerText = "0"; // offsets according the mask(bitmaske) are in the XML-Definitions

            int bitLenghth = 0;
            if (SubNode.Attributes["BitLength"] != null)
                int.TryParse(SubNode.Attributes["BitLength"].InnerText, out bitLenghth);

            XmlNode BitLength_Node = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "BitLength", "");
            BitLength_Node.InnerText = bitLenghth.ToString();
            
            // ByteOffs is appended first, so it precedes the copied definition children.
            item.AppendChild(ByteOffs_Node);

            // Each child element of the definition is copied by name and text only; its attributes
            // and nested elements are not copied.
            foreach (XmlNode child in SubNode.ChildNodes)
            {
                XmlNode sub_node_child = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, child.Name, "");
                sub_node_child.InnerText = child.InnerText;
                item.AppendChild(sub_node_child);
            }

            // Default BitOffs and BitLength are appended only when the copied children did not
            // already supply them, so each appears once.
            if (item["BitOffs"] == null)
                item.AppendChild(BitOffs_Node);

            if (item["BitLength"] == null)
                item.AppendChild(BitLength_Node);

            // The condition becomes an absolute offset prefixed to the condition text, without the
            // parameter's own Offset. For example, a TOC offset of 100, a shift of 12 and a
            // conditionoffset of 3 with condition "==1" give "115==1". Both attributes are
            // required.
            if ((SubNode.Attributes["condition"] != null) && (SubNode.Attributes["conditionoffset"] != null))
            {
                int offset = 0;
                int.TryParse(SubNode.Attributes["conditionoffset"].Value, out offset);
                XmlAttribute new_attr = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("condition");
                new_attr.Value = (tocs.Offset + ShiftOffset + offset).ToString() + SubNode.Attributes["condition"].Value;
                item.Attributes.Append(new_attr);
            }
            if (SubNode.Attributes["conditionParam"] != null)
            {
                XmlAttribute new_attr = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("conditionParam");
                new_attr.Value = SubNode.Attributes["conditionParam"].Value;
                item.Attributes.Append(new_attr);
            }
            // Each comma-separated dependency value is shifted by the offset of the structure
            // named in dependencyStruct. For example, "4,8" with that structure at 200 gives
            // "204,208". Entries that are not numbers are dropped, and a structure that is not
            // found adds 0.
            if(SubNode.Attributes["dependencyStruct"] != null)
            {
               int offset = GetStructureOffset(tocs, SubNode.Attributes["dependencyStruct"].Value);
                if (SubNode.Attributes["dependency"] != null)
                {
                    string[] depVals = SubNode.Attributes["dependency"].Value.Split(',');
                    XmlNode depNode = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "dependency", "");
                    for (int n = 0; n < depVals.Length; n++)
                    {
                        int val = 0;
                        if (int.TryParse(depVals[n], out val))
                        {
                            val += offset;
                            depNode.InnerText += val.ToString();
                            if(n != depVals.Length-1)
                                depNode.InnerText+=",";
                        }
                    }
                    item.AppendChild(depNode);
                }
            }
            return item;
        }

        /// <summary>
        /// Sub-structures listed in the class definition are rendered before this structure's own
        /// category node. A definition with an empty category only triggers that sub-rendering.
        /// </summary>
        private void AssembleXMLCat(CStruct tocs, ClassID_Def CID, int Index = 0)
        {
            XmlNode pmt_root = MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode def_root = pmt_root["StructureDefinitions"];

            if (def_root[tocs.TypeName] == null)
                return;

            // Matches each listed sub-structure to the data element of the same name. The outer
            // loop runs over the definitions, so a name listed twice is rendered twice.
            foreach (ClassID_Def subdef in CID.Sub_Struct)
                foreach (CData data in tocs.DataList)
                {
                    if (data.Name == subdef.CStruct)
                        Render_Subdata(data, subdef);
                }

            if (CID.PMT_Cat == "")
                return;

            // The Id is the caller's index, except for a DEVICE category, where it counts the
            // existing root nodes of that exact name that carry Axis. For example, two such nodes
            // give Id "2".
            int cnt = Index;
            if (CID.PMT_Cat.ToUpper() == "DEVICE")
            {
                cnt = 0;
                foreach (XmlNode n in pmt_root)
                    if ((n.Name == CID.PMT_Cat) && (n.Attributes["Axis"] != null))
                        cnt++;
            }

            // Reuses the first category node that has Axis but no Id yet. Otherwise the
            // reference-equality test below detects that nothing was found.
            foreach (XmlNode n in pmt_root)
                if ((n.Name == CID.PMT_Cat) && (n.Attributes["Axis"] != null) && (n.Attributes["Id"] == null))
                {
                    pmt_root = n;
                    break;
                }
            if (pmt_root == MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement)
            {
                XmlNode node_cat = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, CID.PMT_Cat, "");
                node_cat.Attributes.Append(MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Axis"));
                node_cat.Attributes["Axis"].InnerText = "0";
                // Between these two checks the new node is always attached to the root exactly
                // once.
                if (pmt_root[CID.PMT_Cat] == null)
                    pmt_root.AppendChild(node_cat);
                if (node_cat.ParentNode == null)
                    pmt_root.AppendChild(node_cat);
                pmt_root = node_cat;
            }

            // A non-empty PMT_name adds a fresh child on every call, so repeated calls produce
            // sibling elements.
            if(CID.PMT_name != "")
            {
                XmlNode node = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, CID.PMT_name, "");
                pmt_root.AppendChild(node);
                pmt_root = node;
            }

            if (def_root == null)
                return;

            if (def_root[tocs.TypeName] == null)
                return;

            // Only the names of the definition's attributes matter here. Their values are replaced
            // by the TOC offset, the TOC size or the computed Id.
            foreach (XmlAttribute attr in def_root[tocs.TypeName].Attributes)
            {
                if (attr.Name == "PeripherieByteOffset")
                {
                    XmlAttribute node_offs = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("PeripherieByteOffset");
                    node_offs.InnerText = tocs.Offset.ToString();
                    pmt_root.Attributes.Append(node_offs);
                }
                if (attr.Name == "PeripherieByteLength")
                {
                    XmlAttribute node_lgth = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("PeripherieByteLength");
                    node_lgth.InnerText = tocs.Size.ToString();
                    pmt_root.Attributes.Append(node_lgth);
                }
                if (attr.Name == "Id")
                {
                    XmlAttribute node_lgth = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                    node_lgth.InnerText = cnt.ToString();
                    pmt_root.Attributes.Append(node_lgth);
                }
            }

            // The category or name node is passed as the target, so the definition's children are
            // appended into it. The definition element itself must carry a Struct attribute.
            SubNodeTraverse(tocs, def_root[tocs.TypeName], 0, pmt_root);
        }

        /// <summary>
        /// Arrays are flattened recursively. A struct is rendered only when its name equals the
        /// definition's category name, and it always gets index 0.
        /// </summary>
        private void Render_Subdata(CData data, ClassID_Def type)
        {
            if (data.CDataType == CDataType.Array)
                foreach (CData arraydata in ((CArray)data).DataList)
                    Render_Subdata(arraydata, type);
            if ((data.CDataType == CDataType.Struct) && (data.Name == type.PMT_Cat))
                AssembleXMLCat(data as CStruct, type);
        }

        /// <summary>
        /// Structures without a class-id definition under their name are skipped silently.
        /// </summary>
        private void BuildXMLCat(CStruct tocs, int Index = 0)
        {
            if (!MyParentClass.ClassId_Definitions.ContainsKey(tocs.Name))
                return;

            ClassID_Def cid_def = MyParentClass.ClassId_Definitions[tocs.Name];
            AssembleXMLCat(tocs, cid_def, Index);
        }

        /// <summary>
        /// Locates or creates the category node for the "HEAD" class definition in the same way as
        /// AssembleXMLCat, then optionally adds a PMT_name child.
        /// </summary>
        private void BuildTocHeaderoffsets(TocHead toc)
        {
            ClassID_Def head_def = MyParentClass.ClassId_Definitions["HEAD"];
            XmlNode pmt_root = MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode def_root = pmt_root["StructureDefinitions"];

            if (head_def.PMT_Cat == "")
                return;

            foreach (XmlNode n in pmt_root)
                if ((n.Name == head_def.PMT_Cat) && (n.Attributes["Axis"] != null) && (n.Attributes["Id"] == null))
                {
                    pmt_root = n;
                    break;
                }
            if (pmt_root == MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement)
            {
                XmlNode node_cat = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, head_def.PMT_Cat, "");
                node_cat.Attributes.Append(MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Axis"));
                node_cat.Attributes["Axis"].InnerText = "0";
                if (pmt_root[head_def.PMT_Cat] == null)
                    pmt_root.AppendChild(node_cat);
                // Appends the new node again when the first root child with that name lacks an
                // Axis attribute.
                if (pmt_root[head_def.PMT_Cat].Attributes["Axis"] == null)
                    pmt_root.AppendChild(node_cat);
                pmt_root = node_cat;
            }
            XmlNode node_ = pmt_root;
            if (head_def.PMT_name != "")
            {
                node_ = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, head_def.PMT_name, "");
                pmt_root.AppendChild(node_);
                pmt_root = node_;
            }

            if (def_root == null)
                return;

            if (def_root[head_def.Name] == null)
                return;

            // A node created above carries no Struct attribute; the head's own structure is used then.
            string att_val = node_.Attributes["Struct"] != null ? node_.Attributes["Struct"].Value : head_def.Name;
            int offset = 0;
            if (def_root[att_val] == null)
                return;
            if (node_.Attributes["Offset"] != null)
                int.TryParse(node_.Attributes["Offset"].Value, out offset);

            XmlNode item = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, node_.Name, "");
            if (node_.Attributes["ArrayIndex"] != null)
            {
                int aIdx = 0;
                int.TryParse(node_.Attributes["ArrayIndex"].Value, out aIdx);
                XmlAttribute new_attr = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                new_attr.InnerText = aIdx.ToString();
                item.Attributes.Append(new_attr);
            }

            foreach (XmlNode child in def_root[att_val])
            {
            }
        }

        /// <summary>
        /// Depth-first walk over the TOC tree. Within each entry, nested headers are processed
        /// before the entry's own structures. A structure's position in its entry's list becomes
        /// the Index that AssembleXMLCat uses as its Id outside the DEVICE category.
        /// </summary>
        private void BuildTocoffsets(TocHead toc)
        {
            // A null head ends the recursion for that branch.
            if (toc == null)
                return;

            foreach (TocEntry entry in toc.Get_entries)
            {
                foreach (TocHead head in entry.Get_headers)
                    BuildTocoffsets(head);
                for (int n = 0; n < entry.Get_cstruct.Count; n++)
                {
                    BuildXMLCat(entry.Get_cstruct[n], n);
                }
            }
        }
        #endregion
    }
}
