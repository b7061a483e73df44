/// This class maintains (Global) variables that are used 
/// by the DeviceInterface component.

using System.Windows.Forms;
using System;
using System.Linq;
using System.Runtime.InteropServices;
using ConnectionClassLibrary;
using LibSMXReport;
using Diagnosis;
using AlneZo;

namespace SMXDeviceInterface
{
    public partial class DataClass : IDisposable
    {
        /// <summary>
        /// Runs the whole check-and-lock sequence for a device and returns true only after the user
        /// confirms and the device accepts the lock, otherwise false with a translated reason in
        /// error_message. It checks that a project and its CRC table are loaded, starts the device,
        /// checks the firmware version and builds an offset table. It then confirms Stop mode and a
        /// matching device type, uploads the original configuration and the offset table, reads the
        /// CRCs back and restores the earlier Run/Stop state. Finally it shows those CRCs in a
        /// Yes/No dialog and sets the verified flags. The warn flag only controls the warning and
        /// info popups; the confirmation dialog is shown either way, and Boarding carries the
        /// status text for each step.
        /// </summary>
        public bool PMTLockConfigbutton(out string error_message, bool warn = true)
        {
            error_message = "";
            // A project must be loaded first, because the CRC tables, Device_Type and
            // Device.OrgCfg used below all come from it.
            if (MyParentClass.IsConfigLoaded == false)
            {
                error_message = FastTranslate.Translate("No Project loaded !", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }
            
            // checking availability CRCs
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                // The CRC check is picked by the connected device type; if it is neither Compact
                // nor Modular, no CRC table is checked here.
                if (MyParentClass.CRC_Table_Compact == null)
                {
                    error_message = FastTranslate.Translate("CRC not present !", MyParentClass.languageID);
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                if (MyParentClass.CRC_Table_Modular == null)
                {
                    error_message = FastTranslate.Translate("CRC not present !", MyParentClass.languageID);
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    return false;
                }
            }

            // The state before StartDevice is saved so that the same Run or Stop state can be
            // restored once the CRCs have been read.
            int oldState = ConnectClass.Device_State;
            // If StartDevice fails, the method returns false and error_message is still the empty
            // string set above.
            if (!StartDevice(warn, true)) return false;


            Boarding = "Checking Firmware Version ...";

            // check if the firmware version is supporting pmt functions
            int is_support = 0;
            // The version check uses the project's device type, not the connected one. If that
            // type is neither Compact nor Modular, is_support stays 0 and the user is told that
            // device information cannot be retrieved.
            if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {
                is_support = IsSupportVersion(Config.MinPMTSupportVersion_Compact);
            }
            else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                is_support = IsSupportVersion(Config.MinPMTSupportVersion_Modular);
            }

            // IsSupportVersion results: 2 means the firmware is too old for PMT and 0 means no
            // usable answer; any other value lets the procedure go on.
            if (is_support == 2)
            {
                error_message = FastTranslate.Translate("This firmware version does not support PMT functions!", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }
            else if (is_support == 0)
            {
                error_message = FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }

            Boarding = FastTranslate.Translate("Preparing Device ...", MyParentClass.languageID);

            // A 500 pause through ConnectClass.Wait, in whatever units that method uses, comes
            // before the offset table is built.
            ConnectClass.Wait(500);

            int offset_entries = 0;
            // A fresh ReportGenerator is set up for Get_Offset_Table and cleared again once the
            // table is built.
            ReportGen = new ReportGenerator();
            // A null result means the table could not be built. The struct returned here is later
            // marshalled into the bytes sent to the device.
            var offst_table_crc32 = Get_Offset_Table(out offset_entries, false);
            if (offst_table_crc32 == null)
            {
                error_message = FastTranslate.Translate("Cannot generate offset table !", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }
            ReportGen = null;
            // sendState records the result of the configuration upload and, later, the offset
            // table upload; it starts at None.
            UploadState sendState = UploadState.None;

            // After the steps above the device is expected to be in Stop mode; a false GotoStop
            // ends the procedure before anything is uploaded.
            if (!ConnectClass.GotoStop)
            {
                // device should be Stop now. if not , something is wrong
                error_message = FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }

            // check if the dveice type in the project is the same as the one connected
            if (MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType)
            {
                error_message = FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }

            ConnectClass.Wait(1000);

            // First we save the original configuration !
            Boarding = FastTranslate.Translate("Sending Original Configuration", MyParentClass.languageID);

            // original config must not sent on com_pc_500.skip the first 500 bytes
            Byte[] OrgCfg_without_com_orc_500 = new Byte[Device.OrgCfg.Length - ConnectionConfig.HeaderLen];
            // The header block is dropped, so the copy starts at HeaderLen. With a header length
            // of 500, a 1,500-byte OrgCfg gives a 1,000-byte array holding bytes 500 to 1,499. An
            // OrgCfg shorter than HeaderLen would make a negative array size and throw.
            Buffer.BlockCopy(Device.OrgCfg, ConnectionConfig.HeaderLen, OrgCfg_without_com_orc_500, 0, OrgCfg_without_com_orc_500.Length);

            // Compact takes one Upload with Config_Ori. Modular needs a DS_PMT_VALINIT command
            // followed by a raw DS_PMT_VALCFGORI upload, and both must succeed. For any other
            // device type sendState stays None, which fails the check below.
            if (sendState == UploadState.None)
                if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
                {
                    if (ConnectClass.Upload(OrgCfg_without_com_orc_500, DynEnums.ValueOf("UploadCommand.Config_Ori", DeviceId), false)
                       == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                        sendState = UploadState.Success;
                }
                else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                {
                    // send custom commands in preperation for programming new parameters                
                    var command_to_send = new ConnectionConfig.Command(ConnectClass.ConnectedDeviceType,
                        DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId, false);
                    if (ConnectClass.SendCommand(ref command_to_send) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                        if (ConnectClass.UploadRaw(OrgCfg_without_com_orc_500, DynEnums.ValueOf("Command_Code.DS_PMT_VALCFGORI", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                            sendState = UploadState.Success;
                }
            if (sendState != UploadState.Success)
            {
                error_message = FastTranslate.Translate("Cannot send configuration !", MyParentClass.languageID);
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                Boarding = "";
                return false;
            }


            // send offset table to the devive

            Boarding = FastTranslate.Translate("Sending Offset Table", MyParentClass.languageID);

            // The offset table struct is turned into raw bytes: its marshalled size is measured,
            // copied into unmanaged memory and then back into a managed array, and the unmanaged
            // block is freed. Marshal.SizeOf needs the struct to have a defined layout.
            int arraySize = Marshal.SizeOf(offst_table_crc32);
            var objectBytes = new byte[arraySize];
            IntPtr ptr = Marshal.AllocHGlobal(arraySize);
            Marshal.StructureToPtr(offst_table_crc32, ptr, true);
            Marshal.Copy(ptr, objectBytes, 0, arraySize);
            Marshal.FreeHGlobal(ptr);

            // On Modular the offset table goes up as raw DS_PMT_VALOT data, and DS_PMT_VALFIN then
            // asks the device to validate both the configuration and the table.
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))  // for device data
            {
                // store  offset table in cache
                if (sendState == UploadState.Success)
                {
                    if (ConnectClass.UploadRaw(objectBytes, DynEnums.ValueOf("Command_Code.DS_PMT_VALOT", DeviceId)) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    {
                        var command_to_send = new ConnectionConfig.Command(ConnectClass.ConnectedDeviceType,
                            DynEnums.ValueOf("Command_Code.DS_PMT_VALFIN", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId, false);
                        // The reply is read as 6 bytes. Byte 0 is the configuration result and
                        // byte 1 the offset table result, where 1 means valid. Bytes 2–3 hold the
                        // configuration error offset and bytes 4–5 the failing table entry, each
                        // as an Int16.
                        var error = new byte[6];

                        Boarding = "";
                        if (ConnectClass.SendCommand(ref command_to_send) == DynEnums.ValueOf("Command_State.Success", DeviceId)) Array.Copy(command_to_send.RecievePacket.Data, error, 6);
                        else
                        {
                            // After a failed command Transmit_State is set back to Idle so later
                            // transfers are not blocked.
                            ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId); // reset to IDLE state after an error
                            sendState = UploadState.Error;
                            error_message = FastTranslate.Translate("Cannot do validation check!", MyParentClass.languageID);
                            if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                            return false;
                        }
                        
                        ConnectClass.Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId); // reset to IDLE state after the command has finished
                        // Both flags must be 1 to pass. For example, the bytes {1, 0, 0, 0, 3, 0}
                        // on a little-endian machine report only an offset table fault at entry 3.
                        if (error[0] == 1 && error[1] == 1) sendState = UploadState.Success;
                        else
                        {
                            sendState = UploadState.Error;
                            // With warn set, the detailed offsets are put in error_message and the
                            // method returns here. With warn cleared, no detail is built and
                            // control falls through to the generic "Cannot send Offset Table"
                            // failure below.
                            if (warn)
                            {
                                var errormsg = "";
                                if (error[0] == 0) errormsg = FastTranslate.Translate("There is error in configuration validating at offset: ", MyParentClass.languageID) + BitConverter.ToInt16(error, 2).ToString() + Environment.NewLine;

                                if (error[1] == 0) errormsg += FastTranslate.Translate("There is error in Offset Table validating at offset table entry: ", MyParentClass.languageID) + BitConverter.ToInt16(error, 4).ToString();
                                error_message = errormsg;
                                if (errormsg.Length > 0 & warn) AlneZo.DiMessageHelper.ShowMessage(errormsg, "", MessageBoxButtons.OK, MessageBoxIcon.Error);
                                return false;
                            }
                        }
                    }
                    else
                        sendState = UploadState.Error;
                }
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))  // for compact
            {
                // Compact sends the marshalled table through the normal Upload path with the
                // Offset_Table command, and the device does no separate validation step.
                if (ConnectClass.Upload(objectBytes, DynEnums.ValueOf("UploadCommand.Offset_Table", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
                    sendState = UploadState.Success;
                else
                    sendState = UploadState.Error;
            }
            // On Modular this also catches a failed VALOT upload, where sendState is set to
            // Error.
            if (sendState != UploadState.Success)
            {
                // This message and the return below end the procedure whenever either device path
                // did not finish with Success.
                error_message = FastTranslate.Translate("Cannot send Offset Table !", MyParentClass.languageID);
                Boarding = "";
                if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                return false;
            }

            // The CRCs start at 0 and stay 0 in the dialog if the connected type is neither
            // Compact nor Modular.
            UInt32 crc_LDV = 0;
            UInt32 crc_PDV = 0;
            UInt32 crc_PEV = 0;


            // get CRC from device
            if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
            {

                // The CRCs are read back from the device after the upload, so the dialog shows
                // what the device itself computed for LDV, PDV and PEV.
                var theCRC = ConnectClass.Download_CRC_TABLE_Compact();
                if (theCRC == null)
                {
                    error_message = FastTranslate.Translate("Cannot read CRC table !", MyParentClass.languageID);
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }
                crc_LDV = theCRC.CRC_LDV;
                crc_PDV = theCRC.CRC_PDV;
                crc_PEV = theCRC.CRC_PEV;
            }
            else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
            {
                var theCRC = ConnectClass.Download_CRC_TABLE_Modular();
                if (theCRC == null)
                {
                    error_message = FastTranslate.Translate("Cannot read CRC table !", MyParentClass.languageID);
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }
                crc_LDV = theCRC.CRC_LDV;
                crc_PDV = theCRC.CRC_PDV;
                crc_PEV = theCRC.CRC_PEV;
            }


            // The saved Run/Stop state is restored. The results of GotoStop and GotoRun are not
            // checked, so a failed restore does not stop the lock.
            if (oldState == DynEnums.ValueOf("Device_State.Stop", DeviceId))
            {
                if (ConnectClass.GotoStop)
                {
                    // ok
                }
            }
            else
            {
                if (ConnectClass.GotoRun)
                {
                    // ok
                }
            }

            // The translated template is passed to String.Format with five arguments, so a
            // translation must not use a placeholder above {4} or Format throws.
            var Message = String.Format(FastTranslate.Translate("By locking the device you confirm, that the configuration was validated\n" +
 "using the Validation Report and meets all requirements and guidelines.\n\n" +
 "Serial number of the device to be locked:\t{0}\n\nTransfer Count:\t\t\t{1}\n\n" +
 "CRC for the PLC Code LDV:\t\t{2}\nCRC for the parameter data PDV:\t{3}\nCRC for the Offset Table PEV:\t\t{4}\n\n" +
 "By clicking 'Yes' you confirm, that the displayed CRCs match with the corresponding ones in the Validation Report.\n\n" +
 "Set the device to 'locked' now?\n", MyParentClass.languageID), DeviceSerialNumber, DeviceUploadCounter, crc_LDV, crc_PDV, crc_PEV);
            // This confirmation is shown even when warn is false, because locking always needs the
            // user's explicit Yes.
            if (AlneZo.DiMessageHelper.ShowMessage(Message, FastTranslate.Translate("Warning", MyParentClass.languageID), MessageBoxButtons.YesNo, MessageBoxIcon.Information) == DialogResult.Yes)
            {
                // Compact needs only SetConfig_Verified to succeed, while Modular also needs
                // SetProgram_Verified. Both properties are read even if the first one fails.
                bool OK = true;
                if (!ConnectClass.SetConfig_Verified) OK = false;
                if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
                    if (!ConnectClass.SetProgram_Verified) OK = false;
                if (OK)
                {
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Device checked and locked Successfully.", MyParentClass.languageID), "", MessageBoxButtons.OK, MessageBoxIcon.Information);
                    Boarding = "";
                }
                else
                {
                    error_message = FastTranslate.Translate("Cannot check and lock the Device!", MyParentClass.languageID);
                    if (warn) AlneZo.DiMessageHelper.ShowMessage(error_message, "", MessageBoxButtons.OK, MessageBoxIcon.Warning);
                    Boarding = "";
                    return false;
                }
            }
            else // cancel
            {
                // A cancel returns false with a message but shows no further dialog.
                error_message = FastTranslate.Translate("Locking cancelled !", MyParentClass.languageID);
                return false;
            }
            Boarding = "";
            // True is returned only on the confirmed path where every verified flag succeeded.
            return true;
        }
    }
}
