/*
 * Resets the diagnosis view for a modular connected device so that every grid shows a fixed set of
 * labelled rows whose value cells hold a "-" placeholder. The second panel of the process split
 * container is shown, and InitCase is set from DynEnums for the modular device type of DeviceId.
 * Every label goes through FastTranslate.Translate with CLanguageID, so the grids follow the
 * current language. Each grid is cleared before it is filled. Row positions come only from the
 * order and counts of the loops, so adding, removing or resizing a loop shifts every later row in
 * that grid.
 */
using System.Diagnostics;
using System.Text;
using System.Windows.Forms;
using AlneZo;
using System.Threading;


namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl 
    {
        /// <summary>
        /// Rebuilds the input (PAE), output (PAA), process data, system, PMT, encoder,
        /// alarm/muting, PRF/SMF and SDDC displays, plus the blink-device selector, in that order.
        /// Each grid is cleared first, so calling this again replaces the rows instead of appending
        /// to them. It takes no input and returns nothing, and all of its state lives in the
        /// control's own grids, text boxes and the InitCase field.
        /// </summary>
        private void init_Modular_Text()
        {
            // Setting Panel2Collapsed to false makes the split container's second panel visible
            // again if an earlier view collapsed it.
            this.ProcesssplitContainer.Panel2Collapsed = false;

            // InitCase is set to the value that DynEnums resolves for the name
            // "Connected_Device_Type.Modular" and the current DeviceId.
            InitCase = DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);

            // counter supplies the first cell of each PAE row, a running row number starting at 1.
            // It is advanced after every row, so it always equals the next row's number.
            int counter = 1;
            // Clearing first keeps the row count at exactly what the loops below add. Without it,
            // a second call would leave a doubled input list.
            this.PAEdataGridView.Rows.Clear();
            for (int index = 0; index < 6; index++)
            {
                // Each row stands for one group of eight items, labelled with their 1-based range.
                // For index 2 the text is the translated "Drive SAC" followed by two spaces and
                // "17 - 24", and the row number is 3. The six SAC rows cover items 1 to 48 and
                // take row numbers 1 to 6.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SAC", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                // The same eight-per-row pattern restarts at 1 for each group. The two SDI rows
                // read "1 - 8" and "9 - 16" and continue the numbering as rows 7 and 8.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SDI", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLI", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SEL", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 3; index++)
            {
                // The three SSX rows cover items 1 to 24 and take rows 13 to 15, so the BASE row
                // added next is row 16.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SSX", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            // BASE is a single row with no range and only two cells, so its third column is not
            // filled with "-". counter++ hands the current value 16 to the row and then moves on
            // to 17 for SLP.
            this.PAEdataGridView.Rows.Add(counter++, FastTranslate.Translate("Drive BASE", CLanguageID));
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLP", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 6; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLS", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                // The SCA group has eight rows, covering items 1 to 64.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SCA", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SF", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SOS", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive PDM", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive ECS", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 1; index++)
            {
                // A loop bound of 1 adds exactly one ACS row, labelled "1 - 8".
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive ACS", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive EMU", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                // The PLC Timer rows start right after the drive groups. In PAE the drive rows run
                // from 1 to 41, so PLC Timer takes rows 42 to 49.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("PLC Timer", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 4; index++)
            {
                // From this group on, the format string puts one space between the label and the
                // range, while the Drive and PLC Timer rows above use two.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("FunctionalInp", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("StarteElement Timer", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Anlauftest", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Ausgang Zweihandtimer", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 56; index++)
            {
                // The largest PAE group has 56 rows, covering inputs 1 to 448.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Digital Inp", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 32; index++)
            {
                // The 32 SCO Status rows cover items 1 to 256.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SCO Status", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 4; index++)
            {
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Master Switch Input", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                // SMMC Input is the last PAE group. Its eight rows end the grid at row 171, so PAE
                // holds 171 rows in total.
                this.PAEdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SMMC Input", CLanguageID) + " {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }

            // counter is reset so the output grid numbers its rows from 1, independently of PAE.
            counter = 1;
            // The output grid is cleared for the same reason as PAE. Its groups mostly mirror the
            // PAE drive groups with an _EN suffix, but their counts differ: SDI_EN and SLI_EN have
            // three rows each, and SLP_EN has six.
            this.PAAdataGridView.Rows.Clear();
            for (int index = 0; index < 6; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SAC_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 3; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SDI_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 3; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLI_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SEL_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 3; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SSX_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 6; index++)
            {
                // Six SLP_EN rows here, against two SLP rows in PAE, so row numbers in the two
                // grids do not line up past this point.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLP_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 6; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SLS_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SCA_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SF_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive SOS_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            // The BASE_EN row also has no range and no third cell. It falls after SOS_EN rather
            // than after SSX_EN as in PAE, and becomes row 42 of PAA.
            this.PAAdataGridView.Rows.Add(counter++, FastTranslate.Translate("Drive BASE_EN", CLanguageID));
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive PDM_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive ECS_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 1; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive ACS_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Drive EMU_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                // PLC Timer_EN takes rows 50 to 57, after 49 drive rows.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("PLC Timer_EN", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 16; index++)
            {
                // Sixteen rows cover Enable Input Timer items 1 to 128.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Enable Input Timer", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 16; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Enable Anlauftest", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Enable Eingang Zweihandtimer", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 40; index++)
            {
                // Forty Digital Outp. rows cover outputs 1 to 320.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Digital Outp.", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 128; index++)
            {
                // 128 MXMerker rows cover items 1 to 1024 and take rows 132 to 259, making this
                // the largest group in any grid here.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("PLC - MXMerker", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 32; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SCO_cmd_status", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 4; index++)
            {
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("MasterSwitch_Enable", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }
            for (int index = 0; index < 2; index++)
            {
                // SMMC_Enable has two rows against eight SMMC Input rows in PAE. It closes PAA at
                // row 297.
                this.PAAdataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SMMC_Enable", CLanguageID) + "  {0} - {1}", 1 + index * 8, 8 + index * 8), "-");
                counter++;
            }

            // counter restarts again so process data rows are numbered from 1.
            counter = 1;
            this.ProcessDatadataGridView.Rows.Clear();
            for (int index = 0; index < 12; index++)
            {
                // Process data rows are one per item, not groups of eight: the label ends with ":"
                // and the 1-based index. Twelve rows each for the six axis quantities give rows 1
                // to 72.
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Limit20 Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 12; index++)
            {
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("Position20 Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 12; index++)
            {
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("BG20 Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 12; index++)
            {
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("StopDistanz20 Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 12; index++)
            {
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SysSpeed Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 12; index++)
            {
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("SysAcc Axis", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 16; index++)
            {
                // Sixteen analog input rows follow the axis rows as rows 73 to 88.
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("AIn Eingang", CLanguageID) + ":{0}", index + 1), "-");
                counter++;
            }
            for (int index = 0; index < 8; index++)
            {
                // Analog adder rows use " Id:" before the number. Eight rows bring the grid to 96
                // rows.
                this.ProcessDatadataGridView.Rows.Add(counter, string.Format(FastTranslate.Translate("AnalogAdder", CLanguageID) + " Id:{0}", index + 1), "-");
                counter++;
            }

            // The system info grid has no row-number column. Each row is a translated label plus
            // one "-" placeholder, and six rows are added in a fixed order.
            this.SystemInfodataGridView.Rows.Clear();
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Overall - CRC", CLanguageID), "-");
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Configuration - CRC", CLanguageID), "-");
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Program CRC", CLanguageID), "-");
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Transfer Counter", CLanguageID), "-");
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Serial Number", CLanguageID), "-");
            this.SystemInfodataGridView.Rows.Add(FastTranslate.Translate("Versions Number", CLanguageID), "-");

            // The three PMT rows are label and value pairs in the same form as the system info
            // rows.
            this.PMTInfodataGridView.Rows.Clear();
            this.PMTInfodataGridView.Rows.Add(FastTranslate.Translate("PLC Code CRC (LDV)", CLanguageID), "-");
            this.PMTInfodataGridView.Rows.Add(FastTranslate.Translate("Parameter data CRC (PDV)", CLanguageID), "-");
            this.PMTInfodataGridView.Rows.Add(FastTranslate.Translate("CRC Offset Tabelle (PEV)", CLanguageID), "-");

            // Two rows, one per raw encoder position, A then B.
            this.EncPositiondataGridView.Rows.Clear();
            this.EncPositiondataGridView.Rows.Add(FastTranslate.Translate("Raw Position A", CLanguageID), "-");
            this.EncPositiondataGridView.Rows.Add(FastTranslate.Translate("Raw Position B", CLanguageID), "-");

            // Seventeen label and value rows are added in a fixed sequence that alternates System
            // A and System B for each sensor, filter and adder entry.
            this.EncInterfacedataGridView.Rows.Clear();
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder A: U Diff Driver 1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder B: U Diff Driver 1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder A: U Diff Driver 2", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Encoder B: U Diff Driver 2", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Resolver Frequency", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Pointer Length", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("Form Factor", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Sensor1 Pass1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Sensor2 Pass1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Sensor3 Pass1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Sensor4 Pass1", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Ain1 Filter", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Ain1 Filter", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Ain2 Filter", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Ain2 Filter", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System A - Analog Adder", CLanguageID), "-");
            this.EncInterfacedataGridView.Rows.Add(FastTranslate.Translate("System B - Analog Adder", CLanguageID), "-");


            // Each alarm/muting row has four cells: the translated GAM label and three "-"
            // placeholders. Only GAM 1 and GAM 2 are added.
            this.AlarmMutingdataGridView.Rows.Clear();
            this.AlarmMutingdataGridView.Rows.Add(FastTranslate.Translate("GAM 1", CLanguageID), "-", "-", "-");
            this.AlarmMutingdataGridView.Rows.Add(FastTranslate.Translate("GAM 2", CLanguageID), "-", "-", "-");

            // Two rows, PRF CRC first and SMF CRC second.
            this.PrfSmfdataGridView.Rows.Clear();
            this.PrfSmfdataGridView.Rows.Add(FastTranslate.Translate("PRF CRC", CLanguageID), "-");
            this.PrfSmfdataGridView.Rows.Add(FastTranslate.Translate("SMF CRC", CLanguageID), "-");

            // The SDDC bus status, device error and error number boxes are emptied rather than set
            // to "-".
            this.SDDC_BusStatustextBox.Text = "";
            this.SDDC_DevNrErrortextBox.Text = "";
            this.SDDC_ErrorNumbertextBox.Text = "";

            // The SDDC device grid gets eight rows, numbered 1 to 8 in their first cell, each with
            // three "-" placeholders.
            this.SDDC_DevicedataGridView.Rows.Clear();
            for (int index = 0; index < 8; index++)
            {
                this.SDDC_DevicedataGridView.Rows.Add(index + 1, "-", "-", "-");
            }

            // The blink-device list holds untranslated literal text: "Master" at position 0, then
            // "Slave 1" to "Slave 8" at positions 1 to 8, making nine items.
            this.BlinkDevicecomboBox.Items.Clear();
            this.BlinkDevicecomboBox.Items.Add("Master");
            for (int index = 0; index < 8; index++)
            {
                this.BlinkDevicecomboBox.Items.Add("Slave " + (index + 1).ToString());
            }

            // After Clear and the nine Adds the count is always greater than zero here, so Master
            // is selected. Clear leaves SelectedIndex at -1, so setting 0 is a change and raises
            // the combo box's SelectedIndexChanged event.
            if (this.BlinkDevicecomboBox.Items.Count > 0) this.BlinkDevicecomboBox.SelectedIndex = 0;
        }
    }
}
