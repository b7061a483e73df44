/*
 * Builds XML that maps where each parameter of a device data structure lies, inside the
 * XmlDocument held as MyParentClass.SMXDeviceInterface_pmt_xml_org, and declares the controls and
 * events of a Windows Forms dialog. AssembleXMLCat starts the work. Given a structure from
 * TocExtractor and a ClassID_Def, it hands listed sub-structures to Render_Subdata, finds or
 * creates a category element under the document root, stamps offset, length and Id attributes on
 * it, and then calls SubNodeTraverse. SubNodeTraverse walks entries under StructureDefinitions
 * recursively, adding up Offset attributes into a shift. SubNodeParameter turns each leaf into an
 * element with an absolute ByteOffs plus copied settings, and GetStructureOffset looks up a
 * structure's offset by type name so dependency lists can be made absolute. All of them read
 * definitions from and create nodes in that one document, so it must already hold a
 * StructureDefinitions element.
 */
using ConnectionClassLibrary;
using System;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using System.Xml;

namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form
    {
        /// <summary>
        /// Three-state flags: null is a value distinct from false, so any test on them has to
        /// handle the unset case on its own.
        /// </summary>
        bool? _isInDiag = null;
        bool? _isInScope = null;
        /// <summary>
        /// Controls of the dialog: an element tree, a parameter grid, menus, a status strip and the
        /// contact and description fields. The D_, E_ and P_ groups each carry their own SendPRF,
        /// SendPDF and SendSMF check boxes and report options.
        /// </summary>
        private ImageList IconsimageList;
        private ImageList BigIconsimageList;
        private ImageList FlagsImageList;
        private SplitContainer MainsplitContainer;
        private TreeView ElementstreeView;
        private Panel Configurationpanel;
        private PictureBox LockpictureBox;
        private Label Titlelabel;
        private PictureBox ElementSymbolpictureBox;
        private Label CycleTimelabel;
        private DataGridView ParametersdataGridView;
        private DataGridViewCheckBoxColumn ActiveColumn;
        private DataGridViewTextBoxColumn NameColumn;
        private DataGridViewCheckBoxColumn RengeFagColumn;
        private DataGridViewTextBoxColumn ValColumn;
        private DataGridViewTextBoxColumn MinColumn;
        private DataGridViewTextBoxColumn MaxColumn;
        private DataGridViewTextBoxColumn UnitColumn;
        private DataGridViewTextBoxColumn Description;
        private MenuStrip MainmenuStrip;
        private ToolStripMenuItem fileToolStripMenuItem;
        private ToolStripMenuItem openToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem1;
        private ToolStripMenuItem exitToolStripMenuItem;
        private ToolStripMenuItem ConnectionToolStripMenuItem;
        private ToolStripMenuItem editToolStripMenuItem;
        private ToolStripMenuItem validationToolStripMenuItem;
        private ToolStripMenuItem selectAllToolStripMenuItem;
        private ToolStripMenuItem undoSelectedToolStripMenuItem;
        private ToolStripMenuItem undoGlobalToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem2;
        private ToolStripMenuItem resetToOriginalSelectedToolStripMenuItem;
        private ToolStripMenuItem resetToOriginalGlobalToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem3;
        private ToolStripMenuItem SettingToolStripMenuItem;
        private ToolStripMenuItem connectToolStripMenuItem;
        private ToolStripMenuItem disconnectToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem4;
        private ToolStripMenuItem runToolStripMenuItem;
        private ToolStripMenuItem stopToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem6;
        private ToolStripMenuItem sendConfigToolStripMenuItem;
        private ToolStripMenuItem lockValuesToolStripMenuItem;
        private ToolStripMenuItem unlockValuesToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem5;
        private ToolStripMenuItem sendToolStripMenuItem;
        private ToolStripMenuItem readToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem7;
        private ToolStripMenuItem recoverFromDeviceToolStripMenuItem;
        private ToolStripMenuItem saveAsToolStripMenuItem;
        private ToolStripMenuItem generateExportToolStripMenuItem;
        private ToolStripMenuItem validateAndSaveToolStripMenuItem;
        private ToolStripMenuItem generatePMTReportToolStripMenuItem;
        private ToolStripMenuItem lockConfigToolStripMenuItem;
        private ToolStripMenuItem UL_configurationToolStripMenuItem;
        private ToolStripMenuItem UL_pRFTableToolStripMenuItem;
        private ToolStripMenuItem UL_sMFMatrixToolStripMenuItem;
        private ToolStripMenuItem DL_configurationToolStripMenuItem;
        private ToolStripMenuItem DL_pRFTableToolStripMenuItem;
        private ToolStripMenuItem DL_sMFMatrixToolStripMenuItem;
        private Timer Statustimer;
        private ContextMenuStrip GridcontextMenuStrip;
        private ToolStripSeparator toolStripMenuItem8;
        private ToolStripMenuItem changeValueToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem9;
        private ToolStripMenuItem activateSelectedToolStripMenuItem;
        private ToolStripMenuItem deactivateSelectedToolStripMenuItem;
        private ToolStripMenuItem activateAllToolStripMenuItem;
        private ToolStripMenuItem deactivateAllToolStripMenuItem;
        private ToolStripMenuItem activateGlobalToolStripMenuItem;
        private ToolStripMenuItem deactivateGlobalToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem11;
        private ToolStripSeparator toolStripMenuItem10;
        private ToolStripMenuItem UndoselectedtoolStripMenuItemContext;
        private ToolStripMenuItem undoGlobalToolStripMenuItemContext;
        private ToolStripSeparator toolStripSeparator3;
        private ToolStripMenuItem changeValueToolStripMenuItemContext;
        private ToolStripSeparator toolStripSeparator4;
        private ToolStripMenuItem resetToOriginalSelectedToolStripMenuItemContext;
        private ToolStripMenuItem resetToOriginalGlobalToolStripMenuItemContext;
        private ToolStripSeparator toolStripSeparator5;
        private ToolStripMenuItem SelectAlltoolStripMenuItemContext;
        private ToolStripSeparator toolStripSeparator6;
        private ToolStripMenuItem activateSelectedToolStripMenuItemContext;
        private ToolStripMenuItem activateAllToolStripMenuItemContext;
        private ToolStripMenuItem activateGlobalToolStripMenuItemContext;
        private ToolStripSeparator toolStripSeparator7;
        private ToolStripMenuItem deactivateSelectedToolStripMenuItemContext;
        private ToolStripMenuItem deactivateAllToolStripMenuItemContext;
        private ToolStripMenuItem deactivateGlobalToolStripMenuItemContext;
        private TabPage ParameterstabPage;
        private ToolStripMenuItem viewToolStripMenuItem;
        private ToolStripMenuItem languagesToolStripMenuItem;
        private ToolStripMenuItem deutschToolStripMenuItem;
        private ToolStripMenuItem englishToolStripMenuItem;
        private ToolStripMenuItem alwaysOnTopToolStripMenuItem;
        private Label ParameterCounterlabel;
        private ImageList TabimageList;
        private ToolStripProgressBar DeviceProgressBar;
        private ToolStripStatusLabel ConnectiontoolStripStatusLabel;
        private ToolStripStatusLabel TransmittoolStripStatusLabel;
        private ToolStripStatusLabel StatustoolStripStatusLabel;
        private ToolStripStatusLabel MediatoolStripStatusLabel;
        private StatusStrip MainstatusStrip;
        private ToolStripMenuItem debugToolStripMenuItem;
        private ToolStripMenuItem deviceMonitorToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem12;
        private FixedTabControl MaintabControl;
        private ToolStripStatusLabel DLocktoolStripStatusLabel;
        private ToolStripMenuItem uploadCurrentConfigurationToolStripMenuItem;
        private ToolStripMenuItem sendPRFTableToolStripMenuItem;
        private ToolStripMenuItem sendSMFMartixToolStripMenuItem;
        private ToolStripSeparator toolStripSeparator2;
        private ToolStripMenuItem sendSerialToolStripMenuItem;
        private ToolStripStatusLabel DUStatustoolStripStatusLabel;
        private ToolStripMenuItem generateReportToolStripMenuItem;
        private ToolStripMenuItem prfSmfCRCToolStripMenuItem;
        private ToolStripMenuItem sendPDFTableToolStripMenuItem;
        private ToolStripMenuItem UL_pDFTableToolStripMenuItem;
        private ToolStripMenuItem DL_pDFTableToolStripMenuItem;
        private ToolStripStatusLabel DescStripStatusLabel;
        private ToolStripMenuItem sendPMTCRCModularToolStripMenuItem;
        private ToolStripMenuItem emptyToolStripMenuItem;
        private ToolStripMenuItem binaryToolStripMenuItem;
        private ToolStripMenuItem readToolStripMenuItem1;
        private ToolStripMenuItem pRFSMFEditorToolStripMenuItem;
        private ToolStripMenuItem firmwareToolStripMenuItem;
        private ToolStripMenuItem readFileToolStripMenuItem;
        private ToolStripMenuItem sendWithCRCToolStripMenuItem;
        private ToolStripMenuItem sendFileToolStripMenuItem;
        private ToolStripMenuItem offsetTableToolStripMenuItem;
        private ToolStripMenuItem readCompactToolStripMenuItem;
        private ToolStripSeparator toolStripMenuItem13;
        private ToolStripMenuItem sendModularToolStripMenuItem;
        private ToolStripMenuItem reportToolStripMenuItem;
        private ToolStripMenuItem deviceToolStripMenuItem;
        private ToolStripMenuItem exportToolStripMenuItem;
        private ToolStripMenuItem pMTToolStripMenuItem;
        private ToolStripMenuItem showingCaseToolStripMenuItem;
        private ToolStripMenuItem deviceToolStripMenuItem1;
        private ToolStripMenuItem exportToolStripMenuItem1;
        private ToolStripMenuItem pMTToolStripMenuItem1;
        private ToolStripMenuItem resetCachePasswordToolStripMenuItem;
        private ToolStripMenuItem oKToolStripMenuItem;
        private ToolStripMenuItem denyToolStripMenuItem;
        private ToolStripMenuItem allowToolStripMenuItem;
        private ToolStripMenuItem saveToolStripMenuItem1;
        private ToolStripMenuItem configurationToolStripMenuItem;
        private ToolStripMenuItem cachePRFToolStripMenuItem;
        private ToolStripMenuItem prfToolStripMenuItem;
        private ToolStripMenuItem sMFToolStripMenuItem;
        private ToolStripMenuItem readTestModularToolStripMenuItem;
        private ToolStripMenuItem sendOriginalConfigToolStripMenuItem;
        private ToolStripMenuItem modularToolStripMenuItem;
        private ToolStripMenuItem compactToolStripMenuItem;
        private ToolStripMenuItem showCRCToolStripMenuItem;
        private ToolStripMenuItem readModularToolStripMenuItem;
        private ToolStripMenuItem versionToolStripMenuItem;
        private TextBox InstallertextBox;
        private TextBox SuppliertextBox;
        private Label Installerlabel;
        private TextBox CustomertextBox;
        private Label Supplierlabel;
        private TextBox FaxtextBox1;
        private TextBox AKZtextBox;
        private Label Faxlabel1;
        private TextBox PhonetextBox1;
        private Label AKZlabel;
        private TextBox VersiontextBox;
        private Label Phonelabel1;
        private TextBox InstallationtextBox;
        private Label Versionlabel;
        private Label Customerlabel;
        private Label InstallationLabel;
        private TextBox FunctionalcharacteristictextBox;
        private Label Functionalcharacteristicslabel;
        private TextBox DesctextBox;
        private Label Desclabel;
        private CheckBox D_LockcheckBox;
        private CheckBox D_GotoRUNcheckBox;
        private CheckBox D_GenerateReportcheckBox;
        private CheckBox D_SendSMFcheckBox;
        private CheckBox D_SendPDFcheckBox;
        private CheckBox D_SendPRFcheckBox;
        private CheckBox D_ConfigcheckBox;
        private ComboBox D_ReportTypecomboBox;
        private ComboBox E_ReportTypecomboBox;
        private ComboBox E_ExportReportTypecomboBox;
        private CheckBox E_GenerateReportcheckBox;
        private CheckBox E_GenerateExportReportcheckBox;
        private CheckBox E_ValidateSavecheckBox;
        private CheckBox E_SendSMFcheckBox;
        private CheckBox E_SendPDFcheckBox;
        private CheckBox E_SendPRFcheckBox;
        private CheckBox E_GenerateExportcheckBox;
        private ComboBox P_ReportTypecomboBox;
        private ComboBox P_PMTReportTypecomboBox;
        private CheckBox P_GenerateReportcheckBox;
        private CheckBox P_GeneratePMTReportcheckBox;
        private CheckBox P_LockcheckBox;
        private CheckBox P_SendSMFcheckBox;
        private CheckBox P_SendPDFcheckBox;
        private CheckBox P_SendPRFcheckBox;
        private CheckBox P_ConfigcheckBox;
        private PictureBox StatuspictureBox;
        private PictureBox ErrorpictureBox;
        private CheckBox P_SavecheckBox;
        private ToolStripMenuItem UL_programToolStripMenuItem;
        private CheckBox InstallationcheckBox;
        private CheckBox DesccheckBox;
        private CheckBox FunctionalcharacteristiccheckBox;
        private CheckBox FaxcheckBox1;
        private CheckBox InstallercheckBox;
        private CheckBox AKZcheckBox;
        private CheckBox SuppliercheckBox;
        private CheckBox PhonecheckBox1;
        private CheckBox CustomercheckBox;
        private CheckBox VersioncheckBox;
        private Button P_ValidationReportOpen;
        private Button P_PMTReportOpen;
        private Button E_ValidationReportOpen;
        private Button E_ExportReportOpen;
        private Button D_ValidationReportOpen;
        private ToolStripMenuItem DL_programToolStripMenuItem;
        private CheckBox FaxcheckBox4;
        private CheckBox FaxcheckBox3;
        private CheckBox FaxcheckBox2;
        private CheckBox PhonecheckBox4;
        private CheckBox PhonecheckBox3;
        private CheckBox PhonecheckBox2;
        private TextBox FaxtextBox4;
        private TextBox FaxtextBox3;
        private Label Faxlabel4;
        private TextBox FaxtextBox2;
        private Label Faxlabel3;
        private TextBox PhonetextBox4;
        private Label Faxlabel2;
        private TextBox PhonetextBox3;
        private TextBox PhonetextBox2;
        private Label Phonelabel4;
        private Label Phonelabel3;
        private Label Phonelabel2;
        private CheckBox HardwarecheckBox;
        private TextBox HardwaretextBox;
        private Label Hardwarelabel;
        private GroupBox ContactDetailsgroupBox;
        private GroupBox DescriptionsgroupBox;
        private TextBox EndCustomertextBox;
        private Label EndCustomerlabel;
        private Label Labellinglabel;
        private Label Datelabel;
        private Label Configurationlabel;
        private TextBox DatetextBox;
        private TextBox ConfigurationtextBox;
        private CheckBox InstallercheckBox_Des;
        private Label Locationlabel;
        private TextBox LabellingtextBox;
        private Label Installerlabel_Des;
        private TextBox LocationtextBox;
        private CheckBox LocationcheckBox;
        private TextBox InstallertextBox_Des;
        private CheckBox DatecheckBox;
        private CheckBox EndCustomercheckBox;
        private CheckBox ConfigurationcheckBox;
        private CheckBox LabellingcheckBox;
        private ToolStripMenuItem completeToolStripMenuItem;
        private CheckBox P_GenerateCompleteReportcheckBox;
        private Button P_CompleteReportOpen;
        private ToolStripMenuItem writeCompactToolStripMenuItem;
        private ToolStripMenuItem edtorToolStripMenuItem;
        private ToolStripMenuItem readFRAMToolStripMenuItem;
        private ToolStripMenuItem programToolStripMenuItem;
        private ToolStripMenuItem fRamDiagToolStripMenuItem;
        private ToolStripMenuItem NetworkConfigToolStripMenuItem;
        private Label E_PRFMessageCRClabel;
        private ToolStripMenuItem sendToolStripMenuItem1;
        private ToolStripMenuItem readToolStripMenuItem2;
        private DataGridViewTextBoxColumn Minimum;
        private Button buttonClose;
        private Button buttonExport;
        private Button buttonExportPMT;
        public event EventHandler ProgressValueChanged;
        public event EventHandler ConnectionStatusChanged;
        public event EventHandler TransmissionStatusChanged;
        public event EventHandler StatusChanged;
        public event EventHandler DescStatusChanged;
        public event EventHandler DuStatusChanged;
        public event EventHandler MediaStatusChanged;
        public event EventHandler Device_LockChanged;
        public event EventHandler Device_DU_LockChanged;
        public event EventHandler LockStatusChanged;
        /// <summary>
        /// Yields null instead of throwing while ConnectClass is unset, so callers must cope with a
        /// null id.
        /// </summary>
        private string DeviceId { get { return this.ConnectClass == null ? null : this.ConnectClass.DeviceId; } }

        /// <summary>
        /// Recursively mirrors one StructureDefinitions entry into item and returns it. SubNode
        /// must carry a Struct attribute, and that name picks the definition to walk. SubNode's own
        /// Offset is added to ShiftOffset for every child, so nesting adds up: a struct at Offset 8
        /// holding a struct at Offset 4 gives that inner struct's leaves a shift of 12. The same
        /// tocs is passed down unchanged, so every offset stays relative to its base.
        /// </summary>
        private XmlNode SubNodeTraverse(TocExtractor.CStruct tocs, XmlNode SubNode, int ShiftOffset = 0, XmlNode item = null)
        {
            // A caller such as AssembleXMLCat can pass a ready element to fill in place. Otherwise
            // a new element named after SubNode is created, and it is not attached to the document
            // here.
            if (item == null)
                item = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, SubNode.Name, "");
            XmlNode root = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode structDef = root["StructureDefinitions"];
            string name = SubNode.Attributes["Struct"].Value;
            int offset = 0;
            // An unknown struct name returns item before Offset or ArrayIndex are read, so it gets
            // neither children nor an Id attribute.
            if (structDef[name] == null) return item;
            if (SubNode.Attributes["Offset"] != null)
                int.TryParse(SubNode.Attributes["Offset"].Value, out offset);
            if (SubNode.Attributes["ArrayIndex"] != null)
            {
                int n = 0;
                int.TryParse(SubNode.Attributes["ArrayIndex"].Value, out n);
                // ArrayIndex becomes an Id attribute on the output. Because Append replaces an
                // attribute of the same name, this overrides an Id already set on a passed-in
                // item.
                XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                x.InnerText = n.ToString();
                item.Attributes.Append(x);
            }
            foreach (XmlNode SubSubNode in structDef[name])
            {
                // A child that names a Struct is a nested structure and recurses. Every other
                // child is treated as a leaf parameter.
                if (SubSubNode.Attributes["Struct"] != null && SubSubNode.Attributes["Struct"].Value != null)
                    item.AppendChild(this.SubNodeTraverse(tocs, SubSubNode, ShiftOffset + offset, null));
                else
                    item.AppendChild(this.SubNodeParameter(tocs, SubSubNode, ShiftOffset + offset));
            }
            return item;
        }

        /// <summary>
        /// Returns the Offset of the first DATASTRUCTURE whose TypeName matches StructureName
        /// ignoring case. The search descends only through ARRAY nodes: a data structure that
        /// doesn't match is not searched inside, and any other kind returns 0. Zero also serves as
        /// the not-found result, so a match lying at offset 0 cannot be told apart from no match.
        /// </summary>
        private int GetStructureOffset(TocExtractor.CStruct tocs, string StructureName)
        {
            int structOffet = 0;
            if (tocs.CDataType == TocExtractor.CDataType.DATASTRUCTURE && tocs.TypeName.ToUpper() == StructureName.ToUpper())
                return tocs.Offset;
            else if (tocs.CDataType == TocExtractor.CDataType.ARRAY)
            {
                foreach (TocExtractor.CStruct c in tocs.DataList)
                {
                    structOffet = GetStructureOffset(c, StructureName);
                    // A child that yields 0 lets the loop go on to the next array element, so the
                    // first non-zero match wins.
                    if (structOffet != 0) return structOffet;
                }
            }
            return structOffet;
        }

        /// <summary>
        /// Builds the element for one leaf parameter of a structure definition. It holds a computed
        /// ByteOffs, the definition's child elements copied by name and text, and BitOffs and
        /// BitLength defaults that are added only when no copied child supplies them.
        /// </summary>
        private XmlNode SubNodeParameter(TocExtractor.CStruct tocs, XmlNode SubNode, int ShiftOffset = 0)
        {
            XmlNode item = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, SubNode.Name, "");
            XmlNode ByteOffsNode = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "ByteOffs", "");
            XmlNode BitOffsNode = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "BitOffs", "");
            int offset = 0;
            if (SubNode.Attributes["Offset"] != null)
                int.TryParse(SubNode.Attributes["Offset"].InnerText, out offset);
            // ByteOffs is absolute: structure base plus the leaf's own Offset plus the accumulated
            // shift. For example, base 100, Offset 6 and shift 12 give 118.
            ByteOffsNode.InnerText = (tocs.Offset + offset + ShiftOffset).ToString();
            // Defaults to bit 0. It is attached further down only if the definition has no BitOffs
            // child of its own.
            BitOffsNode.InnerText = "0";
            int BitLength = 0;
            if (SubNode.Attributes["BitLength"] != null)
                int.TryParse(SubNode.Attributes["BitLength"].InnerText, out BitLength);
            XmlNode BitLengthNode = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "BitLength", "");
            BitLengthNode.InnerText = BitLength.ToString();
            // ByteOffs is appended first, so an item["ByteOffs"] lookup finds the computed value
            // ahead of any copied child of that name.
            item.AppendChild(ByteOffsNode);

            // Each child becomes a new element in the target document with the same text. Its
            // attributes and any inner structure are not kept.
            foreach (XmlNode Subnode in SubNode.ChildNodes)
            {
                XmlNode temp = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, Subnode.Name, "");
                temp.InnerText = Subnode.InnerText;
                item.AppendChild(temp);
            }
            // Copied children take precedence over the defaults built above.
            if (item["BitOffs"] == null)
                item.AppendChild(BitOffsNode);
            if (item["BitLength"] == null)
                item.AppendChild(BitLengthNode);

            // The condition gets an absolute address placed in front of its text. That address
            // adds conditionoffset to the structure base and the shift, but not the leaf's own
            // Offset: base 100, shift 8, conditionoffset 2 and condition "==1" give "110==1". Both
            // attributes must be present, or no condition is written.
            if (SubNode.Attributes["condition"] != null && SubNode.Attributes["conditionoffset"] != null)
            {
                int conditionoffset = 0;
                int.TryParse(SubNode.Attributes["conditionoffset"].Value, out conditionoffset);
                XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("condition");
                x.Value = (tocs.Offset + ShiftOffset + conditionoffset).ToString() + SubNode.Attributes["condition"].Value;
                item.Attributes.Append(x);
            }

            // Copied as it stands; no offset is applied to it.
            if (SubNode.Attributes["conditionParam"] != null)
            {
                XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("conditionParam");
                x.Value = SubNode.Attributes["conditionParam"].Value;
                item.Attributes.Append(x);
            }

            // dependency holds comma-separated offsets relative to the structure named by
            // dependencyStruct. Each one is made absolute by adding that structure's offset, so
            // "4,6" with the structure at 200 becomes "204,206". If the structure isn't found,
            // offs is 0 and the values pass through unshifted.
            if (SubNode.Attributes["dependencyStruct"] != null)
            {
                int offs = GetStructureOffset(tocs, SubNode.Attributes["dependencyStruct"].Value);
                if (SubNode.Attributes["dependency"] != null)
                {
                    string[] temp = SubNode.Attributes["dependency"].Value.Split(',');
                    XmlNode node = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, "dependency", "");
                    for (int i = 0; i < temp.Length; i++)
                    {
                        int n = 0;
                        // Entries that don't parse as integers are left out of the result.
                        if (int.TryParse(temp[i], out n))
                        {
                            n += offs;
                            node.InnerText += n.ToString();
                            if (i != temp.Length - 1)
                                node.InnerText += ",";
                        }

                    }
                    // The dependency element is appended even when no entry parsed, in which case
                    // it stays empty.
                    item.AppendChild(node);
                }
            }

            return item;
        }

        /// <summary>
        /// Adds the layout of one structure under the document root. Sub-structures named in
        /// CID.Sub_Struct go to Render_Subdata first, even when CID has no category. Then it picks
        /// or creates the category element, optionally nests a PMT_name child inside it, stamps the
        /// attributes the definition declares, and fills the result through SubNodeTraverse. That
        /// call's return value is not used, because the element is filled in place.
        /// </summary>
        private void AssembleXMLCat(TocExtractor.CStruct tocs, ClassID_Def CID, int Index = 0)
        {
            XmlNode item = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode structDef = item["StructureDefinitions"];
            // When tocs.TypeName has no definition, nothing is produced at all, sub-structures
            // included.
            if (structDef[tocs.TypeName] == null) return;
            // Each listed sub-structure is matched by name against the data entries. Every
            // matching entry is rendered, so repeated names are rendered once each.
            foreach (ClassID_Def c in CID.Sub_Struct)
                foreach (TocExtractor.CData _tocs in tocs.DataList)
                    if (_tocs.Name == c.CStruct)
                        this.Render_Subdata(_tocs, c);
            // An empty PMT_Cat means CID adds only its sub-structures.
            if (CID.PMT_Cat == "") return;
            // cnt becomes the Id value. Outside the DEVICE case it is simply the Index passed in.
            int cnt = Index;
            // For DEVICE, the Id is the number of same-named category elements with an Axis
            // attribute already under the root, counted before any new one is added. With two
            // present, the next one gets Id 2. The test on PMT_Cat ignores case, but the
            // element-name comparison below does not.
            if (CID.PMT_Cat.ToUpper() == "DEVICE")
            {
                cnt = 0;
                foreach (XmlNode n in item)
                    if (n.Name == CID.PMT_Cat && n.Attributes["Axis"] != null)
                        cnt++;
            }
            // An existing category element is reused only while it has no Id. An Id is put on it
            // only when PMT_name is empty and the definition declares Id; after that, the next
            // call for the category creates a new element.
            foreach (XmlNode n in item)
                if (n.Name == CID.PMT_Cat && n.Attributes["Axis"] != null && n.Attributes["Id"] == null)
                {
                    item = n;
                    break;
                }
            // If item is still the root, no reusable category element was found.
            if (item == this.MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement)
            {
                XmlNode n = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, CID.PMT_Cat, "");
                n.Attributes.Append(this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Axis"));
                // A new category element always starts with Axis 0.
                n.Attributes["Axis"].InnerText = "0";
                // The new element is always appended to the root. From here on, item points to
                // the new element.
                if (item[CID.PMT_Cat] == null)
                    item.AppendChild(n);
                if (n.ParentNode == null)
                    item.AppendChild(n);
                item = n;
            }

            // A non-empty PMT_name adds a fresh child on every call, so the attributes and
            // parameters below land on that child and not on the category element.
            if (CID.PMT_name != "")
            {
                XmlNode n = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, CID.PMT_name, "");
                item.AppendChild(n);
                item = n;
            }
            if (structDef == null) return;
            if (structDef[tocs.TypeName] == null) return;
            // Only the names of the definition's attributes matter here. Their values are replaced
            // by the structure's offset, its size and cnt. Append replaces an attribute of the
            // same name, so on a reused element these values are overwritten, not duplicated.
            foreach (XmlAttribute Attributes in structDef[tocs.TypeName].Attributes)
            {
                if (Attributes.Name == "PeripherieByteOffset")
                {
                    XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("PeripherieByteOffset");
                    x.InnerText = tocs.Offset.ToString();
                    item.Attributes.Append(x);
                }
                if (Attributes.Name == "PeripherieByteLength")
                {
                    XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("PeripherieByteLength");
                    x.InnerText = tocs.Size.ToString();
                    item.Attributes.Append(x);
                }
                if (Attributes.Name == "Id")
                {
                    XmlAttribute x = this.MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                    x.InnerText = cnt.ToString();
                    item.Attributes.Append(x);
                }
            }
            // The definition entry itself is passed as SubNode. Its Struct attribute chooses whose
            // children are walked, and its Offset starts the shift, so leaf ByteOffs values come
            // out as tocs.Offset plus the definition offsets.
            this.SubNodeTraverse(tocs, structDef[tocs.TypeName], 0, item);
        }
    }
}
