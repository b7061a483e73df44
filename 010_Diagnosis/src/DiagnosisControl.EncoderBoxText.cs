using System;
using System.Text;
using System.Resources;
using System.Windows.Forms;
using ConnectionClassLibrary;
using AlneZo;

namespace Diagnosis
{
    public partial class DiagnosisControl
    {
        /// <summary>
        /// Fills every diagnosis table for the encoder box with translated labels and a "-"
        /// placeholder in each value column. Each table is cleared before its rows are added, so
        /// calling this again, for example after a language change, rebuilds the tables instead of
        /// appending duplicates. Rows are added in a fixed order, so a row's position in its grid
        /// is its index. Inserting, removing or reordering a row here shifts the index of every
        /// later row in that grid.
        /// </summary>
        public void init_EncoderBox_Text()
        {
            // Hides the second panel of the process split container for this device type. Only the
            // first panel stays visible.
            ProcesssplitContainer.Panel2Collapsed = true;
            // InitCase records which device layout was last set up. The value comes from DynEnums
            // for the EncoderBox entry of Connected_Device_Type and the current DeviceId.
            InitCase = DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId);
            #region PAE .. 20150910
            // The process input table has three columns: a 1-based row number, the translated
            // label, and the value. The number in the first column is typed by hand, so it must
            // stay in step with the row's position; it is always the position plus one.
            this.PAEdataGridView.Rows.Clear();
            // The first column numbers run 1 to 31 without gaps. A new row added in the middle
            // needs every following number raised by one.
            this.PAEdataGridView.Rows.Add(new Object[]{1,FastTranslate.Translate("Config ID",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{2,FastTranslate.Translate("DriveBASE",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{3,FastTranslate.Translate("DriveSLS_SBR_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{4,FastTranslate.Translate("DriveSLA_SBR_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{5,FastTranslate.Translate("DriveSLA_EN8",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{6,FastTranslate.Translate("DriveSLA_EN16",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{7,FastTranslate.Translate("DriveSLA_EN24",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{8,FastTranslate.Translate("DriveSLA_EN32",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{9,FastTranslate.Translate("DriveSLA_EN40",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{10,FastTranslate.Translate("DriveSLA_EN48",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{11,FastTranslate.Translate("DriveSOS_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{12,FastTranslate.Translate("DriveICS_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{13,FastTranslate.Translate("DriveECS_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{14,FastTranslate.Translate("DriveEOS_EN",CLanguageID),"-"});

            // Rows 15 to 25 follow the drive enable rows. The numbering continues from 14 without
            // a break.
            this.PAEdataGridView.Rows.Add(new Object[]{15,FastTranslate.Translate("DI8",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{16,FastTranslate.Translate("DI16",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{17,FastTranslate.Translate("ECAT_Outputs_Nonsafe",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{18,FastTranslate.Translate("PLCTimer_EN",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{19,FastTranslate.Translate("EnableEingangTimer2",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{20,FastTranslate.Translate("EnableEingangZweihandTimer",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{21,FastTranslate.Translate("EnableStartelement",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{22,FastTranslate.Translate("EnableAnlauftest",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{23,FastTranslate.Translate("StartElementTimer",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{24,FastTranslate.Translate("Slave_CMD8",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{25,FastTranslate.Translate("Slave_CMD16",CLanguageID),"-"});


            // Rows 26 to 31 close the input table. The blank lines above do not add rows, so the
            // numbering continues from 25.
            this.PAEdataGridView.Rows.Add(new Object[]{26,FastTranslate.Translate("I_Data_Fieldbus_safe_Cycle2-8",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{27,FastTranslate.Translate("I_Data_Fieldbus_safe_Cycle2-16",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{28,FastTranslate.Translate("Muting_Flags",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{29,FastTranslate.Translate("TC_Recovery_Enable",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{30,FastTranslate.Translate("Set_Reference_state",CLanguageID),"-"});
            this.PAEdataGridView.Rows.Add(new Object[]{31,FastTranslate.Translate("Reset_Reference",CLanguageID),"-"});


            // The process output table uses the same three-column layout as the input table, with
            // numbers 1 to 93. Several labels are spelled differently from the matching input
            // rows, and each spelling is a separate translation key.
            this.PAAdataGridView.Rows.Clear();
            this.PAAdataGridView.Rows.Add(new Object[]{1,FastTranslate.Translate("Config_ID",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{2,FastTranslate.Translate("DriveBASE",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{3,FastTranslate.Translate("DriveSLS_SBR",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{4,FastTranslate.Translate("DriveSLA_SBR",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{5,FastTranslate.Translate("DriveSLA8",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{6,FastTranslate.Translate("DriveSLA16",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{7,FastTranslate.Translate("DriveSLA24",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{8,FastTranslate.Translate("DriveSLA32",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{9,FastTranslate.Translate("DriveSLA40",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{10,FastTranslate.Translate("DriveSLA48",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{11,FastTranslate.Translate("DriveSOS",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{12,FastTranslate.Translate("DriveICS",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{13,FastTranslate.Translate("DriveECS",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{14,FastTranslate.Translate("DriveEOS",CLanguageID),"-"});

            this.PAAdataGridView.Rows.Add(new Object[]{15,FastTranslate.Translate("DO 8",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{16,FastTranslate.Translate("DO 16",CLanguageID),"-"});
            // The MX rows run in steps of 8, from "MX 8" at number 17 to "MX 256" at number 48.
            // That gives 32 rows, and the label value is always 8 times the number minus 128 (for
            // example, number 20 gives 8 × 20 − 128 = 32).
            this.PAAdataGridView.Rows.Add(new Object[]{17,FastTranslate.Translate("MX 8",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{18,FastTranslate.Translate("MX 16",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{19,FastTranslate.Translate("MX 24",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{20,FastTranslate.Translate("MX 32",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{21,FastTranslate.Translate("MX 40",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{22,FastTranslate.Translate("MX 48",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{23,FastTranslate.Translate("MX 56",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{24,FastTranslate.Translate("MX 64",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{25,FastTranslate.Translate("MX 72",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{26,FastTranslate.Translate("MX 80",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{27,FastTranslate.Translate("MX 88",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{28,FastTranslate.Translate("MX 96",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{29,FastTranslate.Translate("MX 104",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{30,FastTranslate.Translate("MX 112",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{31,FastTranslate.Translate("MX 120",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{32,FastTranslate.Translate("MX 128",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{33,FastTranslate.Translate("MX 136",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{34,FastTranslate.Translate("MX 144",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{35,FastTranslate.Translate("MX 152",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{36,FastTranslate.Translate("MX 160",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{37,FastTranslate.Translate("MX 168",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{38,FastTranslate.Translate("MX 176",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{39,FastTranslate.Translate("MX 184",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{40,FastTranslate.Translate("MX 192",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{41,FastTranslate.Translate("MX 200",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{42,FastTranslate.Translate("MX 208",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{43,FastTranslate.Translate("MX 216",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{44,FastTranslate.Translate("MX 224",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{45,FastTranslate.Translate("MX 232",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{46,FastTranslate.Translate("MX 240",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{47,FastTranslate.Translate("MX 248",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{48,FastTranslate.Translate("MX 256",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{49,FastTranslate.Translate("PLCTimer",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{50,FastTranslate.Translate("PLCTimer16",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{51,FastTranslate.Translate("AusgangZweihandTimer",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{52,FastTranslate.Translate("StartElementResult",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{53,FastTranslate.Translate("Anlauftest",CLanguageID),"-"});
            // The Diag rows cover bit ranges of 8, from "Diag_1_8" at number 54 to "Diag_137_144"
            // at number 71. That is 18 rows, and 18 × 8 = 144 bits. Adding a range means
            // renumbering everything after it.
            this.PAAdataGridView.Rows.Add(new Object[]{54,FastTranslate.Translate("Diag_1_8",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{55,FastTranslate.Translate("Diag_9_16",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{56,FastTranslate.Translate("Diag_17_24",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{57,FastTranslate.Translate("Diag_25_32",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{58,FastTranslate.Translate("Diag_33_40",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{59,FastTranslate.Translate("Diag_41_48",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{60,FastTranslate.Translate("Diag_49_56",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{61,FastTranslate.Translate("Diag_57_64",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{62,FastTranslate.Translate("Diag_65_72",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{63,FastTranslate.Translate("Diag_73_80",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{64,FastTranslate.Translate("Diag_81_88",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{65,FastTranslate.Translate("Diag_89_96",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{66,FastTranslate.Translate("Diag_97_104",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{67,FastTranslate.Translate("Diag_105_112",CLanguageID),"-"});

            this.PAAdataGridView.Rows.Add(new Object[]{68,FastTranslate.Translate("Diag_113_120",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{69,FastTranslate.Translate("Diag_121_128",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{70,FastTranslate.Translate("Diag_129_136",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{71,FastTranslate.Translate("Diag_137_144",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{72,FastTranslate.Translate("Slave_CMD",CLanguageID),"-"});
            // SysAcc, Position_safe and SysSpeed_safe each have six rows, one per index 1 to 6.
            // They take numbers 73–78, 79–84 and 85–90.
            this.PAAdataGridView.Rows.Add(new Object[]{73,FastTranslate.Translate("SysAcc 1",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{74,FastTranslate.Translate("SysAcc 2",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{75,FastTranslate.Translate("SysAcc 3",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{76,FastTranslate.Translate("SysAcc 4",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{77,FastTranslate.Translate("SysAcc 5",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{78,FastTranslate.Translate("SysAcc 6",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{79,FastTranslate.Translate("Position_safe 1",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{80,FastTranslate.Translate("Position_safe 2",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{81,FastTranslate.Translate("Position_safe 3",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{82,FastTranslate.Translate("Position_safe 4",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{83,FastTranslate.Translate("Position_safe 5",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{84,FastTranslate.Translate("Position_safe 6",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{85,FastTranslate.Translate("SysSpeed_safe 1",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{86,FastTranslate.Translate("SysSpeed_safe 2",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{87,FastTranslate.Translate("SysSpeed_safe 3",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{88,FastTranslate.Translate("SysSpeed_safe 4",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{89,FastTranslate.Translate("SysSpeed_safe 5",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{90,FastTranslate.Translate("SysSpeed_safe 6",CLanguageID),"-"});

            // The last three rows take numbers 91 to 93. "Muting_Flags" uses the same translation
            // key as row 28 of the input table.
            this.PAAdataGridView.Rows.Add(new Object[]{91,FastTranslate.Translate("Muting_Flags",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{92,FastTranslate.Translate("SRX_Pass",CLanguageID),"-"});
            this.PAAdataGridView.Rows.Add(new Object[]{93,FastTranslate.Translate("SRX_State",CLanguageID),"-"});
            #endregion PAE .. 20150910



            // Table rows from here on have no number column. Each Object array holds only the
            // label and one "-" value, so it must match the column count of its grid.
            this.SystemInfodataGridView.Rows.Clear();
            this.SystemInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Versions Number",CLanguageID),"-"});
            this.SystemInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Serial Number",CLanguageID),"-"});
            this.SystemInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("CRC",CLanguageID),"-"});
            this.SystemInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Transfer Counter",CLanguageID),"-"});

            // The three checksum rows keep the order LDV, PDV, PEV given in their labels.
            this.PMTInfodataGridView.Rows.Clear();
            this.PMTInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("PLC Code CRC (LDV)",CLanguageID),"-"});
            this.PMTInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Parameter data CRC (PDV)",CLanguageID) ,"-"});
            this.PMTInfodataGridView.Rows.Add(new Object[] {FastTranslate.Translate("CRC Offset Tabelle (PEV)",CLanguageID),"-"});

            // There is one raw position row per encoder channel, A then B.
            this.EncPositiondataGridView.Rows.Clear();
            this.EncPositiondataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Raw Position A",CLanguageID),"-"});
            this.EncPositiondataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Raw Position B",CLanguageID) ,"-"});

            this.EncInterfacedataGridView.Rows.Clear();
            // Driver voltage rows alternate A and B within driver 1, then driver 2. Any code that
            // reads them by position depends on this interleaving.
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Encoder A: U Diff Driver 1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Encoder B: U Diff Driver 1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Encoder A: U Diff Driver 2",CLanguageID) ,"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Encoder B: U Diff Driver 2",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Resolver Frequency",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Pointer Length",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("Form Factor",CLanguageID),"-"});
            // The sensor rows alternate between System A and System B. Sensor numbers 1 to 4 run
            // across both systems. The Ain filter and analog adder rows below pair A and B the
            // same way. This table ends with 17 rows in total.
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System A - Sensor1 Pass1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System B - Sensor2 Pass1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System A - Sensor3 Pass1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System B - Sensor4 Pass1",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System A - Ain1 Filter",CLanguageID) ,"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System B - Ain1 Filter",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("System A - Ain2 Filter", CLanguageID), "-" });
            this.EncInterfacedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("System B - Ain2 Filter", CLanguageID), "-" });
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System A - Analog Adder",CLanguageID),"-"});
            this.EncInterfacedataGridView.Rows.Add(new Object[] {FastTranslate.Translate("System B - Analog Adder",CLanguageID),"-"});

            this.AlarmMutingdataGridView.Rows.Clear();
            // This grid has three value columns, so each row carries three "-" placeholders. A row
            // with fewer items leaves the remaining cells empty.
            this.AlarmMutingdataGridView.Rows.Add(new Object[] {FastTranslate.Translate("GAM 1",CLanguageID) ,"-", "-", "-"});
            this.AlarmMutingdataGridView.Rows.Add(new Object[] {FastTranslate.Translate("GAM 2",CLanguageID) ,"-", "-", "-"});
                     
            this.PrfSmfdataGridView.Rows.Clear();
            this.PrfSmfdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("PRF CRC", CLanguageID), "-"});
            this.PrfSmfdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("SMF CRC", CLanguageID), "-" });

            this.FirmwareInfodataGridView.Rows.Clear();
            // The firmware table lists the serial number first. The CRC rows then pair a stored
            // value from F-RAM with a calculated value, channel A before channel B.
            this.FirmwareInfodataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Serial Number", CLanguageID), "-" });
            this.FirmwareInfodataGridView.Rows.Add(new Object[] { FastTranslate.Translate("CRC-A  F-RAM", CLanguageID), "-" });
            this.FirmwareInfodataGridView.Rows.Add(new Object[] { FastTranslate.Translate("CRC-A Calculated", CLanguageID), "-" });
            this.FirmwareInfodataGridView.Rows.Add(new Object[] { FastTranslate.Translate("CRC-B  F-RAM", CLanguageID), "-" });
            this.FirmwareInfodataGridView.Rows.Add(new Object[] { FastTranslate.Translate("CRC-B Calculated", CLanguageID), "-" });

            this.FSoEdataGridView.Rows.Clear();
            // There are nine fieldbus safety-protocol rows: state, error, addressing, the command,
            // the watchdog time, the master sequence number, and the last received and sent CRC.
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("FSoE State", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Error State", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Slave Address", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Connection ID", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Data Command", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("WD Time", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("MasterSeqNo", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("OldCrc0 Rec", CLanguageID), "-" });
            this.FSoEdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("OldCrc0 Send", CLanguageID), "-" });

            this.EncoderBoxDiagnosedataGridView.Rows.Clear();
            // There are twelve rows in total: raw position, safe state, serial, eight numbered
            // diagnosis words, and the internal temperature last.
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Raw Position", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Safe State", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Serial", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 1", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 2", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 3", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 4", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 5", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 6", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 7", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Diagnosis 8", CLanguageID), "-" });
            this.EncoderBoxDiagnosedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Temperature (intern)", CLanguageID), "-" });

            this.AnalogEBoxdataGridView.Rows.Clear();
            // The first ten rows are channel A readings, ADC. The next ten are channel
            // B, ADC B-1 to B-10. The signal names in parentheses are part of the translation key,
            // so changing one changes the key looked up.
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-1 (RD_2V5_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-2 (RD_UBL_24/11)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-3 (RD_VDDI1_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-4 (RD_1V2_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-5 (RD_VCCB_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-6 (RD_UZ_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-7 (RD_VDDIM_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-8 (RD_6V0_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-9 (RD5V0_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC A-10 (RD_U24INT_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-1 (RD_UBL_24/11_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-2 (RD_2V5_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-3 (RD_1V2_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-4 (RD_VDDI1_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-5 (RD_VCCA_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-6 (RD_UZ_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-7 (RD_VDDIM_A)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-8 (RD_6V0_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-9 (RD_U24INT_B)", CLanguageID), "-" });
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("ADC B-10 (RD_5V0_B)", CLanguageID), "-" });
            // Adds six encoder temperature rows after the twenty ADC rows, so they take positions
            // 20 to 25. The index is appended after translation, so one translated text serves all
            // six rows. The result reads, for example, "Encoder Temperature(3)" with no space
            // before the parenthesis.
            for (int i = 0; i < 6; i++)
                this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Encoder Temperature", CLanguageID) + "(" + (i + 1).ToString() + ")", "-" });
            // The box temperature is the last row, at position 26, which gives this table 27 rows
            // in all.
            this.AnalogEBoxdataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Box Temperature", CLanguageID), "-" });

            // The performance table has two rows: the longest system runtime seen and the working
            // counter.
            this.PerformanceTracedataGridView.Rows.Clear();
            this.PerformanceTracedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Max System Runtime", CLanguageID), "-" });
            this.PerformanceTracedataGridView.Rows.Add(new Object[] { FastTranslate.Translate("Working Counter", CLanguageID), "-" });
        }
    }
}
