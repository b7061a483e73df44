/*
 * A tabbed diagnosis user control that holds a device connection and keeps the user's axis, access
 * ID and device selection in step with it. Setting CurrentAxis, CurrentAccessID or CurrentDevice
 * stores the value, forwards it to ConnectClass when a connection of the matching kind exists, and
 * raises the matching change event. MaxAxis and MaxDevice rebuild the selectable lists and then
 * call Refresh_Info, which re-runs the Enter handler of the visible tab so that tab reloads its
 * data. Optional tab pages appear only after their Activate method is called, and LanguageID
 * re-translates the captions. SetConnection should come before the selection setters, because they
 * forward nothing while ConnectClass is null; CloseConnection idles the device and then drops the
 * connection.
 */
using System;
using ConnectionClassLibrary;
using System.Threading;
using System.Text;
using System.Windows.Forms;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl, IDisposable
    {
        public bool ExtendedPI = false;
        public void ActivateLogBook()
        {
            // Controls.Add appends the page after the pages already in DiagtabControl, so the
            // order of the Activate calls sets the order of these optional tabs.
            this.DiagtabControl.Controls.Add(LogBooktabPage);
        }
        public void ActivateFBus()
        {
            this.DiagtabControl.Controls.Add(FBustabPage);
        }
        public void ActivateSDDCInfo()
        {
            this.DiagtabControl.Controls.Add(SDDCtabPage);
        }
        public void ActivateBlinkDevice()
        {
            this.DiagtabControl.Controls.Add(BlinkDevicetabPage);
        }

        
        /// <summary>
        /// Holds a zero-based device number. Unlike the axis and access ID values, it is passed to
        /// SetActiveDevice and OnDeviceChange without subtracting one.
        /// </summary>
        private byte CurrentDeviceIDValue;
       
        /// <summary>
        /// Null means no connection. HasConnection, DeviceId and the selection setters all test it
        /// before using it, and CloseConnection sets it back to null.
        /// </summary>
        public ConnectionClassLibrary.ConnectClass ConnectClass;

        System.Threading.Thread DiagRefresh;

        private int PrfCrc=0;
        private int SmfCrc=0;
      
        private int CLanguageID = 0;
        private DisplayModes DisplayMode;

        public int Chronometer = 0;

        private int s_positionOrgA = 0;
        private int s_positionOrgB = 0;

        private System.ComponentModel.IContainer components;
        /// <summary>
        /// Refresh_Info reads SelectedTab on this control to choose which tab to reload, and the
        /// Activate methods add their pages to it.
        /// </summary>
        private System.Windows.Forms.TabControl DiagtabControl;
        private System.Windows.Forms.TabPage ProcessImgtabPage;
        private System.Windows.Forms.TableLayoutPanel ProcessImagetableLayoutPanel;
        private System.Windows.Forms.Label PIIDlabel;
        private System.Windows.Forms.DataGridView PAEdataGridView;
        private System.Windows.Forms.Label PITickerlabel;
        private System.Windows.Forms.TabPage SystemInfotabPage;
        private System.Windows.Forms.DataGridView SystemInfodataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn SIDescriptiondataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SIValuedataGridViewTextBoxColumn;
        private System.Windows.Forms.TabPage EncoderPositiontabPage;
        private System.Windows.Forms.TableLayoutPanel EncoderPositiontableLayoutPanel;
        private System.Windows.Forms.DataGridView EncPositiondataGridView;
        private System.Windows.Forms.Panel EncoderPositionConfigpanel;
        /// <summary>
        /// MaxAxis fills this with one entry per axis, numbered from 1, and then selects the first
        /// entry.
        /// </summary>
        public System.Windows.Forms.ComboBox AxiscomboBox;
        private System.Windows.Forms.Label Axislabel;
        private System.Windows.Forms.TabPage EncoderInterfacetabPage;
        private System.Windows.Forms.DataGridView EncInterfacedataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn1;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn2;
        private System.Windows.Forms.Timer Statustimer;
        private System.Windows.Forms.TabPage PMTInfotabPage;
        private System.Windows.Forms.DataGridView PMTInfodataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn5;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn6;
        private System.Windows.Forms.TabPage FunctionBlocktabPage;
        private System.Windows.Forms.DataGridView FunctionBlockdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn8;
        private System.Windows.Forms.DataGridViewTextBoxColumn BlkIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SymbolAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn7;
        private System.Windows.Forms.DataGridViewTextBoxColumn FP_BlkIDColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FP_SymbolAddressColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FP_ValueColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FP_DescriptionColumn;
        private System.Windows.Forms.TabPage AlarmMutingtabPage;
        private System.Windows.Forms.DataGridView AlarmMutingdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn9;
        private System.Windows.Forms.DataGridViewTextBoxColumn Active;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn10;
        private System.Windows.Forms.DataGridViewTextBoxColumn Alarm;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAEIdx;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAEName;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAEValue;
        private System.Windows.Forms.TableLayoutPanel ProcessDatatableLayoutPanel;
        private System.Windows.Forms.DataGridView ProcessDatadataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn11;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn12;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn13;
        private System.Windows.Forms.Label ProcessDatalabel;
        private System.Windows.Forms.SplitContainer ProcesssplitContainer;
        private System.Windows.Forms.TabPage PRFSMFtabPage;
        private System.Windows.Forms.DataGridView PrfSmfdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn14;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn15;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn3;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn4;
        private System.Windows.Forms.DataGridViewTextBoxColumn Snapshot;
        private System.Windows.Forms.DataGridViewTextBoxColumn Distance;
        private System.Windows.Forms.Button Snapshotbutton;
        private System.Windows.Forms.TabPage FirmwareInfotabPage;
        private System.Windows.Forms.DataGridView FirmwareInfodataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn16;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn17;
        /// <summary>
        /// The device combo boxes on the encoder and firmware tabs are public so the host can fill
        /// them or read their selection.
        /// </summary>
        public System.Windows.Forms.ComboBox EncoderPosition_DevicecomboBox;
        private System.Windows.Forms.Label EncoderPosition_Devicelabel;
        private System.Windows.Forms.TableLayoutPanel EncoderInterfaceLayoutPanel;
        private System.Windows.Forms.Panel EncoderInterfaceConfigpanel;
        public System.Windows.Forms.ComboBox EncoderInterface_DevicecomboBox;
        private System.Windows.Forms.Label EncoderInterface_Devicelabel;
        private System.Windows.Forms.TableLayoutPanel FirmwareInfoLayoutPanel;
        private System.Windows.Forms.Panel FirmwareInfoConfigpanel;
        public System.Windows.Forms.ComboBox FirmwareInfo_DevicecomboBox;
        private System.Windows.Forms.Label FirmwareInfo_Devicelabel;
        /// <summary>
        /// This page and the FBus, SDDC and BlinkDevice pages are shown only after ActivateLogBook,
        /// ActivateFBus, ActivateSDDCInfo or ActivateBlinkDevice adds them to DiagtabControl.
        /// </summary>
        private System.Windows.Forms.TabPage LogBooktabPage;
        private System.Windows.Forms.DataGridView LogBookdataGridView;
        private System.Windows.Forms.TabPage FBustabPage;
        private System.Windows.Forms.DataGridView FBusdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn AddressdataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FSoEStatusdataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn FSoEAdrdataGridViewTextBoxColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn MasterColumn;
        private System.Windows.Forms.DataGridViewTextBoxColumn SlaveColumn;
        private System.Windows.Forms.TabPage SDDCtabPage;
        private System.Windows.Forms.TableLayoutPanel SDDC_tableLayoutPanel;
        private System.Windows.Forms.Panel SDDCpanel;
        private System.Windows.Forms.TextBox SDDC_ErrorNumbertextBox;
        private System.Windows.Forms.TextBox SDDC_DevNrErrortextBox;
        private System.Windows.Forms.TextBox SDDC_BusStatustextBox;
        private System.Windows.Forms.Label SDDC_BusErrorlabel;
        private System.Windows.Forms.Label SDDC_BusStatuslabel;
        private System.Windows.Forms.TableLayoutPanel SDDC_DatatableLayoutPanel;
        private System.Windows.Forms.DataGridView SDDC_DevicedataGridView;
        private System.Windows.Forms.TabPage BlinkDevicetabPage;
        private System.Windows.Forms.TableLayoutPanel BlinkDevicetableLayoutPanel;
        private System.Windows.Forms.Panel BlinkDevicepanel;
        private System.Windows.Forms.Button BlinkDeviceOffbutton;
        private System.Windows.Forms.Button BlinkDeviceOnbutton;
        private System.Windows.Forms.TextBox BlinkDeviceCodetextBox;
        private System.Windows.Forms.ComboBox BlinkDevicecomboBox;
        private System.Windows.Forms.Label BlinkDeviceCodelabel;
        private System.Windows.Forms.Label BlinkDevicedvclabel;
        private System.Windows.Forms.DataGridView PAAdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAAIdx;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAAName;
        private System.Windows.Forms.DataGridViewTextBoxColumn PAAValue;
        private System.Windows.Forms.DataGridViewTextBoxColumn SlaveNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn ConfiguredDeviceType;
        private System.Windows.Forms.DataGridViewTextBoxColumn RegisteredBusDevice;
        private System.Windows.Forms.DataGridViewTextBoxColumn SerialNumber;
        private System.Windows.Forms.DataGridViewTextBoxColumn Error;
        private System.Windows.Forms.TabPage FSoEEncoderBoxtabPage;
        private System.Windows.Forms.DataGridView FSoEdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn20;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn21;
        private System.Windows.Forms.TabPage DiagEncoderBoxtabPage;
        private System.Windows.Forms.DataGridView EncoderBoxDiagnosedataGridView;
        private System.Windows.Forms.TabPage AnalogEncoderBoxtabPage;
        private System.Windows.Forms.TabPage PerformanceTraceEncoderBoxtabPage;
        private System.Windows.Forms.DataGridView AnalogEBoxdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn24;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn25;
        private System.Windows.Forms.DataGridView PerformanceTracedataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn26;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn27;
        private System.Windows.Forms.TableLayoutPanel EncoderDiagtableLayoutPanel;
        private System.Windows.Forms.Panel EncoderDiagCofigPanel;
        public System.Windows.Forms.ComboBox DiagEncoderBox_DevicecomboBox;
        private System.Windows.Forms.Label DiagEncoderBox_Devicelabel;
        private System.Windows.Forms.TableLayoutPanel FSoEtableLayoutPanel;
        private System.Windows.Forms.Panel FSoEConfigpanel;
        public System.Windows.Forms.ComboBox FSoEInfo_DevicecomboBox;
        private System.Windows.Forms.Label FSoEInfo_Devicelabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn22;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn23;
        private System.Windows.Forms.TabPage SMMCtabPage;
        private System.Windows.Forms.TableLayoutPanel SMMC_HeadertableLayoutPanel;
        private System.Windows.Forms.TableLayoutPanel SMMC_DatatableLayoutPanel;
        private System.Windows.Forms.DataGridView SMMC_DevicedataGridView;
        private System.Windows.Forms.Panel SMMCpanel;
        private System.Windows.Forms.TextBox SMMC_ProvidertextBox;
        private System.Windows.Forms.Label SMMC_Providerlabel;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn28;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn29;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn30;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn31;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn32;
        private System.Windows.Forms.DataGridViewTextBoxColumn ErrorFirst;
        private System.Windows.Forms.DataGridViewTextBoxColumn ErrorCount;
        private System.Windows.Forms.TabPage FC_SCUtabPage;
        private System.Windows.Forms.DataGridView FC_SCUdataGridView;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn33;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn34;
        private System.Windows.Forms.DataGridViewTextBoxColumn Timehb;
        private System.Windows.Forms.DataGridViewTextBoxColumn LogIndex;
        private System.Windows.Forms.DataGridViewTextBoxColumn Time;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn19;
        private System.Windows.Forms.DataGridViewTextBoxColumn dataGridViewTextBoxColumn18;
        private System.Windows.Forms.DataGridViewTextBoxColumn Status;

        /// <summary>
        /// Appends the handler to m_listeners without checking whether it is already there.
        /// </summary>
        public void BlockValueAddListener(FunctionBlockEvent evt)
        {
            m_listeners.Add(evt);
        }
        /// <summary>
        /// Reads and writes the unit value stored in CurrentEnheit. The setter only stores the
        /// value and does not refresh any grid.
        /// </summary>
        public short Einheit
        {
            get
            {
                return CurrentEnheit;
            }

            set
            {
                CurrentEnheit = value;
                int counter = EncPositiondataGridView.Rows.Count;
            }
        }
        /// <summary>
        /// Write-only. Assigning a connection sends nothing to the device. HasConnection and
        /// DeviceId reflect the new value at once, and later selection changes are forwarded to it.
        /// </summary>
        public ConnectionClassLibrary.ConnectClass SetConnection
        {
            set
            {
                ConnectClass = value;
            }
        }

        /// <summary>
        /// Expects ConnectClass to be set, because the IsIdle check dereferences it. Hold is raised
        /// before the device is idled. The finally block clears ConnectClass even when TryIdle
        /// throws, so afterwards HasConnection is false and the selection setters stop forwarding
        /// to the device.
        /// </summary>
        public void CloseConnection()
        {
            Hold = true;
          try
          {
            if (!ConnectClass.IsIdle)
            {
              ConnectClass.TryIdle();
            }
          }
          finally
          {
            ConnectClass = null;
          }
        }
        /// <summary>
        /// Returns null when there is no connection. Its value is passed as the second argument to
        /// DynEnums.ValueOf when the setters work out which device type is connected.
        /// </summary>
        private string DeviceId
        {
          get
          {
            if (null == ConnectClass)
            { return null; }
            return ConnectClass.DeviceId;
          }
        }
        
        public bool HasConnection
        {
            get
            {
                return ConnectClass != null;
            }
        }

        /// <summary>
        /// Zero-based form of the one-based axis value. For example, CurrentAxis 3 gives 2.
        /// </summary>
        public int CurrentActuallAxis
        {
            get
            {
                return CurrentAxisIDValue - 1;
            }
        }

        /// <summary>
        /// Takes a one-based access ID. The value is stored first, then sent to the device only
        /// when an EncoderBox is connected, and the event always receives the value minus one. For
        /// example, setting 2 with an EncoderBox connected calls SetEBAccessID(2) and then raises
        /// OnAccessIDChange(1).
        /// </summary>
        public byte CurrentAccessID
        {
            get
            {
                return CurrentAccessIDValue;
            }
            set
            {
                // Because value is a byte, only 0 is rejected here. A rejected value is dropped
                // without changing the stored ID or raising the event.
                if (1 > value)
                { return; }

                this.CurrentAccessIDValue = value;
                // The null check comes first, so ConnectedDeviceType is read only when a
                // connection exists. A connection of another device type keeps its current access
                // ID.
                if ((ConnectClass != null) && (ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
                { ConnectClass.SetEBAccessID(CurrentAccessIDValue); }

                // Raised even without a connection, so listeners see the new selection while
                // disconnected.
                if (OnAccessIDChange != null)
                    OnAccessIDChange((byte)(CurrentAccessIDValue-1));
            }
        }

        /// <summary>
        /// Same flow as CurrentAccessID, except that the ID is forwarded through SetAccessID and
        /// only when the connected type is Modular. For example, setting 1 on a Modular connection
        /// calls SetAccessID(1) and raises OnAxisChange(0).
        /// </summary>
        public byte CurrentAxis
        {
            get
            {
                return CurrentAxisIDValue;
            }
            set
            {
                if (1 > value)
                { return; }

                this.CurrentAxisIDValue = value;
                // Connections of any other device type keep their access ID, but the event below
                // still fires.
                if ((ConnectClass != null) && (ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)))
                { ConnectClass.SetAccessID(CurrentAxisIDValue); }

                if(OnAxisChange != null)
                    OnAxisChange((byte)(CurrentAxisIDValue-1));
            }
        }

        /// <summary>
        /// Write-only. It rebuilds the axis combo box with entries numbered from 1 and then reloads
        /// the visible tab. For example, a value of 3 gives the translated word for Axis followed
        /// by 1, 2 and 3. A value of 0 or less leaves the combo box empty and nothing selected.
        /// </summary>
        public int MaxAxis
        {
            set
            {
                // The list is cleared first, so calling this again replaces the entries instead of
                // adding to them.
                this.AxiscomboBox.Items.Clear();
                for (int i = 1; i <= value; i++)
                {
                        this.AxiscomboBox.Items.Add(FastTranslate.Translate("Axis", CLanguageID) + " " + i.ToString());
                }
                if (this.AxiscomboBox.Items.Count > 0)
                {
                    // Assigning SelectedIndex raises the combo box's SelectedIndexChanged event,
                    // so any handler wired to it runs before Refresh_Info.
                    AxiscomboBox.SelectedIndex = 0;
                }
                this.Refresh_Info();
            }
        }

        /// <summary>
        /// Zero-based device selection. Whenever a connection exists it is forwarded to
        /// SetActiveDevice, whatever the device type, and the event receives the same value
        /// unchanged.
        /// </summary>
        public byte CurrentDevice
        {
            get
            {
                return CurrentDeviceIDValue;
            }
            set
            {
                if (0 > value)
                { return; }

                this.CurrentDeviceIDValue = value;
                if (ConnectClass != null)
                { ConnectClass.SetActiveDevice((int)CurrentDeviceIDValue); }

                if (OnDeviceChange != null)
                    OnDeviceChange(CurrentDeviceIDValue);
            }
        }

        /// <summary>
        /// Write-only. It rebuilds Devices with names numbered from 0, unlike the axis entries, and
        /// then reloads the visible tab. For example, 2 gives Device 0 and Device 1 in the current
        /// language, and 0 or less leaves Devices empty.
        /// </summary>
        public int MaxDevice
        {
            set
            {
                Devices.Clear();
                for (int i = 0; i < value; i++)
                {
                    Devices.Add(FastTranslate.Translate("Device", CLanguageID) + " " + i.ToString());
                }
                this.Refresh_Info();
            }
        }

        //Kick the Enter event of the selected tab again to relaod data
        public void Refresh_Info()
        {
            // Only one tab can be selected, so at most one of these three calls runs. Other
            // selected tabs are not reloaded. The handlers get a null sender and a new EventArgs,
            // so they must not rely on the sender.
            if (DiagtabControl.SelectedTab == EncoderPositiontabPage) EncoderPositiontabPage_Enter(null, new System.EventArgs());
            if (DiagtabControl.SelectedTab == EncoderInterfacetabPage) EncoderInterfacetabPage_Enter(null, new System.EventArgs());
            if (DiagtabControl.SelectedTab == FirmwareInfotabPage) FirmwareInfotabPage_Enter(null, new System.EventArgs());
        }

        /// <summary>
        /// The setter translates the tab captions, the axis and device labels and the control's own
        /// Text into the new language. It does not touch entries already in AxiscomboBox or
        /// Devices, which keep their old wording until MaxAxis or MaxDevice is set again.
        /// </summary>
        public int LanguageID
        {
            get
            {
                return CLanguageID;
            }
            set
            {
                CLanguageID = value;

                // Each caption is translated from its fixed English key with FastTranslate, so the
                // key text must stay unchanged for translation lookups to match.
                ProcessImgtabPage.Text = FastTranslate.Translate("Process Img", CLanguageID);

                SystemInfotabPage.Text = FastTranslate.Translate("System Info", CLanguageID);
               
                PMTInfotabPage.Text = FastTranslate.Translate("PMT Info", CLanguageID);

                FunctionBlocktabPage.Text = FastTranslate.Translate("Function Block", CLanguageID);

                EncoderPositiontabPage.Text = FastTranslate.Translate("Encoder Position", CLanguageID);
                
                EncoderInterfacetabPage.Text = FastTranslate.Translate("Encoder Interface", CLanguageID);
               
                FirmwareInfotabPage.Text = FastTranslate.Translate("Firmware Info", CLanguageID);

                FSoEEncoderBoxtabPage.Text = FastTranslate.Translate("FSoE", CLanguageID);
               
                DiagEncoderBoxtabPage.Text = FastTranslate.Translate("EncoderBox Diagnosis", CLanguageID);
                
                AnalogEncoderBoxtabPage.Text = FastTranslate.Translate("EncoderBox Analog", CLanguageID);
               
                PerformanceTraceEncoderBoxtabPage.Text = FastTranslate.Translate("Performance Trace", CLanguageID);
                
                FC_SCUtabPage.Text = FastTranslate.Translate("Communication Channel", CLanguageID);

                Axislabel.Text = FastTranslate.Translate("Axis", CLanguageID);

                // The chained assignment gives all three device labels the same translated text.
                EncoderPosition_Devicelabel.Text = EncoderInterface_Devicelabel.Text = FirmwareInfo_Devicelabel.Text = FastTranslate.Translate("Device", CLanguageID);

                // Sets the control's own Text, which the host can show as a title.
                this.Text = FastTranslate.Translate("Diagnosis", CLanguageID);
            }
        }

        /// <summary>
        /// Raised by the CurrentAccessID setter with the stored one-based access ID minus one.
        /// </summary>
        public event AccessIDEventHandler OnAccessIDChange;
        public delegate void AccessIDEventHandler(byte axis);

        /// <summary>
        /// Raised by the CurrentAxis setter with the zero-based axis, the same number
        /// CurrentActuallAxis returns.
        /// </summary>
        public event AxisEventHandler OnAxisChange;
        public delegate void AxisEventHandler(byte axis);

        /// <summary>
        /// Raised by the CurrentDevice setter with the stored device number, which is zero-based
        /// and not adjusted.
        /// </summary>
        public event DeviceEventHandler OnDeviceChange;
        public delegate void DeviceEventHandler(byte device);
    }
}
