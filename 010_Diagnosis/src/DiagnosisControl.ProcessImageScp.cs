/*
 * Copies one process image into the diagnosis control's two labels and three grids, turning every
 * value into display text. ShowProcessImage_SCP makes three passes. The PAE and PAA blocks go into
 * PAEdataGridView and PAAdataGridView as hexadecimal. The PC block goes into
 * ProcessDatadataGridView as decimal or scaled numbers. Each pass resets one row counter and moves
 * it on once per array element, so grid rows are matched to fields only by their position. Null
 * checks on the image, its PAE and its PC end the update early, and any grid not yet reached keeps
 * showing the previous image's values.
 */
using System.Windows.Forms;

using System.Xml.Serialization;

using System.Net.Sockets;



using ConnectionClassLibrary;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl
    {
        /// <summary>
        /// Writes only column 2 of rows that must already exist; it never adds rows. Each grid
        /// needs at least as many rows as its pass writes: 434 for PAE, 756 for PAA and 155 for
        /// process data. A grid or source array that is too short throws part way through, after
        /// the earlier cells have already been overwritten. Calling again with a newer image
        /// overwrites the same cells in place. As with any WinForms control, the call has to come
        /// from the control's UI thread.
        /// </summary>
        public void ShowProcessImage_SCP(ConnectionConfig.ProzessabbildA_SCP_Typ PI)
        {
            
            
                // A null image changes nothing, not even the two labels, so the whole display
                // keeps the previous image.
                if (PI == null) return;

                    // The ID is shown as uppercase hexadecimal with no padding, so 26 becomes
                    // "1A", while the ticker stays decimal. Both prefixes pass through
                    // FastTranslate.Translate with CLanguageID before the value is appended.
                    PIIDlabel.Text = FastTranslate.Translate("Process ID: ",CLanguageID) + PI.ID.ToString("X");
                PITickerlabel.Text = FastTranslate.Translate("Ticker: ", CLanguageID) + PI.Ticker.ToString();

                // The labels are already updated at this point, so a null PAE stops here with none
                // of the three grids changed; PAA and PC are not looked at on this path.
                if (PI.PAE == null) return;

                // i is the grid row and j the index inside the current array. i carries over from
                // loop to loop, so after DriveSAC fills rows 0–5 the first DriveSDI value lands in
                // row 6. Every value is written with "X2", meaning at least two uppercase hex
                // digits: 10 shows as "0A" and 255 as "FF".
                int i = 0;
                for (int j = 0; j < 6; j++)
                {
                    // Only column 2 of each row is written, and nothing else in the row is touched
                    // here. Reordering these loops or changing any count shifts every later value
                    // into a different row.
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSAC[j].ToString("X2");
                    i++;
                }

                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSDI[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSLI[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSEL[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSSX[j].ToString("X2");
                    i++;
                }

                // DriveBase contributes only its first element, in row 15. The post-increment then
                // moves i on to 16, where DriveSLP starts.
                PAEdataGridView.Rows[i++].Cells[2].Value = PI.PAE.DriveBase[0].ToString("X2");


                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSLP[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 6; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSLS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSCA[j].ToString("X2");
                    i++;
                }

                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveEOS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSOS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveECS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveACS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 6; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveICS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveDEM[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveEDM[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveESA[j].ToString("X2");
                    i++;
                }
                // Single-element loops still advance i by one, which keeps DriveSBT in row 55 and
                // DriveFDB in row 56.
                for (int j = 0; j < 1; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSBT[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveFDB[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSRX[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 6; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSRS[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.PLCTimer[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.Startelemente[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.Anlauftest[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.Zweihand[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.Meisterschalter[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.CFlipFlop[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.Restart[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DI[j].ToString("X2");
                    i++;
                }
                // EAdresse is the largest PAE block and fills rows 119 through 374. A change in
                // any earlier count moves all 256 of these rows.
                for (int j = 0; j < 256; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.EAdresse[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 18; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.FE[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 32; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.SCO_Status[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSZMc[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSLSc[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSCUc[j].ToString("X2");
                    i++;
                }
                // The last PAE value is DriveSOMc in row 433, which makes 434 rows in total. A
                // grid with fewer rows makes Rows[i] throw an ArgumentOutOfRangeException.
                for (int j = 0; j < 1; j++)
                {
                    PAEdataGridView.Rows[i].Cells[2].Value = PI.PAE.DriveSOMc[j].ToString("X2");
                    i++;
                }

                //***PAA***
                i = 0;
                // The PAA pass restarts at row 0 of PAAdataGridView and follows the same
                // positional rule. Its counts differ from similarly named PAE fields: DriveSDI_EN
                // has 3 entries where DriveSDI has 2, and DriveSRX_EN has 24 where DriveSRX has
                // 12. Row n of the two grids therefore does not generally refer to related fields.
                for (int j = 0; j < 6; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSAC_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSDI_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSLI_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSEL_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSSX_EN[j].ToString("X2");
                    i++;
                }

                // As in the PAE pass, only element 0 of DriveBase_EN is shown; here it lands in
                // row 17.
                PAAdataGridView.Rows[i++].Cells[2].Value = PI.PAA.DriveBase_EN[0].ToString("X2");


                for (int j = 0; j < 6; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSLP_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 6; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSLS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSCA_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveEOS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSOS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveECS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveACS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 6; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveICS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveDEM_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveEDM_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveESA_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSBT_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveFDB_EN[j].ToString("X2");
                    i++;
                }
                // DriveSRX_EN fills rows 67 through 90, twice the span its PAE counterpart uses.
                for (int j = 0; j < 24; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSRX_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSRS_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.PLCTimer_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 16; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.ETimer_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 16; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.Anlauftest_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.Zweihand_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.Meisterschalter_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 24; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.CFlipFlop_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.Restart_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j <  8; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.CBool_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DO[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 3; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.SDO[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.SREL[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DOut[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.SHi[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.SLo[j].ToString("X2");
                    i++;
                }
                // AAdresse fills rows 184–439 and PLCMXMerker the next 256, rows 440–695. These
                // are the two largest blocks of the PAA pass.
                for (int j = 0; j < 256; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.AAdresse[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 256; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.PLCMXMerker[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 32; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.SCO_cmd[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSZMc_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSLSc_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 4; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSCUc_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSOMc_EN[j].ToString("X2");
                    i++;
                }
                for (int j = 0; j < 18; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.FA[j].ToString("X2");
                    i++;
                }
                // FA fills rows 737–754, leaving DriveSRTc_EN as the last PAA value, in row 755.
                for (int j = 0; j < 1; j++)
                {
                    PAAdataGridView.Rows[i].Cells[2].Value = PI.PAA.DriveSRTc_EN[j].ToString("X2");
                    i++;
                }

                // A null PC leaves the process data grid untouched, while the PAE and PAA grids
                // already show the new image.
                if (PI.PC == null) return;

                i = 0;
                for (int j = 0; j < 12; j++)
                {
                    // Each value is divided by the SCP_PosFactor entry at the same j and formatted
                    // with "N3": three decimals plus the current culture's group separator. In an
                    // English culture, raw 1234567 over a factor of 1000 shows as "1,234.567".
                    // Both operands are cast to double, so a factor of 0 yields infinity or NaN
                    // text rather than a divide-by-zero exception.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = ((double)PI.PC.Limit20[j] / (double)SCP_PosFactor[j]).ToString("N3");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    // Position20, BG20 and StopDistanz20 reuse the same 12 factors, so entry j of
                    // each is scaled exactly like Limit20[j]. Together with Limit20 these four
                    // blocks fill rows 0–47.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = ((double)PI.PC.Position20[j] / (double)SCP_PosFactor[j]).ToString("N3");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = ((double)PI.PC.BG20[j] / (double)SCP_PosFactor[j]).ToString("N3");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = ((double)PI.PC.StopDistanz20[j] / (double)SCP_PosFactor[j]).ToString("N3");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    // AxisGroup values, in rows 48–59, are shown unscaled in default decimal form.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.AxisGroup[j].ToString();
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    // SysSpeed is divided by SCP_SpeedFactor instead of the position factors, with
                    // the same "N3" format and the same double division behaviour. It fills rows
                    // 60–71.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = ((double)PI.PC.SysSpeed[j] / (double)SCP_SpeedFactor[j]).ToString("N3");
                    i++;
                }
                for (int j = 0; j < 12; j++)
                {
                    // SysAcc, in rows 72–83, gets no factor, unlike the speed block before it.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.SysAcc[j].ToString();
                    i++;
                }
                // Block sizes change from 12 here. AIn fills 16 rows (84–99) and AnalogAddierer 8
                // rows (100–107).
                for (int j = 0; j < 16; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.AIn[j].ToString();
                    i++;
                }
                for (int j = 0; j < 8; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.AnalogAddierer[j].ToString();
                    i++;
                }
                // RobotAxisState, RobotAxisPos and RobotAxisVel each fill 11 rows, together rows
                // 108–140, all unscaled.
                for (int j = 0; j < 11; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.RobotAxisState[j].ToString();
                    i++;
                }
                for (int j = 0; j < 11; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.RobotAxisPos[j].ToString();
                    i++;
                }
                for (int j = 0; j < 11; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.RobotAxisVel[j].ToString();
                    i++;
                }
                // The remaining blocks hold two entries each and fill rows 141 through 154.
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.GuardDataState[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.ToolGuardDataState[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.ActRobotTool[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.TCPPosVectorX[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.TCPPosVectorY[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.TCPPosVectorZ[j].ToString();
                    i++;
                }
                for (int j = 0; j < 2; j++)
                {
                    // The final write goes to row 154, so the process data grid needs at least 155
                    // rows.
                    ProcessDatadataGridView.Rows[i].Cells[2].Value = PI.PC.TCPPathSpeedSqr[j].ToString();
                    i++;
                }
            
        }
    }
}
