/*
 * Builds a parameter export for a device from two XML documents and writes it out through the
 * parent Device's CompilationHelper. loadTemplate runs first and turns the template document into
 * per-element dictionaries of parameter definitions: display texts, unit, limits, formulas, enum
 * names and dependencies. loadLayout then reads the layout document and pairs each parameter node
 * with its template definition. It reads the device value and any user overrides from PMT
 * sections, and groups the resulting ExportLayoutObject items under one TreeView node per element
 * name and index. ExportLayout later writes the edited values back into the layout XML, registers
 * struct, TOC and configuration entries, and compiles either the PMT or the plain export.
 */
using SMXDeviceInterface.Tools;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using System.Xml;
using LibSMXReport;
using LibSMXReport.Handler.Tools;
using System.IO;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Holds the state shared across loading and export: the template dictionary, the layout
    /// document, the tree-node-to-items map and the ToCStructure data. The load methods fill these
    /// fields and ExportLayout consumes them.
    /// </summary>
    public class ExportDataClass
    {
        /// <summary>
        /// Used both as the XML tag name of the per-parameter override section and as the mode
        /// passed to Compile for a PMT build; Export is the mode for the other build.
        /// </summary>
        public static String PMT = "PMT";
        public static String Export = "Export";
        public Device MyParentClass = null;
        /// <summary>
        /// Keyed by template element tag name. Only loadTemplate fills it and getTempateObject
        /// reads it, so it stays null until loadTemplate has run with a non-null document.
        /// </summary>
        private Dictionary<string, ExportTemplateObject> ExportTemplateObjects;
        private Dictionary<string, TreeNode> _treeNodes;
        /// <summary>
        /// Maps each TreeView node created in loadLayout to the items shown under it. TreeNode keys
        /// compare by reference, so lookups need the same node instance the TreeView holds.
        /// </summary>
        private Dictionary<TreeNode, List<ExportLayoutObject>> _Parameters;
      
        /// <summary>
        /// Set from the ToCStructure section of the layout and passed unchanged to AddTocElement in
        /// ExportLayout.
        /// </summary>
        private XmlNode ToCStructure;
        private String ToCStructurePath;
        private String ToCStructureStruct;
        /// <summary>
        /// Parsed as hexadecimal in loadLayout and cast to ushort when passed on.
        /// </summary>
        private int ToCStructureClassID;

        /// <summary>
        /// The layout document itself; ExportLayout edits its nodes in place and packs its OuterXml
        /// as .pmtexp.
        /// </summary>
        private XmlDocument PMTExportLayout;
        public ReportGenerator ReportGen;
        public bool ModularCase { get;internal set; }
        public bool CompactCase { get;internal set; }

        /// <summary>
        /// Only stores the parent. loadTemplate and then loadLayout must run before ExportLayout or
        /// ParameterCount, which read the dictionaries those two build.
        /// </summary>
        public ExportDataClass(Device myParentClass)
        {
            MyParentClass = myParentClass;
        }

        /// <summary>
        /// Returns the items grouped under the given tree node, or null for a node that loadLayout
        /// did not create; _Parameters must already exist, so this only works after loadLayout.
        /// </summary>
        internal List<ExportLayoutObject> getLayoutObject(TreeNode node)
        {
            if (_Parameters.ContainsKey(node))
            {
                return _Parameters[node];
            }
            return null;
        }

        /// <summary>
        /// Runs two passes over the root's children. The first collects user overrides from PMT
        /// sections into customMap; the second builds one ExportLayoutObject per parameter node and
        /// adds tree nodes to elementstreeView. A null document leaves all state unchanged, and the
        /// TreeView is not cleared, so nodes are appended to any already there.
        /// </summary>
        public void loadLayout(XmlDocument pMTExportLayout, TreeView elementstreeView)
        {
            if (pMTExportLayout == null)
                return;
           
             // Keys take the form tag_Index_Parameters_child, so a node <A Index="2"
             // Parameters="P"> with <PMT><Minimum>5</Minimum></PMT> yields "A_2_P_Minimum" mapped
             // to "5". Only the first value seen for a key is kept.
             Dictionary<String, String> customMap = new Dictionary<string, string>();
            // With more than one child at document level, for instance an XML declaration before
            // the root element, the root is item 1; with a single child it is item 0.
            int parentNodeIndex = 1;
            if (pMTExportLayout.ChildNodes.Count == 1)
                parentNodeIndex = 0;
            // Only the Parameters section is read in this pass, and within it only the children of
            // PMT nodes become entries.
            foreach (XmlNode nodeA in pMTExportLayout.ChildNodes.Item(parentNodeIndex).ChildNodes)
            {
                if (nodeA.Name.Equals("Parameters"))
                {
                    foreach (XmlNode nodeB in nodeA.ChildNodes)
                    {
                        foreach (XmlNode nodeC in nodeB.ChildNodes)
                        {
                            if (nodeC.Name.Equals(PMT))
                            {
                                foreach (XmlNode nodeD in nodeC.ChildNodes)
                                {
                                    // Every child of a Parameters section must carry both Index
                                    // and Parameters attributes; GetNamedItem returns null for a
                                    // missing one and reading Value then throws.
                                    String key = nodeB.Name + "_" + nodeB.Attributes.GetNamedItem("Index").Value +
                                        "_" + nodeB.Attributes.GetNamedItem("Parameters").Value + "_" + nodeD.Name;
                                    
                                    if (!customMap.ContainsKey(key))
                                        customMap.Add(key, nodeD.InnerText);

                                }
                            }

                        }


                    }



                }

            }
            // This has to happen before any ExportLayoutObject is built, because each item's
            // constructor uses ConfigBuffer and each item's Parameter setter reads through
            // MyParentClass.ReportGen.
            if (MyParentClass.CompilationHelper.ContainsFile("_export.toc"))
            {
                // ConfigBuffer and ExportBuffer both receive the bytes returned for the same TOC
                // file.
                MyParentClass.ConfigBuffer = MyParentClass.CompilationHelper.GetFileFromLayout("_export.toc");
                MyParentClass.ExportBuffer = MyParentClass.CompilationHelper.GetFileFromLayout("_export.toc");
                MyParentClass.loadTOCReportGenerator();
            }
            PMTExportLayout = pMTExportLayout;
            parentNodeIndex = 1;
            if (pMTExportLayout.ChildNodes.Count == 1)
                parentNodeIndex = 0;
            // Both maps are recreated here, dropping any items from an earlier load.
            _treeNodes = new Dictionary<string, TreeNode>();
            _Parameters = new Dictionary<TreeNode, List<ExportLayoutObject>>();

            // Second pass over the same root: ToCStructure and Parameters sections are handled,
            // and other sections are skipped.
            foreach (XmlNode itemXmlNode in PMTExportLayout.ChildNodes.Item(parentNodeIndex).ChildNodes)
            {
                if (itemXmlNode.Name.Equals("ToCStructure"))
                {
                    ToCStructure = itemXmlNode;
                    // Path and ClassID are attributes of the ToCStructure node itself, while
                    // Struct is read from its first child; a missing attribute or child throws
                    // here.
                    ToCStructurePath = itemXmlNode.Attributes.GetNamedItem("Path").InnerText;
                    ToCStructureStruct = itemXmlNode.ChildNodes.Item(0).Attributes.GetNamedItem("Struct").InnerText;
                    // Base 16 conversion: "1A" and "0x1A" both give 26.
                    ToCStructureClassID = Convert.ToInt32(itemXmlNode.Attributes.GetNamedItem("ClassID").InnerText, 16);
                }
                else if (itemXmlNode.Name.Equals("Parameters"))
                {
                    //key,Value
                    Dictionary<string, TreeNode> itemsWithindex = new Dictionary<string, TreeNode>();

                    // itemsWithindex is local to one Parameters section, so items with the same
                    // element name and index share a tree node only within that section.
                    foreach (XmlNode exportParameterxmlNode in itemXmlNode.ChildNodes)
                    {
                        // The constructor reads MyParentClass.ConfigBuffer, so the TOC load above
                        // must already be done.
                        ExportLayoutObject item = new ExportLayoutObject(MyParentClass);
                        item.XlmNode = exportParameterxmlNode;
                        // ElementName joins the tag and Index with a space, so <A Index="2"> gives
                        // "A 2"; this string is both the tree node text and the grouping key.
                        item.ElementName = exportParameterxmlNode.Name + " " + exportParameterxmlNode.Attributes.GetNamedItem("Index").Value;
                        item.parameterName = exportParameterxmlNode.Attributes.GetNamedItem("Parameters").Value;
                        // Template has to be assigned before Parameter, because the Parameter
                        // setter applies the template's formula and normalization while reading
                        // the value. getTempateObject needs ExportTemplateObjects, so loadTemplate
                        // must have run first.
                        item.Template = getTempateObject(exportParameterxmlNode.Name, item.parameterName);

                        // Assigning Parameter parses the TOC location children and reads the
                        // current device value into Value.
                        item.Parameter = exportParameterxmlNode;

                       
                        // Same prefix as the keys built in the first pass, so each override for
                        // this node is found by appending the child tag name.
                        String keyPrefix = exportParameterxmlNode.Name + "_" + exportParameterxmlNode.Attributes.GetNamedItem("Index").Value +
                                        "_" + exportParameterxmlNode.Attributes.GetNamedItem("Parameters").Value + "_";

                        // Null when there is no DisplayName override; GetParamName then falls back
                        // to the template text.
                        item.NewElementName = getValueFromMapOrDefault(customMap, keyPrefix + "DisplayName", null);

                               
                        // A parameter that has no template entry gets no limits, unit or enum text.
                        item.evaluateMin();
                        item.evaluateMax();
                        item.evaluateUnit();
                        item.evaluateEnumValue();

                        // Null here lets the Description getter fall back to the template's Descr.
                        item.Description =   getValueFromMapOrDefault(    customMap, keyPrefix+"Description"    , null);
                        // Only items whose PMT section contained a DisplayName become Active, and
                        // only for those are stored limits and value applied; other overrides are
                        // ignored apart from Description and the name above.
                        if (customMap.ContainsKey(keyPrefix + "DisplayName"))
                        {
                            item.Active = true;
                            if (customMap.ContainsKey(keyPrefix + "Minimum"))
                            {
                                // -1 marks "no override". TryParse sets min to 0 when the text
                                // does not parse, so unparsable text sets Minimum to 0, while a
                                // stored value of exactly -1 leaves the template limit in place.
                                Double min = -1;
                                Double.TryParse(customMap[keyPrefix + "Minimum"],out min);
                                if(min != -1)
                                 item.Minimum = min;
                            }

                            if (customMap.ContainsKey(keyPrefix + "Maximum"))
                            {
                                Double max = -1;
                                Double.TryParse(customMap[keyPrefix + "Maximum"],out max );
                                if (max != -1)
                                    item.Maximum = max;

                            }

                            // The stored Value replaces the one read from the device, with the
                            // same -1 rule.
                            if (customMap.ContainsKey(keyPrefix + "Value"))
                            {
                                Double value = -1;
                                Double.TryParse(customMap[keyPrefix + "Value"], out value);
                                if (value != -1)
                                    item.Value = value;
                            }
                        }

                      
                        // The first item with a given ElementName creates the tree node and its
                        // list; later ones with the same name append to that list in document
                        // order.
                        if (itemsWithindex.ContainsKey(item.ElementName))
                        {
                            TreeNode treeNodeFromDic = itemsWithindex[item.ElementName];
                            if (_Parameters.ContainsKey(treeNodeFromDic))
                            {
                                _Parameters[treeNodeFromDic].Add(item);
                            }
                            else
                            {
                                List<ExportLayoutObject> listPerElement = new List<ExportLayoutObject>();
                                listPerElement.Add(item);
                                _Parameters.Add(treeNodeFromDic, listPerElement);
                            }
                        }
                        else
                        {
                            // Each new node is appended at the end of the TreeView, so nodes
                            // appear in the order their elements first occur.
                            TreeNode newNode = new TreeNode(item.ElementName);
                            elementstreeView.Nodes.Add(newNode);
                            itemsWithindex.Add(item.ElementName, newNode);
                            if (_Parameters.ContainsKey(newNode))
                            {
                                _Parameters[newNode].Add(item);
                            }
                            else
                            {
                                List<ExportLayoutObject> listPerElement = new List<ExportLayoutObject>();
                                listPerElement.Add(item);
                                _Parameters.Add(newNode, listPerElement);
                            }
                        }
                    }
                }

            }
        }

      

        /// <summary>
        /// Returns the stored text for key, or defaulValue when the key is absent; a key present
        /// with a null value returns null.
        /// </summary>
        private string getValueFromMapOrDefault(Dictionary<string, string> parametersAttributes, string key, string defaulValue)
        {
            if (parametersAttributes.ContainsKey(key))
            {
                return parametersAttributes[key];
            }
            return defaulValue;
        }

        /// <summary>
        /// An absent key returns defaulValue, and a null or "null" entry (any letter case) returns
        /// null. Other text that fails to parse returns 0, because TryParse zeroes result.
        /// </summary>
        private double? getValueFromMapOrDefaultDouble(Dictionary<string, string> parametersAttributes, string key, double? defaulValue)
        {
            if (parametersAttributes.ContainsKey(key))
            {
                String internalText = parametersAttributes[key];
                if (internalText == null || internalText.ToLower().Equals("null"))
                {
                    return null;
                }
                else
                {
                    Double result;
                    Double.TryParse(internalText, out result);
                    return result;
                }
            }
            return defaulValue;
        }

        /// <summary>
        /// Returns null when either the element tag or the parameter name has no template entry;
        /// such items keep no template and use the fallbacks in ExportLayoutObject.
        /// </summary>
        private ExportTemplateParameterObject getTempateObject(String elementName, String parameterName)
        {
            if (ExportTemplateObjects.ContainsKey(elementName))
            {
                ExportTemplateObject templateObject = ExportTemplateObjects[elementName];
                if (templateObject.ExportTemplateParameterObjects.ContainsKey(parameterName))
                {
                    return templateObject.ExportTemplateParameterObjects[parameterName];
                }
            }

            return null;
        }

        /// <summary>
        /// Expects root children to be element tags, their children to be parameter tags, and those
        /// children to be named entries; unknown entry tags are skipped. A duplicate element or
        /// parameter name makes Dictionary.Add throw, and a null document leaves
        /// ExportTemplateObjects as it was.
        /// </summary>
        internal void loadTemplate(XmlDocument pMTExportTemplate)
        {
            if (pMTExportTemplate == null)
                return;
            int parentNodeIndex = 1;
            if (pMTExportTemplate.ChildNodes.Count == 1)
                parentNodeIndex = 0;
            ExportTemplateObjects = new Dictionary<string, ExportTemplateObject>();
            foreach (XmlNode templateObjectXmlNode in pMTExportTemplate.ChildNodes.Item(parentNodeIndex).ChildNodes)
            {
                ExportTemplateObject templateObject = new ExportTemplateObject();
                templateObject.ElementName = templateObjectXmlNode.Name;
                templateObject.ExportTemplateParameterObjects = new Dictionary<string, ExportTemplateParameterObject>();
                foreach (XmlNode templateParameterWithIndexXmlNode in templateObjectXmlNode.ChildNodes)
                {
                    ExportTemplateParameterObject parameterObject = new ExportTemplateParameterObject();
                    parameterObject.parameterName = templateParameterWithIndexXmlNode.Name;
                    parameterObject.node = templateParameterWithIndexXmlNode;
                    foreach (XmlNode exportTemplateParamEntry in templateParameterWithIndexXmlNode)
                    {
                        // Entry tag names here are compared case-sensitively, while the
                        // Dependencies children below are compared case-insensitively.
                        if (exportTemplateParamEntry.Name.Equals("DispText"))
                        {
                            parameterObject.DispText = exportTemplateParamEntry.InnerText;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("DispText_EN"))
                        {
                            parameterObject.DispText_EN = exportTemplateParamEntry.InnerText;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("DispText_DE"))
                        {
                            parameterObject.DispText_DE = exportTemplateParamEntry.InnerText;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Unit"))
                        {
                            // Unit, Formula and the normalization entries are kept as XML nodes
                            // because they are evaluated later, per item, through ReportGen; texts
                            // are copied as strings.
                            parameterObject.Unit = exportTemplateParamEntry;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Descr"))
                        {
                            parameterObject.Descr = exportTemplateParamEntry.InnerText;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Formula"))
                        {
                            parameterObject.Formula = exportTemplateParamEntry;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Minimum"))
                        {
                            // The node is kept for formula evaluation in evaluateMin, and its
                            // whole inner text is also parsed as a plain number; text that is not
                            // a number gives 0.
                            parameterObject.MinimumNode = exportTemplateParamEntry;
                            Double hi;
                            Double.TryParse(exportTemplateParamEntry.InnerText, out hi);
                            parameterObject.Minimum = hi;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Maximum"))
                        {
                            parameterObject.MaximumNode = exportTemplateParamEntry;
                            Double hi;
                            Double.TryParse(exportTemplateParamEntry.InnerText, out hi);
                            parameterObject.Maximum = hi;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("EnumType"))
                        {
                            // Maps integer value to tag name, so
                            // <EnumType><Off>0</Off><On>1</On></EnumType> gives 0 to Off and 1 to
                            // On. Non-integer text makes int.Parse throw, and a repeated value
                            // makes Add throw.
                            parameterObject.EnumTypeValues = new Dictionary<int, string>();
                            foreach (XmlNode enumTypeValue in exportTemplateParamEntry.ChildNodes)
                            {
                                string enumName = enumTypeValue.Name;
                                int enumtTypeValue = int.Parse(enumTypeValue.InnerText);
                                parameterObject.EnumTypeValues.Add(enumtTypeValue, enumName);
                            }

                        }
                        else if (exportTemplateParamEntry.Name.Equals("Dependencies"))
                        {
                            // Each dependency child yields one ExportDependency, and fields
                            // without a matching tag keep their defaults. ExportLayout later adds
                            // one struct entry per dependency.
                            parameterObject.Dependencies = new List<ExportDependency>();
                            foreach (XmlNode dependencyEnty in exportTemplateParamEntry.ChildNodes)
                            {
                                ExportDependency depend = new ExportDependency();
                                foreach (XmlNode entry in dependencyEnty.ChildNodes)
                                {
                                    if (entry.Name.ToLower().Equals("offset"))
                                    {
                                        // Text containing "x" is read as hexadecimal, so "0x20"
                                        // gives 32, while "20" gives 20; other unparsable text
                                        // makes Convert throw.
                                        if (entry.InnerText.Contains("x"))
                                            depend.Offset = Convert.ToInt32(entry.InnerText, 16);
                                        else
                                            depend.Offset = Convert.ToInt32(entry.InnerText);
                                    }
                                    else if (entry.Name.ToLower().Equals("len"))
                                    {
                                        if (entry.InnerText.Contains("x"))
                                            depend.Len = Convert.ToInt32(entry.InnerText, 16);
                                        else
                                            depend.Len = Convert.ToInt32(entry.InnerText);
                                    }
                                    else if (entry.Name.ToLower().Equals("index"))
                                    {
                                        if (entry.InnerText.Contains("x"))
                                            depend.Index = Convert.ToInt32(entry.InnerText, 16);
                                        else
                                            depend.Index = Convert.ToInt32(entry.InnerText);
                                    }
                                    else if (entry.Name.ToLower().Equals("classid"))
                                    {
                                        if (entry.InnerText.Contains("x"))
                                            depend.Classid = Convert.ToInt32(entry.InnerText, 16);
                                        else
                                            depend.Classid = Convert.ToInt32(entry.InnerText);
                                    }
                                }
                                parameterObject.Dependencies.Add(depend);
                            }
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Normalization"))
                        {
                            parameterObject.Normalization = exportTemplateParamEntry;
                        }
                        else if (exportTemplateParamEntry.Name.Equals("Denormalization"))
                        {
                            parameterObject.Denormalization = exportTemplateParamEntry;
                        }
                    }
                    // Keyed by the parameter tag name, the same name the layout's Parameters
                    // attribute refers to.
                    templateObject.ExportTemplateParameterObjects.Add(parameterObject.parameterName, parameterObject);
                }
                ExportTemplateObjects.Add(templateObject.ElementName, templateObject);
            }
        }


        /// <summary>
        /// With isSafePMT false every loaded item counts; with true only Active items count. Two
        /// lists of 3 items with one Active item give "6" or "1". Needs _Parameters from
        /// loadLayout.
        /// </summary>
        internal string ParameterCount(bool isSafePMT)
        {
            int result = 0;

            foreach (var element in _Parameters.Values)
            {
                if (!isSafePMT)
                    result = result + element.Count;
                else
                {
                    foreach (var item in element)
                    {
                        if (item.Active)
                            result++;
                    }
                }
            }

            return result.ToString();
        }

        /// <summary>
        /// Rewrites each Active item's PMT section in the layout XML and registers its struct
        /// entries; for a PMT build it also adds TOC and configuration values. It then compiles.
        /// Returns false only when there is no CompilationHelper, and ClearPMT is called before
        /// anything is added.
        /// </summary>
        internal bool ExportLayout(bool isSafePMT)
        {
            if (MyParentClass.CompilationHelper == null)
                return false;

            int parameterCount = 0;
            List<ushort> tocIndexes = new List<ushort>();
            // Configuration value numbers start at 1 and advance per Active item, then per CRC
            // header found; slot 0 is written last with the TOC CRC.
            short counter = 1;
            MyParentClass.CompilationHelper.ClearPMT();
            if (_Parameters != null)
            {
                foreach (var element in _Parameters.Values)
                {
                    foreach (var item in element)
                    {
                        if (item.Active)
                        {
                            parameterCount++;
                            // The owner document is needed because new elements must come from the
                            // same document to be appended to this node.
                            XmlDocument parent = item.XlmNode.OwnerDocument;
                            XmlNode parametersSection = item.XlmNode.ParentNode;

                            for (int i = 0; i < item.XlmNode.ChildNodes.Count; i++)
                            {
                                if ((item.XlmNode.ChildNodes.Item(i)).Name.Equals(PMT))
                                {
                                    // This removes the item node and its old PMT child, so that
                                    // the rewritten node can be inserted again below into its
                                    // own Parameters section.
                                    parametersSection.RemoveChild(item.XlmNode);
                                    item.XlmNode.RemoveChild(item.XlmNode.ChildNodes.Item(i));
                                }
                            }

                            // The new PMT section holds DisplayName (German text via
                            // GetParamName(1) unless overridden), optional Minimum and Maximum,
                            // then Unit, Description and Value in that order. These are the tags
                            // loadLayout reads back on the next load.
                            XmlElement element2 = parent.CreateElement(PMT);
                            XmlNode node = parent.CreateElement("DisplayName");
                            node.InnerText = item.GetParamName(1).ToString();
                            element2.AppendChild(node);
                            if (item.Minimum.HasValue)
                            {
                                XmlNode minRangeNode = parent.CreateElement("Minimum");
                                // Double.ToString uses the current culture, as does
                                // Double.TryParse in loadLayout, so written and re-read numbers
                                // follow the same culture settings.
                                minRangeNode.InnerText = item.Minimum.ToString();
                                element2.AppendChild(minRangeNode);
                            }
                            if (item.Maximum.HasValue)
                            {
                                XmlNode maxRangeNode = parent.CreateElement("Maximum");
                                maxRangeNode.InnerText = item.Maximum.ToString();
                                element2.AppendChild(maxRangeNode);
                            }
                            XmlNode unitNode = parent.CreateElement("Unit");
                            unitNode.InnerText = item.Unit;
                            element2.AppendChild(unitNode);
                            XmlNode descptionNode = parent.CreateElement("Description");
                            descptionNode.InnerText = item.Description;
                            element2.AppendChild(descptionNode);
                            XmlNode valuageNode = parent.CreateElement("Value");
                            valuageNode.InnerText = item.Value.ToString();
                            element2.AppendChild(valuageNode);

                            item.XlmNode.AppendChild(element2);





                            // InsertAfter with a null reference node inserts at the start of the
                            // section, so each rewritten item moves to the front and the Active
                            // items end up in reverse processing order.
                            parametersSection.InsertAfter(item.XlmNode, null);

                            // One struct entry per Active item, built from the TOC location parsed
                            // in the Parameter setter, with each value cast to ushort.
                            MyParentClass.CompilationHelper.AddStruct((ushort)item._TocIndex, item._EntryClassId, (ushort)item._EntryIndex, (ushort)item._Offset, (ushort)item._Encoding);
                            // Records each distinct TOC index once, for the closing entries added
                            // after the loop.
                            if (!tocIndexes.Contains((ushort)item._TocIndex))
                                tocIndexes.Add((ushort)item._TocIndex);

                            if (isSafePMT)
                            {

                                // GetDenormalited applies the template's Denormalization formula
                                // to Value, or returns Value unchanged. The configuration value
                                // truncates that number to int and passes it with _Encoding.
                                MyParentClass.CompilationHelper.AddTocValue((ushort)item._TocIndex, item._EntryClassId, (ushort)item._EntryIndex, (ushort)item._Offset, (ushort)item._Encoding, item._StructPath, item.GetDenormalited());
                                MyParentClass.CompilationHelper.AddConfigurationValue(counter,(short)item._Encoding, (int)item.GetDenormalited());
                                ++counter;

                            }

                            // Dependency entries reuse the item's TOC index, with each
                            // dependency's own class id, index, offset and length.
                            if (item.Template != null && item.Template.Dependencies != null && item.Template.Dependencies.Count > 0)
                                foreach (ExportDependency depend in item.Template.Dependencies)
                                    MyParentClass.CompilationHelper.AddStruct((ushort)item._TocIndex, depend.Classid, (ushort)depend.Index, (ushort)depend.Offset, (ushort)depend.Len);

                        }
                    }
                }
                // After the items, one entry with fixed values is added for TOC index 0, and one
                // with the same values for each TOC index collected above.
                MyParentClass.CompilationHelper.AddStruct(0, 0, 0, 12, 32);
                foreach (ushort TocIndex in tocIndexes)
                {
                    MyParentClass.CompilationHelper.AddStruct(TocIndex, 0, 0, 12, 32);
                }
                // The edited layout, including the rewritten PMT sections, is packed as .pmtexp.
                MyParentClass.CompilationHelper.PackFileToLayout(".pmtexp", Encoding.Default.GetBytes(PMTExportLayout.OuterXml));

            }


            // Also reached when _Parameters is null; the element count passed is the number of
            // Active items plus two.
            MyParentClass.CompilationHelper.AddTocElement(ToCStructure, ToCStructurePath, ToCStructureStruct, (ushort)ToCStructureClassID, (ushort)(parameterCount + 2));
            if (isSafePMT)
            {
                // CRC results are looked up in the layout after Compile(PMT). Each one present is
                // added as a 32-bit configuration value in the next counter slot.
                MyParentClass.CompilationHelper.Compile(PMT);

                if (MyParentClass.CompilationHelper.ContainsFile("CRC tocHeader1"))
                {
                    // Only the first four bytes of the file are read, as an Int32 in machine byte
                    // order.
                    Int32 crcTocHeader1 = BitConverter.ToInt32(MyParentClass.CompilationHelper.GetFileFromLayout("CRC tocHeader1"), 0);
                    MyParentClass.CompilationHelper.AddConfigurationValue(counter, 32, crcTocHeader1);
                    counter++;
                }


                if (MyParentClass.CompilationHelper.ContainsFile("CRC tocHeader2"))
                {
                    Int32 crcTocHeader2 = BitConverter.ToInt32(MyParentClass.CompilationHelper.GetFileFromLayout("CRC tocHeader2"), 0);
                    MyParentClass.CompilationHelper.AddConfigurationValue(counter, 32, crcTocHeader2);
                    counter++;
                }

                if (MyParentClass.CompilationHelper.ContainsFile("CRC tocHeader3"))
                {
                    Int32 crcTocHeader3 = BitConverter.ToInt32(MyParentClass.CompilationHelper.GetFileFromLayout("CRC tocHeader3"), 0);
                    MyParentClass.CompilationHelper.AddConfigurationValue(counter, 32, crcTocHeader3);
                    counter++;
                }

                if (MyParentClass.CompilationHelper.ContainsFile("CRC tocHeader4"))
                {
                    Int32 crcTocHeader4 = BitConverter.ToInt32(MyParentClass.CompilationHelper.GetFileFromLayout("CRC tocHeader4"), 0);
                    MyParentClass.CompilationHelper.AddConfigurationValue(counter, 32, crcTocHeader4);
                    counter++;

                }

                if (MyParentClass.CompilationHelper.ContainsFile("CRC toc"))
                {
                    // Read as Int64 but stored truncated to its low 32 bits in slot 0.
                    // SetConfigurationCRC and packing of the configuration happen only when this
                    // file exists.
                    Int64 tocCRC = BitConverter.ToInt64(MyParentClass.CompilationHelper.GetFileFromLayout("CRC toc"), 0);
                    MyParentClass.CompilationHelper.AddConfigurationValue(0, 32, (int)tocCRC);
                    MyParentClass.CompilationHelper.SetConfigurationCRC();
                    MyParentClass.CompilationHelper.PackFileToLayout("PMT export congifuration", MyParentClass.CompilationHelper.GetPMTConfig());
                }
            }
            else{
                // The non-PMT build only compiles; no configuration values or CRCs are added.
                MyParentClass.CompilationHelper.Compile(Export);

            }
            return true;


        }
    }

  

    /// <summary>
    /// One exported parameter: its TOC location from the layout node, its current numeric value,
    /// and the limits, unit, description and enum text, each falling back to the template when not
    /// overridden.
    /// </summary>
    public class ExportLayoutObject
    {

        /// <summary>
        /// These six come from the layout parameter node's child tags in the Parameter setter, and
        /// stay 0 or null for tags that are absent.
        /// </summary>
        public int _TocIndex { get; private set; }
        public int _EntryClassId { get; private set; }
        public int _EntryIndex { get; private set; }
        public int _Offset { get; private set; }
        public int _Encoding { get; private set; }
        public String _StructPath { get; private set; }
        /// <summary>
        /// Override storage; null means the getter falls back to the template limit.
        /// </summary>
        private Double? _minimum;
        private Double? _maximum; 
        public Device MyParentClass = null;
        private String _unit;
        private String _description;
        private String _enumTypeValue;
        private  ReportGenerator ReportGen;
        private XmlNode _parameter;
        internal String parameterName;
        /// <summary>
        /// Visible and Editable start true, and Active stays false until loadLayout finds a
        /// DisplayName override.
        /// </summary>
        public ExportLayoutObject(Device myParentClass)
        {
            MyParentClass = myParentClass;
            Visible = true;
            Editable = true;
            ReportGen = new ReportGenerator(myParentClass.ConfigBuffer);
        }

        internal string ElementName { get; set; }
        internal String NewElementName { get; set; }

        /// <summary>
        /// Template definition matched by element tag and parameter name, or null.
        /// </summary>
        public ExportTemplateParameterObject Template
        {
            get;
            internal set;
        }

        /// <summary>
        /// The setter is the main load step: it parses the location tags, reads the raw value and
        /// applies formula and normalization. TocIndex, EntryIndex, Offset and Encoding use
        /// TryParse and become 0 on bad text, while EntryClassId uses Convert and throws.
        /// </summary>
        internal XmlNode Parameter
        {
            get
            {
                return _parameter;
            }
            set
            {
                _parameter = value;
                foreach (XmlNode internalNode in _parameter.ChildNodes)
                {
                    if (internalNode.Name.Equals("TocIndex"))
                    {
                        int result;
                        int.TryParse(internalNode.InnerText, out result);
                        _TocIndex = result;
                    }
                    else if (internalNode.Name.Equals("EntryClassId"))
                    {
                        // Text containing "x" is read as hexadecimal, so "0x2A" gives 42, while
                        // "42" is decimal 42.
                        if (internalNode.InnerText.Contains("x"))
                            _EntryClassId = Convert.ToInt32(internalNode.InnerText, 16);
                        else
                            _EntryClassId = Convert.ToInt32(internalNode.InnerText);
                    }
                    else if (internalNode.Name.Equals("EntryIndex"))
                    {
                        int result;
                        int.TryParse(internalNode.InnerText, out result);
                        _EntryIndex = result;
                    }
                    else if (internalNode.Name.Equals("Offset"))
                    {
                        int result;
                        int.TryParse(internalNode.InnerText, out result);
                        _Offset = result;
                    }
                    else if (internalNode.Name.Equals("Encoding"))
                    {
                        int result;
                        int.TryParse(internalNode.InnerText, out result);
                        _Encoding = result;
                    }
                    else if (internalNode.Name.Equals("StructPath"))
                    {
                        _StructPath = internalNode.InnerText;
                    }
                }
                // Encoding is a bit count turned into whole bytes, rounded up: 8 gives 1, 12 gives
                // 2, 16 gives 2 and 32 gives 4.
                Value = evaluate(MyParentClass.ReportGen, _EntryClassId, _EntryIndex, _Offset, (_Encoding + 7) / 8);
                // Order matters here: first the raw device value is read, then the template
                // formula is applied, then normalization. Template must be set before Parameter,
                // otherwise only the raw read value is kept.
                if (Template != null && Template.Formula != null)
                {

                    Value = evaluateValueByTemplateFormula(Value, Template.Formula);

                }
                Value = GetNormalited();
            }
        }

        /// <summary>
        /// Applies the template's Normalization formula to Value, or returns Value when there is
        /// none. It is called once in the Parameter setter, so Value then holds the normalized
        /// number.
        /// </summary>
        internal Double GetNormalited()
        {
            if (Template == null || Template.Normalization == null)
                return Value;
            else
                return evaluateValueByTemplateFormula(Value, Template.Normalization);
        }

        /// <summary>
        /// Used in ExportLayout to get the number written to the TOC and configuration.
        /// </summary>
        internal Double GetDenormalited()
        {
            if (Template == null || Template.Denormalization == null)
                return Value;
            else
                return evaluateValueByTemplateFormula(Value, Template.Denormalization);
        }

        /// <summary>
        /// The number is handed to ReportGen as its current-culture string, together with the
        /// formula node.
        /// </summary>
        private double evaluateValueByTemplateFormula(double value, XmlNode formula)
        {
            if (formula == null)
            {
                return value;
            }
            return MyParentClass.ReportGen.evaluateDoubleValueByTemplate(value.ToString(),formula);
        }

        /// <summary>
        /// Three cases. No template or an empty Minimum node gives null, and the getter then still
        /// returns Template.Minimum when a template exists. A node whose first child has no
        /// children, such as plain text, is parsed as a number. Otherwise the node is a formula.
        /// </summary>
        internal void evaluateMin()
        {
            if (Template == null || Template.MinimumNode == null || Template.MinimumNode.ChildNodes.Count == 0)
            {
                Minimum = (Double?)null;
            }
            else
            {
                if (Template.MinimumNode.ChildNodes[0].ChildNodes.Count == 0)
                {
                    Double result;
                    Double.TryParse(Template.MinimumNode.InnerText, out result);
                    Minimum = result;
                }
                else
                {
                    // This rewrites "{current}" placeholders in a copy of the template XML with
                    // this entry's numbers, so items that share the template each use their own.
                    XmlNode minimumNode = Template.MinimumNode.CloneNode(true);
                    ReplaceCurrentValues(minimumNode.ChildNodes);
                    // The input handed to the formula is Template.Minimum, the number loadTemplate
                    // parsed from this node's inner text, because _minimum is still unset when
                    // loadLayout calls this.
                    Minimum = MyParentClass.ReportGen.evaluateDoubleValueByTemplate(Minimum.Value.ToString(), minimumNode);

                }


            }
        }

        /// <summary>
        /// Walks the copied formula. Offset, len, classid and index tags (any case) get this item's
        /// _Offset, _Encoding, _EntryClassId and _EntryIndex when their text is {current}. Other
        /// nodes with children are searched recursively, while matched tags are not descended into.
        /// </summary>
        private void ReplaceCurrentValues(XmlNodeList childNodes)
        {
            foreach(XmlNode node in childNodes){
                 if (node.Name.ToLower().Equals("offset"))
                 {
                    setCurrentValue(node, _Offset);
                 }
                 else if (node.Name.ToLower().Equals("len"))
                 {
                     setCurrentValue(node, _Encoding);
                 }
                 else if (node.Name.ToLower().Equals("classid"))
                 {
                     setCurrentValue(node,_EntryClassId);

                 }
                 else if (node.Name.ToLower().Equals("index"))
                 {
                     setCurrentValue(node, _EntryIndex);

                 }
                 else if(node.HasChildNodes)
                 {
                     ReplaceCurrentValues(node.ChildNodes);
                 }
            }
        }

        /// <summary>
        /// Only an exact "{current}" (any letter case) is replaced; other text, including text with
        /// surrounding spaces, is left as is.
        /// </summary>
        private void setCurrentValue(XmlNode node, int value)
        {
            if (node.InnerText.ToLower().Equals("{current}"))
            {
                node.InnerText = value.ToString();
            }
        }

        /// <summary>
        /// Follows the same three cases as evaluateMin, with the formula input taken from the
        /// template's Maximum.
        /// </summary>
        internal void evaluateMax()
        {
            if (Template == null || Template.MaximumNode == null || Template.MaximumNode.ChildNodes.Count == 0)
            {
                Maximum = (Double?)null;
            }
            else
            {
                if (Template.MaximumNode.ChildNodes[0].ChildNodes.Count == 0)
                {
                    Double result;
                    Double.TryParse(Template.MaximumNode.InnerText, out result);
                    Maximum = result;
                }
                else
                {
                    // As in evaluateMin, "{current}" placeholders are replaced in a copy first.
                    // Maximum.Value throws if neither an override nor a template Maximum is set.
                    XmlNode maximumNode = Template.MaximumNode.CloneNode(true);
                    ReplaceCurrentValues(maximumNode.ChildNodes);
                    Maximum = MyParentClass.ReportGen.evaluateDoubleValueByTemplate(Maximum.Value.ToString(), maximumNode);

                }


            }
        }

        /// <summary>
        /// No template or an empty Unit node gives "", and plain text is used as is. Otherwise the
        /// first child is a formula whose Value child is read from the device, and the result of
        /// evaluating the whole Unit node is mapped by LocalizedUnit.
        /// </summary>
        internal void evaluateUnit()
        {
            if (Template == null || Template.Unit == null || Template.Unit.ChildNodes.Count == 0)
            {
                Unit = ("");
            }
            else
            {
                if (Template.Unit.ChildNodes[0].ChildNodes.Count == 0)
                {
                    Unit = Template.Unit.InnerText;
                }
                else
                {
                    XmlNode formula = Template.Unit.ChildNodes[0];
                    // The Value child must contain a BinGet node, because evaluateValue iterates
                    // it.
                    XmlNode value = formula.SelectSingleNode("Value");
                    String valueString = evaluateValue(value);
                    Unit = LocalizedUnit(MyParentClass.ReportGen.evaluateStringValueByTemplate(valueString, Template.Unit));
                }


            }
        }

        /// <summary>
        /// Runs after Parameter has been assigned in loadLayout, so Value already holds the
        /// normalized number; for example 2.7 and -0.5 look up keys 2 and 0.
        /// </summary>
        internal void evaluateEnumValue()
        {
            if (Template == null || Template.EnumTypeValues == null || Template.EnumTypeValues.Count == 0)
            {
                EnumTypeValue = (null);
            }
            else
            {
                    // Value is truncated to int before the lookup. A value that has no entry in
                    // EnumTypeValues leaves EnumTypeValue unset.
                    String enumName;
                    Template.EnumTypeValues.TryGetValue((int)Value, out enumName);
                    EnumTypeValue = enumName;
            }
        }
        /// <summary>
        /// Maps four unit resource keys to unit symbols, for example IDS_m_s to m/s; any other text
        /// is returned unchanged.
        /// </summary>
        private String LocalizedUnit(String innerText)
        {
            if(innerText.Equals("IDS_mm_s")){
                return "mm/s";
            }
            else if (innerText.Equals("IDS_m_s"))
            {
                return "m/s";
            }
            else if (innerText.Equals("IDS_degr_s"))
            {
                   return "degr/s";
            }
            else if(innerText.Equals("IDS_rev_s"))
            {
                return "rev/s";
            }
            return innerText;
        }

        /// <summary>
        /// Reads BinGet's offset, len, index, classid and headindex children (any case), each
        /// starting at -1. Index and classid containing "{" take this item's own values, and
        /// headindex containing "{" stays -1. The read number is returned as text for the unit
        /// formula.
        /// </summary>
        private string evaluateValue(XmlNode value)
        {
            int classid = -1;
            int index = -1;
            int Offset = -1;
            int len = -1;
            int headindex = -1;
            // Unlike the Parameter setter, len is passed to evaluate as written, with no
            // conversion from bits to bytes.
            foreach(XmlNode entry in value.SelectSingleNode("BinGet"))
            {
                if (entry.Name.ToLower().Equals("offset"))
                {
                    int.TryParse(entry.InnerText, out Offset);
                }else if (entry.Name.ToLower().Equals("len"))
                {
                    int.TryParse(entry.InnerText, out len);
                }else if (entry.Name.ToLower().Equals("index"))
                {
                    if (!entry.InnerText.Contains("{"))
                    {
                        int.TryParse(entry.InnerText, out index);
                    }
                    else
                        index = _EntryIndex;
                }
                else if (entry.Name.ToLower().Equals("classid"))
                {
                    if (!entry.InnerText.Contains("{"))
                    {
                        int.TryParse(entry.InnerText, out classid);
                    }
                    else
                        classid = _EntryClassId;
                }
                else if (entry.Name.ToLower().Equals("headindex"))
                {
                    if (!entry.InnerText.Contains("{"))
                    {
                        int.TryParse(entry.InnerText, out headindex);
                    }
                    else
                        headindex = -1;
                }
            }
            return evaluate(MyParentClass.ReportGen, classid, index, Offset, len, headindex).ToString();
        }

        /// <summary>
        /// With index -1 nothing happens. With headindex -1 the value, truncated to int, is written
        /// through SetTocStructArray at the given class id, index, offset and length.
        /// </summary>
        public void setValue(ReportGenerator reportGen, int classid, int index, int offset, int len, int headindex = -1, double value = 0) //classid, classindex, elementStartPos, encoding
        {
            if (index != -1)
            {
                if (headindex != -1)
                {
                    reportGen.GetTocStructArray(classid, index, headindex);
                }
                else
                {
                    reportGen.SetTocStructArray(classid, index, offset, len, (int)value);
                }





            }
        }

        /// <summary>
        /// Returns -1 when index is -1, so a real value of -1 cannot be told apart from no read.
        /// Otherwise it fetches the struct bytes for classid and index, using headindex when that
        /// is set, and converts len bytes starting at offset.
        /// </summary>
        public double evaluate(ReportGenerator reportGen, int classid, int index, int offset, int len, int headindex = -1) //classid, classindex, elementStartPos, encoding
        {
            Byte[] famData;
            Variant entry_sign = null;
            Variant entry_bswap = null;
            Variant CurrentVariant = null;
            if (index != -1)
            {
                if (headindex != -1)
                {
                    famData = reportGen.GetTocStructArray(classid, index, headindex);
                }
                else
                {
                    int arrayoffset = 0;
                    famData = reportGen.GetTocStructArrayWithOffset(classid, index, ref arrayoffset);

                }
                Tools.BinData data = new Tools.BinData(ref famData, offset, len);
                if (len == 4 && entry_bswap != null && entry_bswap.ToBool())
                {

                    Byte swap1 = data.Data[0];
                    Byte swap2 = data.Data[1];
                    data.Data[0] = data.Data[2];
                    data.Data[1] = data.Data[3];
                    data.Data[2] = swap1;
                    data.Data[3] = swap2;
                }
                switch (len)
                {
                    case 1:
                        CurrentVariant = new Variant(data.ToByte());
                        break;
                    case 2:
                        if (entry_sign != null && !entry_sign.ToBool())
                            CurrentVariant = new Variant(data.ToShort());
                        else
                            CurrentVariant = new Variant(data.ToUShort());
                        break;
                    case 4:
                        if (entry_bswap != null && entry_bswap.ToBool())
                        {
                            CurrentVariant = new Variant(BitConverter.ToSingle(data.Data, 0));
                        }
                        else if (entry_sign != null && entry_sign.ToBool())
                            CurrentVariant = new Variant(data.ToInt());
                        else
                            CurrentVariant = new Variant(data.ToUInt());
                        break;
                    case 8:
                        if (entry_sign != null && entry_sign.ToBool())
                            CurrentVariant = new Variant(data.ToLong());
                        else
                            CurrentVariant = new Variant(data.ToULong());
                        break;
                    default:
                        CurrentVariant = new Variant(data.ToString());
                        break;
                }


            }
            if (CurrentVariant == null)
                return -1;
            return CurrentVariant.ToDouble();
        }


        /// <summary>
        /// Set in loadLayout when a DisplayName override exists; ExportLayout and
        /// ParameterCount(true) take only Active items.
        /// </summary>
        internal bool Active {get;set;}
        #region overriding parameters
        /// <summary>
        /// Display text for MyParentClass.languageID: 1 selects DispText_DE and any other id
        /// DispText_EN; no template gives "".
        /// </summary>
        public String getName()
        {
            if (Template == null)
                return "";
            else
            {
                if (MyParentClass.languageID == 1)
                    return Template.DispText_DE;
                return Template.DispText_EN;
            }
        }

        /// <summary>
        /// Holds the device value after formula and normalization, or the stored override for
        /// Active items.
        /// </summary>
        internal Double Value { get; set; }

        /// <summary>
        /// Returns the override when one is set, otherwise the template limit; assigning null
        /// clears the override, so the template value shows again.
        /// </summary>
        internal Double? Minimum {
            get
            {
                if (!_minimum.HasValue)
                {
                    return Template == null ? null : Template.Minimum;
                }
                return _minimum;
            }
            set
            {
                _minimum = value;
            }
        }
        internal Double? Maximum { 
            get
            {
                if (!_maximum.HasValue)
                {
                    return Template == null ? null : Template.Maximum;
                }
                return _maximum;
            }
            set
            {
                _maximum = value;
            }
        }

        /// <summary>
        /// Set by evaluateUnit during loadLayout; reading it does not consult the template.
        /// </summary>
        internal String Unit
        {
            get
            {
                return _unit;
            }
            set
            {
                _unit = value;
            }
        }


        /// <summary>
        /// A null override falls back to the template's Descr, or to "" when there is no template.
        /// </summary>
        internal String Description
        {
            get
            {
                if (_description == null)
                    return Template == null ? "" : Template.Descr;
                return _description;

            }
            set
            {
                _description = value;
            }
        }

        /// <summary>
        /// A null value falls back to the template's EnumTypeValue, or to "" when there is no
        /// template.
        /// </summary>
        internal String EnumTypeValue
        {
            get
            {
                if (_enumTypeValue == null)
                    return Template == null ? "" : Template.EnumTypeValue;
                return _enumTypeValue;

            }
            set
            {
                _enumTypeValue = value;
            }
        }
        public bool Visible
        {
            get;
            internal set;
        }
        public int RowID
        {
            get;
            internal set;
        }
        public bool Editable
        {
            get;
            internal set;
        }
        /// <summary>
        /// The layout node this item was built from; ExportLayout rewrites its PMT child and moves
        /// it within its section.
        /// </summary>
        public XmlNode XlmNode { get; internal set; }
        #endregion
        /// <summary>
        /// Priority order: NewElementName when non-empty, then the template text for languageID (1
        /// gives German, anything else English), and otherwise "". ExportLayout calls it with 1.
        /// </summary>
        internal object GetParamName(int languageID = 1)
        {

            if (!String.IsNullOrEmpty(NewElementName))
                return NewElementName;
            if (Template == null)
                return "";
            else
            {
                if (languageID == 1)
                    return Template.DispText_DE;
                return Template.DispText_EN;
            }
        }
    }


    /// <summary>
    /// One template element; ExportTemplateParameterObjects is keyed by parameter tag name and
    /// filled by loadTemplate.
    /// </summary>
    public class ExportTemplateObject
    {
        internal String ElementName { get; set; }
        internal Dictionary<string, ExportTemplateParameterObject> ExportTemplateParameterObjects;
      

    }
}
