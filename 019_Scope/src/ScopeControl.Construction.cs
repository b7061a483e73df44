/*
 * Sets the scope control's default state and fills its selection lists. The constructor adds
 * translated schema entries to the schema combo box, adding the two analog entries only when
 * analog functions are enabled. It then resets the twelve per-slot scale factors and calls
 * MoveToScalePoint(0). Three helpers refill the ID combo box for either the access-ID case or the
 * robot-axis case and record that case in CurrentIDCase. Each helper selects the entry for the
 * current ID, or the first entry when that index is out of range.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Scope
{
    public partial class ScopeControl : UserControl
    {   
        private double MaxYAxis=100;
        private double MaxYAxis_Ori=1.0;
        private bool _hold=true;
        public int Device_Type = AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", null);
        public int MaxAxis=1;
        private List<string> Devices=new List<string>();
        private byte CurrentAxisIDValue=1;
        private byte CurrentAccessIDValue=1;

        private ScopeType CurrentSchemaValue=ScopeType.eSpeedEncoder;

        /// <summary>
        /// These three arrays each hold 12 slots, and the constructor's reset loop assumes that
        /// length, so the arrays and the loop bound must change together.
        /// </summary>
        public long[] SCP_PosFactor = new long[12];
        public long[] SCP_SpeedFactor = new long[12];
        public short[] SCP_Einheit = new short[12];
        public long VFactor = 1;
        public long PFactor = 1;
        public short Einheit = 1;

        public double[] LiveValues = new double[1];
        public double[] MaxValues = new double[1];
        public double[] MinValues = new double[1];
        public bool[] LiveOutputs = new bool[16];
        public bool AnalogFunctions = true;

        /// <summary>
        /// Starts at zero ticks, the minimum DateTime value.
        /// </summary>
        public System.DateTime TimeSeed = new System.DateTime(((long) (0)));

        /// <summary>
        /// Chains with analog functions enabled, so a control built without arguments also lists
        /// the Analog Filter and Analog Adder schemas.
        /// </summary>
        public ScopeControl() : this(true)
        {
        }

        public ScopeControl(bool InAnalogFunctions) 
        {

            // Must be set before the list is filled, because the check below reads it to decide
            // whether the analog schemas are added.
            AnalogFunctions = InAnalogFunctions;
            InitializeComponent();
            CursordataGridView.Rows.Clear();
            // Clearing first removes any designer-added items, so each schema appears once. The
            // item order follows the Add order below.
            SchemacomboBox.Items.Clear();
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoder, FastTranslate.Translate("Encoder Data", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSpeedEncoder, FastTranslate.Translate("Speed Encoder", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS1, FastTranslate.Translate("Data SSX1 Block", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS2, FastTranslate.Translate("Data SSX2 Block", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS3, FastTranslate.Translate("Data SSX3 Block", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eESS4, FastTranslate.Translate("Data SSX4 Block", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eELC2, FastTranslate.Translate("SEL (Time Based)", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eELC3, FastTranslate.Translate("SEL (Stop Position Peak)", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eMsc1Filter, FastTranslate.Translate("SLS Filter", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.ePsc1Filter, FastTranslate.Translate("SCA Filter", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSensorPass, FastTranslate.Translate("Sensor Pass", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eEncoderPosition, FastTranslate.Translate("Encoder Position", CLanguageID)));
            SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eSLA, FastTranslate.Translate("SLA", CLanguageID)));
            if (AnalogFunctions)
            {
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eAnalogFilter, FastTranslate.Translate("Analog Filter", CLanguageID)));
                SchemacomboBox.Items.Add(new SchemaComboboxItem(ScopeType.eAnalogAdder, FastTranslate.Translate("Analog Adder", CLanguageID)));
            } 
            // Resets every slot to factor 1 and unit 0, overwriting the zeros the arrays start
            // with.
            for (int i = 0; i < 12; i++) 
            { 
                SCP_PosFactor[i] = 1;
                SCP_SpeedFactor[i] = 1;
                SCP_Einheit[i] = 0; 
            }
            MoveToScalePoint(0);
        }
        
        private void ShowAccessIDCase()
        {
            IDlabel.Visible = IDcomboBox.Visible = true;
            IDlabel.Text = FastTranslate.Translate("Access ID", CLanguageID);
            Devicelabel.Text = FastTranslate.Translate("Device", CLanguageID);
            CurrentIDCase = IDCase.AccessID;
            IDcomboBox.Items.Clear();
            // Lists IDs 1 to MaxAccessID, so an ID sits at index ID-1. With MaxAccessID 4 the
            // items are "1" to "4".
            for (int i = 1; i <= MaxAccessID; i++)
                IDcomboBox.Items.Add(i.ToString());
            // With 4 items and CurrentAccessID 3, the test 4 > 2 holds and index 2 ("3") is
            // selected. With CurrentAccessID 6, the test 4 > 5 fails and index 0 is selected
            // instead.
            if (IDcomboBox.Items.Count > this.CurrentAccessID - 1)
                IDcomboBox.SelectedIndex = this.CurrentAccessID - 1;
            else if (IDcomboBox.Items.Count > 0)
                IDcomboBox.SelectedIndex = 0;
        }

        private void ShowAccessIDCaseSCP(int Count, int StartID = 1)
        {
            IDlabel.Visible = IDcomboBox.Visible = true;
            IDlabel.Text = FastTranslate.Translate("Access ID", CLanguageID);
            Devicelabel.Text = FastTranslate.Translate("Device", CLanguageID);
            CurrentIDCase = IDCase.AccessID;
            IDcomboBox.Items.Clear();
            // Lists Count IDs starting at StartID. For example, StartID 5 with Count 3 gives "5",
            // "6" and "7".
            for (int i = StartID; i <= StartID + Count - 1; i++)
                IDcomboBox.Items.Add(i.ToString());
            // The index comes from CurrentAccessID - 1 and does not depend on StartID. So with
            // StartID 5 and CurrentAccessID 2, index 1 ("6") is selected.
            if (IDcomboBox.Items.Count > this.CurrentAccessID - 1)
                IDcomboBox.SelectedIndex = this.CurrentAccessID - 1;
            else if (IDcomboBox.Items.Count > 0)
                IDcomboBox.SelectedIndex = 0;
        }

        /// <summary>
        /// Unlike the access-ID helpers, this one also hides the description label and shows the
        /// device label and device combo box.
        /// </summary>
        private void ShowRobotCase()
        {
            Desclabel.Visible = false;
            Devicelabel.Visible = DevicecomboBox.Visible = true;
            IDlabel.Visible = IDcomboBox.Visible = true;
            IDlabel.Text = FastTranslate.Translate("Robot Axis", CLanguageID);
            Devicelabel.Text = FastTranslate.Translate("Robot", CLanguageID);
            CurrentIDCase = IDCase.Robot;
            IDcomboBox.Items.Clear();
            for (int i = 1; i <= MaxRobotAxis; i++)
                IDcomboBox.Items.Add(i.ToString());
            // Same selection fallback as the access-ID case, but keyed on CurrentAxis and bounded
            // by MaxRobotAxis.
            if (IDcomboBox.Items.Count > this.CurrentAxis - 1)
                IDcomboBox.SelectedIndex = this.CurrentAxis - 1;
            else if (IDcomboBox.Items.Count > 0)
                IDcomboBox.SelectedIndex = 0;
        }

        public void SetEmulatorMode(bool mode)
        {
            // Only stores the flag; it does not refresh any controls by itself.
            isEmulatorMode = mode;
        }
    }
 }
