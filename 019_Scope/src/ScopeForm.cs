/*
 * Hosts a ScopeControl on its own form and ties it to the parent ScopeClass's connection object.
 * The constructor builds the designer controls first and then creates the scope, because
 * initScopeControl places it in the layout panel that InitializeComponent creates. The Settings
 * and Connect buttons forward to ConnectClass. The LanguageID setter re-translates the form's
 * texts and passes the ID on to the scope.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using Mitov.PlotLab;

using AlneZo;
namespace Scope
{
    public partial class ScopeForm : Form
    {
        private ScopeClass MyParentClass;
        private Int32 CLanguageID;
        public Int32 LanguageID
        {
            get
            {
                return CLanguageID;
            }
            set
            {
                CLanguageID = value;
                // The two cached strings only take effect on the next Connect click, because this
                // setter leaves Connectbutton.Text as it is.
                Txt_Connect = FastTranslate.Translate("Connect", CLanguageID);
                Txt_DisConnect = FastTranslate.Translate("Disconnect", CLanguageID);
                Settingsbutton.Text = FastTranslate.Translate("Settings", CLanguageID);
                this.Text = FastTranslate.Translate("Scope", CLanguageID);
                // ScopeControl stays null until initScopeControl runs, for example when the
                // constructor was given a null parent.
                if (ScopeControl != null)
                {
                    ScopeControl.LanguageID = CLanguageID;
                }
            }
        }

        /// <summary>
        /// Returns null when either the parent or its ConnectClass is missing; the result is the
        /// device context passed to DynEnums.ValueOf.
        /// </summary>
        string DeviceId
        {
            get
            {
                if (MyParentClass == null)
                    return null;
                if (MyParentClass.ConnectClass == null)
                    return null;
                return MyParentClass.ConnectClass.DeviceId;
            }
        }

        public ScopeForm(ScopeClass P)
        {
            // With a null parent the form is left without any controls, and no scope is created.
            if (P == null)
                return;
            MyParentClass = P;
            InitializeComponent();
            initScopeControl();
        }

        private string Txt_Connect = "Connect";
        private string Txt_DisConnect = "Disconnect";

        private void Settingsbutton_Click(object sender, EventArgs e)
        {
            MyParentClass.ConnectClass.ShowSetting();
        }

        private void Connectbutton_Click(object sender, EventArgs e)
        {
            // The button text is set to the action the next click will perform; any state other
            // than Connected or Disconnected leaves both the button and the connection unchanged.
            if (MyParentClass.ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Connected", DeviceId))
            {
                Connectbutton.Text = Txt_Connect;
                MyParentClass.ConnectClass.Disconnect();
            }
            else if (MyParentClass.ConnectClass.Connection_State == DynEnums.ValueOf("Connect_State.Disconnected", DeviceId))
            {
                Connectbutton.Text = Txt_DisConnect;
                MyParentClass.ConnectClass.Connect(0, 0);
            }
        }

        public void initScopeControl()
        {
            // Each call creates a new control and adds it to row 1 of the table, the 94.7% row
            // below the tool panel in row 0.
            ScopeControl = new ScopeControl();
            ScopeControl.ConnectClass = MyParentClass.ConnectClass;
            // ScopeControl
            this.MaintableLayoutPanel.Controls.Add(this.ScopeControl, 0, 1);
            this.ScopeControl.CurrentAccessID = ((byte)(1));
            this.ScopeControl.CurrentAxis = ((byte)(1));
            this.ScopeControl.CurrentSchema =  Scope.ScopeControl.ScopeType.eSpeedEncoder;
            this.ScopeControl.Dock = System.Windows.Forms.DockStyle.Fill;
            this.ScopeControl.LanguageID = 0;
            this.ScopeControl.Location = new System.Drawing.Point(0, 0);
            this.ScopeControl.Name = "ScopeControl";
            this.ScopeControl.Size = new System.Drawing.Size(1028, 523);
            this.ScopeControl.SplitterDistance = 291;
            this.ScopeControl.TabIndex = 0;

            // This overrides the 0 set above with the form's language; during construction that
            // value is still the field default of 0.
            this.ScopeControl.LanguageID = CLanguageID;
            // Stand-alone, this form is the host that lets the control read from the device, one
            // device with the access IDs a single device offers.
            this.ScopeControl.Hold = false;
            this.ScopeControl.MaxDevice = 1;
            this.ScopeControl.MaxAccessID = 64;
            ScopeControl.OnAxisChange += new ScopeControl.AxisEventHandler(ScopeControl_OnAxisChange);
            ScopeControl.OnAccessIDChange += new ScopeControl.AccessIDEventHandler(ScopeControl_OnAccessIDChange);
        }

        /// <summary>
        /// The events are subscribed, but both handlers ignore them.
        /// </summary>
        private void ScopeControl_OnAxisChange(byte AxisNo)
        {

        }

        private void ScopeControl_OnAccessIDChange( ScopeControl.ScopeType Function, byte AccessID)
        {

        }
    }
}
