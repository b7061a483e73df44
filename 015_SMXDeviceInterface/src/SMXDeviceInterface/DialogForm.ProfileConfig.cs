/*
 * Sends a profile configuration from a package file to a connected Modular200 device. The user
 * picks a file and the package is loaded. Config.toc is uploaded with the config command. When the
 * package holds SDCProfile.idf, CRC.dat is also decoded into a PMT CRC structure, given a new
 * checksum and sent as a DL_PMT_CRC command. The device state read at the start decides, at the
 * end, whether GotoStop or GotoRun is read. The partial form's Dispose override releases its
 * component container.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;

namespace SMXDeviceInterface
{
	public partial class DialogForm : Form, IDisposable
	{
		public void Exe_SendProfileConfig()
		{
			// The state is captured before any upload so the check at the end compares against the
			// state the device had on entry.
			var currentDeviceState = ConnectClass.Device_State;
			// For any other device type the method does nothing.
			if ((ConnectClass.ConnectedDeviceType == AlneZo.DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)))
			{
				OpenFileDialog opf = new OpenFileDialog();
				opf.DefaultExt = "pak";
				opf.Filter = "All Files|*.*|Patch Files|*.Pak";
				opf.FilterIndex = 2;
				// A cancelled dialog skips loading but still reaches the state check below.
				if (System.Windows.Forms.DialogResult.Cancel != opf.ShowDialog()) {
					if (!(System.IO.File.Exists(opf.FileName))) {
						AlneZo.DiMessageHelper.ShowMessage("No file detected !");
						return;
					}
					SimplePackage.Package package = new SimplePackage.Package();
					int nErr = package.LoadPackage(opf.FileName, null);
					// Only a LoadPackage return of 1 lets the upload continue.
					if (1 == nErr) {
						try {
							if ((package.FileNames().Contains("SDCProfile.idf") || package.FileNames().Contains("SMXProfile.idf"))) {
								byte[] tocbyteArr = package.GetFileContent("Config.toc");
								if (ConnectClass.GotoStop) {
									ConnectionClassLibrary.ConnectClass.Wait(1000);
									DataDoc.Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);
									// A non-success upload result is only reported; the CRC step
									// below still runs.
									int i = ConnectClass.Upload(tocbyteArr, AlneZo.DynEnums.ValueOf("UploadCommand.Config", DeviceId), false);
									if (!(i == AlneZo.DynEnums.ValueOf("Upload_State.Success", DeviceId))) {
										AlneZo.DiMessageHelper.ShowMessage(FastTranslate.Translate("Configuration Data send state : ", MyParentClass.languageID) + i.ToString());
									}
									if (package.FileNames().Contains("SDCProfile.idf")) {
										ConnectionClassLibrary.ConnectClass.Wait(1000);
										DataDoc.Boarding = FastTranslate.Translate("Sending PMT CRC", MyParentClass.languageID);
										ConnectionClassLibrary.ConnectionConfig.Command cmd = new ConnectionClassLibrary.ConnectionConfig.Command(ConnectClass.ConnectedDeviceType, AlneZo.DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId, false);
										byte[] pmtcrcbyteArr = package.GetFileContent("CRC.dat");
										ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular Temp = new ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular();
										// Pinning keeps the array's address fixed while
										// PtrToStructure reads the structure from it.
										GCHandle objHandle = GCHandle.Alloc(pmtcrcbyteArr, GCHandleType.Pinned);
										Temp = (ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular)Marshal.PtrToStructure(objHandle.AddrOfPinnedObject(), typeof(ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Modular));
										objHandle.Free();
										Temp.Send_Mode = 3;
										// The checksum is zeroed first so its old value does not
										// enter the XOR.
										Temp.Checksum = 0;
										uint[] buff = Device.StructureToUIntArray(Temp, 0);
										uint num = 0;
										// Only the first quarter of the words is XORed, e.g. 8
										// words give 2 (buff[0] ^ buff[1]).
										for (int ind = 0; ind < buff.Length / 4; ind++) {
											num = (num ^ buff[ind]);
										}
										Temp.Checksum = num;
										// The structure is marshalled into unmanaged memory,
										// copied into the command packet's data, then the memory
										// is freed.
										IntPtr pintobj = Marshal.AllocHGlobal(Marshal.SizeOf(Temp));
										Marshal.StructureToPtr(Temp, pintobj, true);
										Marshal.Copy(pintobj, cmd.StopModeSendPacket.Data, 0, Marshal.SizeOf(Temp));
										Marshal.FreeHGlobal(pintobj);
										ConnectClass.SendCommand(ref cmd);
									}
								}
							}
						} catch (Exception ex) {
							// Any exception from reading the package or sending is shown to the
							// user instead of propagating.
							AlneZo.DiMessageHelper.ShowMessage("Profile configuration was not sent : " + ex.Message);
						}
					}
				}
				if (currentDeviceState == AlneZo.DynEnums.ValueOf("Device_State.Stop", DeviceId)) {
					if (ConnectClass.GotoStop) {
					}
				} else {
					if (ConnectClass.GotoRun) {
					}
				}
			}
		}

		protected override void Dispose(bool disposing)
		{
			// Disposes the designer's component container only on an explicit dispose, before the
			// base Form cleanup.
			if (disposing && (components != null)) {
				components.Dispose();
			}
			base.Dispose(disposing);
		}
	}
}
