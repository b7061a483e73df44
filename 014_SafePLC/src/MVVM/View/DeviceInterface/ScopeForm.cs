/*
 * Hosts a ScopeControl inside a hidden-on-close window and keeps it in step with the connected
 * device and with the axis and supervision data of the open dialog. The constructor builds the
 * control from the saved scope settings and hooks its device, axis and access ID events.
 * Initialize must be called before the form is first shown, because showing and hiding read the
 * dialog form without a null check. Each time the form becomes visible it sets device, access ID
 * and axis limits from the connection's device type, then releases the hold; hiding holds the
 * scope again. The axis and access ID handlers write the new selection back to the settings and
 * load scaling factors and unit for the selected axis.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ConnectionClassLibrary;
using Scope;

using SMXDeviceInterface;
using static SMXDeviceInterface.DataClass;
using AlneZo;
using AppInfo = SafePLC.AppInfo;

// ReSharper disable once CheckNamespace
namespace SafePLC.MVVM.View.DeviceInterface
{
    // ReSharper disable once InconsistentNaming
    public class ScopeForm : Form
    {
        #region private field
        /// <summary>
        /// Created once in the constructor and added to scopePanel; every method here assumes it
        /// exists.
        /// </summary>
        private readonly ScopeControl _scopeControl;
        /// <summary>
        /// Both stay null until Initialize runs.
        /// </summary>
        private ConnectClass _connectClass;
        private DialogForm _dialogForm;
        #endregion

        #region public property
        public ScopeControl ScopeControl
        {
            get { return _scopeControl; }
        }
        #endregion

        #region public function

        public ScopeForm()
        {
            // Must run first so that scopePanel exists when the control is added at the end of the
            // constructor.
            InitializeComponent();
            SafePlcApi.Current.LocalizationMgr.LanguageChangedEvent += (sender, args) =>
            {
                // Any culture other than en-US selects language 1, so only US English gives 0.
                _scopeControl.LanguageID = SafePlcApi.Current.LocalizationMgr.CurrentCultureName.Equals("en-US")
                    ? 0
                    : 1;
            };

            _scopeControl = new ScopeControl
            {
                CurrentAccessID = AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAccessID,
                CurrentAxis = AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAxis,
                CurrentSchema = ScopeControl.ScopeType.eEncoder,
                Dock = DockStyle.Fill,
                LanguageID = (SafePlcApi.Current.LocalizationMgr.CurrentCultureName.Equals("en-US")) ? 0 : 1,
                Location = new Point(0, 0),
                Name = "ScopeControl",
                Size = new Size(1028, 523),
                SplitterDistance = AppInfo.SettingFile.DeviceInterfaceSettings.iScopeSplitterDistance,
                TabIndex = 0
            };
            // These handlers read _connectClass and _dialogForm, so they depend on Initialize
            // having been called.
            _scopeControl.OnDeviceChange += ScopeControl_OnDeviceChange;
            _scopeControl.OnAxisChange += ScopeControl_OnAxisChange;
            _scopeControl.OnAccessIDChange += ScopeControl_OnAccessIDChange;

            scopePanel.Controls.Add(_scopeControl);
        }

        public void Initialize(ConnectClass connectClass, DialogForm dialogForm)
        {
            _connectClass = connectClass;
            _dialogForm = dialogForm;
            // A null connection leaves whatever connection the control already holds.
            if (_connectClass != null)
                _scopeControl.SetConnection = _connectClass;
        }

        public void SetEmulatorMode(bool mode)
        {
            if (_scopeControl != null)
                _scopeControl.SetEmulatorMode(mode);
        }

        public void StartUpdating()
        {
            // Sets the dialog flag before releasing the hold, and StopUpdating does the reverse.
            _dialogForm.IsInScope = true;
            _scopeControl.Hold = false;
        }

        public void StopUpdating()
        {
            _scopeControl.Hold = true;
            _dialogForm.IsInScope = false;
        }

        public void ChangeAxis(byte axisNo)
        {
            // Goes through the same handler as the control's event, so a programmatic change also
            // saves the axis and reloads the factors.
            ScopeControl_OnAxisChange(axisNo);
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible)
            {
                if (_connectClass != null)
                {
                    // Device and access ID limits depend on the device type: Compact allows 1
                    // device and 16 IDs, Modular 9 devices and 64 IDs, Modular200 and SCP 9
                    // devices, 64 IDs and 6 axes.
                    if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId))
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 16;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId))
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 9;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId) || _connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", _connectClass.DeviceId))
                    {
                        // Modular200 is shown with the SCP device type.
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.SCP", _connectClass.DeviceId);
                        _scopeControl.InitSchemaComboBox(false);
                        _scopeControl.MaxDevice = 9;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 6;
                    }
                    else
                    {
                        // Unknown types keep the previous MaxAccessID and Device_Type.
                        _scopeControl.MaxAxis = 2;
                        _scopeControl.MaxDevice = 1;
                    }

                    // For these device IDs the settings chosen above are replaced with Modular200,
                    // 1 device, 64 access IDs and 3 axes.
                    if (_connectClass.DeviceId == "ID_Dev_LTI" || _connectClass.DeviceId == "ID_Dev_SDC_1A" ||
                        _connectClass.DeviceId == "ID_Dev_SDC_2A" || _connectClass.DeviceId == "ID_Dev_SDC_3A" ||_connectClass.DeviceId == "ID_Dev_DSMD")
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 3;
                    }
                    _scopeControl.InitSchemaComboBox(false);
                }
                StartUpdating();
            }
            else
            {
                StopUpdating();
            }
            // Runs after StartUpdating or StopUpdating has already set the same value.
            _dialogForm.IsInScope = Visible;

            base.OnVisibleChanged(e);
        }
        /// <summary>
        /// Closing is cancelled and the form is only hidden, so the same instance and control can
        /// be shown again.
        /// </summary>
        protected override void OnClosing(CancelEventArgs e)
        {
            if (_connectClass != null)
                _connectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", _connectClass.DeviceId); 
            e.Cancel = true;
            Hide();
        }

        private void ScopeControl_OnDeviceChange(byte deviceNo)
        {
            // Defaults apply when no axis matches, so the scope shows raw steps with factor 1.
            _scopeControl.VFactor = _scopeControl.PFactor = 1;
            _scopeControl.Einheit = (int)AlneZo.UnitAbbr.steps;

            if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId) ||
                _connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId))
            {
                // Modular devices are numbered from 1 here, so the index is shifted to start at 0
                // before the axis ID is computed.
                deviceNo -= 1;
            }
            // devNo max 9 achsNo max 2 ---> max. 18 SDC vorhanden
            if (_dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == deviceNo * 2 + _scopeControl.CurrentActuallAxis) != null)
            {
                // Axis ID is device index times two plus the control's current axis: Modular
                // device 3 with axis 1 gives (3 - 1) * 2 + 1 = 5.
                var element = _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == deviceNo * 2 + _scopeControl.CurrentActuallAxis);
                _scopeControl.PFactor = (long)element.FaktorPos;
                _scopeControl.VFactor = (long)element.FaktorSpeed;
                _scopeControl.Einheit = element.Einheit;
            }
        }

        private void ScopeControl_OnAxisChange(byte axisNo)
        {
            // The axis chosen in the control is saved so that the next construction starts on it.
            AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAxis = _scopeControl.CurrentAxis;

            _scopeControl.VFactor = _scopeControl.PFactor = 1;
            _scopeControl.Einheit = (int)AlneZo.UnitAbbr.steps;

            // Unlike the device handler, this one uses the axis number passed in, not the
            // control's current axis.
            int deviceNo = _scopeControl.CurrentDevice;
            // Modular and Modular200 subtract 1 from CurrentDevice before computing deviceNo * 2 +
            // axisNo.
            if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId) ||
                _connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId))
            {
                deviceNo -= 1;
            }
            // devNo max 9 achsNo max 2 ---> max. 18 SDC vorhanden
            if (_dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == deviceNo * 2 + axisNo) != null)
            {
                // Example: Compact device 0 with axisNo 1 looks up axis ID 1; if no axis has that
                // ID, the defaults from above remain.
                var element = _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => item.GetAxisID == deviceNo * 2 + axisNo);
                _scopeControl.PFactor = (long)element.FaktorPos;
                _scopeControl.VFactor = (long)element.FaktorSpeed;
                _scopeControl.Einheit = element.Einheit;
            }
        }

        private void ScopeControl_OnAccessIDChange(ScopeControl.ScopeType function, byte accessId)
        {
            // Saves the access ID chosen in the control for the next construction.
            AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAccessID = _scopeControl.CurrentAccessID;
            // Starts empty so that a schema not listed below finds no element and leaves the axis
            // unchanged.
            var db = new System.Collections.Generic.List<Element>();

            switch (function)
            {
                // eSLS_SCP and eSLSc both look in SLS supervision elements; eSCA_SCP looks in SCA
                // ones.
                case ScopeControl.ScopeType.eSLS_SCP:
                    db = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SLS");
                    break;
                case ScopeControl.ScopeType.eSCA_SCP:
                    db = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SCA");
                    break;
                case ScopeControl.ScopeType.eSLSc:
                    db = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SLS");
                    break;
            }

            if (db.Exists(item => item.ID == accessId))
            {
                // The element's axis ID plus one becomes the current axis, so an element on axis
                // ID 0 selects axis 1.
                _scopeControl.CurrentAxis = (byte)(db.Find(item => item.ID == accessId).GetAxisID + 1);
            }
        }

        protected override void Dispose(bool disposing)
        {
            // components is only non-null if the designer adds components to it.
            if (disposing && (components != null))
                components.Dispose();
            base.Dispose(disposing);
        }
        #endregion

        #region Windows Form Designer generated code

        private System.ComponentModel.IContainer components = null;
        /// <summary>
        /// Fills the form and is the parent of the ScopeControl added in the constructor.
        /// </summary>
        private Panel scopePanel;

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ScopeForm));
            this.scopePanel = new Panel();
            this.SuspendLayout();
            //
            // scopePanel
            //
            this.scopePanel.Dock = DockStyle.Fill;
            this.scopePanel.Location = new Point(0, 0);
            this.scopePanel.Name = "scopePanel";
            this.scopePanel.Size = new Size(1012, 484);
            this.scopePanel.TabIndex = 0;
            //
            // ScopeForm
            //
            this.AutoScaleDimensions = new SizeF(6F, 13F);
            this.AutoScaleMode = AutoScaleMode.Font;
            this.ClientSize = new Size(1012, 484);
            this.Controls.Add(this.scopePanel);
            this.Icon = ((Icon)(resources.GetObject("$this.Icon")));
            this.Name = "ScopeForm";
            this.Text = "ScopeForm";
            this.ResumeLayout(false);
        }

        #endregion
    }
}
