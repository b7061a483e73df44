using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Reflection;
using System.Windows.Forms;
using AlneZo;
using ConnectionClassLibrary;
using SMXDeviceInterface;
using Xunit;

namespace SMXDeviceInterface.Tests
{
    /// <summary>
    /// The parameter editor (PMT mode) on a compact project: a configuration (.CFD with its original
    /// .CFD_ORI and CRC table), the exported parameters (.peXML), and the device description beside
    /// the program.
    /// </summary>
    public class DeviceInterfaceTests : IDisposable
    {
        // Payload offsets of the description: ZSC 1 speed limit, timer 1, resolution and position
        // normalisation of the encoder of axis 1
        const int Limit = 500 + 314, Timer1 = 500 + 968, Resolution = 500 + 144, NormPos = 500 + 124;
        readonly string dir = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
        readonly List<string> messages = new List<string>();
        readonly EventHandler<DiMessageHelper.MessageData> onMessage;
        DialogForm form;

        public DeviceInterfaceTests()
        {
            Assert.Equal("", ConnectClass.LoadDynDefinitions());
            // The program reads its device descriptions beside its executable, which is the runner
            // here; they stay there, so that runs side by side do not take them from each other.
            string exeDir = Path.GetDirectoryName(Application.ExecutablePath);
            foreach (string f in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory, "*.xml"))
            {
                string name = Path.GetFileName(f), target = Path.Combine(exeDir, name);
                if ((name.StartsWith("PMT_") || name == "ReportDef.xml") && (!File.Exists(target) || File.ReadAllText(target) != File.ReadAllText(f)))
                    File.Copy(f, target, true);
            }
            // One project per process in the program: the save options window is shared (static)
            Device.Exp.PCradioButton.Checked = false;
            DiMessageHelper.Initialize(true);
            onMessage = (s, m) => messages.Add(m.Text);
            DiMessageHelper.ShowMessageRequest += onMessage;
            Directory.CreateDirectory(dir);
            byte[] cfg = new byte[5964];
            BitConverter.GetBytes((ushort)1).CopyTo(cfg, 500 + 308);
            BitConverter.GetBytes(1000).CopyTo(cfg, Limit);
            BitConverter.GetBytes(100).CopyTo(cfg, Timer1);
            cfg[500 + 1088] = 1;
            WriteAxis(cfg, 500 + 84);
            File.WriteAllBytes(Path.Combine(dir, "demo.CFD"), cfg);
            File.WriteAllBytes(Path.Combine(dir, "demo.CFD_ORI"), cfg);
            File.WriteAllBytes(Path.Combine(dir, "demo.CRC"), new byte[40]);
            File.WriteAllText(Path.Combine(dir, "demo.peXML"), "<PEX>"
                + "<Parameter><PMT_ID>&lt;PMT/Supervision/ZSC(Id=\"0\")/Limit&gt;</PMT_ID><Min>10</Min><Max>5000</Max></Parameter>"
                + "<Parameter><PMT_ID>&lt;PMT/Timer(Axis=\"0\")/Timer1&gt;</PMT_ID><Min>8</Min><Max>10000</Max></Parameter>"
                + "<Parameter><PMT_ID>&lt;PMT/AchsBG(Id=\"0\")/Axis(Id=\"0\")/AxisCfgId&gt;</PMT_ID></Parameter>"
                + "<Parameter><PMT_ID>&lt;PMT/AchsBG(Id=\"0\")/Axis(Id=\"0\")/Sensor(Id=\"0\")/Resolution&gt;</PMT_ID></Parameter></PEX>");
        }

        /// <summary>
        /// Axis 1 from the offset given (configuration 1: one incremental encoder, unit 1, 500
        /// long, position factor 10, speed factor 2) and its encoder, with a resolution of 1024.
        /// </summary>
        static void WriteAxis(byte[] cfg, int axis)
        {
            cfg[axis + 2] = cfg[axis + 6] = cfg[axis + 14] = cfg[axis + 34] = 1;
            BitConverter.GetBytes(500).CopyTo(cfg, axis + 16);
            BitConverter.GetBytes(10).CopyTo(cfg, axis + 20);
            BitConverter.GetBytes(2).CopyTo(cfg, axis + 24);
            BitConverter.GetBytes(1024).CopyTo(cfg, axis + 60);
        }

