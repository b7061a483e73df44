/*
 * A Windows Forms user control that shows scope traces for a device reached through a ConnectClass
 * connection. Device selection goes from CurrentDevice to one of three connection calls, chosen by
 * device type and current schema, and then to OnDeviceChange subscribers. MaxDevice rebuilds the
 * device list and its combo box, and tries to keep the current device selected. Output helpers
 * report each device's output count and output names; names come from an XML file beside the
 * executable when it has them, otherwise from fixed tables. IsScopeHaveOutputs and SetSchemaGraphs
 * map a ScopeType to whether it has outputs and how many graphs it draws.
 */
using System;
using System.Windows.Forms;
using System.IO;
using System.Text;
using System.Xml;
using ConnectionClassLibrary;
using Mitov.PlotLab;
using System.ComponentModel;

namespace Scope
{
    public partial class ScopeControl : UserControl, IDisposable
    {
        // Set This do true if Working in Emulator Mode
        private bool isEmulatorMode = false;
        private const int MinimumYValue = 100;
        private const double MaxRes = 1000000;
        public bool Hold
        {
            get { return _hold; }
            set { _hold = value; }
        }

        /// <summary>
        /// Null until a caller assigns it, directly or through SetConnection. DeviceId and
        /// CurrentDevice check for null, so the control can run without a connection.
        /// </summary>
        public ConnectClass ConnectClass = null;
        private int CLanguageID;

        private const string ScopeXMLHeader = "Scope";

        // Keep opened Scope
        private bool Capturing = false;

        // Remember if insert Cursor has followed by disable or cancel event
        private bool OnDisableCursorInsert = false;

        // Remember Selected Cursor
        private ScopeCursor OnFullScope_CurrentSelectedCursor;
        private ScopeCursor OnMainScope_CurrentSelectedCursor;

        public int MaxAccessID = 0;
        public int MaxRobotAxis = 0;

        /// <summary>
        /// Backing value for CurrentDevice. It is a byte, so device numbers range from 0 to 255.
        /// </summary>
        private byte CurrentDeviceIDValue;

        // clock
        public long Chronometer = 0;
        public long RecordedMS = 0;
        private long TimePoint = 0;
        private long ReferenceTimePoint = 0;

        public ScopeControl.IDCase CurrentIDCase = ScopeControl.IDCase.Robot;
        public int Statustrigger = 0;
        public short CurrentOutputs = 0;

        public event AxisEventHandler OnAxisChange;
        public event DeviceEventHandler OnDeviceChange;
        public event AccessIDEventHandler OnAccessIDChange;

        /// <summary>
        /// The setter ignores null, so a null can never be stored through this property.
        /// </summary>
        public string DeviceSubId
        {
            set
            {
                // Locking on a null reference throws, so Devicesubid must already hold a string
                // before the first assignment.
                lock(Devicesubid)
                {
                    if(value == null)
                        return;
                    Devicesubid = value;
                    // Assigning CurrentSchema to itself runs its setter again with the same value.
                    // Whatever that setter does is redone after the sub-id changes.
                    CurrentSchema = CurrentSchema;
                }
            }
            get
            {
                return Devicesubid;
            }
        }

        public bool ExtendedPI
        {
            set
            {
                Extendedpi = value;
            }
            get
            {
                return Extendedpi;
            }
        }

        /// <summary>
        /// Write-only. It has the same effect as assigning the public ConnectClass field.
        /// </summary>
        public ConnectClass SetConnection
        {
            set
            {
                ConnectClass = value;
            }
        }

        /// <summary>
        /// The getter reads only ScopessplitContainer. The setter gives the same distance to both
        /// split containers, so they stay aligned when it is set through here.
        /// </summary>
        public int SplitterDistance
        {
            get
            {
                return ScopessplitContainer.SplitterDistance;
            }
            set
            {
                ScopessplitContainer.SplitterDistance = value;
                RightPanelsplitContainer.SplitterDistance = value;
            }
        }

        public bool IsCapturing { get { return Capturing; } }

        /// <summary>
        /// Returns null when there is no connection. Callers pass that null on to DynEnums.ValueOf
        /// as the device id.
        /// </summary>
        private string DeviceId
        {
            get
            {
                if(ConnectClass == null) {
                    return null;
                }
                return ConnectClass.DeviceId;
            }
        }

