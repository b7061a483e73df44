/*
 * Shows one compact process image snapshot in a diagnosis control: ShowProcessImage_Compact writes
 * the image ID and ticker into two labels, then copies every field of the PAE part into column 2
 * of PAEdataGridView and every field of the PAA part into column 2 of PAAdataGridView. Each value
 * goes to a fixed row index, so the grids must already hold at least 70 and 92 rows. The null
 * checks run in the order PI, PAE, PAA, and a missing part ends the update at that point. The
 * method never calls Invoke, so it has to be called on the thread that owns these controls.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using ConnectionClassLibrary;
using AlneZo;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl, IDisposable
    {
        //Production Image process Execute
        #region Production Image process Execute

        public void ShowProcessImage_Compact(ConnectionConfig.ProzessabbildA_Compact_Typ_EX PI)
        {
            // A null snapshot returns before anything is written, so the labels and both grids
            // keep showing the previous snapshot.
            if (PI == null) return;

            // The prefix text goes through FastTranslate.Translate with the control's CLanguageID,
            // and the raw value is appended afterwards. "X" gives uppercase hex with no padding,
            // so an ID of 255 shows as "FF".
            PIIDlabel.Text = FastTranslate.Translate("Process ID: ", CLanguageID) + PI.ID.ToString("X");
            // The ticker is shown in decimal, not hex like the ID above it, so the two labels use
            // different number bases.
            PITickerlabel.Text = FastTranslate.Translate("Ticker: ", CLanguageID) + PI.Ticker.ToString();

            // A missing PAE part still leaves the labels updated but stops both grids. The PAA
            // grid is skipped too, even if PI.PAA is present, because its block comes later.
            if (PI.PAE == null) return;

            // The row index is the only link between a field and its grid row. Inserting a field
            // in the middle means renumbering every later assignment in this block. A grid with
            // fewer rows throws ArgumentOutOfRangeException part way through, which leaves the
            // earlier rows already replaced.
            PAEdataGridView.Rows[0].Cells[2].Value = PI.PAE.Config_ID.ToString("X");
            // "X2" means at least two uppercase hex digits. 5 becomes "05", 0x1A becomes "1A", and
            // 0x1A3 still shows as "1A3" because the width is a minimum, not a cap.
            PAEdataGridView.Rows[1].Cells[2].Value = PI.PAE.DriveBASE.ToString("X2");
            PAEdataGridView.Rows[2].Cells[2].Value = PI.PAE.DriveJSS.ToString("X2");
            PAEdataGridView.Rows[3].Cells[2].Value = PI.PAE.EA2_In8.ToString("X2");
            PAEdataGridView.Rows[4].Cells[2].Value = PI.PAE.DriveEMU.ToString("X2");
            PAEdataGridView.Rows[5].Cells[2].Value = PI.PAE.DrivePSC.ToString("X2");
            PAEdataGridView.Rows[6].Cells[2].Value = PI.PAE.DriveESS.ToString("X2");
            PAEdataGridView.Rows[7].Cells[2].Value = PI.PAE.DriveZSC.ToString("X2");
            PAEdataGridView.Rows[8].Cells[2].Value = PI.PAE.DriveOLC.ToString("X2");
            PAEdataGridView.Rows[9].Cells[2].Value = PI.PAE.DriveELC.ToString("X2");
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
            // Rows 0 through 25 share the "X2" format. The format changes at row 26.
            PAEdataGridView.Rows[20].Cells[2].Value = PI.PAE.StartelementTimer.ToString("X2");
            PAEdataGridView.Rows[21].Cells[2].Value = PI.PAE.AusgangZweihandTimer.ToString("X2");
            PAEdataGridView.Rows[22].Cells[2].Value = PI.PAE.Startelement.ToString("X2");
            PAEdataGridView.Rows[23].Cells[2].Value = PI.PAE.Anlauftest.ToString("X2");
            PAEdataGridView.Rows[24].Cells[2].Value = PI.PAE.PLCTimer.ToString("X2");
            PAEdataGridView.Rows[25].Cells[2].Value = PI.PAE.DriveTTS.ToString("X2");
            // From here to row 41, array elements are shown in decimal with plain ToString. AIn
            // needs at least four elements, or an IndexOutOfRangeException stops the update with
            // the earlier rows already overwritten.
            PAEdataGridView.Rows[26].Cells[2].Value = PI.PAE.AIn[0].ToString();
            PAEdataGridView.Rows[27].Cells[2].Value = PI.PAE.AIn[1].ToString();
            PAEdataGridView.Rows[28].Cells[2].Value = PI.PAE.AIn[2].ToString();
            PAEdataGridView.Rows[29].Cells[2].Value = PI.PAE.AIn[3].ToString();
            // SysAcc, Limit20, Position20, BG20, StopDistanz20 and SysSpeed each contribute their
            // first two elements, in that order, to consecutive rows. Each array needs at least
            // two entries.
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
            // Rows 42 to 49 switch to "X" without padding, so a value of 5 shows as "5" here but
            // as "05" in rows 0 to 25.
            PAEdataGridView.Rows[42].Cells[2].Value = PI.PAE.AnalogAddierer.ToString("X");
            PAEdataGridView.Rows[43].Cells[2].Value = PI.PAE.EA_IN8.ToString("X");
            PAEdataGridView.Rows[44].Cells[2].Value = PI.PAE.EA_IN16.ToString("X");
            PAEdataGridView.Rows[45].Cells[2].Value = PI.PAE.StartelementTimer2.ToString("X");
            // The four EMU31_1_1 elements fill rows 46 to 49, so the array needs at least four
            // entries.
            PAEdataGridView.Rows[46].Cells[2].Value = PI.PAE.EMU31_1_1[0].ToString("X");
            PAEdataGridView.Rows[47].Cells[2].Value = PI.PAE.EMU31_1_1[1].ToString("X");
            PAEdataGridView.Rows[48].Cells[2].Value = PI.PAE.EMU31_1_1[2].ToString("X");
            PAEdataGridView.Rows[49].Cells[2].Value = PI.PAE.EMU31_1_1[3].ToString("X");
            // DriveSMF uses plain ToString with no format, so its text depends on the field's own
            // type rather than on a hex or decimal rule.
            PAEdataGridView.Rows[50].Cells[2].Value = PI.PAE.DriveSMF.ToString();
            PAEdataGridView.Rows[51].Cells[2].Value = PI.PAE.PLCTimer24.ToString("X");
            // The FunctionalInput array fills rows 52 to 55 and needs at least four elements.
            PAEdataGridView.Rows[52].Cells[2].Value = PI.PAE.FunctionalInput[0].ToString("X");
            PAEdataGridView.Rows[53].Cells[2].Value = PI.PAE.FunctionalInput[1].ToString("X");
            PAEdataGridView.Rows[54].Cells[2].Value = PI.PAE.FunctionalInput[2].ToString("X");
            PAEdataGridView.Rows[55].Cells[2].Value = PI.PAE.FunctionalInput[3].ToString("X");
            PAEdataGridView.Rows[56].Cells[2].Value = PI.PAE.DriveDEM.ToString("X");
            PAEdataGridView.Rows[57].Cells[2].Value = PI.PAE.SCO_CMD1.ToString("X");
            PAEdataGridView.Rows[58].Cells[2].Value = PI.PAE.SCO_CMD2.ToString("X");
            // EAE_SMMC fills eight consecutive rows, 59 to 66, so it needs at least eight
            // elements.
            PAEdataGridView.Rows[59].Cells[2].Value = PI.PAE.EAE_SMMC[0].ToString("X");
            PAEdataGridView.Rows[60].Cells[2].Value = PI.PAE.EAE_SMMC[1].ToString("X");
            PAEdataGridView.Rows[61].Cells[2].Value = PI.PAE.EAE_SMMC[2].ToString("X");
            PAEdataGridView.Rows[62].Cells[2].Value = PI.PAE.EAE_SMMC[3].ToString("X");
            PAEdataGridView.Rows[63].Cells[2].Value = PI.PAE.EAE_SMMC[4].ToString("X");
            PAEdataGridView.Rows[64].Cells[2].Value = PI.PAE.EAE_SMMC[5].ToString("X");
            PAEdataGridView.Rows[65].Cells[2].Value = PI.PAE.EAE_SMMC[6].ToString("X");
            PAEdataGridView.Rows[66].Cells[2].Value = PI.PAE.EAE_SMMC[7].ToString("X");
            // Reserve2 fills the last three PAE rows, 67 to 69, and needs three elements. Row 69
            // is the highest index written, so the PAE grid needs at least 70 rows.
            PAEdataGridView.Rows[67].Cells[2].Value = PI.PAE.Reserve2[0].ToString("X");
            PAEdataGridView.Rows[68].Cells[2].Value = PI.PAE.Reserve2[1].ToString("X");
            PAEdataGridView.Rows[69].Cells[2].Value = PI.PAE.Reserve2[2].ToString("X");

            // A missing PAA part leaves the PAE grid and labels fresh but the PAA grid stale,
            // showing values from an earlier snapshot next to current PAE values.
            if (PI.PAA == null) return;

            // Config_ID is the only PAA value formatted with "X". Nearly all the rest use "X2", so
            // this row shows no leading zero while the rows below it do.
            PAAdataGridView.Rows[0].Cells[2].Value = PI.PAA.Config_ID.ToString("X");
            // The PAA grid follows the same scheme as the PAE grid: each value goes into the third
            // column (index 2) of a row fixed by a literal index, so reordering fields means
            // renumbering every later row.
            PAAdataGridView.Rows[1].Cells[2].Value = PI.PAA.DriveBASE.ToString("X2");
            PAAdataGridView.Rows[2].Cells[2].Value = PI.PAA.DriveJSS_EN.ToString("X2");
            PAAdataGridView.Rows[3].Cells[2].Value = PI.PAA.PLCTimer16_EN.ToString("X2");
            PAAdataGridView.Rows[4].Cells[2].Value = PI.PAA.DriveEMU_EN.ToString("X2");
            PAAdataGridView.Rows[5].Cells[2].Value = PI.PAA.DrivePSC_EN.ToString("X2");
            PAAdataGridView.Rows[6].Cells[2].Value = PI.PAA.DriveESS_EN.ToString("X2");
            PAAdataGridView.Rows[7].Cells[2].Value = PI.PAA.DriveZSC_EN.ToString("X2");
            PAAdataGridView.Rows[8].Cells[2].Value = PI.PAA.DriveOLC_EN.ToString("X2");
            PAAdataGridView.Rows[9].Cells[2].Value = PI.PAA.DriveELC_EN.ToString("X2");
            PAAdataGridView.Rows[10].Cells[2].Value = PI.PAA.DriveMSC_EN.ToString("X2");
            PAAdataGridView.Rows[11].Cells[2].Value = PI.PAA.DriveDMC_EN.ToString("X2");
            PAAdataGridView.Rows[12].Cells[2].Value = PI.PAA.DriveAMC_EN.ToString("X2");
            PAAdataGridView.Rows[13].Cells[2].Value = PI.PAA.DriveSF_EN.ToString("X2");
            PAAdataGridView.Rows[14].Cells[2].Value = PI.PAA.DO8.ToString("X2");
            PAAdataGridView.Rows[15].Cells[2].Value = PI.PAA.HW_Output.ToString("X2");
            PAAdataGridView.Rows[16].Cells[2].Value = PI.PAA.PLCMerker.ToString("X2");
            PAAdataGridView.Rows[17].Cells[2].Value = PI.PAA.PLCTimer_EN.ToString("X2");
            // PLCMXMerker fills 46 consecutive rows, 18 to 63, with element k going to row k + 18.
            // The array needs at least 46 elements, or an IndexOutOfRangeException leaves this
            // grid only partly refreshed.
            PAAdataGridView.Rows[18].Cells[2].Value = PI.PAA.PLCMXMerker[0].ToString("X2");
            PAAdataGridView.Rows[19].Cells[2].Value = PI.PAA.PLCMXMerker[1].ToString("X2");
            PAAdataGridView.Rows[20].Cells[2].Value = PI.PAA.PLCMXMerker[2].ToString("X2");
            PAAdataGridView.Rows[21].Cells[2].Value = PI.PAA.PLCMXMerker[3].ToString("X2");
            PAAdataGridView.Rows[22].Cells[2].Value = PI.PAA.PLCMXMerker[4].ToString("X2");
            PAAdataGridView.Rows[23].Cells[2].Value = PI.PAA.PLCMXMerker[5].ToString("X2");
            PAAdataGridView.Rows[24].Cells[2].Value = PI.PAA.PLCMXMerker[6].ToString("X2");
            PAAdataGridView.Rows[25].Cells[2].Value = PI.PAA.PLCMXMerker[7].ToString("X2");
            PAAdataGridView.Rows[26].Cells[2].Value = PI.PAA.PLCMXMerker[8].ToString("X2");
            PAAdataGridView.Rows[27].Cells[2].Value = PI.PAA.PLCMXMerker[9].ToString("X2");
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
            // The Diag fields are not placed in numeric order. Diag_17_24 and Diag_25_32 come
            // first here, and Diag_1_16, Diag_33_40, Diag_41_48 and Diag_49_56 follow at rows 72
            // to 75.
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
            // As in the PAE grid, the DriveSMF field uses unformatted ToString. It is the only PAA
            // row besides Config_ID that does not use "X2".
            PAAdataGridView.Rows[77].Cells[2].Value = PI.PAA.DriveSMF_EN.ToString();
            PAAdataGridView.Rows[78].Cells[2].Value = PI.PAA.PLCTimer24_EN.ToString("X2");
            PAAdataGridView.Rows[79].Cells[2].Value = PI.PAA.DriveEOS_EN.ToString("X2");
            PAAdataGridView.Rows[80].Cells[2].Value = PI.PAA.DriveDEM_EN.ToString("X2");
            PAAdataGridView.Rows[81].Cells[2].Value = PI.PAA.DrivePRF_EN.ToString("X2");
            PAAdataGridView.Rows[82].Cells[2].Value = PI.PAA.SOC_Status1.ToString("X2");
            PAAdataGridView.Rows[83].Cells[2].Value = PI.PAA.SOC_Status2.ToString("X2");
            // EAA_SMMC contributes only its first two elements, at rows 84 and 85, while the PAE
            // side shows eight EAE_SMMC entries.
            PAAdataGridView.Rows[84].Cells[2].Value = PI.PAA.EAA_SMMC[0].ToString("X2");
            PAAdataGridView.Rows[85].Cells[2].Value = PI.PAA.EAA_SMMC[1].ToString("X2");
            // The PAA Reserve1 array fills rows 86 to 91 and needs at least six elements.
            PAAdataGridView.Rows[86].Cells[2].Value = PI.PAA.Reserve1[0].ToString("X2");
            PAAdataGridView.Rows[87].Cells[2].Value = PI.PAA.Reserve1[1].ToString("X2");
            PAAdataGridView.Rows[88].Cells[2].Value = PI.PAA.Reserve1[2].ToString("X2");
            PAAdataGridView.Rows[89].Cells[2].Value = PI.PAA.Reserve1[3].ToString("X2");
            PAAdataGridView.Rows[90].Cells[2].Value = PI.PAA.Reserve1[4].ToString("X2");
            // Row 91 is the highest index written, so PAAdataGridView needs at least 92 rows
            // before this method is called.
            PAAdataGridView.Rows[91].Cells[2].Value = PI.PAA.Reserve1[5].ToString("X2");
        }
        #endregion
    }
    
}