        public void Dispose()
        {
            Close();
            DiMessageHelper.ShowMessageRequest -= onMessage;
            Directory.Delete(dir, true);
        }

        /// <summary>Closes the window and its connection (with its threads), as Exit does.</summary>
        void Close()
        {
            if (form == null) return;
            form.ConnectClass.Dispose();
            form.Dispose();
            form = null;
        }

        /// <summary>Starts the editor as Device.Main does in PMT mode, with the project file.</summary>
        DialogForm Open(string file = "demo.peXML")
        {
            Config.FormCase = Config.ShowingCase.PMT;
            Device device = new Device(null);
            device.inputFilename = device.outputFilename = Path.Combine(dir, file);
            return device.ShowDialog(true);
        }

        static T Get<T>(object owner, string name)
        {
            return (T)owner.GetType().GetField(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).GetValue(owner);
        }

        static void Call(object owner, string name, params object[] args)
        {
            owner.GetType().GetMethod(name, BindingFlags.NonPublic | BindingFlags.Public | BindingFlags.Instance).Invoke(owner, args);
        }

        static TreeNode Find(TreeNodeCollection nodes, string text)
        {
            foreach (TreeNode n in nodes)
            {
                if (n.Text == text) return n;
                TreeNode f = Find(n.Nodes, text);
                if (f != null) return f;
            }
            return null;
        }

        /// <summary>Selects a tree element and returns the grid row of a parameter.</summary>
        DataGridViewRow Select(string element, string parameter)
        {
            TreeView tree = Get<TreeView>(form, "ElementstreeView");
            tree.SelectedNode = Find(tree.Nodes, element);
            Call(form, "ElementstreeView_AfterSelect", tree, new TreeViewEventArgs(tree.SelectedNode));
            foreach (DataGridViewRow row in Get<DataGridView>(form, "ParametersdataGridView").Rows)
                if ((string)row.Cells["NameColumn"].Value == parameter) return row;
            return null;
        }

        /// <summary>
        /// Types a value as a user does: the grid's edit of the value cell (F2), the text, Enter.
        /// A locked value opens no editor.
        /// </summary>
        void Edit(DataGridViewRow row, string value)
        {
            DataGridView grid = row.DataGridView;
            grid.CurrentCell = row.Cells["ValColumn"];
            if (!grid.BeginEdit(true)) return;
            grid.EditingControl.Text = value;
            grid.EndEdit();
            // Text that is no number can stay in the editor (Mono's grid keeps it open); the user
            // leaves it with Escape.
            if (grid.IsCurrentCellInEditMode) grid.CancelEdit();
        }

        [Fact]
        public void OpeningAProjectShowsItsExportedParametersInTheTree()
        {
            form = Open();
            Assert.True(form.MyParentClass.IsConfigLoaded);
            TreeView tree = Get<TreeView>(form, "ElementstreeView");
            Assert.NotNull(Find(tree.Nodes, "ZSC-1"));
            Assert.NotNull(Find(tree.Nodes, "Timer"));
            // ZSC 2 is not switched on in the configuration
            Assert.Null(Find(tree.Nodes, "ZSC-2"));
            DataGridViewRow limit = Select("ZSC-1", "Speed limit");
            Assert.Equal(1000.0, Convert.ToDouble(limit.Cells["ValColumn"].Value));
            Assert.Equal(5000.0, Convert.ToDouble(limit.Cells["MaxColumn"].Value));
        }