        /// <summary>
        /// The setter stores the new value first, then tells the connection (if there is one), then
        /// raises OnDeviceChange. The event fires even when ConnectClass is null.
        /// </summary>
        public byte CurrentDevice
        {
            get { return CurrentDeviceIDValue; }
            set
            {
                if(value < 0)
                    return;
                CurrentDeviceIDValue = value;

                if(ConnectClass != null) {
                    // SCP devices take one of two calls: the guard schema sends the access id
                    // together with the device, and any other schema uses SetActiveDeviceSCP. For
                    // example, with an SCP device in eGuard and device 2, the call is
                    // SetAccessIDGuard(CurrentAccessID, 2). Every other device type uses
                    // SetActiveDevice.
                    if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) {
                        if(CurrentSchema == ScopeType.eGuard) {
                            ConnectClass.SetAccessIDGuard(CurrentAccessID, CurrentDeviceIDValue);
                        } else {
                            ConnectClass.SetActiveDeviceSCP(CurrentDeviceIDValue);
                        }
                    } else {
                        ConnectClass.SetActiveDevice(CurrentDeviceIDValue);
                    }
                }
                // Copying the delegate to a local before the null check means the same delegate is
                // both tested and invoked.
                DeviceEventHandler handler = this.OnDeviceChange;
                if(handler != null)
                    handler(this.CurrentDeviceIDValue);
            }
        }

        /// <summary>
        /// Write-only. Each set clears both the Devices list and the combo items, then rebuilds
        /// them with translated names numbered from 0 to value minus 1.
        /// </summary>
        public int MaxDevice
        {
            set
            {
                Devices.Clear();
                DevicecomboBox.Items.Clear();

                for(int i = 0;i < value;i++) {
                    Devices.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
                }

                for(int i = 0;i < Devices.Count;i++) {
                    DevicecomboBox.Items.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
                }

                // Keeps the current device selected when it is still in range, and falls back to
                // index 0 otherwise. For example, with MaxDevice = 3 and CurrentDevice = 5, the
                // items are Device 0 to 2 and index 0 is selected. A value of 0 or less leaves the
                // combo empty with no selection set.
                if(DevicecomboBox.Items.Count > 0) {
                    if(CurrentDevice <= DevicecomboBox.Items.Count - 1) {
                        DevicecomboBox.SelectedIndex = CurrentDevice;
                    } else {
                        DevicecomboBox.SelectedIndex = 0;
                    }
                }
            }
        }

        public void MakeRobotList(bool ShowRobot = false)
        {

        }

        public string Description
        {
            set
            {
                Desclabel.Text = value;
            }
        }

