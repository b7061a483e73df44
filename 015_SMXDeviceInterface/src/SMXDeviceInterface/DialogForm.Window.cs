using System;
using System.Collections.Generic;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;

namespace SMXDeviceInterface
{
    /// <summary>
    /// The state of the device window, its start, and the parameter grid of the selected element.
    /// </summary>
    public partial class DialogForm : Form
    {
        public DataClass DataDoc = null;
        public List<DataClass.Parameter> ActiveParams = null;
        private Scope.ScopeControl ScopeControl = null;
        public Authenticate_States Authenticate_state = Authenticate_States.None;
        private bool closingPending = false;
        public bool Finilized = false;
        public bool DeviceLocked = false;
        public bool Device_DU_Locked = false;
        public bool Locked = false;
        public bool OnTop = false;
        private Form OwnerForm = null;
        public Config.SyncState CurrentSyncState = Config.SyncState.None;
        public int stringCnt1 = 0;
        public int stringCnt2 = 0;
        private System.ComponentModel.IContainer components = null;
        /// <summary>Set by the host when its diagram changed since the last compile.</summary>
        public bool compilationDirty = false;

        /// <summary>
        /// A host hands its own connection in; standalone, the window opens its own. With
        /// isLibrary the window is built but not shown by itself.
        /// </summary>
        public DialogForm(Device P, string deviceId, ConnectClass connectClass = null, bool isLibrary = false)
        {
            MyParentClass = P;
            _isLibraryOnly = isLibrary;
            ConnectClass = connectClass ?? new ConnectClass(deviceId, false);
            ApplyStartupConnection();

            Application.EnableVisualStyles();
            try
            {
                Application.DoEvents();
            }
            catch (Exception)
            {
            }
            InitializeComponent();

            // Each .ico file under Images is a tree icon, keyed by its file name.
            string images = MyParentClass.GetDirectoryNameX(Application.ExecutablePath) + "Images";
            if (Directory.Exists(images))
            {
                foreach (string f in Directory.GetFiles(images, "*.ico"))
                {
                    Image img = Image.FromFile(f);
                    BigIconsimageList.Images.Add(Path.GetFileNameWithoutExtension(f), img);
                    IconsimageList.Images.Add(Path.GetFileNameWithoutExtension(f), img);
                }
            }
            ElementstreeView.ImageList = IconsimageList;

            string splash = Path.Combine(Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Pic"), "splash.bmp");
            if (File.Exists(splash))
                MyParentClass.PictureBoxImage = Image.FromStream(new MemoryStream(File.ReadAllBytes(splash)));

            InitDiagnosisControl();
            initScopeControl(Config.AnalogFunctions);
            if (Config.FormCase == Config.ShowingCase.Device && !MyParentClass.Standalone && MyParentClass.Device_event != null)
                MyParentClass.Device_event.OnCompileRequest();

            // The parameter editor opens the file it was started with itself (Device.Main leaves
            // it to the dialog in PMT mode).
            if (Config.FormCase == Config.ShowingCase.PMT && !MyParentClass.IsConfigLoaded && File.Exists(MyParentClass.inputFilename ?? ""))
                MyParentClass.Init();
            InitLoad();
            OwnerForm = Owner;
            RefreshWindowsOwner(isLibrary || !MyParentClass.Standalone);
        }

        /// <summary>
        /// Hands the connection defaults of the start parameters, and the address and RPC library
        /// set through the COM interface, on to the connection.
        /// </summary>
        private void ApplyStartupConnection()
        {
            StartupParameters sp = MyParentClass.StartupParameter;
            if (sp != null && sp.SetDefaults)
            {
                ConnectClass.Connection_Media = sp.DefaultConnection_Media;
                ConnectClass.IsEmulatorChecked = sp.DefaultConnection_Media == DynEnums.ValueOf("Connect_Media.EmulatorDLL", DeviceId);
                if (!string.IsNullOrEmpty(sp.DefaultIP)) ConnectClass.IP = sp.DefaultIP;
                if (!string.IsNullOrEmpty(sp.DefaultRPCIP)) ConnectClass.RPCIP = sp.DefaultRPCIP;
                if (!string.IsNullOrEmpty(sp.DefaultRPCDLLPath)) ConnectClass.RPCDLL = sp.DefaultRPCDLLPath;
                if (!string.IsNullOrEmpty(sp.DeviceAddress)) ConnectClass.RPCAddress = sp.DeviceAddress;
            }
            if (!string.IsNullOrEmpty(MyParentClass.IPAdr)) ConnectClass.IP = MyParentClass.IPAdr;
            if (!string.IsNullOrEmpty(MyParentClass.RPC_DllPath)) ConnectClass.RPCDLL = MyParentClass.RPC_DllPath;
        }

        /// <summary>The element of the data document that owns a tree node, or null.</summary>
        private DataClass.Element FindElement(TreeNode node)
        {
            if (node == null || DataDoc == null)
                return null;
            List<DataClass.Element> roots = new List<DataClass.Element>();
            if (DataDoc.Supervision != null) roots.AddRange(DataDoc.Supervision.Elements);
            if (DataDoc.AchsBG != null) roots.AddRange(DataDoc.AchsBG.AchsBGs);
            if (DataDoc.Timer != null && DataDoc.Timer.TimerElement != null) roots.Add(DataDoc.Timer.TimerElement);
            if (DataDoc.Configuration != null) roots.AddRange(DataDoc.Configuration.Elements);
            foreach (DataClass.Element root in roots)
            {
                DataClass.Element found = root.Find(node);
                if (found != null)
                    return found;
            }
            return null;
        }

        /// <summary>
        /// Fills the grid with the visible parameters of the selected element; each row keeps its
        /// parameter through RowID.
        /// </summary>
        private void ElementstreeView_AfterSelect(object sender, TreeViewEventArgs e)
        {
            DataClass.Element element = FindElement(ElementstreeView.SelectedNode);
            ParametersdataGridView.Rows.Clear();
            if (element == null)
            {
                ActiveParams = null;
                Titlelabel.Text = "";
                CycleTimelabel.Text = "";
                ElementSymbolpictureBox.Image = null;
                return;
            }
            Titlelabel.Text = ElementstreeView.SelectedNode.Text;
            ElementSymbolpictureBox.Image = BigIconsimageList.Images[ElementstreeView.SelectedNode.ImageKey];
            CycleTimelabel.Text = FastTranslate.Translate("Cycle Time: ", MyParentClass.languageID) + (element.Cycletime * 1000).ToString(CultureInfo.CurrentCulture) + " ms";
            ActiveParams = element.ActiveParameters;
            // As in the export window: no values are changed in the export, nor in the PMT while
            // the values are locked.
            bool valueLocked = Config.FormCase == Config.ShowingCase.Export || (Config.FormCase == Config.ShowingCase.PMT && Locked);
            foreach (DataClass.Parameter p in ActiveParams)
            {
                int row = ParametersdataGridView.Rows.Add(
                    p.Active,
                    p.GetParamName(MyParentClass.languageID),
                    p.RangeFlag,
                    ValueText(p),
                    HasRange(p) ? (object)p.MinVal : null,
                    HasRange(p) ? (object)p.MaxVal : null,
                    FastTranslate.Translate(p.Unit, MyParentClass.languageID),
                    p.Descr);
                p.RowID = row;
                DataGridViewRow r = ParametersdataGridView.Rows[row];
                r.ReadOnly = !p.Editable;
                // In the PMT only the values its export released (active) can be changed.
                r.Cells["ValColumn"].ReadOnly = !p.Editable || valueLocked || (Config.FormCase == Config.ShowingCase.PMT && !p.Active);
                r.Cells["NameColumn"].ReadOnly = r.Cells["MinColumn"].ReadOnly = r.Cells["MaxColumn"].ReadOnly = r.Cells["UnitColumn"].ReadOnly = true;
                if (r.Cells["ValColumn"].ReadOnly)
                    r.DefaultCellStyle.BackColor = Color.FromArgb(224, 224, 224);
            }
        }

        /// <summary>
        /// Writes an edited value into its parameter and the configuration. A value outside the
        /// parameter's range, or one that is no number, is refused and the old value shown again.
        /// </summary>
        private void ParametersdataGridView_CellEndEdit(object sender, DataGridViewCellEventArgs e)
        {
            if (ActiveParams == null || e.RowIndex < 0 || e.RowIndex >= ParametersdataGridView.Rows.Count)
                return;
            DataClass.Parameter p = ActiveParams.Find(item => item.RowID == e.RowIndex);
            if (p == null || !p.Editable || ParametersdataGridView.Rows[e.RowIndex].Cells["ValColumn"].ReadOnly)
                return;
            DataGridViewRow row = ParametersdataGridView.Rows[e.RowIndex];
            object cell = row.Cells["ValColumn"].Value;
            if (row.Cells["ActiveColumn"].Value is bool)
                p.Active = (bool)row.Cells["ActiveColumn"].Value;
            if (row.Cells["DescriptionColumn"].Value != null)
                p.Descr = row.Cells["DescriptionColumn"].Value.ToString();

            double value;
            string text = cell == null ? "" : cell.ToString();
            string[] list = ValueList(p);
            int listIndex = list == null ? -1 : Array.IndexOf(list, text);
            if (listIndex >= 0)
                value = listIndex;
            else if (!double.TryParse(text, NumberStyles.Float, CultureInfo.CurrentCulture, out value))
            {
                row.Cells["ValColumn"].Value = p.Val;
                return;
            }
            if (value == p.Val)
                return;
            if (HasRange(p) && (value < p.MinVal || value > p.MaxVal))
            {
                DiMessageHelper.ShowMessage(string.Format(FastTranslate.Translate("Value out of range ({0} .. {1})", MyParentClass.languageID), p.MinVal, p.MaxVal),
                    p.GetParamName(MyParentClass.languageID), MessageBoxButtons.OK, MessageBoxIcon.Warning);
                row.Cells["ValColumn"].Value = p.Val;
                return;
            }
            double old = p.Val;
            p.Val = value;
            p.Save();
            // The value read back from the configuration is what the device gets.
            p.LoadValue(Device.Cfg);
            row.Cells["ValColumn"].Value = ValueText(p);
            if (p.Val != old)
                MyParentClass.DataIsDirty = true;
        }

        /// <summary>The texts of a listed value in the current language (German for 1), or null.</summary>
        private string[] ValueList(DataClass.Parameter p)
        {
            return MyParentClass.languageID == 1 && p.DataList_DE != null ? p.DataList_DE : p.DataList;
        }

        /// <summary>What the grid shows for a value: its text when the parameter lists texts.</summary>
        private object ValueText(DataClass.Parameter p)
        {
            string[] list = ValueList(p);
            return list != null && p.Val >= 0 && p.Val < list.Length ? list[(int)p.Val] : (object)p.Val;
        }

        /// <summary>
        /// A parameter has a range when its limits span values: from the description, or from the
        /// export (PE XML) in the PMT.
        /// </summary>
        private static bool HasRange(DataClass.Parameter p)
        {
            return p.MinVal < p.MaxVal;
        }

        private void ParametersdataGridView_CurrentCellDirtyStateChanged(object sender, EventArgs e)
        {
            // A check box takes its new state at once, not only when the cell is left.
            if (ParametersdataGridView.IsCurrentCellDirty && ParametersdataGridView.CurrentCell is DataGridViewCheckBoxCell)
                ParametersdataGridView.CommitEdit(DataGridViewDataErrorContexts.Commit);
        }

        /// <summary>Relabels the menus and the grid in the current language.</summary>
        private void RefreshLables()
        {
            if (editToolStripMenuItem == null)
                return;
            int lang = MyParentClass.languageID;
            fileToolStripMenuItem.Text = FastTranslate.Translate("File", lang);
            openToolStripMenuItem.Text = FastTranslate.Translate("Open", lang);
            saveToolStripMenuItem.Text = FastTranslate.Translate("Save", lang);
            exitToolStripMenuItem.Text = FastTranslate.Translate("Exit", lang);
            editToolStripMenuItem.Text = FastTranslate.Translate("Edit", lang);
            viewToolStripMenuItem.Text = FastTranslate.Translate("View", lang);
            languagesToolStripMenuItem.Text = FastTranslate.Translate("Languages", lang);
            alwaysOnTopToolStripMenuItem.Text = FastTranslate.Translate("Always On Top", lang);
            ConnectionToolStripMenuItem.Text = FastTranslate.Translate("Connection", lang);
            connectToolStripMenuItem.Text = FastTranslate.Translate("Connect", lang);
            sendToolStripMenuItem.Text = FastTranslate.Translate("Send", lang);
            readToolStripMenuItem.Text = FastTranslate.Translate("Read", lang);
            lockValuesToolStripMenuItem.Text = FastTranslate.Translate("Lock Values", lang);
            unlockValuesToolStripMenuItem.Text = FastTranslate.Translate("Unlock Values", lang);
            ParameterstabPage.Text = FastTranslate.Translate("Parameters", lang);
            // The designer's (English) header is the key, kept in Tag for the next change of language.
            foreach (DataGridViewColumn column in ParametersdataGridView.Columns)
            {
                if (column.Tag == null) column.Tag = column.HeaderText;
                column.HeaderText = FastTranslate.Translate((string)column.Tag, lang);
            }
            if (DiagnosisControl != null)
                DiagnosisControl.LanguageID = lang;
            if (ScopeControl != null)
                ScopeControl.LanguageID = lang;
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Device:
                    Text = FastTranslate.Translate("Device Interface", lang);
                    break;
                case Config.ShowingCase.PMT:
                case Config.ShowingCase.PMT_Modular:
                    Text = FastTranslate.Translate("Parameter Editor", lang) + " - " + MyParentClass.inputFilename;
                    break;
            }
            ElementstreeView_AfterSelect(null, null);
        }