        [Fact]
        public void AnEditedValueIsUndoneThenSavedAndReopened()
        {
            form = Open();
            DataGridViewRow limit = Select("ZSC-1", "Speed limit");
            Edit(limit, "2000");
            Assert.Equal(2000, BitConverter.ToInt32(Device.Cfg, Limit));
            Assert.True(form.MyParentClass.DataIsDirty);

            // Undo goes back to the original configuration
            limit.Cells["ValColumn"].Selected = true;
            Call(form, "undoSelectedToolStripMenuItem_Click", form, EventArgs.Empty);
            Assert.Equal(1000, BitConverter.ToInt32(Device.Cfg, Limit));

            limit = Select("ZSC-1", "Speed limit");
            Edit(limit, "3000");
            string error;
            Assert.True(form.DataDoc.SaveProject(out error, false), error);
            Close();

            form = Open();
            Assert.Equal(3000, BitConverter.ToInt32(Device.Cfg, Limit));
            Assert.Equal(3000.0, Convert.ToDouble(Select("ZSC-1", "Speed limit").Cells["ValColumn"].Value));
        }

        [Fact]
        public void AProjectSavedOverALongerOneKeepsNoneOfItsBytes()
        {
            File.WriteAllBytes(Path.Combine(dir, "old.CFD"), new byte[8692]);
            form = Open();
            Edit(Select("ZSC-1", "Speed limit"), "2000");
            // Saved under the name of an older, longer configuration
            form.MyParentClass.outputFilename = Path.Combine(dir, "old.peXML");
            string error;
            Assert.True(form.DataDoc.SaveProject(out error, false), error);
            Assert.Equal(Device.Cfg, File.ReadAllBytes(Path.Combine(dir, "old.CFD")));
        }

        [Fact]
        public void AProjectSavedAsPackageOpensAgainFromThePackage()
        {
            form = Open();
            Edit(Select("ZSC-1", "Speed limit"), "4000");
            Device.Exp.PCradioButton.Checked = true;
            string error;
            Assert.True(form.DataDoc.SaveProject(out error, false), error);
            Close();
            foreach (string loose in new[] { "demo.CFD", "demo.CFD_ORI", "demo.CRC", "demo.peXML" })
                File.Delete(Path.Combine(dir, loose));

            form = Open("demo.pmt");
            Assert.True(form.MyParentClass.IsConfigLoaded);
            Assert.Equal(4000, BitConverter.ToInt32(Device.Cfg, Limit));
            Assert.Equal(5000.0, Convert.ToDouble(Select("ZSC-1", "Speed limit").Cells["MaxColumn"].Value));
        }

        /// <summary>Clicks a menu handler whose password prompt is answered with the text given.</summary>
        void WithPassword(string password, string handler)
        {
            Timer answer = new Timer { Interval = 50 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                    if (f is PasswordForm)
                    {
                        answer.Stop();
                        ((PasswordForm)f).PasstextBox.Text = password;
                        f.DialogResult = DialogResult.OK;
                        return;
                    }
            };
            answer.Start();
            Call(form, handler, form, EventArgs.Empty);
            answer.Dispose();
        }

        [Fact]
        public void LockedValuesOfAPackageAreReadOnlyUntilUnlockedWithThePassword()
        {
            form = Open();
            WithPassword("secret", "lockValuesToolStripMenuItem_Click");
            Device.Exp.PCradioButton.Checked = true;
            string error;
            Assert.True(form.DataDoc.SaveProject(out error, false), error);
            Close();

            form = Open("demo.pmt");
            DataGridViewRow limit = Select("ZSC-1", "Speed limit");
            Assert.True(limit.Cells["ValColumn"].ReadOnly);
            Edit(limit, "2000");
            Assert.Equal(1000, BitConverter.ToInt32(Device.Cfg, Limit));

            WithPassword("wrong", "unlockValuesToolStripMenuItem_Click");
            Assert.True(Select("ZSC-1", "Speed limit").Cells["ValColumn"].ReadOnly);
            WithPassword("secret", "unlockValuesToolStripMenuItem_Click");
            limit = Select("ZSC-1", "Speed limit");
            Assert.False(limit.Cells["ValColumn"].ReadOnly);
            Edit(limit, "2000");
            Assert.Equal(2000, BitConverter.ToInt32(Device.Cfg, Limit));
        }

