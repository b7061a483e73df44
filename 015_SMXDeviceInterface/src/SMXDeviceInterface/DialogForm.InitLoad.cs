/*
 * Rebuilds the dialog for the connected device and can run again to reload it. It first replaces
 * the data document. It then turns the raw configuration bytes into the structure that fits the
 * device type, or, for the TOC-style types, parses the table data that follows a fixed header.
 * Next it fills the parameter tree and the project description fields. It then hides every menu,
 * toolbar and grid context item, re-shows a common set, and turns on the extra items, tabs and
 * lock states for the current form case (Export, PMT or Device). The case flags on the data
 * document are set before the XML parse, and the description and lock values reach the controls
 * before the final selection refresh and the DeviceLock call.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Runtime.InteropServices;
using System.Drawing;
using System.Security.Cryptography;
using ConnectionClassLibrary;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DialogForm : System.Windows.Forms.Form
    {

      /// <summary>
      /// Can be called again to reload the form. Passing false for ApplyLock skips only the
      /// PMT-case step that copies the parent's values-lock flag into Locked and retitles the lock
      /// menu item. In that case the undo and reset items are enabled from whatever Locked already
      /// held.
      /// </summary>
      private void InitLoad(bool ApplyLock=true)
      {
                 // Any earlier data document is disposed before a new one is built, so a reload
                 // starts from scratch.
                 if (DataDoc != null)
            try
            {
                // An exception thrown while disposing is swallowed, so a failing old document
                // cannot stop the reload.
                DataDoc.Dispose();
            }
            catch { }
            finally
            {
                // The finally block clears the field whether Dispose succeeded or threw, so the
                // old object is not kept.
                DataDoc = null;
            }
            // The new document gets both the parent object and the connection. Its case flags are
            // then set from the device type below.
            DataDoc = new DataClass(MyParentClass, ConnectClass);
            // Only the Compact and Modular flags are reset here. dcsCase and TOCCase are not
            // touched on this line and are only ever set to true further down.
            DataDoc.ModularCase = DataDoc.CompactCase = false;
            // Monitoring is switched on for the connection before any device-specific decoding
            // starts.
            ConnectClass.Monitoring = true;
            //attach and examine device configuration
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                // Compact branch. Decoding happens only when configuration bytes exist.
                // CompactCase is set even when Cfg is null, in which case Device.SMX keeps its
                // previous value.
                if (Device.Cfg != null)
                {
                    // The buffer size is the larger of the received byte count and the managed
                    // structure size, so PtrToStructure never reads past the allocation. For
                    // example, 300 received bytes and a 400-byte structure give a 400-byte buffer.
                    int size = Math.Max(Device.Cfg.Length, Marshal.SizeOf(typeof(smx_cfg.SMXTransfer_TYP)));
                    // Memory from AllocHGlobal is not zeroed, which is why the next line clears it
                    // before use.
                    IntPtr StructPtr = Marshal.AllocHGlobal(size);
                    // The whole buffer is zero-filled first. Any structure fields beyond the
                    // received bytes then read as zero rather than leftover memory.
                    Marshal.Copy(new byte[size], 0, StructPtr, size);
                    // The received bytes are laid over the start of the buffer. Bytes beyond the
                    // structure size are allocated but ignored by the marshaller.
                    Marshal.Copy(Device.Cfg, 0, StructPtr, Device.Cfg.Length);
                    // The bytes are marshalled into a managed copy of the structure. The field
                    // layout comes from the structure's own declaration.
                    Device.SMX = (smx_cfg.SMXTransfer_TYP)Marshal.PtrToStructure(StructPtr, typeof(smx_cfg.SMXTransfer_TYP));
                    // The buffer can be freed right away because the structure read above is a
                    // managed copy.
                    Marshal.FreeHGlobal(StructPtr);
                }
                // From here on the data document treats the parameters as Compact.
                DataDoc.CompactCase = true;
            }
            else
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId))
                {
                    // DCS devices use the same structure type, sizing rule and zero-fill steps as
                    // Compact, and store the result in Device.SMX as well. Only the flag set at
                    // the end differs.
                    if (Device.Cfg != null)
                    {
                        // Same sizing rule as above: the buffer is never smaller than the
                        // structure, whatever the received length.
                        int size = Math.Max(Device.Cfg.Length, Marshal.SizeOf(typeof(smx_cfg.SMXTransfer_TYP)));
                        IntPtr StructPtr = Marshal.AllocHGlobal(size);
                        // Zero-fill first, so a short configuration leaves the tail fields at
                        // zero.
                        Marshal.Copy(new byte[size], 0, StructPtr, size);
                        Marshal.Copy(Device.Cfg, 0, StructPtr, Device.Cfg.Length);
                        // The decoded structure overwrites Device.SMX, which is the same field the
                        // Compact branch fills.
                        Device.SMX = (smx_cfg.SMXTransfer_TYP)Marshal.PtrToStructure(StructPtr, typeof(smx_cfg.SMXTransfer_TYP));
                        Marshal.FreeHGlobal(StructPtr);
                    }
                    // This branch sets dcsCase, and CompactCase stays false because of the reset
                    // above.
                    DataDoc.dcsCase = true;
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    // Modular devices decode into the smx100_cfg parameter structure and store it
                    // in Device.SMX100 rather than Device.SMX.
                    if (Device.Cfg != null)
                    {
                        // The size is taken from SMX_PARAM1_TYP this time. With a structure larger
                        // than the received data, the missing fields stay zero.
                        int size = Math.Max(Device.Cfg.Length, Marshal.SizeOf(typeof(smx100_cfg.SMX_PARAM1_TYP)));
                        IntPtr StructPtr = Marshal.AllocHGlobal(size);
                        // Clears the unmanaged buffer before copying in the received bytes.
                        Marshal.Copy(new byte[size], 0, StructPtr, size);
                        Marshal.Copy(Device.Cfg, 0, StructPtr, Device.Cfg.Length);
                        // Marshals the Modular structure out of the zero-padded buffer.
                        Device.SMX100 = (smx100_cfg.SMX_PARAM1_TYP)Marshal.PtrToStructure(StructPtr, typeof(smx100_cfg.SMX_PARAM1_TYP));
                        Marshal.FreeHGlobal(StructPtr);
                    }
                    // ModularCase selects the Modular handling in the data document.
                    DataDoc.ModularCase = true;
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId) || MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) //TocCase
                {
                    // EncoderBox, SCP and Modular200 share this path. The configuration holds
                    // ConnectionConfig.HeaderLen bytes of device structure followed by
                    // table-of-contents data, and only the part after the header is parsed. A null
                    // or empty Cfg skips parsing and leaves Device.TOC as it was, but
                    // BuildTocoffsets below still runs with that value.
                    if (Device.Cfg != null && Device.Cfg.Length != 0)
                    {
                        {
                            //TOC has added with the configuration data, split it and remove from configuration data
                            byte[] TocDeviceConfig = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
                            //normal unknown has no toc data and has only the 500 bytes device struct
                            //Copy the data following the device struct
                            System.Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, TocDeviceConfig, 0, TocDeviceConfig.Length);
                            //Install stream properties
                            Stream TocByteStream = new MemoryStream(TocDeviceConfig, 0, TocDeviceConfig.Length);
                            // The reader walks the copied tail from position 0. For example, if
                            // HeaderLen were 100 and 350 bytes arrived, the reader would see bytes
                            // 100 to 349 of Cfg as positions 0 to 249.
                            BinaryReader BinTocParser = new BinaryReader(TocByteStream);
                            // The class-id-to-name map and the header parser are set up from the
                            // loaded parameter XML before the table is read.
                            TocExtractor.ClassIdToClassName.InitializeClassIdToClassNameMap(MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement);
                            TocExtractor.ClassIdToClassName.InitializecHeaderParser();
                            // A new TocHead replaces any earlier table each time data is present.
                            Device.TOC = new TocExtractor.TocHead();
                            // The recursive read starts at level 0 and consumes the reader built
                            // above.
                            Device.TOC.ReadRecurently(BinTocParser, 0);
                            // The checksum of the parsed table is stored on the parent object.
                            MyParentClass.TOCCRC = Device.TOC.Get_CRC();
                        }
                        // TOCCase is set to true in both branches, with or without parsed data.
                        DataDoc.TOCCase = true;
                    }
                    else
                        DataDoc.TOCCase = true;
                    //Populate Class IDs
                    DataDoc.loadClassId_Definitions(MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement);
                    //Make TOC object
                    BuildTocoffsets(Device.TOC);
                }
            // load  parameter tree on datagridview
            ElementstreeView.Nodes.Clear();
            // The tree and the description fields are filled only for a loaded configuration with
            // a known structure. For an unknown structure the tree stays empty, since it was
            // cleared just above.
            if (MyParentClass.IsConfigLoaded && !Device.UnknownStruct) //Normal, Unknown, TOC
            {
                // Builds the parameter nodes from the parameter XML into the tree. Because Nodes
                // was cleared before this call, a reload does not duplicate entries.
                DataDoc.XMLParser(MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement, ElementstreeView.Nodes);
                //Project informations
                InstallationtextBox.Text = MyParentClass.Description.Installation;
                // Each description text box simply mirrors its field in the parent's Description
                // object. Edits made in the form are not written back here.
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
                LabellingtextBox.Text= MyParentClass.Description.Labelling;
                LocationtextBox.Text = MyParentClass.Description.Location;
                InstallertextBox_Des.Text = MyParentClass.Description.InstallerDesc;
                ConfigurationtextBox.Text = MyParentClass.Description.Configuration;
                DatetextBox.Text = MyParentClass.Description.Date;
                HardwaretextBox.Text = MyParentClass.Description.Hardware;
                //Locks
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
                InstallercheckBox_Des.Checked =MyParentClass.Description.InstallerDescLock;
                ConfigurationcheckBox.Checked = MyParentClass.Description.ConfigurationLock;
                DatecheckBox.Checked = MyParentClass.Description.DateLock;
                HardwarecheckBox.Checked = MyParentClass.Description.HardwareLock;
                //Expand on object
                ElementstreeView.ExpandAll();
                // The first root is selected only when the parse produced nodes, because Nodes[0]
                // on an empty collection would throw.
                if (ElementstreeView.Nodes.Count > 0)
                    ElementstreeView.SelectedNode = ElementstreeView.Nodes[0];
            }
            // For an unknown structure, the connection is given the raw data length held by the
            // parent object.
            if (Device.UnknownStruct)
                ConnectClass.UnknownDevice_Length = MyParentClass.Data_length;
            // Labels are refreshed after the case flags and the tree have been set.
            RefreshLables();
            //Enable ToolStripMenuItem refer to cases
            foreach (ToolStripMenuItem tmis in MainmenuStrip.Items)
            {
                // Reset step: every top-level menu and each of its direct drop-down items is
                // hidden and disabled. Deeper sub-items are not changed here. Everything shown
                // later is switched back on explicitly.
                tmis.Enabled = tmis.Visible = false;
                // Only the direct DropDownItems of each top-level menu are visited. Nested
                // submenus keep their own Visible and Enabled state.
                foreach (ToolStripItem ts in tmis.DropDownItems)
                    ts.Enabled = ts.Visible = false;
            }
            // Every toolbar button starts hidden and disabled as well.
            foreach (ToolStripItem ts in MaintoolStrip.Items)
                ts.Visible = ts.Enabled = false;
            // Every grid context menu item is hidden too. Only the Export case turns them all back
            // on.
            foreach (ToolStripItem ts in GridcontextMenuStrip.Items)
                ts.Visible = ts.Enabled = false;
            //---------------------------------------------
            //Show common items
            exitToolStripMenuItem.Visible = exitToolStripMenuItem.Enabled = fileToolStripMenuItem.Visible = fileToolStripMenuItem.Enabled =
            viewToolStripMenuItem.Visible = viewToolStripMenuItem.Enabled =
            languagesToolStripMenuItem.Visible = languagesToolStripMenuItem.Enabled =
            alwaysOnTopToolStripMenuItem.Visible = alwaysOnTopToolStripMenuItem.Enabled =
            versionToolStripMenuItem.Visible = versionToolStripMenuItem.Enabled =
            ConnectionToolStripMenuItem.Visible = ConnectionToolStripMenuItem.Enabled =
            SettingToolStripMenuItem.Visible = SettingToolStripMenuItem.Enabled =
            connectToolStripMenuItem.Visible = connectToolStripMenuItem.Enabled =
            disconnectToolStripMenuItem.Visible = disconnectToolStripMenuItem.Enabled =
            toolStripMenuItem4.Visible =
            runToolStripMenuItem.Visible = runToolStripMenuItem.Enabled =
            stopToolStripMenuItem.Visible = stopToolStripMenuItem.Enabled =
            toolStripMenuItem6.Visible =
            sendPRFTableToolStripMenuItem.Enabled =
            sendPDFTableToolStripMenuItem.Enabled =
            sendSMFMartixToolStripMenuItem.Enabled =
            prfSmfCRCToolStripMenuItem.Visible = prfSmfCRCToolStripMenuItem.Enabled =
            scopeToolStripMenuItem.Enabled =
            ScopetoolStripButton.Enabled =
            diagnosisToolStripMenuItem.Enabled =
            DiagnosistoolStripButton.Enabled =
            validationToolStripMenuItem.Visible = validationToolStripMenuItem.Enabled =
            InstallationLabel.Visible = InstallationtextBox.Visible =
            InstallationLabel.Enabled = InstallationtextBox.Enabled =
            Customerlabel.Visible = CustomertextBox.Visible =
            Customerlabel.Enabled = CustomertextBox.Enabled =
            Supplierlabel.Visible = SuppliertextBox.Visible =
            Supplierlabel.Enabled = SuppliertextBox.Enabled =
            Installerlabel.Visible = InstallertextBox.Visible =
            Installerlabel.Enabled = InstallertextBox.Enabled =
            Versionlabel.Visible = VersiontextBox.Visible =
            Versionlabel.Enabled = VersiontextBox.Enabled =
            Phonelabel1.Visible = PhonetextBox1.Visible =
            Phonelabel2.Visible = PhonetextBox2.Visible =
            Phonelabel3.Visible = PhonetextBox3.Visible =
            Phonelabel4.Visible = PhonetextBox4.Visible =
            Phonelabel1.Enabled = PhonetextBox1.Enabled =
            Phonelabel2.Enabled = PhonetextBox2.Enabled =
            Phonelabel3.Enabled = PhonetextBox3.Enabled =
            Phonelabel4.Enabled = PhonetextBox4.Enabled =
            AKZlabel.Visible = AKZtextBox.Visible =
            AKZlabel.Enabled = AKZtextBox.Enabled =
            Faxlabel1.Visible = FaxtextBox1.Visible =
            Faxlabel2.Visible = FaxtextBox1.Visible =
            Faxlabel3.Visible = FaxtextBox2.Visible =
            Faxlabel4.Visible = FaxtextBox4.Visible =
            Faxlabel1.Enabled = FaxtextBox1.Enabled =
            Faxlabel2.Enabled = FaxtextBox2.Enabled =
            Faxlabel3.Enabled = FaxtextBox3.Enabled =
            Faxlabel4.Enabled = FaxtextBox4.Enabled =
            Functionalcharacteristicslabel.Visible = FunctionalcharacteristictextBox.Visible =
            Functionalcharacteristicslabel.Enabled = FunctionalcharacteristictextBox.Enabled =
            Desclabel.Visible = DesctextBox.Visible =
            Desclabel.Enabled = DesctextBox.Enabled =
            EndCustomerlabel.Visible = EndCustomertextBox.Visible =
            EndCustomerlabel.Enabled = EndCustomertextBox.Enabled =
            Labellinglabel.Visible = LabellingtextBox.Visible =
            Labellinglabel.Enabled = LabellingtextBox.Enabled =
            Locationlabel.Visible = LocationtextBox.Visible =
            Locationlabel.Enabled = LocationtextBox.Enabled =
            Installerlabel_Des.Visible = InstallertextBox_Des.Visible =
            Installerlabel_Des.Enabled = InstallertextBox_Des.Enabled =
            Configurationlabel.Visible = ConfigurationtextBox.Visible =
            Configurationlabel.Enabled = ConfigurationtextBox.Enabled =
            Datelabel.Visible = DatetextBox.Visible =
            Datelabel.Enabled = DatetextBox.Enabled =
            Hardwarelabel.Visible = HardwaretextBox.Visible =
            Hardwarelabel.Enabled = HardwaretextBox.Enabled = true;
            //Show common tool buttons
            SettingtoolStripButton.Visible = SettingtoolStripButton.Enabled =
            ConnecttoolStripButton.Visible = ConnecttoolStripButton.Enabled =
            DisconnecttoolStripButton.Visible = DisconnecttoolStripButton.Enabled =
            RuntoolStripButton.Visible = RuntoolStripButton.Enabled =
            StoptoolStripButton.Visible = stopToolStripMenuItem.Enabled =
            toolStripSeparator8.Visible =
            SendPRFtoolStripButton.Enabled = SendPDFtoolStripButton.Enabled = SendSMFtoolStripButton.Enabled =
            prfSmfCRCToolStripMenuItem.Enabled = true;
            // The lock picture and the grid's ActiveColumn start hidden. Only the Export case
            // shows them again, depending on Device.IsLocked.
            LockpictureBox.Visible = ParametersdataGridView.Columns["ActiveColumn"].Visible = false;

            // With a developer hardlock, debug mode is switched on for the connection class and
            // the device, and the debug menu is shown.
            if (CHardlock.IsDevelooper())
            {
                //debuging mode Developer licenses
                ConnectionClassLibrary.ConnectClass.DebugMode = true;
                // Device.DebugMode later decides whether the Export case keeps the diagnosis and
                // scope tabs.
                Device.DebugMode = true;
                // The debug menu is not in the common set above, so it stays hidden without a
                // developer hardlock.
                this.debugToolStripMenuItem.Enabled = this.debugToolStripMenuItem.Visible = true;
                // Every direct debug sub-item is shown and enabled.
                foreach (ToolStripItem ts in debugToolStripMenuItem.DropDownItems)
                    ts.Visible = ts.Enabled = true;
            }

            //Hide Validation and Export reports button
            PMT_ValidationReportOpen.Visible = PMT_ExportReportOpen.Visible = PMTSettingsgroupBox.Visible = false;
            // The form case is read from the static Config.FormCase. Each branch adds its own
            // items on top of the common set.
            switch (Config.FormCase)
            {
                // Export case: the PMT option check boxes and the report type are loaded from the
                // stored project description.
                case Config.ShowingCase.Export:
                    PMTSaveProjectcheckBox.Checked = MyParentClass.Description.PMTSaveProject;
                    PMTSendConfigurationcheckBox.Checked = MyParentClass.Description.PMTSendConfiguration;
                    PMTSendPRFcheckBox.Checked = MyParentClass.Description.PMTSendPRF;
                    PMTSendPDFcheckBox.Checked = MyParentClass.Description.PMTSendPDF;
                    PMTSendSMFcheckBox.Checked = MyParentClass.Description.PMTSendSMF;
                    PMTGeneratePMTReportcheckBox.Checked = MyParentClass.Description.PMTGeneratePMTReport;
                    PMTGenerateCompleteReportcheckBox.Checked = MyParentClass.Description.PMTGenerateCompleteReport;
                    PMTLockConfigurationcheckBox.Checked = MyParentClass.Description.PMTLockConfiguration;
                    PMTCPcheckBox.Checked = MyParentClass.Description.PMTAllowCP;
                    // The report type is selected by matching its stored value against the combo
                    // box items.
                    PMTGeneratePMTReportcomboBox.SelectedItem = MyParentClass.Description.PMTGeneratePMTReportType;
                    // The PMT settings group, hidden a few lines above, is shown only in this
                    // case.
                    PMTSettingsgroupBox.Visible = true;
                    // The settings group is placed 200 pixels to the right of the export panel's
                    // left edge.
                    PMTSettingsgroupBox.Left = Exportpanel.Left + 200;
                    // Picstream holds the logo as BMP here, while the PMT case writes JPEG.
                    // Without a parent image the stream stays empty.
                    DataDoc.Picstream = new MemoryStream();
                    if (MyParentClass.PictureBoxImage != null) MyParentClass.PictureBoxImage.Save(DataDoc.Picstream, System.Drawing.Imaging.ImageFormat.Bmp);
                    saveToolStripMenuItem.Visible = saveToolStripMenuItem.Enabled = true;
                    saveAsToolStripMenuItem.Visible = saveAsToolStripMenuItem.Enabled = true;
                    toolStripMenuItem1.Visible = true;
                    editToolStripMenuItem.Visible = editToolStripMenuItem.Enabled = true;
                    // Every edit item and every grid context item is switched on in bulk. The
                    // reset-to-original items were hidden just above, which this loop then undoes,
                    // because it sets Visible to true on every direct item.
                    foreach (ToolStripItem ts in editToolStripMenuItem.DropDownItems) ts.Visible = ts.Enabled = true;
                    foreach (ToolStripItem ts in GridcontextMenuStrip.Items) ts.Visible = ts.Enabled = true;
                    // This runs before the loops below, so it hides the reset items only until
                    // those loops show them again.
                    resetToOriginalSelectedToolStripMenuItemContext.Visible = resetToOriginalSelectedToolStripMenuItem.Visible =
                    resetToOriginalGlobalToolStripMenuItemContext.Visible = resetToOriginalGlobalToolStripMenuItem.Visible = false;
                    // The validate-and-save, export and report menu items are shown and enabled
                    // for exporting.
                    validateAndSaveToolStripMenuItem.Visible = validateAndSaveToolStripMenuItem.Enabled =
                    generateExportToolStripMenuItem.Visible = generateExportToolStripMenuItem.Enabled =
                    generateReportToolStripMenuItem.Visible = generateReportToolStripMenuItem.Enabled = true;
                    // The matching toolbar buttons are shown and enabled as well.
                    SendConfigtoolStripButton.Visible = SendConfigtoolStripButton.Enabled =
                    ValidateAndSavetoolStripButton.Visible = ValidateAndSavetoolStripButton.Enabled =
                    GenerateReporttoolStripButton.Visible = GenerateReporttoolStripButton.Enabled = true;
                    // Activate, deactivate, undo and reset actions are enabled only while the
                    // device is not locked.
                    activateSelectedToolStripMenuItem.Enabled = activateSelectedToolStripMenuItemContext.Enabled =
                    activateAllToolStripMenuItem.Enabled = activateAllToolStripMenuItemContext.Enabled =
                    activateGlobalToolStripMenuItem.Enabled = activateGlobalToolStripMenuItemContext.Enabled =
                    deactivateSelectedToolStripMenuItem.Enabled = deactivateSelectedToolStripMenuItemContext.Enabled =
                    deactivateAllToolStripMenuItem.Enabled = deactivateAllToolStripMenuItemContext.Enabled =
                    deactivateGlobalToolStripMenuItem.Enabled = deactivateGlobalToolStripMenuItemContext.Enabled =
                    undoSelectedToolStripMenuItem.Enabled = UndoselectedtoolStripMenuItemContext.Enabled =
                    undoGlobalToolStripMenuItem.Enabled = undoGlobalToolStripMenuItemContext.Enabled =
                    resetToOriginalSelectedToolStripMenuItem.Enabled = resetToOriginalSelectedToolStripMenuItemContext.Enabled =
                    resetToOriginalGlobalToolStripMenuItem.Enabled = resetToOriginalGlobalToolStripMenuItemContext.Enabled = !Device.IsLocked;
                    // The ActiveColumn is shown only for an unlocked device.
                    ParametersdataGridView.Columns["ActiveColumn"].Visible = !Device.IsLocked;
                    // Example: when IsLocked is true, the grid becomes read-only, the lock picture
                    // shows, the ActiveColumn stays hidden and every edit action above is
                    // disabled. When IsLocked is false, all of these are reversed.
                    LockpictureBox.Visible = ParametersdataGridView.ReadOnly = Device.IsLocked;
                    // Without debug mode, the diagnosis and scope tabs are removed from this form.
                    if (!Device.DebugMode)
                    {
                        MaintabControl.TabPages.Remove(this.DiagtabPage);
                        MaintabControl.TabPages.Remove(this.ScopetabPage);
                    }
                    else
                    {
                        // In debug mode, the diagnosis and scope items and their toolbar buttons
                        // are shown instead of the tabs being removed.
                        diagnosisToolStripMenuItem.Visible = scopeToolStripMenuItem.Visible = true;
                        DiagnosistoolStripButton.Visible = ScopetoolStripButton.Visible =
                        toolStripSeparator1.Visible = true;
                    }
                    // The handler is called directly with no sender, so the controls that depend
                    // on the report check box match the state just loaded.
                    PMTGeneratePMTReportcheckBox_CheckedChanged(null, EventArgs.Empty);
                    // With PDFReport on, all three report-type combo boxes are hidden.
                    if(Config.PDFReport) P_ReportTypecomboBox.Visible = P_PMTReportTypecomboBox.Visible = PMTGeneratePMTReportcomboBox.Visible = false;
                    break;

                // PMT case: the description fields are governed by the stored locks rather than by
                // lock check boxes.
                case Config.ShowingCase.PMT:
                    // The lock check boxes are hidden here. The lock flags instead act through
                    // ReadOnly on the text boxes further down.
                    InstallationcheckBox.Visible = CustomercheckBox.Visible = SuppliercheckBox.Visible = InstallercheckBox.Visible = VersioncheckBox.Visible = PhonecheckBox1.Visible =
                    PhonecheckBox2.Visible = PhonecheckBox3.Visible = PhonecheckBox4.Visible = AKZcheckBox.Visible = FaxcheckBox1.Visible = FaxcheckBox2.Visible =
                    FaxcheckBox3.Visible = FaxcheckBox4.Visible = FunctionalcharacteristiccheckBox.Visible = EndCustomercheckBox.Visible = LabellingcheckBox.Visible =
                    LocationcheckBox.Visible = InstallercheckBox_Des.Visible = ConfigurationcheckBox.Visible = DatecheckBox.Visible = HardwarecheckBox.Visible =
                    DesccheckBox.Visible = false;
                    // The open buttons for the validation and export reports appear only when
                    // those reports exist.
                    if (MyParentClass.ValidationReport != null) PMT_ValidationReportOpen.Visible = true;
                    if (MyParentClass.ExportReport != null) PMT_ExportReportOpen.Visible = true;
                    // When CP is not allowed, the P_ options are forced to the stored settings.
                    // When it is allowed, they keep their current state.
                    if (!MyParentClass.Description.PMTAllowCP)
                    {
                        P_SavecheckBox.Checked = MyParentClass.Description.PMTSaveProject;
                        P_ConfigcheckBox.Checked = MyParentClass.Description.PMTSendConfiguration;
                        P_SendPRFcheckBox.Checked = MyParentClass.Description.PMTSendPRF;
                        P_SendPDFcheckBox.Checked = MyParentClass.Description.PMTSendPDF;
                        P_SendSMFcheckBox.Checked = MyParentClass.Description.PMTSendSMF;
                        P_GeneratePMTReportcheckBox.Checked = MyParentClass.Description.PMTGeneratePMTReport;
                        P_GenerateCompleteReportcheckBox.Checked = MyParentClass.Description.PMTGenerateCompleteReport;
                        // A complete report needs both a validation report and an export report,
                        // so the option is unchecked if either one is missing.
                        if (MyParentClass.ValidationReport == null || MyParentClass.ExportReport == null) P_GenerateCompleteReportcheckBox.Checked = false;
                        P_LockcheckBox.Checked = MyParentClass.Description.PMTLockConfiguration;
                        P_PMTReportTypecomboBox.SelectedItem = MyParentClass.Description.PMTGeneratePMTReportType;
                    }
                    PMTCPcheckBox.Visible = false;
                    // For a loaded configuration with a known structure, the P_ options are
                    // editable, and the report type controls are visible, only when CP is allowed.
                    if (MyParentClass.IsConfigLoaded && !Device.UnknownStruct)
                    {
                        P_SavecheckBox.Enabled = P_ConfigcheckBox.Enabled = P_SendPRFcheckBox.Enabled =
                        P_SendPDFcheckBox.Enabled = P_SendSMFcheckBox.Enabled = P_GeneratePMTReportcheckBox.Enabled =
                        P_PMTReportTypecomboBox.Enabled = P_ReportTypecomboBox.Visible = P_ReportTypecomboBox.Enabled =
                        P_GenerateReportcheckBox.Visible = P_GenerateReportcheckBox.Enabled =
                        P_GenerateCompleteReportcheckBox.Enabled = P_LockcheckBox.Enabled = MyParentClass.Description.PMTAllowCP;
                        // Without CP the generate-report row is hidden, so the complete-report row
                        // moves up into its place.
                        if (!MyParentClass.Description.PMTAllowCP)
                        {
                            // Example: with the generate-report box at Top 100, the
                            // complete-report row sits at 100 without CP and at 123 with CP.
                            P_CompleteReportOpen.Top = P_GenerateCompleteReportcheckBox.Top = P_GenerateReportcheckBox.Top;
                            P_GenerateReportcheckBox.Checked = false;
                        }
                        else P_CompleteReportOpen.Top = P_GenerateCompleteReportcheckBox.Top = P_GenerateReportcheckBox.Top + 23;
                        // The lock row always follows 23 pixels below the complete-report row, at
                        // 123 or 146 in the example above.
                        P_LockcheckBox.Top = P_GenerateCompleteReportcheckBox.Top + 23;
                        // The send option for a missing PDF table is unchecked and disabled,
                        // whatever the stored setting says.
                        if (MyParentClass.PDF == null) P_SendPDFcheckBox.Checked = P_SendPDFcheckBox.Enabled = false;
                        // The same rule applies to a missing PRF table.
                        if (MyParentClass.PRF == null) P_SendPRFcheckBox.Checked = P_SendPRFcheckBox.Enabled = false;
                        // The same rule applies to a missing SMF table.
                        if (MyParentClass.SMF == null) P_SendSMFcheckBox.Checked = P_SendSMFcheckBox.Enabled = false;
                    }
                    // With PDFReport on, the report-type combo boxes are hidden in this case too.
                    if (Config.PDFReport) P_ReportTypecomboBox.Visible = P_PMTReportTypecomboBox.Visible = PMTGeneratePMTReportcomboBox.Visible = false;
                    // Each description text box becomes read-only when its stored lock flag is
                    // set, and stays editable otherwise.
                    InstallertextBox.ReadOnly = MyParentClass.Description.InstallerLock;
                    CustomertextBox.ReadOnly = MyParentClass.Description.CustomerLock;
                    SuppliertextBox.ReadOnly = MyParentClass.Description.SupplierLock;
                    InstallationtextBox.ReadOnly = MyParentClass.Description.InstallationLock;
                    VersiontextBox.ReadOnly = MyParentClass.Description.VersionLock;
                    PhonetextBox1.ReadOnly = MyParentClass.Description.PhoneLock1;
                    PhonetextBox2.ReadOnly = MyParentClass.Description.PhoneLock2;
                    PhonetextBox3.ReadOnly = MyParentClass.Description.PhoneLock3;
                    PhonetextBox4.ReadOnly = MyParentClass.Description.PhoneLock4;
                    AKZtextBox.ReadOnly = MyParentClass.Description.AKZLock;
                    FaxtextBox1.ReadOnly = MyParentClass.Description.FaxLock1;
                    FaxtextBox2.ReadOnly = MyParentClass.Description.FaxLock2;
                    FaxtextBox3.ReadOnly = MyParentClass.Description.FaxLock3;
                    FaxtextBox4.ReadOnly = MyParentClass.Description.FaxLock4;
                    FunctionalcharacteristictextBox.ReadOnly = MyParentClass.Description.FunctionalCharacteristicLock;
                    DesctextBox.ReadOnly = MyParentClass.Description.DescLock;
                    EndCustomertextBox.ReadOnly = MyParentClass.Description.EndCustomerLock;
                    LabellingtextBox.ReadOnly = MyParentClass.Description.LabellingLock;
                    LocationtextBox.ReadOnly = MyParentClass.Description.LocationLock;
                    InstallertextBox_Des.ReadOnly = MyParentClass.Description.InstallerDescLock;
                    ConfigurationtextBox.ReadOnly = MyParentClass.Description.ConfigurationLock;
                    DatetextBox.ReadOnly = MyParentClass.Description.DateLock;
                    HardwaretextBox.ReadOnly = MyParentClass.Description.HardwareLock;
                    // The logo is shown only when the parent holds an image. Otherwise Picstream
                    // keeps any earlier value.
                    if (MyParentClass.PictureBoxImage != null)
                    {
                        // The picture box shares the parent's image object, so the transparency
                        // change below also affects MyParentClass.PictureBoxImage.
                        this.LogopictureBox.Image = MyParentClass.PictureBoxImage;
                        DataDoc.Picstream = new MemoryStream();
                        if (LogopictureBox.Image != null)
                        {
                            // The image is saved as JPEG before white is made transparent, so the
                            // stream holds the unchanged picture.
                            LogopictureBox.Image.Save(DataDoc.Picstream, System.Drawing.Imaging.ImageFormat.Jpeg);
                            ((Bitmap)LogopictureBox.Image).MakeTransparent(Color.White);
                            // A transparent background lets the now see-through white areas show
                            // the form behind them.
                            LogopictureBox.BackColor = Color.Transparent;
                        }
                    }
                    // Always-on-top is hidden in this case, even though it is part of the common
                    // set.
                    alwaysOnTopToolStripMenuItem.Visible = false;
                    // File save, save-as and open are shown and enabled here.
                    saveToolStripMenuItem.Visible = saveToolStripMenuItem.Enabled = true;
                    saveAsToolStripMenuItem.Visible = saveAsToolStripMenuItem.Enabled = true;
                    openToolStripMenuItem.Visible = openToolStripMenuItem.Enabled = true;
                    toolStripMenuItem1.Visible = true;
                    // Device transfer items are shown in this case. Their enabled state is handled
                    // elsewhere.
                    sendConfigToolStripMenuItem.Visible = true;
                    toolStripSeparator2.Visible = true;
                    diagnosisToolStripMenuItem.Visible = scopeToolStripMenuItem.Visible = true;
                    toolStripMenuItem5.Visible = true;
                    sendToolStripMenuItem.Visible = true;
                    readToolStripMenuItem.Visible = true;
                    toolStripMenuItem7.Visible = true;
                    // Recovery from the device is shown and enabled.
                    recoverFromDeviceToolStripMenuItem.Visible = recoverFromDeviceToolStripMenuItem.Enabled = true;
                    generatePMTReportToolStripMenuItem.Visible = lockConfigToolStripMenuItem.Visible =
                    generateReportToolStripMenuItem.Visible = true;
                    // The edit menu is shown, with lock values available.
                    editToolStripMenuItem.Visible = editToolStripMenuItem.Enabled = true;
                    lockValuesToolStripMenuItem.Enabled = true;
                    LockValuestoolStripButton.Enabled = true;
                    // Device-related toolbar buttons are shown for the PMT case.
                    DiagnosistoolStripButton.Visible = ScopetoolStripButton.Visible = 
                    toolStripSeparator1.Visible = SendConfigtoolStripButton.Visible =
                    GeneratePMTReporttoolStripButton.Visible = LockConfigurationtoolStripButton.Visible =
                    GenerateReporttoolStripButton.Visible = true;
                    // The value-editing and selection items, together with their separators, are
                    // shown in both the main menu and the grid context menu.
                    changeValueToolStripMenuItem.Visible = changeValueToolStripMenuItem.Enabled =
                    changeValueToolStripMenuItemContext.Visible = changeValueToolStripMenuItemContext.Enabled =
                    selectAllToolStripMenuItem.Visible = selectAllToolStripMenuItem.Enabled = 
                    SelectAlltoolStripMenuItemContext.Visible = SelectAlltoolStripMenuItemContext.Enabled =  
                    undoSelectedToolStripMenuItem.Visible = UndoselectedtoolStripMenuItemContext.Visible =
                    undoGlobalToolStripMenuItem.Visible = undoGlobalToolStripMenuItemContext.Visible =
                    toolStripMenuItem8.Visible = toolStripMenuItem2.Visible = toolStripMenuItem3.Visible = 
                    toolStripMenuItem11.Visible = toolStripSeparator3.Visible = toolStripSeparator4.Visible = 
                    toolStripSeparator5.Visible = 
                    resetToOriginalSelectedToolStripMenuItem.Visible = resetToOriginalSelectedToolStripMenuItemContext.Visible = 
                    resetToOriginalGlobalToolStripMenuItem.Visible = resetToOriginalGlobalToolStripMenuItemContext.Visible = true;
                    //Now that all texboxes have been filled out they should not be able to change their value
                    if (ApplyLock)
                    {
                        // Locked and the unlock item's visibility both take the parent's
                        // values-lock flag. The lock item is hidden while values are locked, but
                        // only once a configuration is loaded.
                        this.Locked = this.unlockValuesToolStripMenuItem.Visible = MyParentClass.IsValuesLocked;
                        // The lock item is retitled through the translation lookup for the current
                        // language.
                        lockValuesToolStripMenuItem.Text = FastTranslate.Translate("Change lock password", MyParentClass.languageID);
                        if (MyParentClass.IsConfigLoaded) lockValuesToolStripMenuItem.Visible = !Locked;
                    }
                    // Undo and reset follow Locked, which keeps its earlier value when ApplyLock
                    // is false.
                    undoSelectedToolStripMenuItem.Enabled = UndoselectedtoolStripMenuItemContext.Enabled =
                    undoGlobalToolStripMenuItem.Enabled = undoGlobalToolStripMenuItemContext.Enabled =
                    resetToOriginalSelectedToolStripMenuItem.Enabled = resetToOriginalSelectedToolStripMenuItemContext.Enabled =
                    resetToOriginalGlobalToolStripMenuItem.Enabled = resetToOriginalGlobalToolStripMenuItemContext.Enabled = !Locked;
                    // Startup parameters can hide scope and diagnosis again after they were shown
                    // above.
                    if (MyParentClass.StartupParameter.DisableScope)
                        ScopetoolStripButton.Visible = scopeToolStripMenuItem.Visible = false;
                    // The same override applies to diagnosis.
                    if (MyParentClass.StartupParameter.DisableDiagnosis)
                        diagnosisToolStripMenuItem.Visible = DiagnosistoolStripButton.Visible = false;
                    break;

                // Device case: only device-level actions are offered, without the parameter and
                // project tabs.
                case Config.ShowingCase.Device:
                    {
                        // The title is replaced here. The device title and device type are
                        // appended later.
                        Text = FastTranslate.Translate("Device Interface", MyParentClass.languageID);
                        // The icon depends on the device type. Types other than Compact and
                        // Modular keep the current icon.
                        if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        {
                            this.Icon = Properties.Resources.Icon;
                        }
                        else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        {
                            this.Icon = Properties.Resources.Icon100;
                        }

                        // When extended startup parameters exist, their device title is appended.
                        if (MyParentClass.StartupParameter_Ex != null) Text = Text + " - " + MyParentClass.StartupParameter_Ex.DeviceTitle;
                        // A VendorID of 2 overrides the type icon set above.
                        if (MyParentClass.VendorID == 2)
                        {
                            this.Icon = Properties.Resources.IconSEW;
                        }
                        // The parameter and project tabs are removed, which also affects where the
                        // PRF/SMF tab is placed below.
                        MaintabControl.TabPages.Remove(ParameterstabPage);
                        MaintabControl.TabPages.Remove(ProjecttabPage);
                        // Device transfer, report and lock-configuration items are shown in this
                        // case.
                        sendConfigToolStripMenuItem.Visible = true;
                        toolStripSeparator2.Visible = true;
                        diagnosisToolStripMenuItem.Visible = scopeToolStripMenuItem.Visible = true;
                        toolStripMenuItem5.Visible = true;
                        sendToolStripMenuItem.Visible = true;
                        readToolStripMenuItem.Visible = true;
                        generateReportToolStripMenuItem.Visible = true;
                        lockConfigToolStripMenuItem.Visible = true;
                        // The matching toolbar buttons are shown.
                        SendConfigtoolStripButton.Visible = DiagnosistoolStripButton.Visible =
                        ScopetoolStripButton.Visible = toolStripSeparator1.Visible =
                        GenerateReporttoolStripButton.Visible = LockConfigurationtoolStripButton.Visible = true;
                        // Startup parameters can hide scope again.
                        if (MyParentClass.StartupParameter.DisableScope)
                            ScopetoolStripButton.Visible = scopeToolStripMenuItem.Visible = false;
                        // Startup parameters can hide diagnosis again.
                        if (MyParentClass.StartupParameter.DisableDiagnosis)
                            diagnosisToolStripMenuItem.Visible = DiagnosistoolStripButton.Visible = false;
                        // The Device case ends here.
                        break;
                    }
            }
            //
            ElementstreeView_AfterSelect(null, null);//Refreshing the DataGrid when no item is selected
            //PRF,SMF tables
            if (MyParentClass.PRF == null && MyParentClass.SMF == null)
                MaintabControl.TabPages.Remove(this.PrfSmftabPage);
            else if (!MaintabControl.TabPages.Contains(this.PrfSmftabPage))
            {
                // The PRF/SMF tab is removed when neither table exists. Otherwise it is re-added
                // if missing, just before the project tab, or at the end when that tab is gone, as
                // in the Device case.
                int ProjectIndex = MaintabControl.TabPages.IndexOf(this.ProjecttabPage);
                // IndexOf returns -1 when the project tab is absent, which sends the tab to the
                // end.
                if (ProjectIndex < 0) MaintabControl.TabPages.Add(PrfSmftabPage);
                else MaintabControl.TabPages.Insert(ProjectIndex, PrfSmftabPage);
            }
            //Diable things when locked
            DeviceLock(true);
            // The translated device type name is appended to the title in every case.
            this.Text += " " + FastTranslate.Translate(MyParentClass.Device_Type.ToString(), MyParentClass.languageID);
            // The file name is appended only when one is set, and not in the Device case.
            if (MyParentClass.inputFilename.Length > 0 && Config.FormCase != Config.ShowingCase.Device) this.Text += " - " + MyParentClass.inputFilename;
            // SCP and EncoderBox devices pass the parent's axis parameters to the diagnosis and
            // scope controls.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) || MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
            {
                // Each control is updated only if it has been created.
                if (DiagnosisControl != null) DiagnosisControl.SetSCPAxisParameters(MyParentClass.SCPAxisParameters);
                // The scope control gets the same axis parameters as the diagnosis control.
                if (ScopeControl != null) ScopeControl.SetSCPAxisParameters(MyParentClass.SCPAxisParameters);
            }

      }
    }
}