        /// <summary>
        /// Compares the configuration and program on the device with the project: the device must
        /// hold a valid configuration, and its CRC table (parameter data PDV and offsets PEV, PLC
        /// code LDV) must match the one of the project's last transfer.
        /// </summary>
        public void GetSyncState()
        {
            if (ConnectClass == null || ConnectClass.Connection_State != DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                CurrentSyncState = Config.SyncState.Disconnected;
                return;
            }
            if (!ConnectClass.Config_Verify)
            {
                CurrentSyncState = Config.SyncState.NoConfig;
                return;
            }
            bool configSync, programSync;
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                ConnectionConfig.PMT_CRC_Compact dev = ConnectClass.Download_CRC_TABLE_Compact();
                ConnectionConfig.PMT_CRC_Compact prj = MyParentClass.CRC_Table_Compact;
                configSync = dev != null && prj != null && dev.CRC_PDV == prj.CRC_PDV && dev.CRC_PEV == prj.CRC_PEV;
                programSync = dev != null && prj != null && dev.CRC_LDV == prj.CRC_LDV;
            }
            else
            {
                ConnectionConfig.PMT_CRC_Modular dev = ConnectClass.Download_CRC_TABLE_Modular();
                ConnectionConfig.PMT_CRC_Modular prj = MyParentClass.CRC_Table_Modular;
                configSync = dev != null && prj != null && dev.CRC_PDV == prj.CRC_PDV && dev.CRC_PEV == prj.CRC_PEV;
                programSync = ConnectClass.Program_Verify && dev != null && prj != null && dev.CRC_LDV == prj.CRC_LDV;
            }
            if (!configSync)
                CurrentSyncState = Config.SyncState.ConfigNotSync;
            else if (!programSync)
                CurrentSyncState = Config.SyncState.ProgramNotSync;
            else if (ConnectClass.Device_State != DynEnums.ValueOf("Device_State.Run", DeviceId))
                CurrentSyncState = Config.SyncState.Device_No_Sync;
            else
                CurrentSyncState = Config.SyncState.Synced;
        }

        public void MainForm_FormClosing(object sender, FormClosingEventArgs e)
        {
            // Once Exit approved, the close goes through without asking again.
            if (closingPending)
                return;
            Exit(null);
            if (!closingPending && e != null)
                e.Cancel = true;
        }
    }
}