        [Fact]
        public void AValueOutsideItsRangeOrNoNumberIsRefused()
        {
            form = Open();
            DataGridViewRow limit = Select("ZSC-1", "Speed limit");
            Edit(limit, "6000");
            Assert.Equal(1000, BitConverter.ToInt32(Device.Cfg, Limit));
            DataGridViewRow timer = Select("Timer", "Timer 1");
            Edit(timer, "20000");
            Assert.Equal(100, BitConverter.ToInt32(Device.Cfg, Timer1));
            Assert.Equal(100.0, Convert.ToDouble(timer.Cells["ValColumn"].Value));
            Assert.Equal(2, messages.Count);
            Edit(timer, "abc");
            Assert.Equal(100, BitConverter.ToInt32(Device.Cfg, Timer1));
            Edit(timer, "9000");
            Assert.Equal(9000, BitConverter.ToInt32(Device.Cfg, Timer1));
            // The acceleration is not released by the export
            DataGridViewRow acc = Select("ZSC-1", "Acceleration");
            Assert.True(acc.Cells["ValColumn"].ReadOnly);
            Edit(acc, "700");
            Assert.Equal(0, BitConverter.ToInt32(Device.Cfg, Limit + 4));
        }
    
        [Fact]
        public void TheEncoderOfAnAxisTakesOnlyAResolutionThatTheRangeCheckAllows()
        {
            form = Open();
            DataGridViewRow axisCfg = Select("Axis-1", "Axis configuration");
            Assert.Equal(1.0, Convert.ToDouble(axisCfg.Cells["ValColumn"].Value));
            Assert.True(axisCfg.Cells["ValColumn"].ReadOnly);
            // The encoder of configuration 1 and the limits of the range check for its resolution
            DataGridViewRow resolution = Select("Sensor-1", "Resolution");
            Assert.Equal(1.0, Convert.ToDouble(resolution.Cells["MinColumn"].Value));
            Assert.Equal(2000000.0, Convert.ToDouble(resolution.Cells["MaxColumn"].Value));
            Edit(resolution, "0");
            Edit(resolution, "3000000");
            Assert.Equal(1024, BitConverter.ToInt32(Device.Cfg, Resolution));
            Assert.Equal(2, messages.Count);
            Edit(resolution, "2048");
            Assert.Equal(2048, BitConverter.ToInt32(Device.Cfg, Resolution));
            // The range check normalised the axis for the new resolution
            Assert.NotEqual(0, BitConverter.ToInt32(Device.Cfg, NormPos));
        }

        [Fact]
        public void TheEncoderOfAModularAxisGroupTakesOnlyAResolutionThatTheRangeCheckAllows()
        {
            // A modular project: the base and axis group 1 with an 8 ms cycle (device records 0
            // and 1), its axis 1 as in the compact project, its PLC program, CRC table and export
            const int ModResolution = 500 + 220, ModNormPos = 500 + 200;
            byte[] cfg = new byte[15348];
            BitConverter.GetBytes(8).CopyTo(cfg, 500 + 16);
            BitConverter.GetBytes(8).CopyTo(cfg, 500 + 24);
            WriteAxis(cfg, 500 + 160);
            File.WriteAllBytes(Path.Combine(dir, "mod.CFD100CONF1"), cfg);
            File.WriteAllBytes(Path.Combine(dir, "mod.CFD100CONF1_ORI"), cfg);
            File.WriteAllBytes(Path.Combine(dir, "mod.CFD100PROG1"), new byte[8192]);
            File.WriteAllBytes(Path.Combine(dir, "mod.CRCM"), new byte[32]);
            File.WriteAllText(Path.Combine(dir, "mod.peXML"), "<PEX>"
                + "<Parameter><PMT_ID>&lt;PMT/AchsBG(Id=\"0\")/Axis(Id=\"0\")/AxisCfgId&gt;</PMT_ID></Parameter>"
                + "<Parameter><PMT_ID>&lt;PMT/AchsBG(Id=\"0\")/Axis(Id=\"0\")/Sensor(Id=\"0\")/Resolution&gt;</PMT_ID></Parameter></PEX>");

            form = Open("mod.peXML");
            DataGridViewRow resolution = Select("Sensor-1", "Resolution");
            Assert.Equal(2000000.0, Convert.ToDouble(resolution.Cells["MaxColumn"].Value));
            Edit(resolution, "3000000");
            Assert.Equal(1024, BitConverter.ToInt32(Device.Cfg, ModResolution));
            Edit(resolution, "2048");
            Assert.Equal(2048, BitConverter.ToInt32(Device.Cfg, ModResolution));
            // The range check normalised the encoder for the cycle of its axis group
            Assert.NotEqual(0, BitConverter.ToInt32(Device.Cfg, ModNormPos));
            Assert.Equal(1, messages.Count);
        }