        /// <summary>
        /// SCP is checked first, so an SCP device reports 16 outputs whatever its sub-id. Non-SCP
        /// devices are matched on the Devicesubid field, not on a parameter: two sub-ids give 10,
        /// six give 16, and anything else gives 8.
        /// </summary>
        public int GetOutputCount(int Device_Type)
        {
            if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) {
                return (16);
            }
            if(Devicesubid == "ID_Dev_DSMD" || Devicesubid == "ID_Dev_SDM") {
                return (10);
            }
            if(Devicesubid == "ID_Dev_MDSMD" || Devicesubid == "ID_Dev_MDSMD_1Axis" || Devicesubid == "ID_Dev_SDUX" || Devicesubid == "ID_Dev_SDUX_1-1" || Devicesubid == "ID_Dev_SAFEX_C15"
                || Devicesubid == "ID_Dev_SAFEX_C12") {
                return (16);
            }
            return (8);
        }

        /// <summary>
        /// Looks for a file named after the executable with an .xml extension, in the executable's
        /// folder. For example, Scope.exe is paired with Scope.xml in the same folder. The file is
        /// loaded again on every call.
        /// </summary>
        public string GetOutputName(int index, int Device_Type, string DeviceSubID)
        {
            string A = System.IO.Path.GetDirectoryName(Application.ExecutablePath);
            if(System.IO.File.Exists(A + "\\" + System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml")) {
                XmlDocument doc = new XmlDocument();
                // With no resolver set, the loader does not fetch external DTDs or entities
                // referenced by the file.
                doc.XmlResolver = null;
                doc.Load(A + "\\" + System.IO.Path.GetFileNameWithoutExtension(Application.ExecutablePath) + ".xml");
                if(doc["Config"] != null) {
                    string Dev = DeviceSubID;
                    // The first match wins. The lookup tries the Config child element named by
                    // DeviceSubID, and its attribute Input followed by the index (for example
                    // Input3), regardless of device type.
                    if(doc["Config"][DeviceSubID] != null && doc["Config"][DeviceSubID].Attributes["Input" + index.ToString()] != null) {
                        return doc["Config"][DeviceSubID].Attributes["Input" + index.ToString()].InnerText;
                    }

                    // Removing the prefix leaves the bare type name, here SCP, as the element
                    // name. The same pattern gives Compact, Modular and Modular200 below. Each
                    // type-named element is used only when Device_Type equals that type's value.
                    Dev = "Connected_Device_Type.SCP".Replace("Connected_Device_Type.", "");
                    if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId) && doc["Config"][Dev] != null && doc["Config"][Dev].Attributes["Input" + index.ToString()] != null) {
                        return doc["Config"][Dev].Attributes["Input" + index.ToString()].InnerText;
                    }

                    Dev = "Connected_Device_Type.Compact".Replace("Connected_Device_Type.", "");
                    if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId) && doc["Config"][Dev] != null && doc["Config"][Dev].Attributes["Input" + index.ToString()] != null) {
                        return doc["Config"][Dev].Attributes["Input" + index.ToString()].InnerText;
                    }

                    Dev = "Connected_Device_Type.Modular".Replace("Connected_Device_Type.", "");
                    if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId) && doc["Config"][Dev] != null && doc["Config"][Dev].Attributes["Input" + index.ToString()] != null) {
                        return doc["Config"][Dev].Attributes["Input" + index.ToString()].InnerText;
                    }

                    Dev = "Connected_Device_Type.Modular200".Replace("Connected_Device_Type.", "");
                    if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId) && doc["Config"][Dev] != null && doc["Config"][Dev].Attributes["Input" + index.ToString()] != null) {
                        return doc["Config"][Dev].Attributes["Input" + index.ToString()].InnerText;
                    }

                }
            }

            // Fallback tables, reached when the XML file, its Config root or a matching attribute
            // is missing. SCP names cover indexes 0 to 15, matching the 16 outputs from
            // GetOutputCount. The other table covers 0 to 7, so a non-SCP sub-id that reports 10
            // or 16 outputs gets an empty string for index 8 and above unless the XML supplies a
            // name.
            if(Device_Type == AlneZo.DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) {
                switch(index) {
                    case 0:
                        return ("SDO0.0");
                    case 1:
                        return ("SDO0.1");
                    case 2:
                        return ("SDO0.2");
                    case 3:
                        return ("SDO0.3");
                    case 4:
                        return ("SDO0.4");
                    case 5:
                        return ("SDO0.5");
                    case 6:
                        return ("SDO0.6");
                    case 7:
                        return ("SDO0.7");
                    case 8:
                        return ("SDO0.8");
                    case 9:
                        return ("SDO0.9");
                    case 10:
                        return ("DO0.0");
                    case 11:
                        return ("DO0.1");
                    case 12:
                        return ("DO0.2");
                    case 13:
                        return ("DO0.3");
                    case 14:
                        return ("SRO0.0");
                    case 15:
                        return ("SRO0.1");
                    default:
                        return ("");
                }
            } else {
                switch(index) {
                    case 0:
                        return ("AD0.0_P");
                    case 1:
                        return ("AD0.0_M");
                    case 2:
                        return ("AD0.1_P");
                    case 3:
                        return ("AD0.1_M");
                    case 4:
                        return ("AK0.1");
                    case 5:
                        return ("AK0.2");
                    case 6:
                        return ("A0.1");
                    case 7:
                        return ("A0.2");
                    default:
                        return ("");
                }
            }
        }

        /// <summary>
        /// Returns true only for the scope types listed here. Every other ScopeType, including
        /// eAnalog and all SCP safety-function types except the two encoder ones, returns false.
        /// </summary>
        public bool IsScopeHaveOutputs(ScopeType ST)
        {
            switch(ST) {
                //Encoder
                case ScopeType.eEncoder:
                case ScopeType.eSpeedEncoder:
                //ESS
                case ScopeType.eESS1:
                case ScopeType.eESS2:
                case ScopeType.eESS3:
                case ScopeType.eESS4:
                case ScopeType.eELC2:
                //MSC
                case ScopeType.eMsc1Filter:
                case ScopeType.ePsc1Filter:
                //SCP
                case ScopeType.eEncoderSCP:
                case ScopeType.eSpeedEncoderSCP:
                //SLA
                case ScopeType.eSLA:
                //EncoderBox
                case ScopeType.eEncoderPass1_EncoderBox:
                case ScopeType.eEncoderPass2_EncoderBox:
                case ScopeType.eSLA_EncoderBox:
                case ScopeType.eEncoderPositionPass1SCP:
                case ScopeType.eEncoderSpeedPass1SCP:
                case ScopeType.eEVCPosition:
                case ScopeType.eEVCSpeed:
                case ScopeType.eSOS_Pos:
                case ScopeType.eSOS_Speed:
                case ScopeType.eSDI_Pos:
                case ScopeType.eSDI_Speed:
                //DSMD
                case ScopeType.eSLI_DSMD:
                case ScopeType.eSEL_DSMD:
                case ScopeType.eSSX_DSMD:
                case ScopeType.eSLP_DSMD:
                case ScopeType.eSLS_DSMD:
                case ScopeType.eSCA_DSMD:
                case ScopeType.eSCA_Position_DSMD:
                case ScopeType.eEncoderDSMD:
                case ScopeType.eSAR_DSMD:
                //ELC3
                case ScopeType.eELC3:
                //DCS
                case ScopeType.dcs_Encoder_data:
                case ScopeType.dcs_ESS1_data:
                case ScopeType.dcs_Speed_Encoder:
                case ScopeType.dcs_ELC1_data:
                case ScopeType.dcs_ELC2_data:
                case ScopeType.dcs_MSC1_data:
                case ScopeType.dcs_MSC2_data:
                case ScopeType.dcs_MSC3_data:
                case ScopeType.dcs_MSC4_data:
                case ScopeType.dcs_SLA1_data:
                case ScopeType.dcs_SLA2_data:
                case ScopeType.dcs_SLA3_data:
                case ScopeType.dcs_SLA4_data:
                    return true;
                default:break;
            }
            return false;
        }

        /// <summary>
        /// XDistance starts at XDistanceMin (32). CurrentXMin and CurrentXMax both start at 0.
        /// </summary>
        private const int MinXDistance = 1000;
        private const int XDistanceMin = 32;
        private int XDistance = XDistanceMin;
        private bool FirstCapture = true;
        private bool SetScopePropertiesExecute = true;
        private double CurrentXMin = 0;
        private double CurrentXMax = 0;
        private bool IsPressed;

        /// <summary>
        /// Works from the CurrentSchemaValue field, not the CurrentSchema property, and writes its
        /// result to the caller's variable. For example, eELC3 sets 9 and eSpeedEncoder sets 3. A
        /// schema not listed here leaves the caller's value unchanged, so callers should set a
        /// default before the call.
        /// </summary>
        public void SetSchemaGraphs(ref int NumGraphs)
        {
            switch(CurrentSchemaValue) {
                case ScopeType.eEncoder:
                    NumGraphs = 4;
                    break;
                case ScopeType.eSpeedEncoder:
                    NumGraphs = 3;
                    break;
                case ScopeType.eESS1:
                case ScopeType.eESS2:
                case ScopeType.eESS3:
                case ScopeType.eESS4:
                case ScopeType.eELC2:
                    NumGraphs = 5;
                    break;
                case ScopeType.eMsc1Filter:
                case ScopeType.ePsc1Filter:
                case ScopeType.eSLA:
                case ScopeType.eSCU_MPM1:
                case ScopeType.eSCU_MPM2:
                case ScopeType.eEncoderDSMD:
                case ScopeType.eSWM:
                case ScopeType.eSensorPass:
                case ScopeType.eAnalogFilter:
                    NumGraphs = 4;
                    break;
                case ScopeType.eEncoderSCP:
                case ScopeType.eRobotAxis:
                case ScopeType.eSLSc:
                case ScopeType.eSCUc:
                case ScopeType.eEncoderPositionPass1SCP:
                case ScopeType.eEncoderSpeedPass1SCP:
                    NumGraphs = 3;
                    break;
                case ScopeType.eAnalogAdder:
                case ScopeType.eEncoderPosition:
                case ScopeType.eSpeedEncoderSCP:
                case ScopeType.eEncoderPass2_EncoderBox:
                    NumGraphs = 2;
                    break;
                // eAnalog has its own case, but it gives the same count (4) as the filter group
                // above.
                case ScopeType.eAnalog:
                    NumGraphs = 4;
                    break;
                case ScopeType.eSDI_SCP:
                case ScopeType.eSLI_SCP:
                case ScopeType.eSSX_SCP:
                case ScopeType.eSOS_SCP:
                case ScopeType.eTcpPosition:
                case ScopeType.eSBT:
                case ScopeType.eSLI_DSMD:
                case ScopeType.eSSX_DSMD:
                case ScopeType.eSAR_DSMD:
                    NumGraphs = 6;
                    break;
                case ScopeType.eELC3:
                    NumGraphs = 9;
                    break;
                case ScopeType.eSEL_SCP:
                case ScopeType.eSOMc:
                case ScopeType.eSEL_DSMD:
                    NumGraphs = 7;
                    break;
                case ScopeType.eSLP_SCP:
                case ScopeType.eSLS_SCP:
                case ScopeType.eSCA_SCP:
                case ScopeType.eSCA_Position:
                case ScopeType.eTcpOrientation:
                case ScopeType.eGuard:
                case ScopeType.eSZMc:
                case ScopeType.eEncoderPass1_EncoderBox:
                case ScopeType.eSLA_EncoderBox:
                case ScopeType.eEVCPosition:
                case ScopeType.eEVCSpeed:
                case ScopeType.eSOS_Pos:
                case ScopeType.eSOS_Speed:
                case ScopeType.eSDI_Pos:
                case ScopeType.eSDI_Speed:
                case ScopeType.eSLP_DSMD:
                case ScopeType.eSLS_DSMD:
                case ScopeType.eSCA_DSMD:
                case ScopeType.eSCA_Position_DSMD:
                    NumGraphs = 5;
                    break;
                // Every dcs type except dcs_Speed_Encoder draws 5 graphs. dcs_Speed_Encoder draws
                // 4.
                case ScopeType.dcs_Encoder_data:
                case ScopeType.dcs_ESS1_data:
                case ScopeType.dcs_ELC1_data:
                case ScopeType.dcs_ELC2_data:
                case ScopeType.dcs_MSC1_data:
                case ScopeType.dcs_MSC2_data:
                case ScopeType.dcs_MSC3_data:
                case ScopeType.dcs_MSC4_data:
                case ScopeType.dcs_SLA1_data:
                case ScopeType.dcs_SLA2_data:
                case ScopeType.dcs_SLA3_data:
                case ScopeType.dcs_SLA4_data:
                    NumGraphs = 5;
                    break;
                case ScopeType.dcs_Speed_Encoder:
                    NumGraphs = 4;
                    break;
                default:break;
            }
        }

        /// <summary>
        /// Child controls that the members above rely on. SplitterDistance uses
        /// ScopessplitContainer and RightPanelsplitContainer, MaxDevice fills DevicecomboBox, and
        /// Description writes to Desclabel.
        /// </summary>
        private IContainer components;
        private Label Schemlabel;
        public ComboBox IDcomboBox;
        private Label IDlabel;
        public ComboBox SchemacomboBox;
        private Button SSbutton;
        private Label Debuglabel;
        private Label Desclabel;
        private SplitContainer ScopessplitContainer;
        private Button Pausebutton;
        private Timer Statustimer;
        private Panel Temppanel;
        private Mitov.PlotLab.Scope MitovScope;
        private Mitov.PlotLab.Scope Outputsscope;
        private Button Resetbutton;
        private SplitContainer MainsplitContainer;
        private Mitov.PlotLab.Scope Fullscope;
        private SplitContainer RightPanelsplitContainer;
        private Mitov.TimingLab.ClockGen DeviceClockGen;
        protected DataGridView CursordataGridView;
        private ContextMenuStrip CursorcontextMenuStrip;
        private ToolStripMenuItem goToolStripMenuItem;
        private ToolStripMenuItem stayInViewToolStripMenuItem;
        private ToolStripMenuItem stayInTimeToolStripMenuItem;
        private ToolStripMenuItem removeToolStripMenuItem;
        private ToolStripMenuItem removeAllToolStripMenuItem;
        private PictureBox MinimizepictureBox;
        private VScrollBar YAxisPanvScrollBar;
        protected DataGridView OutputsdataGridView;
        private VScrollBar YAxisZoomvScrollBar;
        public ComboBox DevicecomboBox;
        private Label Devicelabel;
        private Button Importbutton;
        private Button Exportbutton;
        private Button Loadbutton;
        private Button Savebutton;
        private ToolStripMenuItem goToValueToolStripMenuItem;
        private Label Ref_Min_Label;
        private TextBox Ref_Min;
        private Label Ref_Max_Label;
        private TextBox Ref_Max;
        private TextBox Parameter3;
        private Label Parameter3_label;
        private TextBox Parameter2;
        private Label Parameter2_label;
        private TextBox Parameter1;
        private Label Parameter1_label;
        private Label CurveType_label;
        private CheckBox SShapeCheck;
    }

}
