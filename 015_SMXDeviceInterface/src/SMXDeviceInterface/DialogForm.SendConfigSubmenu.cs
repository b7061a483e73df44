/*
 * Uploads a configuration file to the connected device: after StartDevice and GotoStop it waits
 * and sets the status text, selects a flash sector on Modular devices, and builds an open-file
 * filter from the device type. It then loads the file with HeaderLen, uploads it with the Config
 * command and shows the state code when the upload does not succeed. The menu handler at the end
 * calls Exe_SendConfig, not this method.
 */
using AlneZo;
using System;
using System.Windows.Forms;
namespace SMXDeviceInterface
{
    public partial class DialogForm : Form
    {
        public bool CanExe_SendConfigSubmenu
        {
            // Both the parent send menu and the configuration upload item must be enabled.
            get { return sendToolStripMenuItem.Enabled && UL_configurationToolStripMenuItem.Enabled; }
        }
        public void Exe_SendConfigSubmenu()
        {
            if (!DataDoc.StartDevice(true, false)) return;
            bool SendCmd_Successful = true;
            if (ConnectClass.GotoStop)
            {
                ConnectionClassLibrary.ConnectClass.Wait(1000);
                DataDoc.Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
                // On Modular devices a failed flash-sector command clears the flag, so the rest of
                // the send is skipped without a message.
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    if (!ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId))) SendCmd_Successful = false;
                if (SendCmd_Successful)
                {
                    string extend_filter = "Binary Files|*";
                    // The filter is a single entry whose patterns are joined by a semicolon, for
                    // example "Binary Files|*.CFD100CONF2;*.CFD100CONF1" for Modular; other device
                    // types keep "Binary Files|*".
                    if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        extend_filter = extend_filter + ".CFD100CONF2;*.CFD100CONF1";
                    else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                        extend_filter = extend_filter + ".CFG2;*.CFD";
                    else if ((ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) 
                        || (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)) || (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
                        extend_filter = extend_filter + ".TOC";
                    // The flash sector is set a second time just before loading; if this call
                    // fails, the method returns without any message.
                    if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                        if (!ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId))) return;
                    // HeaderLen is the same value that the configuration read passes to
                    // SavefileRequest.
                    int stateCode = ConnectClass.Upload(DataDoc.LoadfileRequest(extend_filter, ConnectionClassLibrary.ConnectionConfig.HeaderLen), DynEnums.ValueOf("UploadCommand.Config", DeviceId), false);
                    if (stateCode != DynEnums.ValueOf("Upload_State.Success", DeviceId))
                        DiMessageHelper.ShowMessage(FastTranslate.Translate("Configuration Data send state : ", MyParentClass.languageID) + stateCode);
                }
            }
        }
        private void sendConfigToolStripMenuItem_Click(object sender, EventArgs e)
        {
            // This handler calls Exe_SendConfig with (false, null, false) rather than
            // Exe_SendConfigSubmenu.
            Exe_SendConfig(false, null, false);
            this.Focus();
        }
    }
}