        [Fact]
        public void TheValidationReportOfTheProjectIsAPdfWithItsValues()
        {
            form = Open();
            string error;
            Assert.True(form.DataDoc.Validation(LibSMXReport.ReportGenerator.ReportType.Signed, out error, false, true), error);
            string pdf = Encoding.ASCII.GetString(form.MyParentClass.ValidationReport);
            Assert.StartsWith("%PDF-", pdf);
            Assert.Contains("(FIRMWARE_SERIAL: 999) Tj", pdf);
            Assert.Contains(@"(  ZSC\(Id=0\)/Limit = 1000 mm/s) Tj", pdf);
            Assert.EndsWith("_ValidationReport.pdf", form.MyParentClass.ValidationReportFileName);
        }

        /// <summary>The host's compiler as the export uses it: it keeps the files packed into its layout.</summary>
        class Compiler : ICompilationHelper
        {
            public readonly Dictionary<string, byte[]> Files = new Dictionary<string, byte[]>();
            public ICompilationHelper StaticInstance() { return this; }
            public bool ContainsFile(string name) { return Files.ContainsKey(name); }
            public byte[] GetFileFromLayout(string name) { return ContainsFile(name) ? Files[name] : null; }
            public void PackFileToLayout(string name, byte[] data) { Files[name] = data; }
            public void AddConfigurationValue(short index, short encoding, int value) { }
            public void AddStruct(ushort tocIndex, int classId, ushort index, ushort offset, ushort length) { }
            public void AddTocElement(System.Xml.XmlNode toc, string path, string structName, ushort classId, ushort count) { }
            public void AddTocValue(ushort tocIndex, int classId, ushort index, ushort offset, ushort encoding, string structPath, double value) { }
            public void Clear() { }
            public void ClearPMT() { }
            public void Compile(string target) { }
            public string GetLocalizationString(string id) { return id; }
            public string ShowFileDialogPMT() { return null; }
            public void SavePMTFile(string path) { }
            public uint getCRC(byte[] data) { return 0; }
            public void SetConfigurationCRC() { }
            public byte[] GetPMTConfig() { return null; }
        }

        /// <summary>
        /// The export of the host: a template of the device's parameters (here none) and the
        /// project's layout with its parameter Limit of Speed 1, exported before as "Speed limit".
        /// </summary>
        static Device ExportDevice(Compiler compiler)
        {
            Config.FormCase = Config.ShowingCase.Export;
            Device device = new Device(null) { CompilationHelper = compiler, PMTExportTemplate = new System.Xml.XmlDocument(), PMTExportLayout = new System.Xml.XmlDocument() };
            device.PMTExportTemplate.LoadXml("<Template/>");
            device.PMTExportLayout.LoadXml("<Layout><Parameters><Speed Index=\"1\" Parameters=\"Limit\"><EntryIndex>-1</EntryIndex>"
                + "<PMT><DisplayName>Speed limit</DisplayName></PMT></Speed></Parameters></Layout>");
            return device;
        }

