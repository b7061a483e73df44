/*
 * Prepares the export dialog from the parent device's configuration and fills its tree, grid,
 * description fields and menus. The constructor builds the controls (or a reduced setup when no
 * dialog is opened) and then always calls InitLoad. InitLoad decodes the raw configuration bytes
 * into the Compact or Modular struct, or walks the device TOC for TOC-based types. It then loads
 * the export template and layout into the element tree and copies the description texts and lock
 * flags into the form. BuildTocoffsets, BuildXMLCat and Render_Subdata pass TOC structures to
 * AssembleXMLCat, keyed by the class-ID definitions held on the parent device.
 */
using System;
using System.Windows.Forms;
using System.Xml;
using System.IO;
using TocExtractor;
using ConnectionClassLibrary;
using System.Drawing;
using SMXDeviceInterface.Tools;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using smx_cfg;
using smx100_cfg;
using SMXDeviceInterface;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class ExportDialogForm : Form
    {
        /// <summary>
        /// Private flag, initialised to false.
        /// </summary>
        private bool closingPending = false;
        /// <summary>
        /// Export layout entries for the parameters; starts as an empty list, not null.
        /// </summary>
        public List<ExportLayoutObject> ActiveParamsExp = new List<ExportLayoutObject>();
        /// <summary>
        /// May stay null, because the constructor's connectClass argument defaults to null.
        /// </summary>
        public ConnectClass ConnectClass = null;
        /// <summary>
        /// Parent device. It supplies the class-ID definitions, the PMT XML document, the export
        /// template and layout, and the description values; it is set first in the constructor.
        /// </summary>
        public Device MyParentClass = null;
        /// <summary>
        /// Created anew on every InitLoad call, so template and layout state from an earlier load
        /// is discarded.
        /// </summary>
        public ExportDataClass ExportDataDoc = null;
        public bool Finilized = false;
        public bool DeviceLocked = false;
        public bool Device_DU_Locked = false;
        public bool Locked = false;
        public bool OnTop = false;
        private Form OwnerForm = null;
        public Config.SyncState CurrentSyncState = Config.SyncState.None;
        public int stringCnt1 = 0;
        public int stringCnt2 = 0;
        /// <summary>
        /// Start out null and are not assigned in the code here.
        /// </summary>
        public ConnectionClassLibrary.ConnectionConfig.SystemInfo_Compact_Typ CurrentDeviceCompactInfo = null;
        public ConnectionClassLibrary.ConnectionConfig.SystemInfo_Modular_Typ CurrentDeviceModularInfo = null;
        public ConnectionClassLibrary.ConnectionConfig.SystemInfo_SCP_Typ CurrentDeviceSCPInfo = null;
        private System.ComponentModel.IContainer components = null;

        /// <summary>
        /// Start out null and are not created here.
        /// </summary>
        private Diagnosis.DiagnosisControl DiagnosisControl = null;
        private Scope.ScopeControl ScopeControl = null;




               /// <summary>
               /// Walks a TOC data value recursively. Arrays are flattened element by element. Each
               /// struct whose name equals the category of the given class definition is passed to
               /// AssembleXMLCat with index 0. A value that is neither array nor struct is ignored.
               /// </summary>
               private void Render_Subdata(TocExtractor.CData data, ClassID_Def type)
               {
                   // The array and struct checks are separate ifs rather than if/else, but a value
                   // has one CDataType, so at most one branch runs.
                   if (data.CDataType == CDataType.Array)
                   {
                       foreach (var item in (data as CArray).DataList)
                           Render_Subdata(item, type);
                   }
               
                   // Struct members are not searched further; only the struct's own name is
                   // compared with PMT_Cat.
                   if (data.CDataType == CDataType.Struct)
                       if(data.Name == type.PMT_Cat)
                           AssembleXMLCat(data as CStruct, type, 0);
               }
        /// <summary>
        /// Looks up the class definition by the structure's name and hands both, with the caller's
        /// index, to AssembleXMLCat. Structures with no entry in ClassId_Definitions are silently
        /// skipped.
        /// </summary>
        private void BuildXMLCat(CStruct tocs, int Index = 0)
        {
            if (!MyParentClass.ClassId_Definitions.ContainsKey(tocs.Name))
                return;
            ClassID_Def type = MyParentClass.ClassId_Definitions[tocs.Name];
            AssembleXMLCat(tocs, type, Index);
        }



        /// <summary>
        /// Finds or creates the HEAD category node under the root of the PMT XML document and adds
        /// a parameter element under it. It then looks up the matching structure definition and
        /// reads the Offset and ArrayIndex attributes.
        /// </summary>
        private void BuildTocHeaderoffsets(TocHead toc)
        {
            // The class definition is fetched with the fixed key HEAD, without the ContainsKey
            // check that BuildXMLCat uses.
            ClassID_Def type = MyParentClass.ClassId_Definitions["HEAD"];
            XmlNode ch = MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement;
            XmlNode sds = ch["StructureDefinitions"];

            // An empty category name ends the method before the document is changed.
            if (type.PMT_Cat == "")
                return;

            // Only direct children of the root are searched. The first node with the category
            // name, an Axis attribute and no Id attribute is reused.
            foreach (XmlNode n in ch)
            {
                if (n.Name == type.PMT_Cat && n.Attributes["Axis"] != null && n.Attributes["Id"] == null)
                {
                    ch = n;
                    break;
                }
            }

            // ch still being the root means the search found no match, so a fresh category with
            // Axis set to 0 is built.
            if (ch == MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement)
            {
                XmlNode cat = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, type.PMT_Cat, "");
                cat.Attributes.Append(MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Axis"));
                cat.Attributes["Axis"].InnerText = "0";

                // The new category is appended when no node of that name exists, or when the first
                // one found has no Axis attribute or carries an Id. Each case appends the same node object.
                if (ch[type.PMT_Cat] == null)
                    ch.AppendChild(cat);
                if (ch[type.PMT_Cat].Attributes["Axis"] == null || ch[type.PMT_Cat].Attributes["Id"] != null)
                    ch.AppendChild(cat);
                ch = cat;
            }

            // The element is created even when PMT_name is empty, but it is attached to the tree
            // only when the name is non-empty.
            XmlNode par = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, type.PMT_name, "");

            if (type.PMT_name != "")
            {
                ch.AppendChild(par);
                ch = par;
            }


            // Both lookups under StructureDefinitions must succeed, or the method ends after the
            // category and parameter nodes have been added.
            if (sds == null)
                return;

            if (sds[type.Name] == null)
                return;


            // The node was just created and may carry no Struct attribute; the class type name is
            // used as the structure name then.
            var Structure = par.Attributes["Struct"] != null ? par.Attributes["Struct"].Value : type.Name;
            // Stays 0 when there is no Offset attribute or its text does not parse as an integer,
            // because int.TryParse writes 0 on failure.
            int Offset = 0;

            if (sds[Structure] == null)
                return;


            if (par.Attributes["Offset"] != null)
                int.TryParse(par.Attributes["Offset"].Value, out Offset);


            // Copy element with the same name as par. Its Id attribute is taken from ArrayIndex:
            // for example, ArrayIndex "3" gives Id "3", and unparsable text gives Id "0".
            XmlNode t = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateNode(XmlNodeType.Element, par.Name, "");
            if(par.Attributes["ArrayIndex"] != null)
            {
                int index = 0;
                int.TryParse(par.Attributes["ArrayIndex"].Value, out index);
                    XmlAttribute xa = MyParentClass.SMXDeviceInterface_pmt_xml_org.CreateAttribute("Id");
                    xa.InnerText = index.ToString();
                    t.Attributes.Append(xa);
            }

            foreach (XmlNode ds in sds[Structure])
            {
            }
        }

        /// <summary>
        /// Depth-first walk of a TOC tree. For each entry, the nested headers are processed first,
        /// then the entry's own structures. A null header ends that branch, which is what stops the
        /// recursion.
        /// </summary>
        private void BuildTocoffsets(TocHead toc)
        {
            if (toc == null)
                return;

            foreach (TocEntry en in toc.Get_entries)
            {
                foreach (TocHead ihead in en.Get_headers)
                {
                    BuildTocoffsets(ihead);
                }
                // The loop counter is passed as the index, so the first structure of an entry gets
                // 0, the second 1, and so on.
                for (int i = 0; i < en.Get_cstruct.Count; i++)
                {
                    BuildXMLCat(en.Get_cstruct[i], i);
                }
            }
        }
        /// <summary>
        /// Fills the form from the parent device. Config bytes are decoded according to the device
        /// type, then the template and layout are loaded into the tree, then the description
        /// fields, menus and title are set. When the template or layout is missing, it returns
        /// right after clearing the tree, so the labels, menus, lock and title are left untouched.
        /// </summary>
        private void InitLoad(bool ApplyLock = true)
        {
            // Compact and Modular devices set a case flag on this document so the export code
            // knows which struct holds the values. The TOC-based types set neither flag.
            ExportDataDoc = new ExportDataClass(MyParentClass);
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                if (Device.Cfg != null)
                {
                    // Copies the raw configuration bytes into unmanaged memory so they can be
                    // reinterpreted as the Compact transfer struct. The buffer is freed right
                    // after the copy, so nothing keeps a pointer into it. If Cfg is shorter than
                    // the struct, the missing tail reads as zero.
                    int size = Math.Max(Device.Cfg.Length, Marshal.SizeOf(typeof(SMXTransfer_TYP)));
                    // When Cfg is longer than the struct, the buffer takes Cfg's length so the
                    // next copy cannot overrun it. PtrToStructure then reads only the struct's
                    // size.
                    IntPtr myIntPtr = Marshal.AllocHGlobal(size);
                    // AllocHGlobal does not clear memory, so the buffer is zeroed first; without
                    // this, a short Cfg would leave random bytes in the struct's tail.
                    Marshal.Copy(new byte[size], 0, myIntPtr, size);
                    Marshal.Copy(Device.Cfg, 0, myIntPtr, Device.Cfg.Length);
                    Device.SMX = (SMXTransfer_TYP)Marshal.PtrToStructure(myIntPtr, typeof(SMXTransfer_TYP));
                    Marshal.FreeHGlobal(myIntPtr);
                }
                ExportDataDoc.CompactCase = true;
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (Device.Cfg != null)
                {
                    // Same zero-fill-then-copy sequence as the Compact branch, sized for
                    // SMX_PARAM1_TYP. For example, a 100-byte Cfg and a 120-byte struct give a
                    // 120-byte buffer whose last 20 bytes decode as zero.
                    int size = Math.Max(Device.Cfg.Length, Marshal.SizeOf(typeof(SMX_PARAM1_TYP)));
                    IntPtr myIntPtr = Marshal.AllocHGlobal(size);
                    Marshal.Copy(new byte[size], 0, myIntPtr, size);
                    Marshal.Copy(Device.Cfg, 0, myIntPtr, Device.Cfg.Length);
                    Device.SMX100 = (SMX_PARAM1_TYP)Marshal.PtrToStructure(myIntPtr, typeof(SMX_PARAM1_TYP));
                    Marshal.FreeHGlobal(myIntPtr);
                }
                ExportDataDoc.ModularCase = true;
            }
            else if (MyParentClass.Device_Type ==DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId) ||
                MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)||
                MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))
            {
                // EncoderBox, SCP and Modular200 are described by a TOC rather than a fixed
                // struct, so their structures are routed through the class-ID definitions instead.
                BuildTocoffsets(Device.TOC);
            }
            // Cleared before the null check, so a device without template or layout is shown with
            // an empty tree.
            ElementstreeView.Nodes.Clear();
            if (MyParentClass.PMTExportTemplate == null || MyParentClass.PMTExportLayout == null)
                return;

            // The template is loaded before the layout, and the layout call is what fills
            // ElementstreeView.
            ExportDataDoc.loadTemplate(MyParentClass.PMTExportTemplate);
            ExportDataDoc.loadLayout(MyParentClass.PMTExportLayout, ElementstreeView);

            // In SafePMT mode, top-level tree nodes whose layout objects are all inactive are
            // removed. A node with an empty layout list counts as inactive and is removed too.
            if (Config.FormCase == Config.ShowingCase.SafePMT)
            {
                List<TreeNode> lnode = new List<TreeNode>();
                foreach (TreeNode nb in ElementstreeView.Nodes)
                {
                    List<ExportLayoutObject> lo = ExportDataDoc.getLayoutObject(nb);
                    bool active = false;
                    foreach (ExportLayoutObject eob in lo)
                    {
                        if (eob.Active == true)
                        {
                            active = true;
                            break;
                        }
                    }
                    if (!active)
                        lnode.Add(nb);
                }
                // Removal happens in a second pass because the Nodes collection cannot be changed
                // while the first loop is enumerating it.
                foreach (TreeNode t in lnode)
                    ElementstreeView.Nodes.Remove(t);

                // This line runs only inside the SafePMT branch, where the comparison is always
                // false, so the Active column is hidden.
                ParametersdataGridView.Columns["Active"].Visible = (Config.FormCase != Config.ShowingCase.SafePMT);
            }


            // Description values are copied only when a configuration is loaded and its structure
            // is known; otherwise the text boxes keep their designer values.
            if (MyParentClass.IsConfigLoaded == true && Device.UnknownStruct == false)
            {
                InstallationtextBox.Text = MyParentClass.Description.Installation;
                CustomertextBox.Text = MyParentClass.Description.Customer;
                SuppliertextBox.Text = MyParentClass.Description.Supplier;
                InstallertextBox.Text = MyParentClass.Description.Installer;
                VersiontextBox.Text = MyParentClass.Description.Version;
                PhonetextBox1.Text = MyParentClass.Description.Phone1;
                PhonetextBox2.Text = MyParentClass.Description.Phone2;
                PhonetextBox3.Text = MyParentClass.Description.Phone3;
                PhonetextBox4.Text = MyParentClass.Description.Phone4;
                AKZtextBox.Text = MyParentClass.Description.AKZ;
                FaxtextBox1.Text = MyParentClass.Description.Fax1;
                FaxtextBox2.Text = MyParentClass.Description.Fax2;
                FaxtextBox3.Text = MyParentClass.Description.Fax3;
                FaxtextBox4.Text = MyParentClass.Description.Fax4;
                FunctionalcharacteristictextBox.Text = MyParentClass.Description.FunctionalCharacteristic;
                DesctextBox.Text = MyParentClass.Description.Desc;
                EndCustomertextBox.Text = MyParentClass.Description.EndCustomer;
                LabellingtextBox.Text = MyParentClass.Description.Labelling;
                LocationtextBox.Text = MyParentClass.Description.Location;
                InstallertextBox_Des.Text = MyParentClass.Description.InstallerDesc;
                ConfigurationtextBox.Text = MyParentClass.Description.Configuration;
                DatetextBox.Text = MyParentClass.Description.Date;
                HardwaretextBox.Text = MyParentClass.Description.Hardware;

                InstallercheckBox.Checked = MyParentClass.Description.InstallerLock;
                CustomercheckBox.Checked = MyParentClass.Description.CustomerLock;
                SuppliercheckBox.Checked = MyParentClass.Description.SupplierLock;
                InstallationcheckBox.Checked = MyParentClass.Description.InstallationLock;
                VersioncheckBox.Checked = MyParentClass.Description.VersionLock;
                PhonecheckBox1.Checked = MyParentClass.Description.PhoneLock1;
                PhonecheckBox2.Checked = MyParentClass.Description.PhoneLock2;
                PhonecheckBox3.Checked = MyParentClass.Description.PhoneLock3;
                PhonecheckBox4.Checked = MyParentClass.Description.PhoneLock4;
                AKZcheckBox.Checked = MyParentClass.Description.AKZLock;
                FaxcheckBox1.Checked = MyParentClass.Description.FaxLock1;
                FaxcheckBox2.Checked = MyParentClass.Description.FaxLock2;
                FaxcheckBox3.Checked = MyParentClass.Description.FaxLock3;
                FaxcheckBox4.Checked = MyParentClass.Description.FaxLock4;
                FunctionalcharacteristiccheckBox.Checked = MyParentClass.Description.FunctionalCharacteristicLock;
                DesccheckBox.Checked = MyParentClass.Description.DescLock;
                EndCustomercheckBox.Checked = MyParentClass.Description.EndCustomerLock;
                LabellingcheckBox.Checked = MyParentClass.Description.LabellingLock;
                LocationcheckBox.Checked = MyParentClass.Description.LocationLock;
                InstallercheckBox_Des.Checked = MyParentClass.Description.InstallerDescLock;
                ConfigurationcheckBox.Checked = MyParentClass.Description.ConfigurationLock;
                DatecheckBox.Checked = MyParentClass.Description.DateLock;
                HardwarecheckBox.Checked = MyParentClass.Description.HardwareLock;

                // Selecting the first node gives the selection handler, called later, a node to
                // show.
                ElementstreeView.ExpandAll();
                if (ElementstreeView.Nodes.Count > 0)
                    ElementstreeView.SelectedNode = ElementstreeView.Nodes[0];
            }
            RefreshLables();

            // Without a grid context menu the method ends here, skipping the lock, debug items and
            // title update below.
            if (GridcontextMenuStrip == null)
                return;

            // Every context-menu item is first hidden and disabled; the chained assignment below
            // then turns chosen items back on.
            foreach (ToolStripItem m in GridcontextMenuStrip.Items)
            {
                m.Visible = false;
                m.Enabled = false;
            }

            // A chained assignment: the value true flows right to left into every listed property.
            // Some items receive only Visible, such as toolStripMenuItem4 and toolStripMenuItem6,
            // and some only Enabled, such as the three send items.
            viewToolStripMenuItem.Visible = viewToolStripMenuItem.Enabled = languagesToolStripMenuItem.Visible = languagesToolStripMenuItem.Enabled = alwaysOnTopToolStripMenuItem.Visible = alwaysOnTopToolStripMenuItem.Enabled = versionToolStripMenuItem.Visible = versionToolStripMenuItem.Enabled = ConnectionToolStripMenuItem.Visible = ConnectionToolStripMenuItem.Enabled = SettingToolStripMenuItem.Visible = SettingToolStripMenuItem.Enabled =
 connectToolStripMenuItem.Visible = connectToolStripMenuItem.Enabled = disconnectToolStripMenuItem.Visible = disconnectToolStripMenuItem.Enabled = toolStripMenuItem4.Visible = runToolStripMenuItem.Visible = runToolStripMenuItem.Enabled = stopToolStripMenuItem.Visible = stopToolStripMenuItem.Enabled = toolStripMenuItem6.Visible = sendPRFTableToolStripMenuItem.Enabled = sendPDFTableToolStripMenuItem.Enabled = sendSMFMartixToolStripMenuItem.Enabled = prfSmfCRCToolStripMenuItem.Visible = prfSmfCRCToolStripMenuItem.Enabled = validationToolStripMenuItem.Visible = validationToolStripMenuItem.Enabled  = true;
            // Same chained form: all description labels and text boxes are made visible and
            // enabled before DeviceLock runs.
            InstallationLabel.Visible = InstallationtextBox.Visible = InstallationLabel.Enabled = InstallationtextBox.Enabled = Customerlabel.Visible = CustomertextBox.Visible = Customerlabel.Enabled = CustomertextBox.Enabled = Supplierlabel.Visible = SuppliertextBox.Visible = Supplierlabel.Enabled = SuppliertextBox.Enabled = Installerlabel.Visible = InstallertextBox.Visible = Installerlabel.Enabled = InstallertextBox.Enabled = Versionlabel.Visible = VersiontextBox.Visible = Versionlabel.Enabled = VersiontextBox.Enabled = Phonelabel1.Visible = PhonetextBox1.Visible = Phonelabel2.Visible = PhonetextBox2.Visible = Phonelabel3.Visible = PhonetextBox3.Visible = Phonelabel4.Visible = PhonetextBox4.Visible = Phonelabel1.Enabled = PhonetextBox1.Enabled = Phonelabel2.Enabled = PhonetextBox2.Enabled = Phonelabel3.Enabled = PhonetextBox3.Enabled = Phonelabel4.Enabled = PhonetextBox4.Enabled = AKZlabel.Visible = AKZtextBox.Visible = AKZlabel.Enabled = AKZtextBox.Enabled = Faxlabel1.Visible = FaxtextBox1.Visible = Faxlabel2.Visible = FaxtextBox1.Visible = Faxlabel3.Visible = FaxtextBox2.Visible = Faxlabel4.Visible = FaxtextBox4.Visible = Faxlabel1.Enabled = FaxtextBox1.Enabled = Faxlabel2.Enabled = FaxtextBox2.Enabled = Faxlabel3.Enabled = FaxtextBox3.Enabled = Faxlabel4.Enabled = FaxtextBox4.Enabled = Functionalcharacteristicslabel.Visible = FunctionalcharacteristictextBox.Visible = Functionalcharacteristicslabel.Enabled = FunctionalcharacteristictextBox.Enabled = Desclabel.Visible = DesctextBox.Visible = Desclabel.Enabled = DesctextBox.Enabled = EndCustomerlabel.Visible = EndCustomertextBox.Visible = EndCustomerlabel.Enabled = EndCustomertextBox.Enabled = Labellinglabel.Visible = LabellingtextBox.Visible = Labellinglabel.Enabled = LabellingtextBox.Enabled = Locationlabel.Visible = LocationtextBox.Visible = Locationlabel.Enabled = LocationtextBox.Enabled = Installerlabel_Des.Visible = InstallertextBox_Des.Visible = Installerlabel_Des.Enabled = InstallertextBox_Des.Enabled = Configurationlabel.Visible = ConfigurationtextBox.Visible = Configurationlabel.Enabled = ConfigurationtextBox.Enabled = Datelabel.Visible = DatetextBox.Visible = Datelabel.Enabled = DatetextBox.Enabled = Hardwarelabel.Visible = HardwaretextBox.Visible = Hardwarelabel.Enabled = HardwaretextBox.Enabled = true;

            prfSmfCRCToolStripMenuItem.Enabled = true;
            stopToolStripMenuItem.Enabled = true;
            LockpictureBox.Visible = false;
            // In developer mode, debug output is switched on for both the device and the
            // connection, and every item under the debug menu is shown and enabled.
            if (CHardlock.IsDevelooper())
            {
                Device.DebugMode = ConnectClass.DebugMode = true;
                debugToolStripMenuItem.Visible = true;
                debugToolStripMenuItem.Enabled = true;
                foreach (ToolStripItem g in debugToolStripMenuItem.DropDownItems)
                {
                    g.Visible = true;
                    g.Enabled = true;
                }
            }
            // Calls the tree's selection handler directly with null sender and args, so the
            // handler runs once for the node selected above.
            ElementstreeView_AfterSelect(null, null);
            // Runs after all controls were enabled above, so the lock state it applies is the last
            // one set on them.
            DeviceLock(true);
            // The translated device type is appended to the existing caption. Calling InitLoad
            // again appends it a second time.
            Text += " " + FastTranslate.Translate(MyParentClass.Device_Type.ToString(), MyParentClass.languageID);
            // The input file name is added only outside the Device case and only when it is
            // non-empty.
            if (MyParentClass.inputFilename.Length > 0 && Config.FormCase != Config.ShowingCase.Device)
                Text += " - " + MyParentClass.inputFilename;

        }
        /// <summary>
        /// With openDialog true, the full form is built: components, localized captions, icons, the
        /// splash image and an optional compile request. Otherwise only initMinimumFoExport runs.
        /// InitLoad is called in both cases.
        /// </summary>
        public ExportDialogForm(Device P, string deviceId, ConnectClass connectClass = null, bool openDialog = true)
        {
            MyParentClass = P;
            this.ConnectClass = connectClass;
            if (openDialog)
            {
                Application.EnableVisualStyles();
                // Any exception thrown while pending messages are processed is swallowed, so
                // construction goes on.
                try
                {
                    Application.DoEvents();
                }
                catch (Exception)
                {
                }
                // Controls exist only after InitializeComponent, so the caption assignments must
                // follow it.
                InitializeComponent();
                // The export button reads Apply in SafePMT mode and Export otherwise; both
                // captions come from the parent's localization lookup.
                if (Config.FormCase == Config.ShowingCase.SafePMT)
                {
                    buttonExport.Text = MyParentClass.CompilationHelper.GetLocalizationString("IDS_SafePMT_Apply_Button");
                }
                else
                {
                    buttonExport.Text = MyParentClass.CompilationHelper.GetLocalizationString("IDS_SafePMT_Export_Button");
                }
                buttonClose.Text = MyParentClass.CompilationHelper.GetLocalizationString("IDS_SafePMT_Close_Button");
                ParameterstabPage.Text = MyParentClass.CompilationHelper.GetLocalizationString("IDS_SafePMT_Parameters");

                if (System.IO.Directory.Exists((MyParentClass.GetDirectoryNameX(Application.ExecutablePath)) + "Images"))
                {
                    string[] files = System.IO.Directory.GetFiles(
                    MyParentClass.GetDirectoryNameX(Application.ExecutablePath) + "Images", "*.ico");
                    // Each icon is added to both image lists under its file name without
                    // extension, so tree nodes can refer to images by that key. Both lists receive
                    // the same Image object.
                    foreach (string f in files)
                    {
                        Image img = Image.FromFile(f);
                        BigIconsimageList.Images.Add(Path.GetFileNameWithoutExtension(f), img);
                        IconsimageList.Images.Add(Path.GetFileNameWithoutExtension(f), img);
                    }
                }
                this.ElementstreeView.ImageList = this.IconsimageList;

                if (File.Exists(Path.GetDirectoryName(Application.ExecutablePath) + "\\Pic\\splash.bmp"))
                {
                    // Image.FromStream needs its stream for the image's whole lifetime, so the
                    // MemoryStream is not disposed here.
                    MemoryStream picoStream = new MemoryStream(File.ReadAllBytes(Path.GetDirectoryName(Application.ExecutablePath) + "\\Pic\\splash.bmp"));
                    MyParentClass.PictureBoxImage = Image.FromStream(picoStream);
                }
               
                // A compile request is raised only for the Device case on a device that is not
                // standalone.
                if (Config.FormCase == Config.ShowingCase.Device && MyParentClass.Standalone == false)
                    MyParentClass.Device_event.OnCompileRequest();

            }
            else
            {
                this.initMinimumFoExport();
            }
            // Runs after the dialog setup or the minimal setup, so the controls it uses have been
            // created by then.
            InitLoad();
            // The owner is read right after InitLoad, and the window owner is refreshed only when
            // the dialog was opened.
            OwnerForm = this.Owner;
            if(openDialog)
                RefreshWindowsOwner(false);

        }
        /// <summary>
        /// This private Dispose hides the inherited public Dispose() inside this class. It only
        /// tells the runtime not to run this instance's finalizer.
        /// </summary>
        private void Dispose()
        {
            GC.SuppressFinalize(this);
        }
    }
}
