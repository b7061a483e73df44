/*
 * Hosts a ScopeControl inside the designer's panel and connects it to a device connection and a
 * dialog form. The constructor builds the control from saved settings, and Initialize then
 * supplies the connection and dialog that the change handlers read. Each time the form becomes
 * visible it derives device, access-ID and axis limits from the connection's device ID or device
 * type, then runs the scope while holding the dialog's own updates; hiding reverses this. Closing
 * only hides the form, so one instance is reused. Axis, device and access-ID changes raised by the
 * control update saved settings and the position/speed factors and unit taken from the dialog's
 * axis data.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;
using ConnectionClassLibrary;
using Scope;
using SMXDeviceInterface;
using SMXDeviceInterface.DataClass;
using AlneZo;

namespace SafePLC.MVVM.View.DeviceInterface
{
    public partial class ScopeForm : Form
    {
        /// <summary>
        /// Created once in the constructor and placed in scopePanel; every other member works
        /// through this instance.
        /// </summary>
        private readonly ScopeControl _scopeControl;
        /// <summary>
        /// Stays null until Initialize receives a connection; the device and axis handlers
        /// dereference it, so they rely on Initialize having run.
        /// </summary>
        private ConnectClass _connectClass;
        /// <summary>
        /// May be null; Start/StopUpdating skip it then, but the access-ID handler uses it for the
        /// element lookup.
        /// </summary>
        private DialogForm _dialogForm;

        public ScopeForm()
        {
            // Must run first, because scopePanel is created here and the new control is added to
            // it at the end of the constructor.
            InitializeComponent();
                
            // Apply language on change
            SafePlcApi.Current.LocalizationMgr.LanguageChangedEvent += (sender, args) => _scopeControl.LanguageID = SafePlcApi.Current.LocalizationMgr.CurrentCultureName.Equals("en-US") ? 0 : 1;

            // Create the controls
            _scopeControl = new ScopeControl
            {
                CurrentAccessID = AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAccessID,
                CurrentAxis = AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAxis,
                CurrentSchema = (ScopeControl.ScopeType)AppInfo.SettingFile.DeviceInterfaceSettings.iScopeSchema,
                Dock = DockStyle.Fill,
                LanguageID = SafePlcApi.Current.LocalizationMgr.CurrentCultureName.Equals("en-US") ? 0 : 1,
                Location = new Point(0, 0),
                Name = "ScopeControl",
                Size = new Size(1028, 523),
                SplitterDistance = AppInfo.SettingFile.DeviceInterfaceSettings.iScopeSplitterDistance,
                TabIndex = 0
            };
            // These handlers keep saved settings and scaling factors in step with what the user
            // selects in the control.
            _scopeControl.OnDeviceChange += ScopeControl_OnDeviceChange;
            _scopeControl.OnAxisChange += ScopeControl_OnAxisChange;
            _scopeControl.OnAccessIDChange += ScopeControl_OnAccessIDChange;

            scopePanel.Controls.Add(_scopeControl);
        }

        /// <summary>
        /// Gives callers direct access to the hosted control, for settings this form does not wrap.
        /// </summary>
        public ScopeControl ScopeControl => _scopeControl;

        /// <summary>
        /// The connection is passed on to the control only when it is non-null, so a null argument
        /// leaves any earlier connection on the control in place.
        /// </summary>
        public void Initialize(ConnectClass connectClass, DialogForm dialogForm)
        {
            _connectClass = connectClass;
            _dialogForm = dialogForm;

            if (_connectClass != null)
                _scopeControl.SetConnection = _connectClass;
        }

        public void SetEmulatorMode(bool mode)
        {
            if (_scopeControl != null)
                _scopeControl.SetEmulatorMode(mode);
        }

        /// <summary>
        /// Called on every show: the dialog is marked as in scope and all its updates are held so
        /// only the scope drives traffic, then the scope's own hold is released.
        /// </summary>
        public void StartUpdating()
        {
            // Disable transmitting in the dialogForm
            if (_dialogForm != null)
            {
                _dialogForm.IsInScope = true;
                _dialogForm.HoldAll(true);
            }
            _scopeControl.Hold = false;
        }

        /// <summary>
        /// Mirror of StartUpdating, run on hide: the dialog resumes and the scope is held so it
        /// does not keep updating in the background.
        /// </summary>
        public void StopUpdating()
        {
            if (_dialogForm != null)
            {
                _dialogForm.IsInScope = false;
                _dialogForm.HoldAll(false);
            }
            // Hold Scopes if in background
            _scopeControl.Hold = true;
        }

        /// <summary>
        /// Runs the same handler the control raises, so saved settings and factors are recomputed
        /// exactly as for a user change; _connectClass must already be set.
        /// </summary>
        public void ChangeAxis(byte axisNo)
        {
            ScopeControl_OnAxisChange(axisNo);
        }

        /// <summary>
        /// On show, limits are set from the connection before updating starts; on hide, only
        /// StopUpdating runs.
        /// </summary>
        protected override void OnVisibleChanged(EventArgs e)
        {
            if (Visible == true)
            {
                if (_connectClass != null)
                {
                    // Set Defaults to compact devices
                    _scopeControl.MaxAxis = 2;
                    // MaxAxis 2 is the default for any connection; the branches below overwrite it
                    // where a device group needs another value.
                    _scopeControl.DeviceSubId = _connectClass.DeviceId;

                    // Only the first matching branch runs: explicit device ID groups are tested
                    // before the ConnectedDeviceType fallbacks, so a listed ID wins over its
                    // reported type.
                    if (_connectClass.DeviceId == "ID_Dev_LTI" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_3A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_3A")
                    {
                        // Three-axis devices of this group report Compact here; the later ID
                        // checks below replace this type.
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 3;
                    }
                    else if (_connectClass.DeviceId == "ID_Dev_DCS31B32B" || _connectClass.DeviceId == "ID_Dev_DCS21B22B")
                    {
                        // The DCS IDs are the only ones that end with the DCS type, which the
                        // device and axis handlers test to read factors from Device.Cfg.
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.DCS", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.DeviceId == "ID_Dev_SDC_2A" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_2A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_2A")
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.DeviceId == "ID_Dev_SDC_1A" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_1A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_1A")
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 1;
                    }
                    else if (_connectClass.DeviceId == "ID_Dev_DSMD" || _connectClass.DeviceId == "ID_Dev_SDM")
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 1;
                    }
                    else if (_connectClass.DeviceId == "ID_Dev_MDSMD" || _connectClass.DeviceId == "ID_Dev_MDSMD_1Axis" || _connectClass.DeviceId == "ID_Dev_SDUX")
                    {
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", _connectClass.DeviceId))
                    {
                        // A Compact device not named above gets only 16 access IDs, and
                        // Device_Type is left as it was.
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 16;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId))
                    {
                        // Modular is the only case allowing more than one device (9); the handlers
                        // then treat device numbers as starting at 1.
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId);
                        _scopeControl.MaxDevice = 9;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 2;
                    }
                    else if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId) || _connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", _connectClass.DeviceId))
                    {
                        // Both Modular200 and SCP connections are shown as SCP, with the schema
                        // list re-initialised and up to 28 axes.
                        _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.SCP", _connectClass.DeviceId);
                        _scopeControl.InitSchemaComboBox(false);
                        _scopeControl.MaxDevice = 1;
                        _scopeControl.MaxAccessID = 64;
                        _scopeControl.MaxAxis = 28;
                    }
                    else
                    {
                        // Unknown types keep the previous MaxAccessID; only axis and device limits
                        // are reset.
                        _scopeControl.MaxAxis = 2;
                        _scopeControl.MaxDevice = 1;
                    }
                // These checks run after the chain and regardless of its result, so for each
                // listed ID the Modular200 type set here is the final one; the limits repeat those
                // of the chain. DCS IDs are not listed and keep the DCS type.
                if (_connectClass.DeviceId == "ID_Dev_LTI" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_3A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_3A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_3A")
                {
                    _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                    _scopeControl.MaxDevice = 1;
                    _scopeControl.MaxAccessID = 64;
                    _scopeControl.MaxAxis = 3;
                }

                if (_connectClass.DeviceId == "ID_Dev_SDC_2A" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_2A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_2A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_2A")
                {
                    _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                    _scopeControl.MaxDevice = 1;
                    _scopeControl.MaxAccessID = 64;
                    _scopeControl.MaxAxis = 2;
                }
                if (_connectClass.DeviceId == "ID_Dev_SDC_1A" || _connectClass.DeviceId == "ID_Dev_SDC_HDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_SinCos_1A" || _connectClass.DeviceId == "ID_Dev_SDC_RHDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_HDSL_1A" || _connectClass.DeviceId == "ID_Dev_SDC_Resolver_1A")
                {
                    _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                    _scopeControl.MaxDevice = 1;
                    _scopeControl.MaxAccessID = 64;
                    _scopeControl.MaxAxis = 1;
                }
                if (_connectClass.DeviceId == "ID_Dev_DSMD" || _connectClass.DeviceId == "ID_Dev_SDM")
                {
                    _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                    _scopeControl.MaxDevice = 1;
                    _scopeControl.MaxAccessID = 64;
                    _scopeControl.MaxAxis = 1;
                }
                if (_connectClass.DeviceId == "ID_Dev_MDSMD" || _connectClass.DeviceId == "ID_Dev_MDSMD_1Axis" || _connectClass.DeviceId == "ID_Dev_SDUX")
                {
                    _scopeControl.Device_Type = DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId);
                    _scopeControl.MaxDevice = 1;
                    _scopeControl.MaxAccessID = 64;
                    _scopeControl.MaxAxis = 2;
                }
                    // Runs for every shown connection, including the SCP case that already called
                    // it inside the chain.
                    _scopeControl.InitSchemaComboBox(false);
                    // For these devices a saved PositionActual schema is switched to
                    // Schadstoffmenge; any other schema is kept.
                    if (_connectClass.DeviceId == "ID_Dev_DSMD" || _connectClass.DeviceId == "ID_Dev_MDSMD" || _connectClass.DeviceId == "ID_Dev_MDSMD_1Axis" || _connectClass.DeviceId == "ID_Dev_SDM" || _connectClass.DeviceId == "ID_Dev_SDUX")
                    {
                        if (_scopeControl.CurrentSchema == ScopeControl.ScopeType.PositionActual)
                        {
                            _scopeControl.CurrentSchema = ScopeControl.ScopeType.Schadstoffmenge;
                        }
                        else
                        {
                            _scopeControl.CurrentSchema = _scopeControl.CurrentSchema;
                        }
                    }
                }
                // Runs even when no connection has been given, so the dialog is still held while
                // the form is visible.
                StartUpdating();
            }
            else
            {
                StopUpdating();
            }
            // Keeps the dialog's flag equal to visibility whichever path ran above.
            if (_dialogForm != null) _dialogForm.IsInScope = Visible;

            // Called last, so VisibleChanged subscribers see the scope already configured and
            // started or held.
            base.OnVisibleChanged(e);
        }

        protected override void OnClosing(CancelEventArgs e)
        {
            // Returning the connection's Transmit_State to Idle ends the scope's transmission
            // before the form disappears.
            if (_connectClass != null)
                _connectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", _connectClass.DeviceId);
            // Cancelling the close and hiding keeps the form and its control alive for reuse; Hide
            // raises OnVisibleChanged, which calls StopUpdating.
            e.Cancel = true;
            Hide();
        }

        private void ScopeControl_OnDeviceChange(byte deviceNo)
        {
            // Reset to neutral defaults first, so factors from a previous device never carry over
            // when neither lookup below finds values.
            _scopeControl.VFactor = _scopeControl.PFactor = 1;
            _scopeControl.Einheit = 5;
            
            // set correct factors for a DCS
            if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", _connectClass.DeviceId))
            {
                // The unit comes from one byte of Device.Cfg and each factor from four bytes read
                // by BitConverter in machine byte order.
                _scopeControl.Einheit = Device.Cfg[2364];
                _scopeControl.PFactor = BitConverter.ToInt32(Device.Cfg, 2348);
                _scopeControl.VFactor = BitConverter.ToInt32(Device.Cfg, 2356);

                // All-zero factors are replaced by 1 and unit 2, so the scope is never scaled by
                // zero.
                if (_scopeControl.PFactor == 0 && _scopeControl.VFactor == 0)
                {
                    _scopeControl.PFactor = 1;
                    _scopeControl.VFactor = 1;
                    _scopeControl.Einheit = 2;
                }
            }

            if ((_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId)) || (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId)))
            {
                // Example: modular device 3 becomes 2, so with current axis 1 the lookup below
                // searches axis ID 2*2+1 = 5.
                deviceNo -= 1; // the modular devices are starting with 1
            }

            // Search in the list of axis for the correct device number
            if (_dialogForm != null && _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => (item.GetAxisID == (deviceNo * 2) + _scopeControl.CurrentActuallAxis)) != null)
            {
                // Axis IDs count two per device; a matching axis entry overrides both the defaults
                // and any DCS values.
                Element speedSlot = _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => (item.GetAxisID == (deviceNo * 2) + _scopeControl.CurrentActuallAxis));
                _scopeControl.PFactor = speedSlot.FaktorPos;
                _scopeControl.VFactor = speedSlot.FaktorSpeed;
                _scopeControl.Einheit = speedSlot.Einheit;
            }
        }

        private void ScopeControl_OnAxisChange(byte axisNo)
        {
            // Schema and axis are saved before factors are recomputed, so the next session reopens
            // on this selection.
            AppInfo.SettingFile.DeviceInterfaceSettings.iScopeSchema = (int)_scopeControl.CurrentSchema;
            AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAxis = _scopeControl.CurrentAxis;

            _scopeControl.VFactor = _scopeControl.PFactor = 1;
            _scopeControl.Einheit = 5;
            // Unlike the device handler, the device comes from the control and the axis from the
            // argument.
            int deviceNo = _scopeControl.CurrentDevice;

            // set correct factors for a DCS
            if (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.DCS", _connectClass.DeviceId))
            {
                // Same DCS reading as in the device handler, with the same offsets and the same
                // zero fallback.
                _scopeControl.Einheit = Device.Cfg[2364];
                _scopeControl.PFactor = BitConverter.ToInt32(Device.Cfg, 2348);
                _scopeControl.VFactor = BitConverter.ToInt32(Device.Cfg, 2356);

                if (_scopeControl.PFactor == 0 && _scopeControl.VFactor == 0)
                {
                    _scopeControl.PFactor = 1;
                    _scopeControl.VFactor = 1;
                    _scopeControl.Einheit = 2;
                }
            }

            if ((_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", _connectClass.DeviceId)) || (_connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", _connectClass.DeviceId)))
            {
                // Example: a Modular200 device 2 becomes 1, so axis 0 maps to axis ID 2 in the
                // search below.
                deviceNo -= 1; // the modular devices are starting with 1
            }

            // Search in the list of axis for the correct device number
            if (_dialogForm != null && _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => (item.GetAxisID == (deviceNo * 2) + axisNo)) != null)
            {
                // When no entry matches, the DCS or default values set above remain in effect.
                Element speedSlot = _dialogForm.DataDoc.AchsBG.TotalAxis.Find(item => (item.GetAxisID == (deviceNo * 2) + axisNo));
                _scopeControl.PFactor = speedSlot.FaktorPos;
                _scopeControl.VFactor = speedSlot.FaktorSpeed;
                _scopeControl.Einheit = speedSlot.Einheit;
            }
        }

        private void ScopeControl_OnAccessIDChange(ScopeControl.ScopeType function, byte accessId)
        {
            // The selected access ID is saved whether or not an axis is found below.
            AppInfo.SettingFile.DeviceInterfaceSettings.bScopeAccessID = _scopeControl.CurrentAccessID;

            // Stays empty for any schema without a case, so such a change never moves the axis.
            var eList = new List<Element>();
            switch (function)
            {
                case ScopeControl.ScopeType.SpeedActual:
                    // SpeedActual and SpeedActualRaw both search SLS supervision elements;
                    // IActualCurrent searches SCA ones.
                    eList = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SLS");
                    break;
                case ScopeControl.ScopeType.IActualCurrent:
                    eList = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SCA");
                    break;
                case ScopeControl.ScopeType.SpeedActualRaw:
                    eList = _dialogForm.DataDoc.Supervision.Elements.FindAll(item => item.Name == "SLS");
                    break;
            }

            if (eList.Exists(item => item.ID == accessId))
            {
                // Element axis IDs start at 0 and the control's axes at 1: an element on axis 0
                // selects axis 1. When several elements share the ID, the first in the list
                // decides.
                _scopeControl.CurrentAxis = (byte)(eList.Find(item => item.ID == accessId).GetAxisID + 1);
            }
        }
    }
}