        [Fact]
        public void AParameterOfTheLayoutThatTheTemplateLacksIsExportedAgain()
        {
            Compiler compiler = new Compiler();
            Assert.True(ExportDevice(compiler).evaluateExportToc());
            Assert.Contains("<DisplayName>Speed limit</DisplayName>", Encoding.Default.GetString(compiler.Files[".pmtexp"]));
        }

        [Fact]
        public void DeactivatingTheSelectedParameterOfTheExportWindowLeavesItInactive()
        {
            ExportDialogForm export = ExportDevice(new Compiler()).ShowExportDialog();
            try
            {
                TreeView tree = Get<TreeView>(export, "ElementstreeView");
                tree.SelectedNode = tree.Nodes[0];
                DataGridView grid = Get<DataGridView>(export, "ParametersdataGridView");
                Assert.Equal("Speed limit", grid.Rows[0].Cells["Name"].Value);
                Assert.True((bool)grid.Rows[0].Cells["Active"].Value);
                grid.Rows[0].Selected = true;
                Get<ToolStripMenuItem>(export, "deactivateSelectedToolStripMenuItem").PerformClick();
                Assert.False((bool)grid.Rows[0].Cells["Active"].Value);
            }
            finally { export.Dispose(); }
        }

        /// <summary>Starts Emulator.exe on the test port with a compact configuration.</summary>
        static Process StartEmulator(int limit = 0)
        {
            return EmulatorProcess.Start(cfg => BitConverter.GetBytes(limit).CopyTo(cfg, 4 + Limit - 500));
        }

        /// <summary>
        /// Opens the project and connects it to the emulator as the connect button does; the
        /// questions of the jobs are answered with Yes.
        /// </summary>
        void ConnectToEmulator(Func<DialogForm> open = null)
        {
            DiMessageHelper.ShowMessageBoxRequest += Yes;
            form = open == null ? Open() : open();
            form.ConnectClass.Connection_Media = DynEnums.ValueOf("Connect_Media.EmulatorDLL");
            form.ConnectClass.IsEmulatorChecked = true;
            // The emulator has no serial number, after which the program gives the device the
            // command timeout to restart; a short timeout (the connection's setting) keeps it short.
            form.ConnectClass.Timeout_Interval = 500;
            form.Exe_Connect();
            Assert.True(form.IsConnected);
        }

        /// <summary>Runs a job whose save dialog is answered with the file given; returns its bytes.</summary>
        byte[] SavedBy(Action job, string file)
        {
            Timer answer = new Timer { Interval = 100 };
            answer.Tick += (s, e) =>
            {
                foreach (Form f in Application.OpenForms)
                {
                    if (f == form) continue;
                    Control[] all = All(f).ToArray();
                    // The file name is the box that can be typed in
                    Control name = all.OfType<ComboBox>().FirstOrDefault(c => c.GetType() == typeof(ComboBox) && c.DropDownStyle == ComboBoxStyle.DropDown);
                    Button save = all.OfType<Button>().FirstOrDefault(b => b.Text.Replace("&", "") == "Save");
                    if (name == null || save == null) continue;
                    answer.Stop();
                    name.Text = file;
                    save.PerformClick();
                    return;
                }
            };
            answer.Start();
            job();
            answer.Dispose();
            return File.ReadAllBytes(file);
        }

        static IEnumerable<Control> All(Control c)
        {
            foreach (Control child in c.Controls)
            {
                yield return child;
                foreach (Control grandChild in All(child)) yield return grandChild;
            }
        }

        [Fact]
        public void TheConfigurationReadFromTheEmulatorIsTheOneItRuns()
        {
            Process emulator = StartEmulator(1234);
            try
            {
                ConnectToEmulator();
                byte[] file = SavedBy(form.Exe_ReadConfigSubmenu, Path.Combine(dir, "read.CFG2"));
                // The configuration behind the file's 500 byte header
                Assert.Equal(500 + 5464, file.Length);
                Assert.Equal(1234, BitConverter.ToInt32(file, Limit));
            }
            finally { Stop(emulator); }
        }

