/*
 * Sets up the diagnosis view for a Compact device in text form. One method collapses the second
 * panel of the process split container, stores a device-type value in InitCase, and then rebuilds
 * nine grids from scratch. Each grid is cleared and refilled with fixed rows, their labels
 * translated through FastTranslate for the current CLanguageID, and every value cell starts as
 * "-". The PAE and PAA grids add a running number to each row and end with a different tail
 * depending on ExtendedPI, so their length and the numbers of some rows depend on that flag. The
 * other grids have no number column, so a row's position is its only index.
 */
using System.Windows.Forms;
using AlneZo;

namespace Diagnosis
{
		public partial class DiagnosisControl : UserControl
		{
		#region Interface_methods
						
		/// <summary>
		/// Each call rebuilds every grid completely, so calling it again after CLanguageID or
		/// ExtendedPI changes relabels and resizes the grids without leaving stale rows, and any
		/// value already written into a cell is reset to "-". Labels are translated once here and
		/// stored in the rows as strings, so a language change shows only after another call.
		/// Rows.Add and Rows.Clear throw InvalidOperationException on a DataGridView that has a
		/// DataSource, so these grids must stay unbound, and like any control access this must run
		/// on the thread that owns the control.
		/// </summary>
		public void init_Compact_Text()
		{
                    // Collapsing Panel2 gives the whole split container to Panel1, and the setting
                    // stays in force until something sets it back to false.
                    ProcesssplitContainer.Panel2Collapsed = true;
			
			// InitCase is looked up from the fixed name "Connected_Device_Type.Compact" together
			// with DeviceId. It is assigned before any grid is touched, so it already holds that
			// value even if a later Rows call throws.
			InitCase = DynEnums.ValueOf("Connected_Device_Type.Compact",DeviceId);
			
			// Clearing first matters, because without it a second call would append another full
			// set after the first and break the match between a row's position and the number in
			// its first cell.
			PAEdataGridView.Rows.Clear();
			
			// Each PAE row is {number, translated label, "-"}, and the number is the row index
			// plus one (number 1 sits at index 0). That holds only while the entries stay in order
			// with no gaps, so inserting an entry means renumbering every later row, in both
			// ExtendedPI branches below.
			PAEdataGridView.Rows.Add(new object[] { 1, FastTranslate.Translate("Config ID", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 2, FastTranslate.Translate("DriveBASE", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 3, FastTranslate.Translate("DriveSLI", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 4, FastTranslate.Translate("EA2_In8", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 5, FastTranslate.Translate("DriveEMU", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 6, FastTranslate.Translate("DriveSCA", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 7, FastTranslate.Translate("DriveSSX", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 8, FastTranslate.Translate("DriveSOS", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 9, FastTranslate.Translate("DriveSLP", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 10, FastTranslate.Translate("DriveSEL", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 11, FastTranslate.Translate("DriveSLS", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 12, FastTranslate.Translate("DriveSDI", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 13, FastTranslate.Translate("DriveAMC", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 14, FastTranslate.Translate("DriveSF", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 15, FastTranslate.Translate("DI8", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 16, FastTranslate.Translate("DI16", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 17, FastTranslate.Translate("DI24", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 18, FastTranslate.Translate("DI32", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 19, FastTranslate.Translate("PLCTimer16", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 20, FastTranslate.Translate("Reserve1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 21, FastTranslate.Translate("Start Timer", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 22, FastTranslate.Translate("Outp2HandTimer", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 23, FastTranslate.Translate("Startelement", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 24, FastTranslate.Translate("Anlauftest", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 25, FastTranslate.Translate("PLC Timer", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 26, FastTranslate.Translate("Drive TTS", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 27, FastTranslate.Translate("AIn 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 28, FastTranslate.Translate("AIn 1 Filtered", CLanguageID), "-" });
			// Numbers 47 to 50 use the same translation key and so show the same label, and only
			// their number cell tells them apart.
			PAEdataGridView.Rows.Add(new object[] { 29, FastTranslate.Translate("AIn 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 30, FastTranslate.Translate("AIn 2 Filtered", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 31, FastTranslate.Translate("SysACC Axis 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 32, FastTranslate.Translate("SysACC Axis 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 33, FastTranslate.Translate("Limit20 Axis 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 34, FastTranslate.Translate("Limit20 Axis 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 35, FastTranslate.Translate("Pos20 Axis 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 36, FastTranslate.Translate("Pos20 Axis 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 37, FastTranslate.Translate("SLP1 TeachIn", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 38, FastTranslate.Translate("SLP2 TeachIn", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 39, FastTranslate.Translate("StopDist Axis 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 40, FastTranslate.Translate("StopDist Axis 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 41, FastTranslate.Translate("SysSpeed Axis 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 42, FastTranslate.Translate("SysSpeed Axis 2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 43, FastTranslate.Translate("AnalogAdder", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 44, FastTranslate.Translate("EA_IN8", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 45, FastTranslate.Translate("EA_IN16", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 46, FastTranslate.Translate("Startelement Timer2", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 47, FastTranslate.Translate("EMU31 1 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 48, FastTranslate.Translate("EMU31 1 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 49, FastTranslate.Translate("EMU31 1 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 50, FastTranslate.Translate("EMU31 1 1", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 51, FastTranslate.Translate("SMF", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 52, FastTranslate.Translate("PLC Timer 17..24", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 53, FastTranslate.Translate("FunctionalInp 1 .. 8", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 54, FastTranslate.Translate("FunctionalInp 8 .. 16", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 55, FastTranslate.Translate("FunctionalInp 17 .. 24", CLanguageID), "-" });
			PAEdataGridView.Rows.Add(new object[] { 56, FastTranslate.Translate("FunctionalInp 25 .. 32", CLanguageID), "-" });
			// Number 57 is the last PAE entry common to both layouts, and everything from 58 on
			// depends on ExtendedPI.
			PAEdataGridView.Rows.Add(new object[] { 57, FastTranslate.Translate("Driver DEM", CLanguageID), "-" });
			// With ExtendedPI the PAE tail runs from 58 to 70 (13 rows, 70 in total), and without
			// it from 58 to 61 (4 rows, 61 in total). The two tails share only the Reserve2_1 and
			// Reserve2_2 keys, and even those sit at different numbers: 68 and 69 here, 60 and 61
			// in the else branch.
			if(ExtendedPI)
			{
					// SCO_CMD1 and SCO_CMD2 take numbers 58 and 59, which belong to Driver GAM and
					// Driver PDF in the other branch, so the same number names a different entry
					// depending on the flag.
					PAEdataGridView.Rows.Add(new object[] { 58, FastTranslate.Translate("SCO_CMD1", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 59, FastTranslate.Translate("SCO_CMD2", CLanguageID), "-" });
					// Eight EAE_SMMC rows follow at numbers 60 to 67, and the label suffix is the
					// number minus 60. For example, number 63 shows EAE_SMMC 3.
					PAEdataGridView.Rows.Add(new object[] { 60, FastTranslate.Translate("EAE_SMMC 0", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 61, FastTranslate.Translate("EAE_SMMC 1", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 62, FastTranslate.Translate("EAE_SMMC 2", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 63, FastTranslate.Translate("EAE_SMMC 3", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 64, FastTranslate.Translate("EAE_SMMC 4", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 65, FastTranslate.Translate("EAE_SMMC 5", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 66, FastTranslate.Translate("EAE_SMMC 6", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 67, FastTranslate.Translate("EAE_SMMC 7", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 68, FastTranslate.Translate("Reserve2_1  PAE", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 69, FastTranslate.Translate("Reserve2_2  PAE", CLanguageID), "-" });
					// Reserve2_3 exists only in the extended layout.
					PAEdataGridView.Rows.Add(new object[] { 70, FastTranslate.Translate("Reserve2_3  PAE", CLanguageID), "-" });					
			}
			else
			{
					// Driver GAM and Driver PDF appear in the PAE grid only in this branch,
					// because in the extended layout their numbers go to the SCO rows.
					PAEdataGridView.Rows.Add(new object[] { 58, FastTranslate.Translate("Driver GAM", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 59, FastTranslate.Translate("Driver PDF", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 60, FastTranslate.Translate("Reserve2_1  PAE", CLanguageID), "-" });
					PAEdataGridView.Rows.Add(new object[] { 61, FastTranslate.Translate("Reserve2_2  PAE", CLanguageID), "-" });
			}
			
			
			// PAA is rebuilt the same way, cleared and then refilled with {number, translated
			// label, "-"} rows whose number is the index plus one. Its first key, Config_ID, is a
			// separate string from the PAE key Config ID, so the two are translated independently.
			PAAdataGridView.Rows.Clear();
			
			PAAdataGridView.Rows.Add(new object[] { 1, FastTranslate.Translate("Config_ID", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 2, FastTranslate.Translate("DriveBASE", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 3, FastTranslate.Translate("DriveSLI", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 4, FastTranslate.Translate("DriveConfirm", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 5, FastTranslate.Translate("DriveEMU", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 6, FastTranslate.Translate("DriveSCA", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 7, FastTranslate.Translate("DriveSSX", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 8, FastTranslate.Translate("DriveSOS", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 9, FastTranslate.Translate("DriveSLP", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 10, FastTranslate.Translate("DriveSEL", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 11, FastTranslate.Translate("DriveSLS", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 12, FastTranslate.Translate("DriveSDI", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 13, FastTranslate.Translate("DriveAMC", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 14, FastTranslate.Translate("DriveSummary", CLanguageID), "-" });
			// Numbers 15 to 18 are single named entries between the drive rows and the MX block.
			PAAdataGridView.Rows.Add(new object[] { 15, FastTranslate.Translate("DO 8", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 16, FastTranslate.Translate("HW Output", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 17, FastTranslate.Translate("PLC Merker", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 18, FastTranslate.Translate("PLCTimer_EN", CLanguageID), "-" });
			// Numbers 19 to 64 form a block of 46 MX entries whose label suffix is 8 times (number
			// minus 18). Number 19 gives MX 8, number 20 gives MX 16 and number 64 gives 8 × 46 =
			// MX 368. Adding or removing one entry here shifts every later number in the grid.
			PAAdataGridView.Rows.Add(new object[] { 19, FastTranslate.Translate("MX 8", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 20, FastTranslate.Translate("MX 16", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 21, FastTranslate.Translate("MX 24", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 22, FastTranslate.Translate("MX 32", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 23, FastTranslate.Translate("MX 40", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 24, FastTranslate.Translate("MX 48", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 25, FastTranslate.Translate("MX 56", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 26, FastTranslate.Translate("MX 64", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 27, FastTranslate.Translate("MX 72", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 28, FastTranslate.Translate("MX 80", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 29, FastTranslate.Translate("MX 88", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 30, FastTranslate.Translate("MX 96", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 31, FastTranslate.Translate("MX 104", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 32, FastTranslate.Translate("MX 112", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 33, FastTranslate.Translate("MX 120", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 34, FastTranslate.Translate("MX 128", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 35, FastTranslate.Translate("MX 136", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 36, FastTranslate.Translate("MX 144", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 37, FastTranslate.Translate("MX 152", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 38, FastTranslate.Translate("MX 160", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 39, FastTranslate.Translate("MX 168", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 40, FastTranslate.Translate("MX 176", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 41, FastTranslate.Translate("MX 184", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 42, FastTranslate.Translate("MX 192", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 43, FastTranslate.Translate("MX 200", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 44, FastTranslate.Translate("MX 208", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 45, FastTranslate.Translate("MX 216", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 46, FastTranslate.Translate("MX 224", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 47, FastTranslate.Translate("MX 232", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 48, FastTranslate.Translate("MX 240", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 49, FastTranslate.Translate("MX 248", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 50, FastTranslate.Translate("MX 256", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 51, FastTranslate.Translate("MX 264", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 52, FastTranslate.Translate("MX 272", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 53, FastTranslate.Translate("MX 280", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 54, FastTranslate.Translate("MX 288", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 55, FastTranslate.Translate("MX 296", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 56, FastTranslate.Translate("MX 304", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 57, FastTranslate.Translate("MX 312", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 58, FastTranslate.Translate("MX 320", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 59, FastTranslate.Translate("MX 328", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 60, FastTranslate.Translate("MX 336", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 61, FastTranslate.Translate("MX 344", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 62, FastTranslate.Translate("MX 352", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 63, FastTranslate.Translate("MX 360", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 64, FastTranslate.Translate("MX 368", CLanguageID), "-" });
			// After the MX block, numbering continues at 65 with diagnostic, enable and drive
			// entries that both layouts share up to number 82.
			PAAdataGridView.Rows.Add(new object[] { 65, FastTranslate.Translate("Diag_17_24", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 66, FastTranslate.Translate("Diag_25_32", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 67, FastTranslate.Translate("EnableEingangTimer", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 68, FastTranslate.Translate("EnableEingangZweihandTimer", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 69, FastTranslate.Translate("EnableStartelement", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 70, FastTranslate.Translate("EnableAnlauftest", CLanguageID), "-" });
			// EAA1_8 and EAA2_8 are in the shared part at 71 and 72, unlike the EAA_SMMC rows,
			// which appear only with ExtendedPI.
			PAAdataGridView.Rows.Add(new object[] { 71, FastTranslate.Translate("EAA1_8", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 72, FastTranslate.Translate("EAA2_8", CLanguageID), "-" });
			// The Diag entries are not in label order. Diag_17_24 and Diag_25_32 are 65 and 66,
			// Diag_1_16 is 73, and Diag_33_40 to Diag_49_56 are 74 to 76, so find them by number
			// rather than by the range in the label.
			PAAdataGridView.Rows.Add(new object[] { 73, FastTranslate.Translate("Diag_1_16", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 74, FastTranslate.Translate("Diag_33_40", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 75, FastTranslate.Translate("Diag_41_48", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 76, FastTranslate.Translate("Diag_49_56", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 77, FastTranslate.Translate("EnableEingangTimer2", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 78, FastTranslate.Translate("DriveSMF", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 79, FastTranslate.Translate("Enable Timer 17..24", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 80, FastTranslate.Translate("DriveEOS", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 81, FastTranslate.Translate("DriveDEM", CLanguageID), "-" });
			PAAdataGridView.Rows.Add(new object[] { 82, FastTranslate.Translate("DrivePRF", CLanguageID), "-" });
			// With ExtendedPI the PAA grid ends at 93 (11 extra rows), and without it at 89 (7
			// extra rows). DriveGAM, DrivePDF and Reserve1 to Reserve5 appear in both tails but
			// four numbers later in the extended one, so DriveGAM is 87 here and 83 in the else
			// branch.
			if(ExtendedPI)
			{
					// SOC_Status1, SOC_Status2, EAA_SMMC 0 and EAA_SMMC 1 take 83 to 86 ahead of
					// DriveGAM, and these four rows cause the shift of the shared tail entries.
					PAAdataGridView.Rows.Add(new object[] { 83, FastTranslate.Translate("SOC_Status1", CLanguageID), "-" });         
					PAAdataGridView.Rows.Add(new object[] { 84, FastTranslate.Translate("SOC_Status2", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 85, FastTranslate.Translate("EAA_SMMC 0", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 86, FastTranslate.Translate("EAA_SMMC 1", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 87, FastTranslate.Translate("DriveGAM", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 88, FastTranslate.Translate("DrivePDF", CLanguageID), "-" });
					// Reserve1 to Reserve5 are 89 to 93 here, so the suffix is the number minus
					// 88.
					PAAdataGridView.Rows.Add(new object[] { 89, FastTranslate.Translate("Reserve1", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 90, FastTranslate.Translate("Reserve2", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 91, FastTranslate.Translate("Reserve3", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 92, FastTranslate.Translate("Reserve4", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 93, FastTranslate.Translate("Reserve5", CLanguageID), "-" });
			}
			else
			{
					// This tail starts directly at 83 with DriveGAM and DrivePDF, so the number
					// for the same label is four lower than in the extended layout.
					PAAdataGridView.Rows.Add(new object[] { 83, FastTranslate.Translate("DriveGAM", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 84, FastTranslate.Translate("DrivePDF", CLanguageID), "-" });
					// Reserve1 to Reserve5 are 85 to 89 here, so the suffix is the number minus
					// 84. For example, number 87 shows Reserve3.
					PAAdataGridView.Rows.Add(new object[] { 85, FastTranslate.Translate("Reserve1", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 86, FastTranslate.Translate("Reserve2", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 87, FastTranslate.Translate("Reserve3", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 88, FastTranslate.Translate("Reserve4", CLanguageID), "-" });
					PAAdataGridView.Rows.Add(new object[] { 89, FastTranslate.Translate("Reserve5", CLanguageID), "-" });
			}
			
			
			// SystemInfo rows have no number column. Each row is {translated label, "-"}, and its
			// index is the only way to address it. Its six rows are the same whatever ExtendedPI
			// is.
			SystemInfodataGridView.Rows.Clear();
			
			// The order is overall CRC, configuration CRC, program CRC, transfer counter, serial
			// number and version number, at indices 0 to 5.
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Overall - CRC", CLanguageID), "-" });
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Configuration - CRC", CLanguageID), "-" });
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Program CRC", CLanguageID), "-" });
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Transfer Counter", CLanguageID), "-" });
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Serial Number", CLanguageID), "-" });
			SystemInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Versions Number", CLanguageID), "-" });
			
			
			// PMTInfo holds three two-cell rows: PLC code CRC at index 0, parameter data CRC at 1
			// and the CRC offset table at 2.
			PMTInfodataGridView.Rows.Clear();
			PMTInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("PLC Code CRC (LDV)", CLanguageID), "-" });
			PMTInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Parameter data CRC (PDV)", CLanguageID), "-" });
			PMTInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("CRC Offset Tabelle (PEV)", CLanguageID), "-" });
			
			// EncPosition has two rows, raw position A at index 0 and B at index 1.
			EncPositiondataGridView.Rows.Clear();
			EncPositiondataGridView.Rows.Add(new object[] { FastTranslate.Translate("Raw Position A", CLanguageID), "-" });
			EncPositiondataGridView.Rows.Add(new object[] { FastTranslate.Translate("Raw Position B", CLanguageID), "-" });
			
			// EncInterface holds 17 two-cell rows in a fixed order. The first four are driver
			// voltage rows, A then B for driver 1 and then for driver 2 (indices 0 to 3). Three
			// single rows follow at 4 to 6, then five A/B pairs from index 7.
			EncInterfacedataGridView.Rows.Clear();
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Encoder A: U Diff Driver 1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Encoder B: U Diff Driver 1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Encoder A: U Diff Driver 2", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Encoder B: U Diff Driver 2", CLanguageID), "-" });
			// Resolver frequency, pointer length and form factor are the only EncInterface rows
			// without an A or B side, at indices 4, 5 and 6.
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Resolver Frequency", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Pointer Length", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("Form Factor", CLanguageID), "-" });
			// From here, each pair puts System A at the odd index and System B at the next even
			// one. For example, System A - Ain1 Filter is index 11 and its B partner is 12, while
			// the analog adder pair ends the grid at 15 and 16.
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System A - Sensor1 Pass1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System B - Sensor2 Pass1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System A - Sensor3 Pass1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System B - Sensor4 Pass1", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System A - Ain1 Filter", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System B - Ain1 Filter", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System A - Ain2 Filter", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System B - Ain2 Filter", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System A - Analog Adder", CLanguageID), "-" });
			EncInterfacedataGridView.Rows.Add(new object[] { FastTranslate.Translate("System B - Analog Adder", CLanguageID), "-" });
			
			// AlarmMuting rows fill four cells each, a translated label and three "-" values,
			// unlike the two-cell grids around them. GAM 1 and GAM 2 are its only rows, at indices
			// 0 and 1.
			AlarmMutingdataGridView.Rows.Clear();
			AlarmMutingdataGridView.Rows.Add(new object[] { FastTranslate.Translate("GAM 1", CLanguageID), "-", "-", "-" });
			AlarmMutingdataGridView.Rows.Add(new object[] { FastTranslate.Translate("GAM 2", CLanguageID), "-", "-", "-" });
			
			// PrfSmf holds two rows, PRF CRC at index 0 and SMF CRC at index 1.
			PrfSmfdataGridView.Rows.Clear();
			PrfSmfdataGridView.Rows.Add(new object[] { FastTranslate.Translate("PRF CRC", CLanguageID), "-" });
			PrfSmfdataGridView.Rows.Add(new object[] { FastTranslate.Translate("SMF CRC", CLanguageID), "-" });
			
			
			// FirmwareInfo is rebuilt last, with five rows. The serial number comes first, then
			// for A and then for B a stored F-RAM CRC row followed by a calculated CRC row, so A's
			// pair is at indices 1 and 2 and B's pair at 3 and 4.
			FirmwareInfodataGridView.Rows.Clear();
			// This uses the same Serial Number key as the SystemInfo grid, so both show the same
			// translated label, each with its own "-" value cell.
			FirmwareInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("Serial Number", CLanguageID), "-" });
			FirmwareInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("CRC-A  F-RAM", CLanguageID), "-" });
			FirmwareInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("CRC-A Calculated", CLanguageID), "-" });
			FirmwareInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("CRC-B  F-RAM", CLanguageID), "-" });
			FirmwareInfodataGridView.Rows.Add(new object[] { FastTranslate.Translate("CRC-B Calculated", CLanguageID), "-" });
			
		}

        #endregion

    }
}
