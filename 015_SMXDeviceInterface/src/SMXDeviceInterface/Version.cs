/*
 * Fills a fixed-layout dialog that lists component names next to their version strings. After the
 * constructor builds the controls, the caller passes the device object and two version strings to
 * Setting. Setting translates the headers and some row titles with the device's language ID,
 * clears the grid and adds one row per component. Some rows depend on the form case or on debug
 * mode, and others appear only when a matching library file sits next to the executable.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;

namespace SMXDeviceInterface
{
    public partial class Version : Form
    {
        /// <summary>
        /// Columns are looked up by the Name strings set in the designer code, so renaming a column
        /// there breaks these lookups. Clearing the rows first means a second call rebuilds the
        /// list instead of adding duplicates.
        /// </summary>
        public void Setting(Device MyParentClass, String ConnectClassGetVersion, String XDVersion)
        {
            //// Modif 24.10: Localize DisplayText of Columns
            VersiondataGridView.Columns["ComponentdataGridViewTextBoxColumn"].HeaderText = FastTranslate.Translate("Component", MyParentClass.languageID);
            VersiondataGridView.Columns["VersiondataGridViewTextBoxColumn"].HeaderText = FastTranslate.Translate("Version", MyParentClass.languageID);

            VersiondataGridView.Rows.Clear();

            String s_ProgramName = "";
            // Picks the title of the first row from the form case. ShowingCase.None, or any case
            // not listed here, leaves the title empty. In the PMT case, vendor ID 9 selects a
            // different title.
            switch (Config.FormCase)
            {
                case Config.ShowingCase.Export:
                    s_ProgramName = FastTranslate.Translate("Parameter Export", MyParentClass.languageID);
                    break;
                case Config.ShowingCase.PMT:
                    if (MyParentClass.VendorID == 9) s_ProgramName = FastTranslate.Translate("Zallevia Parameter Editor For CMGA", MyParentClass.languageID);
                    else s_ProgramName = FastTranslate.Translate("SafePMT Parameter Editor", MyParentClass.languageID);
                    break;
                case Config.ShowingCase.Device:
                    s_ProgramName = FastTranslate.Translate("Device Interface", MyParentClass.languageID);
                    break;
                case Config.ShowingCase.None:
                    s_ProgramName = "";
                    break;
            }

            // These three rows are added on every call and always in this order; the rows below
            // are conditional, except the report library row.
            VersiondataGridView.Rows.Add(s_ProgramName, MyParentClass.GetProgramVersion());
            VersiondataGridView.Rows.Add(FastTranslate.Translate("XD Version", MyParentClass.languageID), XDVersion);
            VersiondataGridView.Rows.Add("ConnectionClassLibrary.dll", ConnectClassGetVersion);

            // Diagnosis and Scope versions are listed only for the PMT case or when
            // Device.DebugMode is set.
            if (Config.FormCase == Config.ShowingCase.PMT || Device.DebugMode)
            {
                VersiondataGridView.Rows.Add("Diagnosis.dll", Diagnosis.DiagnosisClass.GetVersion());
                VersiondataGridView.Rows.Add("Scope.dll", Scope.ScopeClass.GetVersion());
            }


            // Optional libraries are probed by file name in the executable's folder, and their
            // rows are left out when the file is absent.
            if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\SimplePackage.dll"))
            {
                // The assembly is loaded here only so that its version can be read from its name.
                System.Reflection.Assembly assembly = System.Reflection.Assembly.LoadFrom(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\SimplePackage.dll");
                VersiondataGridView.Rows.Add("SimplePackage.dll", assembly.GetName().Version.ToString());
            }


            LibSMXReport.ReportGenerator myReport = new LibSMXReport.ReportGenerator();
            // Added on every call, unlike the probed libraries before and after it.
            VersiondataGridView.Rows.Add("LibSMXReport.dll", myReport.GetVersionString());


            if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\dllAxisCfg.dll"))
            {
                // The library call fills a 100-byte buffer and receives its size as the second
                // argument; the bytes are then turned into a string starting at offset 0.
                Byte[] bVersion = new Byte[100];
                DataClass.dllAxisCfgGetVersionKey(bVersion, 100);
                VersiondataGridView.Rows.Add("dllAxisCfg.dll", Config.cstr_to_string(bVersion, 0));
            }


            if (System.IO.File.Exists(System.IO.Path.GetDirectoryName(Application.ExecutablePath) + @"\dllsp100Norm.dll"))
            {
                Byte[] bVersion = new Byte[100];
                DataClass.dllNormGetVersionKey(bVersion, 100);
                VersiondataGridView.Rows.Add("dllsp100Norm.dll", Config.cstr_to_string(bVersion, 0));
            }


        }
        public Version()
        {
            InitializeComponent();
        }

        private void Version_KeyDown(object sender, KeyEventArgs e)
        {
            // KeyPreview is set in the designer, so the form sees these keys before its child
            // controls do. Setting DialogResult closes the dialog when it is shown modally.
            if (e.KeyCode == Keys.Return || e.KeyCode == Keys.Escape) this.DialogResult = DialogResult.OK;
        }
    }
}