        [Fact]
        public void TheConfigurationSentToTheEmulatorIsTheOneItThenRuns()
        {
            Process emulator = StartEmulator(1234);
            try
            {
                ConnectToEmulator();
                Edit(Select("ZSC-1", "Speed limit"), "2000");
                Assert.Equal(DataClass.UploadState.Success, form.DataDoc.DeviceSendConfig(false, false));
                byte[] running = form.ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG"), 0);
                Assert.Equal(2000, BitConverter.ToInt32(running, Limit - 500));
            }
            finally { Stop(emulator); }
        }

        [Fact]
        public void TheLogBookOfTheEmulatorListsItsStopAndTheStartOfTheJob()
        {
            Process emulator = StartEmulator(1234);
            try
            {
                ConnectToEmulator();
                Assert.True(form.ConnectClass.GotoStop);
                // The job starts the device again, then reads the nine books
                string book = Encoding.ASCII.GetString(SavedBy(form.Exe_ReadLogBookSubmenu, Path.Combine(dir, "book.txt")));
                // Entries: time, event 3 (state) with 5 (STOP) and 4 (RUN), severity
                Assert.Matches(@"Device 0\r\nActual Index: \d+\r\n(.*\r\n)*\d+\. 00\.00:00:\d\d\t3\t5\tInfo\r\n\d+\. 00\.00:00:\d\d\t3\t4\tInfo\r\n", book);
                Assert.Contains("Device 8\r\nActual Index: 0\r\n1. 00.00:00:00\t0\t0\t0\r\n", book);
            }
            finally { Stop(emulator); }
        }

        [Fact]
        public void LockingTheConfigurationMakesTheEmulatorReportItVerified()
        {
            Process emulator = StartEmulator(1234);
            try
            {
                ConnectToEmulator();
                Assert.False(form.ConnectClass.Config_Verify);
                Config.FormCase = Config.ShowingCase.Device;
                form.Exe_LockConfig();
                Assert.Contains("Device checked and locked Successfully.", messages);
                EmulatorProcess.WaitFor(() => form.ConnectClass.Config_Verify);
                Assert.True(form.ConnectClass.Config_Verify);
            }
            finally { Stop(emulator); }
        }

