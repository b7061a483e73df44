/*
 * A WinForms user control that shows diagnostic data read from connected devices. Its fields hold
 * one preallocated data object per device family (process images, system info, firmware, logbook
 * and others), along with per-channel scaling arrays and a table that maps integer device codes to
 * display names. The constructor builds the designer controls, collapses both process-image grids,
 * resets the scaling arrays, creates a refresh thread without starting it, and can drop the two
 * encoder tabs. The process-image methods either blank both grids or fill them from a
 * compact-family process image, one fixed row per field.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;
using System.Drawing;
using ConnectionClassLibrary;
using static ConnectionClassLibrary.ConnectionConfig;
using System.Threading;
using AlneZo;

namespace Diagnosis {
    public partial class DiagnosisControl : UserControl {

        /// <summary>
        /// A plain public field rather than a property, so host code can set it directly with no
        /// change notification; it defaults to true.
        /// </summary>
        public bool SerialNumberVisible = true;

        public bool Hold = true;

        /// <summary>
        /// Evaluated once per instance by the field initializer, before the constructor body runs,
        /// by looking up the named value through DynEnums.ValueOf with a null second argument.
        /// </summary>
        public int InitCase = DynEnums.ValueOf("Connected_Device_Type.Unknown", null);

        /// <summary>
        /// Maps integer device codes to display names; two different codes, 0 and 5000, both map to
        /// "None". The dictionary is public and mutable, so callers can add or replace entries.
        /// Reading a missing code with the indexer throws KeyNotFoundException, so a lookup that
        /// may miss should use TryGetValue.
        /// </summary>
        public Dictionary<int, string> DeviceNameDictionary = new Dictionary<int, string>() {
            {0,"None"},
            {5000,"None"},
            {5007,"SMX111"},
            {5008,"SMX111-2"},
            {5009,"SMX111/E"},
            {5010,"SMX111-2/E"},
            {5011,"SMX121"},
            {5012,"SMX121-2"},
            {5013,"SMX121/E"},
            {5014,"SMX121-2/E"},
            {5015,"SMX112"},
            {5016,"SMX112-2"},
            {5017,"SMX112/E"},
            {5018,"SMX112-2/E"},
            {5019,"SMX122"},
            {5020,"SMX122-2"},
            {5021,"SMX122/E"},
            {5022,"SMX122-2/E"},
            {5023,"SMX112A"},
            {5024,"SMX112-2A"},
            {5025,"SMX112A/E"},
            {5026,"SMX112-2A/E"},
            {5027,"SMX122A"},
            {5028,"SMX122-2A"},
            {5029,"SMX122A/E"},
            {5030,"SMX122-2A/E"},
            {5031,"SMX131"},
            {5032,"SMX131/E"},
            {5033,"SMX131R"},
            {5034,"SMX131R/E"},
            {5035,"SMX132"},
            {5036,"SMX132/E"},
            {5037,"SMX132R"},
            {5038,"SMX132R/E"}};

        /// <summary>
        /// The three SCP arrays each have 12 slots, matching the hard-coded bound of the
        /// constructor loop. Changing the length here without changing that loop would leave slots
        /// at the default 0 or throw IndexOutOfRangeException.
        /// </summary>
        public long[] SCP_PosFactor = new long[12];
        public long[] SCP_SpeedFactor = new long[12];
        /// <summary>
        /// Starts at all zeros from array allocation, and the constructor writes 0 into it again
        /// explicitly.
        /// </summary>
        public long[] SCP_Einheit = new long[12];
        /// <summary>
        /// VFactor and PFactor both default to 1, the same starting value the constructor gives
        /// each per-channel factor.
        /// </summary>
        public long VFactor = 1;
        public long PFactor = 1;
        /// <summary>
        /// Private and typed short, unlike the public long unit array above; it starts at 1.
        /// </summary>
        private short CurrentEnheit = 1;

        /// <summary>
        /// Private list that starts empty; only this class can add to it.
        /// </summary>
        private List<FunctionBlockIndex> FBIndexes = new List<FunctionBlockIndex>();

        /// <summary>
        /// Public and initially empty, so outside code can add or remove listeners directly on the
        /// list.
        /// </summary>
        public List<FunctionBlockEvent> m_listeners = new List<FunctionBlockEvent>();

        /// <summary>
        /// Both ID bytes start at 1 rather than the default 0.
        /// </summary>
        byte CurrentAxisIDValue = 1;
        byte CurrentAccessIDValue = 1;
        List<string> Devices = new List<string>();

        /// <summary>
        /// One process-image object per device family, each allocated eagerly when the control is
        /// constructed. ShowProcessImage_Compact takes its image as a parameter and does not read
        /// these fields.
        /// </summary>
        ProzessabbildA_Compact_Typ PI_Compact = new ProzessabbildA_Compact_Typ();
        ProzessabbildA_DCS_Typ PI_DCS = new ProzessabbildA_DCS_Typ();
        ProzessabbildA_Compact_Typ_EX PI_Compact_EX = new ProzessabbildA_Compact_Typ_EX();
        ProzessabbildA_Modular_Typ PI_Modular = new ProzessabbildA_Modular_Typ();
        ProzessabbildA_SCP_Typ PI_SCP = new ProzessabbildA_SCP_Typ();
        ProzessabbildA_EncoderBox_Typ PI_EncoderBox = new ProzessabbildA_EncoderBox_Typ();

        /// <summary>
        /// System-info objects for five device families, created alongside the process images.
        /// </summary>
        SystemInfo_Compact_Typ SI_Compact = new SystemInfo_Compact_Typ();
        SystemInfo_DCS_Typ SI_DCS = new SystemInfo_DCS_Typ();
        SystemInfo_Modular_Typ SI_Modular = new SystemInfo_Modular_Typ();
        SystemInfo_SCP_Typ SI_SCP = new SystemInfo_SCP_Typ();
        SystemInfo_EncoderBox_Typ SI_EncoderBox = new SystemInfo_EncoderBox_Typ();

        /// <summary>
        /// Each remaining data object is allocated once here so that it exists from construction,
        /// before any device data has been read into it.
        /// </summary>
        PMT_CRC_Compact PMT_CRC_Compact = new PMT_CRC_Compact();
        PMT_CRC_Modular PMT_CRC_Modular = new PMT_CRC_Modular();

        Scope_SpeedEncoder_Typ SpeedEncoder = new Scope_SpeedEncoder_Typ();
        PicEncoderPass1s_Typ PicEncoder = new PicEncoderPass1s_Typ();
        GAMDiagnosis_Typ GAMData = new GAMDiagnosis_Typ();
        FirmwareInfo_Modular_Typ FirmwareInfo = new FirmwareInfo_Modular_Typ();
        FirmwareInfo_SCP_Typ FirmwareInfo_SCP = new FirmwareInfo_SCP_Typ();
        FirmwareInfo_DCS_Typ FirmwareInfo_DCS = new FirmwareInfo_DCS_Typ();
        LogBook_SCP_Typ LogBook = new LogBook_SCP_Typ();
        FBus_SCP_Typ FBus = new FBus_SCP_Typ();
        SDDC_Modular_Typ SDDC_Modular = new SDDC_Modular_Typ();
        T_SMMC_DIAG SMMC_DIAG = new T_SMMC_DIAG();
        FSoE_EncoderBox_Typ FSoE_EncoderBox = new FSoE_EncoderBox_Typ();
        Diag_EncoderBox_Typ Diag_EncoderBox = new Diag_EncoderBox_Typ();
        Analog_EncoderBox_Typ Analog_EncoderBox = new Analog_EncoderBox_Typ();
        PerformanceTrace_EncoderBox_Typ PerformanceTrace_EncoderBox = new PerformanceTrace_EncoderBox_Typ();
        FC_SCU_Typ FC_SCU = new FC_SCU_Typ();

        /// <summary>
        /// The order of steps matters. InitializeComponent must run first because every later
        /// statement uses controls it creates. DisableEncoders defaults to false, so callers that
        /// pass nothing keep both encoder tabs.
        /// </summary>
        public DiagnosisControl(bool DisableEncoders = false) {
            InitializeComponent();
            // Shrinks both process-image grids to zero size right after creation, so they take up
            // no space until something resizes them.
            PAEdataGridView.Size = new Size(0,0);
            PAAdataGridView.Size = new Size(0,0);

            // Sets every position and speed factor to 1, a neutral multiplier, and every unit
            // entry to 0. With 12 slots this covers indices 0 through 11.
            for (int i = 0; i < 12; i++) {
                SCP_PosFactor[i] = 1;
                SCP_SpeedFactor[i] = 1;
                SCP_Einheit[i] = 0;
            }
            // Constructing a Thread does not start it. RefreshHandle runs only once Start is
            // called on DiagRefresh, and a Thread object can be started only once.
            DiagRefresh = new Thread(new ThreadStart(RefreshHandle));
            if(DisableEncoders) {
                // Checking Contains first means Remove is called only for a tab that is still
                // present in the tab control.
                if(DiagtabControl.TabPages.Contains(EncoderInterfacetabPage))
                    DiagtabControl.TabPages.Remove(EncoderInterfacetabPage);
                if(DiagtabControl.TabPages.Contains(EncoderPositiontabPage))
                    DiagtabControl.TabPages.Remove(EncoderPositiontabPage);
            }
            
            // Runs last, after any tab removal, so it operates on the final set of tabs.
            init_Compact_Text();
        }
        #region ProcessImage Methods
        /// <summary>
        /// Resets both labels to their translated prefixes with no value appended, then writes "-"
        /// into column 2 of every row of both grids. Because it loops over the rows, it works for
        /// any row count, unlike the fixed row indices in ShowProcessImage_Compact.
        /// </summary>
        public void HideProcessImage() {
            PIIDlabel.Text = FastTranslate.Translate("Process ID: ", CLanguageID);
            PITickerlabel.Text = FastTranslate.Translate("Ticker: ", CLanguageID);
            foreach (DataGridViewRow Row in PAEdataGridView.Rows) {
                Row.Cells[2].Value = "-";
            }
            foreach (DataGridViewRow Row in PAAdataGridView.Rows) {
                Row.Cells[2].Value = "-";
            }
        }
        /// <summary>
        /// Fills the ID and ticker labels and then column 2 of the two grids, using fixed row
        /// indices. The null checks are staged. If PI is null, nothing changes. If PAE is null,
        /// only the labels are updated. If PAA is null, the PAE grid is filled but the PAA grid
        /// keeps whatever it showed before. The PAE grid needs at least 61 rows and the PAA grid at
        /// least 89, or the row indexer throws ArgumentOutOfRangeException partway through and
        /// leaves the grids half updated.
        /// </summary>
        public void ShowProcessImage_Compact(ProzessabbildA_Compact_Typ PI) {
            if (PI == null) return;
            // "X" gives uppercase hex with no padding; for example, an ID of 255 shows as "FF" and
            // 10 shows as "A". The ticker is shown in decimal.
            PIIDlabel.Text = FastTranslate.Translate("Process ID: ", CLanguageID) + PI.ID.ToString("X");
            PITickerlabel.Text = FastTranslate.Translate("Ticker: ", CLanguageID) + PI.Ticker.ToString();
            if (PI.PAE == null) return;
            PAEdataGridView.Rows[00].Cells[2].Value = PI.PAE.Config_ID.ToString("X");
            // "X2" pads to at least two hex digits but never truncates: 10 shows as "0A", while
            // 300 shows as "12C".
            PAEdataGridView.Rows[01].Cells[2].Value = PI.PAE.DriveBASE.ToString("X2");
            PAEdataGridView.Rows[02].Cells[2].Value = PI.PAE.DriveJSS.ToString("X2");
            PAEdataGridView.Rows[03].Cells[2].Value = PI.PAE.EA2_In8.ToString("X2");
            PAEdataGridView.Rows[04].Cells[2].Value = PI.PAE.DriveEMU.ToString("X2");
            PAEdataGridView.Rows[05].Cells[2].Value = PI.PAE.DrivePSC.ToString("X2");
            PAEdataGridView.Rows[06].Cells[2].Value = PI.PAE.DriveESS.ToString("X2");
            PAEdataGridView.Rows[07].Cells[2].Value = PI.PAE.DriveZSC.ToString("X2");
            PAEdataGridView.Rows[08].Cells[2].Value = PI.PAE.DriveOLC.ToString("X2");
            PAEdataGridView.Rows[09].Cells[2].Value = PI.PAE.DriveELC.ToString("X2");
            PAEdataGridView.Rows[10].Cells[2].Value = PI.PAE.DriveMSC.ToString("X2");
            PAEdataGridView.Rows[11].Cells[2].Value = PI.PAE.DriveDMC.ToString("X2");
            PAEdataGridView.Rows[12].Cells[2].Value = PI.PAE.DriveAMC.ToString("X2");
            PAEdataGridView.Rows[13].Cells[2].Value = PI.PAE.DriveSF.ToString("X2");
            PAEdataGridView.Rows[14].Cells[2].Value = PI.PAE.DI8.ToString("X2");
            PAEdataGridView.Rows[15].Cells[2].Value = PI.PAE.DI16.ToString("X2");
            PAEdataGridView.Rows[16].Cells[2].Value = PI.PAE.DI24.ToString("X2");
            PAEdataGridView.Rows[17].Cells[2].Value = PI.PAE.DI32.ToString("X2");
            PAEdataGridView.Rows[18].Cells[2].Value = PI.PAE.PLCTimer16.ToString("X2");
            PAEdataGridView.Rows[19].Cells[2].Value = PI.PAE.Reserve1.ToString("X2");
            PAEdataGridView.Rows[20].Cells[2].Value = PI.PAE.StartelementTimer.ToString("X2");
            PAEdataGridView.Rows[21].Cells[2].Value = PI.PAE.AusgangZweihandTimer.ToString("X2");
            PAEdataGridView.Rows[22].Cells[2].Value = PI.PAE.Startelement.ToString("X2");
            PAEdataGridView.Rows[23].Cells[2].Value = PI.PAE.Anlauftest.ToString("X2");
            PAEdataGridView.Rows[24].Cells[2].Value = PI.PAE.PLCTimer.ToString("X2");
            PAEdataGridView.Rows[25].Cells[2].Value = PI.PAE.DriveTTS.ToString("X2");
            // The analog inputs and the system values below are shown in decimal, while the
            // neighbouring byte fields are shown in hex.
            PAEdataGridView.Rows[26].Cells[2].Value = PI.PAE.AIn[0].ToString();
            PAEdataGridView.Rows[27].Cells[2].Value = PI.PAE.AIn[1].ToString();
            PAEdataGridView.Rows[28].Cells[2].Value = PI.PAE.AIn[2].ToString();
            PAEdataGridView.Rows[29].Cells[2].Value = PI.PAE.AIn[3].ToString();
            PAEdataGridView.Rows[30].Cells[2].Value = PI.PAE.SysAcc[0].ToString();
            PAEdataGridView.Rows[31].Cells[2].Value = PI.PAE.SysAcc[1].ToString();
            PAEdataGridView.Rows[32].Cells[2].Value = PI.PAE.Limit20[0].ToString();
            PAEdataGridView.Rows[33].Cells[2].Value = PI.PAE.Limit20[1].ToString();
            PAEdataGridView.Rows[34].Cells[2].Value = PI.PAE.Position20[0].ToString();
            PAEdataGridView.Rows[35].Cells[2].Value = PI.PAE.Position20[1].ToString();
            PAEdataGridView.Rows[36].Cells[2].Value = PI.PAE.BG20[0].ToString();
            PAEdataGridView.Rows[37].Cells[2].Value = PI.PAE.BG20[1].ToString();
            PAEdataGridView.Rows[38].Cells[2].Value = PI.PAE.StopDistanz20[0].ToString();
            PAEdataGridView.Rows[39].Cells[2].Value = PI.PAE.StopDistanz20[1].ToString();
            PAEdataGridView.Rows[40].Cells[2].Value = PI.PAE.SysSpeed[0].ToString();
            PAEdataGridView.Rows[41].Cells[2].Value = PI.PAE.SysSpeed[1].ToString();
            // From this row on, most fields use plain "X", so a value such as 5 shows as "5", not
            // "05".
            PAEdataGridView.Rows[42].Cells[2].Value = PI.PAE.AnalogAddierer.ToString("X");
            PAEdataGridView.Rows[43].Cells[2].Value = PI.PAE.EA_IN8.ToString("X");
            PAEdataGridView.Rows[44].Cells[2].Value = PI.PAE.EA_IN16.ToString("X");
            PAEdataGridView.Rows[45].Cells[2].Value = PI.PAE.StartelementTimer2.ToString("X");
            PAEdataGridView.Rows[46].Cells[2].Value = PI.PAE.EMU31_1_1[0].ToString("X");
            PAEdataGridView.Rows[47].Cells[2].Value = PI.PAE.EMU31_1_1[1].ToString("X");
            PAEdataGridView.Rows[48].Cells[2].Value = PI.PAE.EMU31_1_1[2].ToString("X");
            PAEdataGridView.Rows[49].Cells[2].Value = PI.PAE.EMU31_1_1[3].ToString("X");
            // Shown in decimal, unlike the hex rows around it.
            PAEdataGridView.Rows[50].Cells[2].Value = PI.PAE.DriveSMF.ToString();
            PAEdataGridView.Rows[51].Cells[2].Value = PI.PAE.PLCTimer24.ToString("X");
            PAEdataGridView.Rows[52].Cells[2].Value = PI.PAE.FunctionalInput[0].ToString("X");
            PAEdataGridView.Rows[53].Cells[2].Value = PI.PAE.FunctionalInput[1].ToString("X");
            PAEdataGridView.Rows[54].Cells[2].Value = PI.PAE.FunctionalInput[2].ToString("X");
            PAEdataGridView.Rows[55].Cells[2].Value = PI.PAE.FunctionalInput[3].ToString("X");
            PAEdataGridView.Rows[56].Cells[2].Value = PI.PAE.DriveDEM.ToString("X");
            PAEdataGridView.Rows[57].Cells[2].Value = PI.PAE.DriveGAM.ToString("X");
            PAEdataGridView.Rows[58].Cells[2].Value = PI.PAE.Reserve2[0].ToString("X");
            PAEdataGridView.Rows[59].Cells[2].Value = PI.PAE.Reserve2[1].ToString("X");
            PAEdataGridView.Rows[60].Cells[2].Value = PI.PAE.Reserve2[2].ToString("X");

            // A null PAA stops here, after the PAE grid has already been written.
            if (PI.PAA == null) return;
            // The PAA grid has its own row layout, separate from the PAE grid; row numbers in the
            // two grids do not correspond to each other.
            PAAdataGridView.Rows[00].Cells[2].Value = PI.PAA.Config_ID.ToString("X");
            PAAdataGridView.Rows[01].Cells[2].Value = PI.PAA.DriveBASE.ToString("X2");
            PAAdataGridView.Rows[02].Cells[2].Value = PI.PAA.DriveJSS_EN.ToString("X2");
            PAAdataGridView.Rows[03].Cells[2].Value = PI.PAA.PLCTimer16_EN.ToString("X2");
            PAAdataGridView.Rows[04].Cells[2].Value = PI.PAA.DriveEMU_EN.ToString("X2");
            PAAdataGridView.Rows[05].Cells[2].Value = PI.PAA.DrivePSC_EN.ToString("X2");
            PAAdataGridView.Rows[06].Cells[2].Value = PI.PAA.DriveESS_EN.ToString("X2");
            PAAdataGridView.Rows[07].Cells[2].Value = PI.PAA.DriveZSC_EN.ToString("X2");
            PAAdataGridView.Rows[08].Cells[2].Value = PI.PAA.DriveOLC_EN.ToString("X2");
            PAAdataGridView.Rows[09].Cells[2].Value = PI.PAA.DriveELC_EN.ToString("X2");
            PAAdataGridView.Rows[10].Cells[2].Value = PI.PAA.DriveMSC_EN.ToString("X2");
            PAAdataGridView.Rows[11].Cells[2].Value = PI.PAA.DriveDMC_EN.ToString("X2");
            PAAdataGridView.Rows[12].Cells[2].Value = PI.PAA.DriveAMC_EN.ToString("X2");
            PAAdataGridView.Rows[13].Cells[2].Value = PI.PAA.DriveSF_EN.ToString("X2");
            PAAdataGridView.Rows[14].Cells[2].Value = PI.PAA.DO8.ToString("X2");
            PAAdataGridView.Rows[15].Cells[2].Value = PI.PAA.HW_Output.ToString("X2");
            PAAdataGridView.Rows[16].Cells[2].Value = PI.PAA.PLCMerker.ToString("X2");
            PAAdataGridView.Rows[17].Cells[2].Value = PI.PAA.PLCTimer_EN.ToString("X2");
            // PLCMXMerker indices 0 to 45 go to rows 18 to 63, so the row is always the index plus
            // 18. For example, index 45 lands on row 63. The array needs at least 46 entries.
            PAAdataGridView.Rows[18].Cells[2].Value = PI.PAA.PLCMXMerker[00].ToString("X2");
            PAAdataGridView.Rows[19].Cells[2].Value = PI.PAA.PLCMXMerker[01].ToString("X2");
            PAAdataGridView.Rows[20].Cells[2].Value = PI.PAA.PLCMXMerker[02].ToString("X2");
            PAAdataGridView.Rows[21].Cells[2].Value = PI.PAA.PLCMXMerker[03].ToString("X2");
            PAAdataGridView.Rows[22].Cells[2].Value = PI.PAA.PLCMXMerker[04].ToString("X2");
            PAAdataGridView.Rows[23].Cells[2].Value = PI.PAA.PLCMXMerker[05].ToString("X2");
            PAAdataGridView.Rows[24].Cells[2].Value = PI.PAA.PLCMXMerker[06].ToString("X2");
            PAAdataGridView.Rows[25].Cells[2].Value = PI.PAA.PLCMXMerker[07].ToString("X2");
            PAAdataGridView.Rows[26].Cells[2].Value = PI.PAA.PLCMXMerker[08].ToString("X2");
            PAAdataGridView.Rows[27].Cells[2].Value = PI.PAA.PLCMXMerker[09].ToString("X2");
            PAAdataGridView.Rows[28].Cells[2].Value = PI.PAA.PLCMXMerker[10].ToString("X2");
            PAAdataGridView.Rows[29].Cells[2].Value = PI.PAA.PLCMXMerker[11].ToString("X2");
            PAAdataGridView.Rows[30].Cells[2].Value = PI.PAA.PLCMXMerker[12].ToString("X2");
            PAAdataGridView.Rows[31].Cells[2].Value = PI.PAA.PLCMXMerker[13].ToString("X2");
            PAAdataGridView.Rows[32].Cells[2].Value = PI.PAA.PLCMXMerker[14].ToString("X2");
            PAAdataGridView.Rows[33].Cells[2].Value = PI.PAA.PLCMXMerker[15].ToString("X2");
            PAAdataGridView.Rows[34].Cells[2].Value = PI.PAA.PLCMXMerker[16].ToString("X2");
            PAAdataGridView.Rows[35].Cells[2].Value = PI.PAA.PLCMXMerker[17].ToString("X2");
            PAAdataGridView.Rows[36].Cells[2].Value = PI.PAA.PLCMXMerker[18].ToString("X2");
            PAAdataGridView.Rows[37].Cells[2].Value = PI.PAA.PLCMXMerker[19].ToString("X2");
            PAAdataGridView.Rows[38].Cells[2].Value = PI.PAA.PLCMXMerker[20].ToString("X2");
            PAAdataGridView.Rows[39].Cells[2].Value = PI.PAA.PLCMXMerker[21].ToString("X2");
            PAAdataGridView.Rows[40].Cells[2].Value = PI.PAA.PLCMXMerker[22].ToString("X2");
            PAAdataGridView.Rows[41].Cells[2].Value = PI.PAA.PLCMXMerker[23].ToString("X2");
            PAAdataGridView.Rows[42].Cells[2].Value = PI.PAA.PLCMXMerker[24].ToString("X2");
            PAAdataGridView.Rows[43].Cells[2].Value = PI.PAA.PLCMXMerker[25].ToString("X2");
            PAAdataGridView.Rows[44].Cells[2].Value = PI.PAA.PLCMXMerker[26].ToString("X2");
            PAAdataGridView.Rows[45].Cells[2].Value = PI.PAA.PLCMXMerker[27].ToString("X2");
            PAAdataGridView.Rows[46].Cells[2].Value = PI.PAA.PLCMXMerker[28].ToString("X2");
            PAAdataGridView.Rows[47].Cells[2].Value = PI.PAA.PLCMXMerker[29].ToString("X2");
            PAAdataGridView.Rows[48].Cells[2].Value = PI.PAA.PLCMXMerker[30].ToString("X2");
            PAAdataGridView.Rows[49].Cells[2].Value = PI.PAA.PLCMXMerker[31].ToString("X2");
            PAAdataGridView.Rows[50].Cells[2].Value = PI.PAA.PLCMXMerker[32].ToString("X2");
            PAAdataGridView.Rows[51].Cells[2].Value = PI.PAA.PLCMXMerker[33].ToString("X2");
            PAAdataGridView.Rows[52].Cells[2].Value = PI.PAA.PLCMXMerker[34].ToString("X2");
            PAAdataGridView.Rows[53].Cells[2].Value = PI.PAA.PLCMXMerker[35].ToString("X2");
            PAAdataGridView.Rows[54].Cells[2].Value = PI.PAA.PLCMXMerker[36].ToString("X2");
            PAAdataGridView.Rows[55].Cells[2].Value = PI.PAA.PLCMXMerker[37].ToString("X2");
            PAAdataGridView.Rows[56].Cells[2].Value = PI.PAA.PLCMXMerker[38].ToString("X2");
            PAAdataGridView.Rows[57].Cells[2].Value = PI.PAA.PLCMXMerker[39].ToString("X2");
            PAAdataGridView.Rows[58].Cells[2].Value = PI.PAA.PLCMXMerker[40].ToString("X2");
            PAAdataGridView.Rows[59].Cells[2].Value = PI.PAA.PLCMXMerker[41].ToString("X2");
            PAAdataGridView.Rows[60].Cells[2].Value = PI.PAA.PLCMXMerker[42].ToString("X2");
            PAAdataGridView.Rows[61].Cells[2].Value = PI.PAA.PLCMXMerker[43].ToString("X2");
            PAAdataGridView.Rows[62].Cells[2].Value = PI.PAA.PLCMXMerker[44].ToString("X2");
            PAAdataGridView.Rows[63].Cells[2].Value = PI.PAA.PLCMXMerker[45].ToString("X2");
            // The Diag fields are not in numeric order. The fields for 17 to 24 and 25 to 32 sit
            // on rows 64 and 65, ahead of the field for 1 to 16 on row 72, so the grid's row
            // labels must follow this same order.
            PAAdataGridView.Rows[64].Cells[2].Value = PI.PAA.Diag_17_24.ToString("X2");
            PAAdataGridView.Rows[65].Cells[2].Value = PI.PAA.Diag_25_32.ToString("X2");
            PAAdataGridView.Rows[66].Cells[2].Value = PI.PAA.EnableEingangTimer.ToString("X2");
            PAAdataGridView.Rows[67].Cells[2].Value = PI.PAA.EnableEingangZweihandTimer.ToString("X2");
            PAAdataGridView.Rows[68].Cells[2].Value = PI.PAA.EnableStartelement.ToString("X2");
            PAAdataGridView.Rows[69].Cells[2].Value = PI.PAA.EnableAnlauftest.ToString("X2");
            PAAdataGridView.Rows[70].Cells[2].Value = PI.PAA.EAA1_8.ToString("X2");
            PAAdataGridView.Rows[71].Cells[2].Value = PI.PAA.EAA2_8.ToString("X2");
            PAAdataGridView.Rows[72].Cells[2].Value = PI.PAA.Diag_1_16.ToString("X2");
            PAAdataGridView.Rows[73].Cells[2].Value = PI.PAA.Diag_33_40.ToString("X2");
            PAAdataGridView.Rows[74].Cells[2].Value = PI.PAA.Diag_41_48.ToString("X2");
            PAAdataGridView.Rows[75].Cells[2].Value = PI.PAA.Diag_49_56.ToString("X2");
            PAAdataGridView.Rows[76].Cells[2].Value = PI.PAA.EnableEingangTimer2.ToString("X2");
            // Shown in decimal, like its PAE counterpart, while the surrounding enable fields are
            // shown in hex.
            PAAdataGridView.Rows[77].Cells[2].Value = PI.PAA.DriveSMF_EN.ToString();
            PAAdataGridView.Rows[78].Cells[2].Value = PI.PAA.PLCTimer24_EN.ToString("X2");
            PAAdataGridView.Rows[79].Cells[2].Value = PI.PAA.DriveEOS_EN.ToString("X2");
            PAAdataGridView.Rows[80].Cells[2].Value = PI.PAA.DriveDEM_EN.ToString("X2");
            PAAdataGridView.Rows[81].Cells[2].Value = PI.PAA.DrivePRF_EN.ToString("X2");
            PAAdataGridView.Rows[82].Cells[2].Value = PI.PAA.DriveGAM_EN.ToString("X2");
            // Reserve1 indices 0 to 5 go to rows 83 to 88, which is the last row written, so the
            // PAA grid needs at least 89 rows.
            PAAdataGridView.Rows[83].Cells[2].Value = PI.PAA.Reserve1[0].ToString("X2");
            PAAdataGridView.Rows[84].Cells[2].Value = PI.PAA.Reserve1[1].ToString("X2");
            PAAdataGridView.Rows[85].Cells[2].Value = PI.PAA.Reserve1[2].ToString("X2");
            PAAdataGridView.Rows[86].Cells[2].Value = PI.PAA.Reserve1[3].ToString("X2");
            PAAdataGridView.Rows[87].Cells[2].Value = PI.PAA.Reserve1[4].ToString("X2");
            PAAdataGridView.Rows[88].Cells[2].Value = PI.PAA.Reserve1[5].ToString("X2");
        }
        #endregion
    }
}
