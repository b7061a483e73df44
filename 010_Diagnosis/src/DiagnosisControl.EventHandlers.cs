/*
 * Event handlers and helpers for the diagnosis control. AddFunctionBlock pairs each function block
 * with a grid row in FBIndexes. Double-click or Return passes the selected blocks to every
 * listener in m_listeners. Delete and leaving the tab push the value -1 to listeners; Delete also
 * drops the rows. Tab Enter handlers set DisplayMode and refill device combo boxes, whose
 * selections set CurrentDevice or CurrentAccessID. The blink buttons validate their input before
 * calling ConnectClass.SetBlinkDevice.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using System.Xml.Linq;
using ConnectionClassLibrary;

namespace Diagnosis
{
    public partial class DiagnosisControl : UserControl
    {
        public void AddFunctionBlock(FunctionBlockStruct FB)
        {
            FunctionBlockIndex newFunctionBlockIndex = new FunctionBlockIndex();

            // Duplicates are judged by pCnctr alone, so a second block with the same pCnctr adds
            // neither a row nor an entry, even if other fields differ.
            newFunctionBlockIndex.FB = FB;

            //proof,if allready exist in List newFunctionBlockIndex
            if (!FBIndexes.Exists(item => item.FB.pCnctr == FB.pCnctr)  )

                {
                //add New Row in datagridview
                int rowIndex=FunctionBlockdataGridView.Rows.Add(newFunctionBlockIndex.FB.BlockID.ToString(), newFunctionBlockIndex.FB.SymbolAddress, "", newFunctionBlockIndex.FB.Description);

                // The row gets BlockID, SymbolAddress, an empty third cell and Description.
                // Keeping the row reference lets the other handlers map a selected grid row back
                // to its entry by reference comparison.
                newFunctionBlockIndex.row = FunctionBlockdataGridView.Rows[rowIndex];
 
                FBIndexes.Add(newFunctionBlockIndex);
            }


        }

        /**
        *Handles the Double clicked Event of the FunctionBlockView
        * 	finds the Row and sends it to the m_Listeners
        */
        private void FunctionBlockdataGridView_CellMouseDoubleClick(object sender, DataGridViewCellMouseEventArgs e)
        {
            // The event args are never read, which is why the KeyDown handler can call this with
            // null. Every selected row is handled, not only the clicked cell.
            foreach (DataGridViewRow Row in FunctionBlockdataGridView.SelectedRows)
            {
                if(FBIndexes.Exists(item => item.row == Row))
                {
                    // Rows without an entry are skipped; each listener gets one OnSelectBlock call
                    // per matching selected row.
                    foreach (FunctionBlockEvent listener in m_listeners)
                          listener.OnSelectBlock(FBIndexes.Find( item => item.row==Row).FB);
                }
               
            }
        }

        /**
        *Funktion to handle the actions of the FunctionblockView-Datagrid
        * 	Here: remove FunctionBlock-Watch
        */
        private void FunctionBlockdataGridView_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Return)
            {
                FunctionBlockdataGridView_CellMouseDoubleClick(sender, null);
                // Marking the key handled keeps the grid from also processing Return itself.
                e.Handled = true;
            }
            if (e.KeyCode == Keys.Delete)
            {
                /**
                 * Set all Selected Rows to Inval (-1)
                 * and Update FBViews
                 */
                foreach (DataGridViewRow Row in FunctionBlockdataGridView.SelectedRows)
                {
                    // Each selected row that has an entry is sent to listeners with -1 before
                    // removal, so their views show it as invalid.
                    if (FBIndexes.Exists(item => item.row == Row))
                    {
                        FunctionBlockIndex delete = FBIndexes.Find(item => item.row == Row);
                        lock (delete)
                        {
                            delete.FB.Value = -1;
                            // Entries are only flagged here, because removing rows from the grid
                            // while looping over SelectedRows changes that collection; actual
                            // removal follows after the loop.
                            delete.MarkedForRemove = true;
                        }
                        foreach (FunctionBlockEvent listener in m_listeners)
                            listener.OnValueReceive(delete.FB);
                    }

                }
                //Kind of Workaround because of an Datagridview Exception when deleting row within SelectedRows-Loop 
                foreach (FunctionBlockIndex delete in FBIndexes.FindAll(item => item.MarkedForRemove == true))
                {
                    FunctionBlockdataGridView.Rows.Remove(delete.row);
                }
                FBIndexes.RemoveAll(item => item.MarkedForRemove == true);

            }
        }

        /**
         * Function Called when changing Tabs
         * Set all FunctionBlock to Invalid for hinding on other Tabs
         * 
         */
        private void FunctionBlocktabPage_Leave(object sender, EventArgs e)

        {
            
            // Every entry is set to -1 and announced, but entries and rows stay in place, so the
            // blocks remain listed when the tab is shown again.
            foreach(FunctionBlockIndex index in FBIndexes)
            {
               
                    index.FB.Value = -1;

                foreach (FunctionBlockEvent listener in m_listeners)
                    listener.OnValueReceive(index.FB);
            }

        } 

        /**
        *  Important for SpeedEncoder! Takes the current positionOrgA and positionOrgB as Speed StartPos A and StartPos B!
        */
        private void Snapshotbutton_Click(object sender, EventArgs e)
        {

            // Without an encoder the button does nothing and the previous start positions are
            // kept.
            if (SpeedEncoder == null)
            {
                return;
            }
            s_positionOrgA = SpeedEncoder.positionOrgA;
            s_positionOrgB = SpeedEncoder.positionOrgB;
          
        }

        #region SCP

        private void DevicecomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
             // An index of -1 from a cleared selection becomes 255 through the byte cast.
             CurrentDevice = (byte)((ComboBox)sender).SelectedIndex;
        }
        private void LogBooktabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.LogBook;
        }
        private void FBustabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.FBus;
        }
        private void SDDCtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.SDDC;
        }
        private void BlinkDevicetabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.BlinkDevice;

            // The current selection is saved before the list is rebuilt so the chosen device
            // survives re-entering the tab; on first entry the list is empty and index 0 (Master)
            // is used.
            int s = 0;
            if (BlinkDevicecomboBox.Items.Count > 0)
            {
                s = BlinkDevicecomboBox.SelectedIndex;
            }
            BlinkDevicecomboBox.Items.Clear();

            // Master is index 0 and Slave 1 to 8 are indexes 1 to 8, so the index is the device
            // number that ValidateBlinkDeviceInput returns.
            BlinkDevicecomboBox.Items.Add("Master");

            for (int i = 0; i < 8; i++)
            {
                BlinkDevicecomboBox.Items.Add("Slave " + (i + 1).ToString());
            }
            // The list always holds nine items here; a saved index of -1 leaves the selection
            // cleared.
            if (BlinkDevicecomboBox.Items.Count > 0)   //Change SelectedIndex only if required
            {
                BlinkDevicecomboBox.SelectedIndex = s;
            }
        }
        private void BlinkDeviceOnbutton_Click(object sender, EventArgs e)
        {
            int DeviceNbr;
            int Blinckcode;
            // Any validation failure, including no device selected, shows this same message and
            // sends nothing.
            if (!ValidateBlinkDeviceInput(out DeviceNbr, out Blinckcode))
            {
                MessageBox.Show(FastTranslate.Translate("Blink code must be max. 6 digit number!", CLanguageID));
                return;
            }
            ConnectClass.SetBlinkDevice(DeviceNbr, true, Blinckcode);
        }
        private void BlinkDeviceOffbutton_Click(object sender, EventArgs e)
        {
            int DeviceNbr;
            int Blinckcode;
            if (!ValidateBlinkDeviceInput(out DeviceNbr, out Blinckcode))
            {
                MessageBox.Show(FastTranslate.Translate("Blink code must be max. 6 digit number!", CLanguageID));
                return;
            }
            // Switching off sends the same device and code as switching on, with false as the
            // state.
            ConnectClass.SetBlinkDevice(DeviceNbr, false, Blinckcode);
        }

        private bool ValidateBlinkDeviceInput(out int DeviceNbr, out int Blinckcode)
        {
            bool retVal = true;
            DeviceNbr = 0;
            Blinckcode = 0;

            if (BlinkDevicecomboBox.SelectedIndex != -1) DeviceNbr = BlinkDevicecomboBox.SelectedIndex;
            else retVal = false;

            // Empty text is written back as "0", so an empty box is accepted as code 0 and the box
            // then shows 0.
            if (String.IsNullOrEmpty(BlinkDeviceCodetextBox.Text)) BlinkDeviceCodetextBox.Text = "0";
            try
            {
                // Non-numeric text or a value outside the int range throws, and the catch turns
                // that into code 0 and a failed result.
                Blinckcode = System.Convert.ToInt32(BlinkDeviceCodetextBox.Text);
            }
            catch
            {
                Blinckcode = 0;
                retVal = false;
            }
            // Only 0 to 999999 is accepted: "1234567" parses but fails here, as does "-5".
            if (Blinckcode < 0 || Blinckcode > 999999)
            {
                Blinckcode = 0;
                retVal = false;
            }
            // On a bad code DeviceNbr still holds the selected index; callers must check the
            // return value.
            return retVal;
        }

        /// <summary>
        /// epochTime counts seconds since 1970-01-01 UTC and the result stays in UTC. For example,
        /// 86400 gives "00:00:00   02.01.1970", with three spaces between time and date.
        /// </summary>
        public static string EpochTimeToString(UInt32 epochTime)
        {
            string dateTime = "HH:mm:ss   dd.MM.yyyy";
            DateTime dtDateTime = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);
            dtDateTime = dtDateTime.AddSeconds(epochTime);

            return dtDateTime.ToString(dateTime);
        }

        /// <summary>
        /// Each of the three arrays is copied separately; a null array leaves its current values.
        /// Source and target arrays need at least 12 elements.
        /// </summary>
        public void SetSCPAxisParameters(ConnectionClassLibrary.ConnectionConfig.SCPAxisParameters axisParameters)
        {
            if (axisParameters != null)
            {
                if (axisParameters.FactorPos != null)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        SCP_PosFactor[i] = axisParameters.FactorPos[i];
                    }
                }
                if (axisParameters.FactorSpeed != null)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        SCP_SpeedFactor[i] = axisParameters.FactorSpeed[i];
                    }
                }
                if (axisParameters.Einheit != null)
                {
                    for (int i = 0; i < 12; i++)
                    {
                        SCP_Einheit[i] = axisParameters.Einheit[i];
                    }
                }
            }
        }

        private void FSoEEncoderBoxtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.FSoE_EncoderBox;

            // Selecting index 0 below raises SelectedIndexChanged, which sets CurrentAccessID to 1
            // for channel 1.
            FSoEInfo_DevicecomboBox.Items.Clear();
            for (int i = 1; i <= 2; i++)
            {
                FSoEInfo_DevicecomboBox.Items.Add(FastTranslate.Translate("Channel", CLanguageID) + " " + i.ToString());
            }
            if (FSoEInfo_DevicecomboBox.Items.Count > 0)
                FSoEInfo_DevicecomboBox.SelectedIndex = 0;
        }

        private void DiagEncoderBoxtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.Diag_EncoderBox;

            DiagEncoderBox_DevicecomboBox.Items.Clear();
            // Six encoders are listed; index 0 to 5 maps to access ID 1 to 6 in the handler below.
            for (int i = 1; i <= 6; i++)
            {
                DiagEncoderBox_DevicecomboBox.Items.Add(FastTranslate.Translate("Encoder", CLanguageID) + " " + i.ToString());
            }
            if (DiagEncoderBox_DevicecomboBox.Items.Count > 0)
                DiagEncoderBox_DevicecomboBox.SelectedIndex = 0;

        }

        private void AnalogEncoderBoxtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.Analog_EncoderBox;
        }

        private void PerformanceTraceEncoderBoxtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.PerformanceTrace;
        }

        private void DiagEncoderBox_DevicecomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            // Access IDs are 1-based: index 0 gives 1, and a cleared selection (-1) gives 0.
            CurrentAccessID = (byte)(((ComboBox)sender).SelectedIndex+1);
        }
        private void FSoEInfo_DevicecomboBox_SelectedIndexChanged(object sender, EventArgs e)
        {
            CurrentAccessID = (byte)(((ComboBox)sender).SelectedIndex+1);
        }

        private void SMMCtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.SMMC;
        }

        private void FC_SCUtabPage_Enter(object sender, EventArgs e)
        {
            DisplayMode = DisplayModes.FC_SCU;
        }

        #endregion

        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            // The designer components are disposed only when called with disposing true; the base
            // class is always called.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }
    }
   
}
