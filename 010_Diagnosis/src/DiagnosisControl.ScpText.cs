/*
 * Prepares the SCP diagnosis view before any device values are shown. It opens the second process
 * panel, sets InitCase from DynEnums for the SCP device type, then clears and refills each
 * diagnosis grid with labelled rows whose value cells hold "-". Every label comes from
 * FastTranslate using whatever CLanguageID holds at call time. PAE, PAA and ProcessData each
 * number their rows with a counter that starts at 1. In PAE and PAA, every row except the single
 * BASE rows labels a block of eight numbered items, while ProcessData rows carry one 1-based
 * index. Each grid is cleared first, so calling init_SCP_Text again rebuilds the same rows instead
 * of appending them.
 */
using System;
using System.Text;
using System.Windows.Forms;
using System.Runtime.InteropServices;
using AlneZo;
using ConnectionClassLibrary;


namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl
    {
        /// <summary>
        /// Builds 434 PAE rows, 756 PAA rows and 155 ProcessData rows, then the fixed-size info
        /// grids. A row's position and first-column number are set only by the order and bounds of
        /// the loops below. Inserting, removing or resizing a group therefore shifts the number and
        /// position of every later row in that grid.
        /// </summary>
        private void init_SCP_Text()
        {
            // Setting Panel2Collapsed to false makes the second panel of ProcesssplitContainer
            // visible again if it had been collapsed.
            ProcesssplitContainer.Panel2Collapsed = false;

            // InitCase is assigned from DynEnums using the "Connected_Device_Type.SCP" key and
            // DeviceId, before any grid is rebuilt.
            InitCase = DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId);
            // Clearing first keeps a repeated call from stacking a second set of 434 PAE rows
            // below the first.
            PAEdataGridView.Rows.Clear();

            // rId fills the first column of each PAE row. It rises by one per row and is not reset
            // inside the PAE section, so it equals the row's 1-based position in PAEdataGridView.
            int rId = 1;
            // Each pass adds one row covering eight numbered items, from 1 + i*8 to (i+1)*8: i = 0
            // gives "1 - 8", i = 1 gives "9 - 16" and i = 5 gives "41 - 48". The bound of 6 is the
            // row count, so SAC takes rows 1 to 6.
            for (int i = 0; i < 6; i++)
            {
                // The translated text becomes part of the format string before string.Format runs,
                // so a brace inside a translation would be read as format syntax. The trailing "-"
                // fills the value column until real data arrives.
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SAC", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");

                rId++;
            }
            // SDI takes rows 7 and 8. Its ranges start again at "1 - 8" because i restarts for
            // each group, while rId keeps counting across groups.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SDI", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SLI takes rows 9 and 10 with ranges "1 - 8" and "9 - 16".
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLI", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SEL takes rows 11 and 12.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SEL", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SSX has three rows, 13 to 15, and its last range is "17 - 24".
            for (int i = 0; i < 3; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SSX", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // BASE is one row without a range. rId++ passes the current value 16 and then advances
            // to 17, replacing the separate increment used in the loops. Only two values are
            // passed, so this row's third cell gets no "-" from this call.
            PAEdataGridView.Rows.Add(rId++,
                FastTranslate.Translate("Drive BASE", CLanguageID));
            // SLP follows BASE at rows 17 and 18.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLP", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SLS has six rows, 19 to 24, and its ranges run up to "41 - 48".
            for (int i = 0; i < 6; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SCA has eight rows, 25 to 32, and its last range is "57 - 64".
            for (int i = 0; i < 8; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SCA", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // EOS takes rows 33 and 34.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive EOS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // SOS takes rows 35 and 36.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SOS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ECS takes rows 37 and 38.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ECS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ACS has three rows, 39 to 41.
            for (int i = 0; i < 3; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ACS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ICS has six rows, 42 to 47.
            for (int i = 0; i < 6; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ICS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // DEM takes rows 48 and 49.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive DEM", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // EDM has four rows, 50 to 53, with ranges up to "25 - 32".
            for (int i = 0; i < 4; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive EDM", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ESA takes rows 54 and 55.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ESA", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // A bound of 1 still runs once, giving SBT a single row 56 labelled "1 - 8", in the
            // same format as the multi-row groups.
            for (int i = 0; i < 1; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SBT", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // FDB is the single row 57.
            for (int i = 0; i < 1; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive FDB", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SRX has twelve rows, 58 to 69, and its last range is "89 - 96" (i = 11 gives 1 + 88
            // and 12*8).
            for (int i = 0; i < 12; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SRX", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SRS has six rows, 70 to 75.
            for (int i = 0; i < 6; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SRS", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // The drive groups end at row 75. PLC Timer follows with eight rows, 76 to 83,
            // covering "1 - 8" through "57 - 64".
            for (int i = 0; i < 8; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("PLC Timer", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Startelemente has eight rows, 84 to 91.
            for (int i = 0; i < 8; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Startelemente", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Starttest has eight rows, 92 to 99.
            for (int i = 0; i < 8; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Starttest", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Twohand takes rows 100 and 101.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Twohand", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Masterswitch has four rows, 102 to 105.
            for (int i = 0; i < 4; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Masterswitch", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // CFlipFlop has eight rows, 106 to 113.
            for (int i = 0; i < 8; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("CFlipFlop", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Restart takes rows 114 and 115.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Restart", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // DI has four rows, 116 to 119, with ranges up to "25 - 32".
            for (int i = 0; i < 4; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DI", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // EAddress is the largest PAE group: 256 rows, 120 to 375. Its ranges run from "1 - 8"
            // to "2041 - 2048", since i = 255 gives 1 + 2040 and 256*8.
            for (int i = 0; i < 256; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("EAddress", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // FE has 18 rows, 376 to 393, and its last range is "137 - 144".
            for (int i = 0; i < 18; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("FE", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SCO_Status has 32 rows, 394 to 425, covering items 1 to 256.
            for (int i = 0; i < 32; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SCO_Status", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // DriveSZMc takes rows 426 and 427.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DriveSZMc", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // DriveSLSc takes rows 428 and 429.
            for (int i = 0; i < 2; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DriveSLSc", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // DriveSCUc has four rows, 430 to 433.
            for (int i = 0; i < 4; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DriveSCUc", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // DriveSOMc is the single row 434, the last PAE row.
            for (int i = 0; i < 1; i++)
            {
                PAEdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DriveSOMc", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            //PAA
            rId = 1;
            // rId was set back to 1 just above, so PAA numbering starts fresh and does not
            // continue from the 434 PAE rows. The clear keeps repeated calls from appending.
            PAAdataGridView.Rows.Clear();
            // PAA groups mostly carry an _EN suffix and use the same eight-per-row ranges, but
            // their row counts are set separately from PAE. SAC_EN matches SAC with six rows, 1 to
            // 6.
            for (int i = 0; i < 6; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SAC_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }


            // SDI_EN has three rows, 7 to 9, where the PAE SDI group has two. From here on, PAA
            // row numbers no longer line up with PAE ones.
            for (int i = 0; i < 3; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SDI_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SLI_EN has three rows, 10 to 12.
            for (int i = 0; i < 3; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLI_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SEL_EN takes rows 13 and 14.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SEL_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SSX_EN has three rows, 15 to 17.
            for (int i = 0; i < 3; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SSX_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // BASE_EN is the single row 18. Like the PAE BASE row, it is added with only two cell
            // values and no range.
            PAAdataGridView.Rows.Add(rId++,
                FastTranslate.Translate("Drive BASE_EN", CLanguageID));
            // SLP_EN has six rows, 19 to 24, against two in PAE.
            for (int i = 0; i < 6; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLP_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SLS_EN has six rows, 25 to 30.
            for (int i = 0; i < 6; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SCA_EN has eight rows, 31 to 38.
            for (int i = 0; i < 8; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SCA_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // EOS_EN takes rows 39 and 40.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive EOS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // SOS_EN takes rows 41 and 42.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SOS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ECS_EN takes rows 43 and 44.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ECS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ACS_EN has three rows, 45 to 47.
            for (int i = 0; i < 3; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ACS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ICS_EN has six rows, 48 to 53.
            for (int i = 0; i < 6; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ICS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // DEM_EN takes rows 54 and 55.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive DEM_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // EDM_EN has eight rows, 56 to 63, twice the PAE EDM count, with ranges up to "57 -
            // 64".
            for (int i = 0; i < 8; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive EDM_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // ESA_EN takes rows 64 and 65.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive ESA_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SBT_EN is the single row 66.
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SBT_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // FDB_EN is the single row 67.
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive FDB_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SRX_EN has 24 rows, 68 to 91, and its last range is "185 - 192" (i = 23).
            for (int i = 0; i < 24; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SRX_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SRS_EN has only two rows, 92 and 93, where PAE SRS has six.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SRS_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // PLC Timer_EN has eight rows, 94 to 101.
            for (int i = 0; i < 8; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("PLC Timer_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Enable Input Timer has 16 rows, 102 to 117, covering items 1 to 128.
            for (int i = 0; i < 16; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Enable Input Timer", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Enable Starttest has 16 rows, 118 to 133.
            for (int i = 0; i < 16; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Enable Starttest", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Enable Eingang Twohandtimer takes rows 134 and 135.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Enable Eingang Twohandtimer", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Masterswitch_EN has four rows, 136 to 139.
            for (int i = 0; i < 4; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Masterswitch_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // CFlipFlop_EN has 24 rows, 140 to 163, against eight in PAE.
            for (int i = 0; i < 24; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("CFlipFlop_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Restart_EN takes rows 164 and 165.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Restart_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // CBool has eight rows, 166 to 173.
            for (int i = 0; i < 8; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("CBool", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Digital Outp. has four rows, 174 to 177.
            for (int i = 0; i < 4; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Digital Outp.", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SDO has three rows, 178 to 180.
            for (int i = 0; i < 3; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SDO", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SREL, DOut, SHi and SLo are each a single row "1 - 8", at rows 181, 182, 183 and 184
            // in that order.
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SREL", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("DOut", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SHi", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SLo", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // AAddress has 256 rows, 185 to 440, with ranges from "1 - 8" to "2041 - 2048".
            for (int i = 0; i < 256; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("AAddress", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // PLC - MXMerker adds another 256 rows, 441 to 696, with the same range span as
            // AAddress.
            for (int i = 0; i < 256; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("PLC - MXMerker", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // SCO_cmd_status has 32 rows, 697 to 728, covering items 1 to 256.
            for (int i = 0; i < 32; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SCO_cmd_status", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // Drive SZMc_EN takes rows 729 and 730.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SZMc_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // Drive SLSc_EN takes rows 731 and 732.
            for (int i = 0; i < 2; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SLSc_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }
            // Drive SCUc_EN has four rows, 733 to 736.
            for (int i = 0; i < 4; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SCUc_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // Drive SOMc_EN is the single row 737.
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SOMc_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }


            //FA
            for (int i = 0; i < 18; i++)
            {
                // FA rows also go into PAAdataGridView, and rId is not reset. They continue at 738
                // to 755 after the rows above, with their last range "137 - 144".
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("FA", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }

            // Drive SRTc_EN is the single row 756, the last PAA row.
            for (int i = 0; i < 1; i++)
            {
                PAAdataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Drive SRTc_EN", CLanguageID) + "  {0} - {1}", 1 + i * 8, (i + 1) * 8), "-");
                rId++;
            }


            //ProcessData
            rId = 1;
            // rId was reset to 1 just above for ProcessData. Its labels name one item per row with
            // a 1-based index i + 1 instead of a block of eight.
            ProcessDatadataGridView.Rows.Clear();
            // Limit20 fills rows 1 to 12 as "Axis:1" to "Axis:12". The next six groups also have
            // 12 rows each, so Position20 starts at 13, BG20 at 25, StopDistanz20 at 37, AxisGroup
            // at 49, SysSpeed at 61 and SysAcc at 73.
            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Limit20", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Position20", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("BG20", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }

            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("StopDistanz20", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }

            // AxisGroup uses " :{0}" without the word Axis, so its first label ends in " :1".
            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("AxisGroup", CLanguageID) + " :{0}", i + 1), "-");
                rId++;
            }

            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SysSpeed", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 12; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("SysAcc", CLanguageID) + " Axis:{0}", i + 1), "-");
                rId++;
            }
            // AIn Eingang has 16 rows, 85 to 100. Its ":{0}" suffix has no leading space, giving
            // labels ending in ":1" to ":16".
            for (int i = 0; i < 16; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("AIn Eingang", CLanguageID) + ":{0}", i + 1), "-");
                rId++;
            }
            // AnalogAdder has eight rows, 101 to 108, with an " Id:" suffix.
            for (int i = 0; i < 8; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("AnalogAdder", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            //Robot Axis
            for (int i = 0; i < 11; i++)
            {
                // Robot Axis State, Pos and Vel have eleven rows each: rows 109 to 119, 120 to 130
                // and 131 to 141.
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Robot Axis State", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 11; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Robot Axis Pos", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 11; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("Robot Axis Vel", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            //Guard Data
            for (int i = 0; i < 2; i++)
            {
                // GuardDataState and each of the six groups after it have two rows. They fill rows
                // 142 to 155, ending with TCPPathSpeedSqr at 154 and 155, so ProcessData holds 155
                // rows.
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("GuardDataState", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("ToolGuardDataState", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("ActRobotTool", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("TCPPosVectorX", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("TCPPosVectorY", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("TCPPosVectorZ", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }
            for (int i = 0; i < 2; i++)
            {
                ProcessDatadataGridView.Rows.Add(rId,
                string.Format(FastTranslate.Translate("TCPPathSpeedSqr", CLanguageID) + " Id:{0}", i + 1), "-");
                rId++;
            }

            // The grids from here on get no number from rId. Each Rows.Add passes a translated
            // label first, then placeholder cells. SystemInfo gets nine rows in this fixed order.
            SystemInfodataGridView.Rows.Clear();
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Remaining time", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Temperature time", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Configuration - CRC", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Program CRC", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Transfer Counter", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Serial Number", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("FW Version", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("HW Version", CLanguageID), "-");
            SystemInfodataGridView.Rows.Add(FastTranslate.Translate("FPGA Version", CLanguageID), "-");

            // PMTInfo gets three rows, for the LDV, PDV and PEV checksums named in their labels.
            PMTInfodataGridView.Rows.Clear();
            PMTInfodataGridView.Rows.Add(FastTranslate.Translate("PLC Code CRC (LDV)", CLanguageID), "-");
            PMTInfodataGridView.Rows.Add(FastTranslate.Translate("Parameter data CRC (PDV)", CLanguageID), "-");
            PMTInfodataGridView.Rows.Add(FastTranslate.Translate("CRC Offset Tabelle (PEV)", CLanguageID), "-");

            // EncPosition gets two rows, one for each raw position, A and B.
            EncPositiondataGridView.Rows.Clear();
            EncPositiondataGridView.Rows.Add(FastTranslate.Translate("Raw Position A", CLanguageID), "-");
            EncPositiondataGridView.Rows.Add(FastTranslate.Translate("Raw Position B", CLanguageID), "-");

            // EncInterface gets 17 rows. Each pair of A/B labels sits in adjacent rows, so the two
            // systems' values appear next to each other.
            EncInterfacedataGridView.Rows.Clear();
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder A: U Diff Driver 1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder B: U Diff Driver 1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder A: U Diff Driver 2", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder B: U Diff Driver 2", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Resolver Frequency", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Pointer Length", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Form Factor", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Sensor1 Pass1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Sensor2 Pass1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Sensor3 Pass1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Sensor4 Pass1", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Ain1 Filter", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Ain1 Filter", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Ain2 Filter", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Ain2 Filter", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Analog Adder", CLanguageID), "-");
            EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Analog Adder", CLanguageID), "-");

            // Each AlarmMuting row passes three "-" values after the label, filling four cells per
            // row for GAM 1 and GAM 2.
            AlarmMutingdataGridView.Rows.Clear();
            AlarmMutingdataGridView.Rows.Add(FastTranslate.Translate("GAM 1", CLanguageID), "-", "-", "-");
            AlarmMutingdataGridView.Rows.Add(FastTranslate.Translate("GAM 2", CLanguageID), "-", "-", "-");

            // PrfSmf gets two rows, PRF CRC and SMF CRC.
            PrfSmfdataGridView.Rows.Clear();
            PrfSmfdataGridView.Rows.Add(FastTranslate.Translate("PRF CRC", CLanguageID), "-");
            PrfSmfdataGridView.Rows.Add(FastTranslate.Translate("SMF CRC", CLanguageID), "-");

            LogBookdataGridView.Rows.Clear();
            // The loop runs from 1 to 50 inclusive, giving 50 empty log entries numbered 1 to 50,
            // each with four "-" cells.
            for (int i = 1; i <= 50; i++) LogBookdataGridView.Rows.Add(i, "-", "-", "-", "-");

            FBusdataGridView.Rows.Clear();
            // The zero-based loop with i + 1 also yields numbers 1 to 10 across FBus's ten rows,
            // each with four "-" cells.
            for (int i = 0; i < 10; i++) FBusdataGridView.Rows.Add(i + 1, "-", "-", "-", "-");

            FC_SCUdataGridView.Rows.Clear();
            // FC_SCU gets eight status and fast-channel rows in this fixed order.
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("Status Fastchannel Kanal", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("FC Info GBox1 In", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("FC Info GBox2 In", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("FC Info SCP Out", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("FC Info GBox1 Out", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("FC Info GBox2 Out", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("Status FBus Slave", CLanguageID), "-");
            FC_SCUdataGridView.Rows.Add(FastTranslate.Translate("Status Prozessdaten ", CLanguageID), "-");

            FirmwareInfodataGridView.Rows.Clear();
            // FirmwareInfo gets four rows. "Serial Number" uses the same translation key as in
            // SystemInfo, so both grids show the same label text.
            FirmwareInfodataGridView.Rows.Add(FastTranslate.Translate("Serial Number", CLanguageID), "-");
            FirmwareInfodataGridView.Rows.Add(FastTranslate.Translate("CRC-A  F-RAM", CLanguageID), "-");
            FirmwareInfodataGridView.Rows.Add(FastTranslate.Translate("CRC-B  F-RAM", CLanguageID), "-");
            FirmwareInfodataGridView.Rows.Add(FastTranslate.Translate("Validation Code", CLanguageID), "-");
        }
    }
}