        [Fact]
        public void GenerateExportSendsTheEmulatorTheConfigurationAndWritesTheReport()
        {
            Process emulator = StartEmulator();
            try
            {
                // The export window (start mode E), opened on the configuration
                ConnectToEmulator(() =>
                {
                    Config.FormCase = Config.ShowingCase.Export;
                    Device device = new Device(null) { Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact") };
                    device.inputFilename = device.outputFilename = Path.Combine(dir, "demo.CFD");
                    Assert.True(device.Init());
                    return device.ShowDialog(true);
                });
                // Validation / Generate Export, released by the status timer once connected
                ToolStripMenuItem generate = Get<ToolStripMenuItem>(form, "generateExportToolStripMenuItem");
                EmulatorProcess.WaitFor(() => generate.Enabled);
                // The saved report is then opened with the desktop's viewer, which Mono cannot start here
                byte[] report = SavedBy(() => Assert.Throws<System.ComponentModel.Win32Exception>(() => generate.PerformClick()),
                    Path.Combine(dir, "export.pdf"));
                Assert.Equal("%PDF", Encoding.ASCII.GetString(report, 0, 4));
                Assert.Equal(new string[0], messages.ToArray());
                byte[] running = form.ConnectClass.Download(DynEnums.ValueOf("Command_Code.DL_REQDATABLOCK_CFG"), 0);
                Assert.Equal(1000, BitConverter.ToInt32(running, Limit - 500));
            }
            finally { Stop(emulator); }
        }

        static void Yes(object sender, DiMessageHelper.MessageData m)
        {
            m.Result = DialogResult.Yes;
        }

        static void Stop(Process emulator)
        {
            DiMessageHelper.ShowMessageBoxRequest -= Yes;
            ConnectionConfig.Command_Timeout_Interval = 10000;
            ConnectionConfig.CalcTimeouts();
            emulator.Kill();
            emulator.WaitForExit();
        }

        /// <summary>
        /// Starts the program from its Main, on a thread of its own, with the arguments given and the
        /// settings file beside it (the runner here) holding the settings given; job runs on the
        /// program's thread once its window shows, then the window is closed and the program ends.
        /// </summary>
        void RunProgram(string settings, Action job, params string[] args)
        {
            string settingsFile = Path.ChangeExtension(Application.ExecutablePath, ".xml");
            File.WriteAllText(settingsFile, settings);
            System.Threading.Thread program = new System.Threading.Thread(() =>
                AppDomain.CurrentDomain.ExecuteAssembly(typeof(Device).Assembly.Location, args)) { IsBackground = true };
            program.SetApartmentState(System.Threading.ApartmentState.STA);
            Exception error = null;
            try
            {
                program.Start();
                DateTime end = DateTime.Now.AddSeconds(30);
                while ((form = Application.OpenForms.OfType<DialogForm>().FirstOrDefault(f => f.Visible)) == null && DateTime.Now < end)
                    System.Threading.Thread.Sleep(100);
                Assert.NotNull(form);
                form.Invoke((Action)(() =>
                {
                    try { job(); }
                    catch (Exception x) { error = x; }
                    form.Close();
                }));
            }
            finally
            {
                program.Join(30000);
                File.Delete(settingsFile);
            }
            if (error != null)
                System.Runtime.ExceptionServices.ExceptionDispatchInfo.Capture(error).Throw();
        }

        [Fact]
        public void ConnectedToTheEmulatorTheDeviceRunsAndShowsInDiagnosisAndScope()
        {
            Process emulator = StartEmulator();
            try
            {
                // Device mode for a compact device, chosen by the settings file, on the configuration
                RunProgram("<Config ShowCase=\"D\"><Device>C</Device></Config>", () =>
                {
                    ConnectToEmulator(() => form);
                    Assert.Equal(DialogForm.Authenticate_States.Allow, form.Authenticate_state);
                    form.Exe_Run();
                    EmulatorProcess.WaitFor(() => form.IsRunning);
                    Assert.True(form.IsRunning);

                    form.Exe_Diagnosis();
                    Assert.True(form.IsInDiag);
                    Diagnosis.DiagnosisControl diagnosis = Get<TabPage>(form, "DiagtabPage").Controls.OfType<Diagnosis.DiagnosisControl>().Single();
                    // The diagnosis reads the process image of the running device: its ticker moves
                    Label ticker = Get<Label>(diagnosis, "PITickerlabel");
                    EmulatorProcess.WaitFor(() => ticker.Text != "Ticker: " && ticker.Text != "Ticker: 0");
                    string first = ticker.Text;
                    EmulatorProcess.WaitFor(() => ticker.Text != first);
                    Assert.NotEqual(first, ticker.Text);
                    Assert.Matches(@"^Ticker: [1-9]\d*$", ticker.Text);
                    form.Exe_Scope();
                    Assert.True(form.IsInScope);
                    // The scope scales its samples by the axis' factors of the configuration
                    Scope.ScopeControl scope = Get<TabPage>(form, "ScopetabPage").Controls.OfType<Scope.ScopeControl>().Single();
                    EmulatorProcess.WaitFor(() => scope.PFactor == 10);
                    Assert.Equal(10, scope.PFactor);
                    Assert.Equal(2, scope.VFactor);

                    // The emulator reports no verified configuration
                    form.GetSyncState();
                    Assert.Equal(Config.SyncState.NoConfig, form.CurrentSyncState);

                    // The status timer releases the disconnect button of the idle device
                    Call(form, "Statustimer_Tick", form, EventArgs.Empty);
                    form.Exe_Disconnect();
                    Assert.False(form.IsConnected);
                }, Path.Combine(dir, "demo.CFD"));
            }
            finally { Stop(emulator); }
        }
    }
}
