/*
 * Builds an XML export of the project's active parameters and description fields, then writes the
 * project's configuration, offset table and CRC table to the connected device and reads the CRC
 * table back to confirm. BuildPEXML leaves its result in MyParentClass.peXml, and PMTExport calls
 * it before it talks to the device. PMTExport first needs the link to be idle and the project's
 * device type to match the connected hardware, then moves the device to stop mode and uploads each
 * part in a fixed order. At the end it returns the device to its earlier run or stop state.
 * GetReoprtType maps a file name's extension to a report type.
 */
using System;
using System.IO;
using System.Windows.Forms;
using System.Threading;
using System.Runtime.InteropServices;
using System.Xml;
using smx_cfg;
using smx100_cfg;
using ConnectionClassLibrary;
using AlneZo;
using TocExtractor;
using SimplePackage;
using LibSMXReport;
using SMXDeviceInterface.Properties;

using static ConnectionClassLibrary.ConnectionConfig;

namespace SMXDeviceInterface
{
	public partial class DataClass : IDisposable
	{
		/// <summary>
		/// Creates an XML document containing the project Parameters.
		/// </summary>
		/// <remarks></remarks>
		public void BuildPEXML(bool useDynamicDescriptions=false)
		{
			MyParentClass.peXml = new XmlDocument();
			// The root element carries the vendor ID as an attribute, and a comment with the
			// export time follows it. The comment is legal after the root because only elements
			// are limited to one per document.
			MyParentClass.peXml.LoadXml("<PEX VendorID=\"" + MyParentClass.VendorID + "\" > </PEX>\n<!--Created by Pmt-Export: " + DateTime.Now + "-->");
			// The declaration is inserted before the root element so it becomes the document's
			// first node. LoadXml does not add one on its own.
			XmlDeclaration Dc = MyParentClass.peXml.CreateXmlDeclaration("1.0", null, null);
			XmlElement MainNode = MyParentClass.peXml.DocumentElement;
			MyParentClass.peXml.InsertBefore(Dc, MainNode);
			
			// N numbers the parameters in one sequence across all four groups, and inactive
			// parameters do not use up a number. For example, with three active Supervision
			// parameters and two active AchsBG ones, the AchsBG elements get 3 and 4.
			int N = 0;
			foreach (Parameter Param in Supervision.TotalParameters)
			{
				if (Param.Active)
				{
					MainNode.AppendChild(Param.CreateXML(MyParentClass.peXml, N, MyParentClass.languageID));
					N++;
				}
			}
			// The groups are written in this fixed order (Supervision, AchsBG, Timer,
			// Configuration), so N and the element order follow it.
			foreach (Parameter Param in AchsBG.TotalParameters)
			{
				if (Param.Active)
				{
					MainNode.AppendChild(Param.CreateXML(MyParentClass.peXml, N, MyParentClass.languageID));
					N++;
				}
			}
			foreach (Parameter Param in Timer.TotalParameters)
			{
				if (Param.Active)
				{
					MainNode.AppendChild(Param.CreateXML(MyParentClass.peXml, N, MyParentClass.languageID));
					N++;
				}
			}
			foreach (Parameter Param in Configuration.TotalParameters)
			{
				if (Param.Active)
				{
					MainNode.AppendChild(Param.CreateXML(MyParentClass.peXml, N, MyParentClass.languageID));
					N++;
				}
			}
			
			// The Description element is built off to the side and attached to the root only after
			// every field is filled, so it always comes after all the parameter elements.
			XmlNode Desc = MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Description", "");

			if (useDynamicDescriptions)
			{
				// Each dynamic description adds two elements, a value and a lock, named by its own
				// keys.
				foreach (var dyndesc in MyParentClass.Description.DynamicDescriptions)
				{
					Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, dyndesc.XmlValueKey, ""));
					// The element indexer returns the first child with that name. If two dynamic
					// descriptions share a key, both writes land on the first element and the
					// later one stays empty.
					Desc[dyndesc.XmlValueKey].InnerText = dyndesc.Value;
					Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, dyndesc.XmlLockKey, ""));
					Desc[dyndesc.XmlLockKey].InnerText = dyndesc.IsLocked;
				}
			}
			else
			{
				// The fixed layout writes every description field first, followed by a matching
				// lock flag for each field, using the exact element names given here.
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Installation", ""));
				Desc["Installation"].InnerText = MyParentClass.Description.Installation;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Customer", ""));
				Desc["Customer"].InnerText = MyParentClass.Description.Customer;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Supplier", ""));
				Desc["Supplier"].InnerText = MyParentClass.Description.Supplier;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Installer", ""));
				Desc["Installer"].InnerText = MyParentClass.Description.Installer;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Version", ""));
				Desc["Version"].InnerText = MyParentClass.Description.Version;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Phone", ""));
				// Phone1 and Fax1 are written under the names Phone and Fax without a digit, while
				// their siblings keep their numbers.
				Desc["Phone"].InnerText = MyParentClass.Description.Phone1;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Phone2", ""));
				Desc["Phone2"].InnerText = MyParentClass.Description.Phone2;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Phone3", ""));
				Desc["Phone3"].InnerText = MyParentClass.Description.Phone3;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Phone4", ""));
				Desc["Phone4"].InnerText = MyParentClass.Description.Phone4;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "AKZ", ""));
				Desc["AKZ"].InnerText = MyParentClass.Description.AKZ;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Fax", ""));
				Desc["Fax"].InnerText = MyParentClass.Description.Fax1;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Fax2", ""));
				Desc["Fax2"].InnerText = MyParentClass.Description.Fax2;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Fax3", ""));
				Desc["Fax3"].InnerText = MyParentClass.Description.Fax3;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Fax4", ""));
				Desc["Fax4"].InnerText = MyParentClass.Description.Fax4;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FunctionalCharacteristic", ""));
				Desc["FunctionalCharacteristic"].InnerText = MyParentClass.Description.FunctionalCharacteristic;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Desc", ""));
				Desc["Desc"].InnerText = MyParentClass.Description.Desc;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "EndCustomer", ""));
				Desc["EndCustomer"].InnerText = MyParentClass.Description.EndCustomer;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Labelling", ""));
				Desc["Labelling"].InnerText = MyParentClass.Description.Labelling;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Location", ""));
				Desc["Location"].InnerText = MyParentClass.Description.Location;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "InstallerDesc", ""));
				Desc["InstallerDesc"].InnerText = MyParentClass.Description.InstallerDesc;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Configuration", ""));
				Desc["Configuration"].InnerText = MyParentClass.Description.Configuration;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Date", ""));
				Desc["Date"].InnerText = MyParentClass.Description.Date;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Hardware", ""));
				Desc["Hardware"].InnerText = MyParentClass.Description.Hardware;
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "InstallationLock", ""));
				// The lock flags are turned into text with ToString, so the file holds each
				// value's default string form.
				Desc["InstallationLock"].InnerText = MyParentClass.Description.InstallationLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "CustomerLock", ""));
				Desc["CustomerLock"].InnerText = MyParentClass.Description.CustomerLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "SupplierLock", ""));
				Desc["SupplierLock"].InnerText = MyParentClass.Description.SupplierLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "InstallerLock", ""));
				Desc["InstallerLock"].InnerText = MyParentClass.Description.InstallerLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "VersionLock", ""));
				Desc["VersionLock"].InnerText = MyParentClass.Description.VersionLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PhoneLock", ""));
				Desc["PhoneLock"].InnerText = MyParentClass.Description.PhoneLock1.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PhoneLock2", ""));
				Desc["PhoneLock2"].InnerText = MyParentClass.Description.PhoneLock2.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PhoneLock3", ""));
				Desc["PhoneLock3"].InnerText = MyParentClass.Description.PhoneLock3.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PhoneLock4", ""));
				Desc["PhoneLock4"].InnerText = MyParentClass.Description.PhoneLock4.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "AKZLock", ""));
				Desc["AKZLock"].InnerText = MyParentClass.Description.AKZLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FaxLock", ""));
				Desc["FaxLock"].InnerText = MyParentClass.Description.FaxLock1.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FaxLock2", ""));
				Desc["FaxLock2"].InnerText = MyParentClass.Description.FaxLock2.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FaxLock3", ""));
				Desc["FaxLock3"].InnerText = MyParentClass.Description.FaxLock3.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FaxLock4", ""));
				Desc["FaxLock4"].InnerText = MyParentClass.Description.FaxLock4.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "FunctionalCharacteristicLock", ""));
				Desc["FunctionalCharacteristicLock"].InnerText = MyParentClass.Description.FunctionalCharacteristicLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "DescLock", ""));
				Desc["DescLock"].InnerText = MyParentClass.Description.DescLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "EndCustomerLock", ""));
				Desc["EndCustomerLock"].InnerText = MyParentClass.Description.EndCustomerLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "LabellingLock", ""));
				Desc["LabellingLock"].InnerText = MyParentClass.Description.LabellingLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "LocationLock", ""));
				Desc["LocationLock"].InnerText = MyParentClass.Description.LocationLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "InstallerDescLock", ""));
				Desc["InstallerDescLock"].InnerText = MyParentClass.Description.InstallerDescLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "ConfigurationLock", ""));
				Desc["ConfigurationLock"].InnerText = MyParentClass.Description.ConfigurationLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "DateLock", ""));
				Desc["DateLock"].InnerText = MyParentClass.Description.DateLock.ToString();
				Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "HardwareLock", ""));
				Desc["HardwareLock"].InnerText = MyParentClass.Description.HardwareLock.ToString();
			}

			// The PMT action flags, the report type and the device type are written in both
			// description modes.
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTSaveProject", ""));
			Desc["PMTSaveProject"].InnerText = MyParentClass.Description.PMTSaveProject.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTSendConfiguration", ""));
			Desc["PMTSendConfiguration"].InnerText = MyParentClass.Description.PMTSendConfiguration.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTSendPRF", ""));
			Desc["PMTSendPRF"].InnerText = MyParentClass.Description.PMTSendPRF.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTSendPDF", ""));
			Desc["PMTSendPDF"].InnerText = MyParentClass.Description.PMTSendPDF.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTSendSMF", ""));
			Desc["PMTSendSMF"].InnerText = MyParentClass.Description.PMTSendSMF.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTGeneratePMTReport", ""));
			Desc["PMTGeneratePMTReport"].InnerText = MyParentClass.Description.PMTGeneratePMTReport.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTGenerateCompleteReport", ""));
			Desc["PMTGenerateCompleteReport"].InnerText = MyParentClass.Description.PMTGenerateCompleteReport.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTGeneratePMTReportType", ""));
			// The PMTGeneratePMTReportType element is always appended. When the value is null it
			// stays empty rather than being skipped.
			if (MyParentClass.Description.PMTGeneratePMTReportType != null)
				Desc["PMTGeneratePMTReportType"].InnerText = MyParentClass.Description.PMTGeneratePMTReportType.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTLockConfiguration", ""));
			Desc["PMTLockConfiguration"].InnerText = MyParentClass.Description.PMTLockConfiguration.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "PMTAllowCP", ""));
			Desc["PMTAllowCP"].InnerText = MyParentClass.Description.PMTAllowCP.ToString();
			Desc.AppendChild(MyParentClass.peXml.CreateNode(XmlNodeType.Element, "Device", ""));
			// This is the project's own device type, the same value PMTExport later compares with
			// the connected hardware.
			Desc["Device"].InnerText = MyParentClass.Device_Type.ToString();
			
			MainNode.AppendChild(Desc);
			// This is set after the document is built, so it does not affect the LoadXml call
			// above. When the document is later saved, it is written without added indentation.
			MyParentClass.peXml.PreserveWhitespace = true;
		}

		/// <summary>
		/// Exports the current project.
		/// </summary>
		/// <param name="error_message">Error message.</param>
		/// <param name="warn">If set to <c>true</c> warn.</param>
		/// <param name="useDynamicDesc">If set to <c>true</c> enable new description type</param>
		public bool PMTExport(out string error_message, bool warn = true, bool useDynamicDesc = false)
		{
			// A successful export returns true with an empty message. Every failure path below
			// sets a translated message and shows it only when warn is true.
			error_message = "";
			// The link must be idle before anything else happens. On this failure no XML is built
			// and the output name is left unchanged.
			if (ConnectClass.Transmit_State != DynEnums.ValueOf("Transmit_State.Idle", DeviceId))
			{
				error_message = FastTranslate.Translate("Device should be in Idle mode!", MyParentClass.languageID);
				if (warn)
					DiMessageHelper.ShowMessage(error_message);
				return false;
			}

			// This removes the extension from the output file name. The directory part from
			// GetDirectoryNameX is joined straight to the base name, with no separator added here.
			MyParentClass.outputFilename = MyParentClass.GetDirectoryNameX(MyParentClass.outputFilename) + Path.GetFileNameWithoutExtension(MyParentClass.outputFilename);

			// The XML is rebuilt before any device work, so peXml holds the new export even if a
			// later step fails.
			BuildPEXML(useDynamicDesc);
			// The device state is saved before StartDevice so it can be restored once the uploads
			// finish.
			int Old_Device_State = ConnectClass.Device_State;
			// When StartDevice fails, the method returns false and error_message stays empty.
			if (StartDevice(warn, true) == false)
				return false;
			else if (MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType)
			{
				error_message = FastTranslate.Translate("Hardware is not compatible !", MyParentClass.languageID);
				if (warn)
					DiMessageHelper.ShowMessage(error_message);
				return false;
			}
			else
			{
				Boarding = FastTranslate.Translate("Checking Firmware Version ...", MyParentClass.languageID);
				// TempN stays 0 for any device type other than Compact or Modular, which leads to
				// the "cannot be retrieved" failure below.
				int TempN = 0;
				if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					TempN = IsSupportVersion(SMXDeviceInterface.Config.MinPMTSupportVersion_Compact);
				}
				else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					TempN = IsSupportVersion(SMXDeviceInterface.Config.MinPMTSupportVersion_Modular);
				}

				// From IsSupportVersion, 2 is treated as unsupported firmware and 0 as unreadable
				// device information. Any other value lets the export continue.
				if (TempN == 2)
				{
					error_message = FastTranslate.Translate("This firmware version does not support PMT functions!", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					Boarding = "";
					return false;
				}

				if (TempN == 0)
				{
					error_message = FastTranslate.Translate("Device information cannot be retrived!", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					Boarding = "";
					return false;
				}

				// create config
				byte[] Config = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
				// Config is the configuration without its header. For a Cfg of length L, it holds
				// the last L minus HeaderLen bytes.
				Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, Config, 0, Config.Length);

				//calculate CRC
				if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					// For Compact, SetCRC_Compact returns a structure with the CRC filled in,
					// which is turned back into bytes. The next line writes it into Device.Cfg so
					// the later CRC-table step reads the updated CRC from there.
					Config = Device.StructureToByteArray(MyParentClass.SetCRC_Compact(Config));

					//Write CRC to Cfg
					Buffer.BlockCopy(Config, 0, Device.Cfg, ConnectionConfig.HeaderLen, Config.Length);
				}
				else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					// For Modular, both Config and ProgBuffer are updated by reference. Unlike the
					// compact branch, nothing here copies them back into Device.Cfg.
					MyParentClass.SetCRC_Modular(ref Config, ref MyParentClass.ProgBuffer);
				}

				Boarding = FastTranslate.Translate("Preparing Device ...", MyParentClass.languageID);

				int N = 0;
				// Step.1. create offset table
				UploadState UploadSuccess = UploadState.None;
				// If no offset table can be built, the method returns before the device is moved
				// to stop mode.
				PMT_OFFSET_TYPE Offset_Table = Get_Offset_Table(out N, false);
				if (Offset_Table == null)
				{
					error_message = FastTranslate.Translate("Cannot generate offset table !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}

				// Step.2. Upload config
				if (ConnectClass.GotoStop == false)
				{
					error_message = FastTranslate.Translate("Cannot goto Stop mode !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}
				// A short pause follows the switch to stop mode and comes before the first upload.
				ConnectClass.Wait(500);

				Boarding = FastTranslate.Translate("Sending Configuration", MyParentClass.languageID);

				// Compact takes a single configuration upload. Modular selects flash sector 1 for
				// Config and then sector 2 for ProgBuffer. Each Modular step runs only if the one
				// before it succeeded, so any failure leaves UploadSuccess at None.
				if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					// SendCFGData
					if (ConnectClass.Upload(Config, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
						UploadSuccess = UploadState.Success;
				}
				else if (MyParentClass.Device_Type == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					// SendCFGData, boot 1
					if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR1", DeviceId)))
						if (ConnectClass.Upload(Config, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
						// boot 2
						if (ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_SETFLASHSECTOR2", DeviceId)))
							if (ConnectClass.Upload(MyParentClass.ProgBuffer, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
								UploadSuccess = UploadState.Success;
				}

				// Any state other than Success, including the untouched None, counts as failure.
				if (UploadSuccess != UploadState.Success)
				{
					error_message = FastTranslate.Translate("Cannot send configuration !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}

				Boarding = FastTranslate.Translate("Sending Offset Table", MyParentClass.languageID);

				// The offset table structure is copied into a byte array through a temporary
				// unmanaged buffer. Its size comes from its marshalled layout, and the buffer is
				// freed right after the copy.
				Config = new byte[Marshal.SizeOf(Offset_Table)];
				IntPtr ptr = Marshal.AllocHGlobal(Marshal.SizeOf(Offset_Table));
				Marshal.StructureToPtr(Offset_Table, ptr, true);
				Marshal.Copy(ptr, Config, 0, Marshal.SizeOf(Offset_Table));
				Marshal.FreeHGlobal(ptr);

				// The connected type equals the project type here because of the earlier check.
				// Modular selects the offset sector and then uses the normal config upload, while
				// Compact uses its own offset-table upload command.
				if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					//Send Flash Sector
					if (!ConnectClass.SetFlashSector(DynEnums.ValueOf("Command_Code.DS_PMT_OFFSETS", DeviceId)))
						UploadSuccess = UploadState.Error;

					// Send Offset Table
					if (UploadSuccess == UploadState.Success)
					{
						if (ConnectClass.Upload(Config, DynEnums.ValueOf("UploadCommand.Config", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
							UploadSuccess = UploadState.Success;
						else
							UploadSuccess = UploadState.Error;
					}
				}
				else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					//Send Offset Table
					if (ConnectClass.Upload(Config, DynEnums.ValueOf("UploadCommand.Offset_Table", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
						UploadSuccess = UploadState.Success;
					else
						UploadSuccess = UploadState.Error;
				}


				if (UploadSuccess != UploadState.Success)
				{
					error_message = FastTranslate.Translate("Cannot send Offset Table !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}

				Boarding = FastTranslate.Translate("Sending CRC table", MyParentClass.languageID);

				// upload CRC table
				PMT_CRC_Compact CRC_TAB_COMP = new PMT_CRC_Compact();
				PMT_CRC_Modular CRC_TAB_MOD = new PMT_CRC_Modular();
				// A fresh headerless copy of Device.Cfg is taken, so on Compact it already
				// contains the CRC written back earlier.
				Config = new byte[Device.Cfg.Length - ConnectionConfig.HeaderLen];
				Buffer.BlockCopy(Device.Cfg, ConnectionConfig.HeaderLen, Config, 0, Config.Length);

				if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					// The buffer is pinned just long enough to read it as the compact transfer
					// structure, then released.
					GCHandle gc = GCHandle.Alloc(Config, GCHandleType.Pinned);
					SMXTransfer_TYP_NoHeader sdata = (SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure(gc.AddrOfPinnedObject(), typeof(SMXTransfer_TYP_NoHeader));
					gc.Free();
					CRC_TAB_COMP.CRC_AFB = sdata.CRC_Rahmen;
					// The second field holds the bitwise complement of the CRC. For example,
					// 0x1234 is stored with 0xEDCB.
					CRC_TAB_COMP.INV_CRC_AFB = (ushort)~CRC_TAB_COMP.CRC_AFB;
					CRC_TAB_COMP.Send_Mode = (byte)1;
					// The modular structure's mode is also set here, but only the compact
					// structure is sent in this branch.
					CRC_TAB_MOD.Send_Mode = (byte)1;
					Config = new byte[Marshal.SizeOf(CRC_TAB_COMP)];
					ptr = Marshal.AllocHGlobal(Marshal.SizeOf(CRC_TAB_COMP));
					Marshal.StructureToPtr(CRC_TAB_COMP, ptr, true);
					Marshal.Copy(ptr, Config, 0, Marshal.SizeOf(CRC_TAB_COMP));
					Marshal.FreeHGlobal(ptr);
					if (ConnectClass.Upload(Config, DynEnums.ValueOf("UploadCommand.CRC", DeviceId), false) == DynEnums.ValueOf("Upload_State.Success", DeviceId))
						UploadSuccess = UploadState.Success; else UploadSuccess = UploadState.Error;
				}
				else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					// On Modular the CRC comes from the parameter header. It is sent as the data
					// of a DL_PMT_CRC command instead of through Upload.
					GCHandle gc = GCHandle.Alloc(Config, GCHandleType.Pinned);
					SMX_PARAM1_TYPNoHeader sdata = (SMX_PARAM1_TYPNoHeader)Marshal.PtrToStructure(gc.AddrOfPinnedObject(), typeof(SMX_PARAM1_TYPNoHeader));
					gc.Free();
					CRC_TAB_MOD.CRC_AFB = sdata.smx100_param1_Header.crc_param1;
					CRC_TAB_MOD.Send_Mode = 1;

					Command CRC = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId), 0, ConnectClass.CurrentSendMode, DeviceId);
					ptr = Marshal.AllocHGlobal(Marshal.SizeOf(CRC_TAB_MOD));
					Marshal.StructureToPtr(CRC_TAB_MOD, ptr, true);
					Marshal.Copy(ptr, CRC.StopModeSendPacket.Data, 0, Marshal.SizeOf(CRC_TAB_MOD));
					Marshal.FreeHGlobal(ptr);
					if (ConnectClass.SendCommand(ref CRC) == DynEnums.ValueOf("Command_State.Success", DeviceId))
						UploadSuccess = UploadState.Success; else UploadSuccess = UploadState.Error;
				}

				if (UploadSuccess != UploadState.Success)
				{
					error_message = FastTranslate.Translate("Cannot send CRC table !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}

				//double check CRC
				if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
				{
					// The CRC table is read back, and the current and original tables are both set
					// to the same downloaded object. A null result marks the readback as failed.
					MyParentClass.CRC_Table_Compact = MyParentClass.OriCRC_Table_Compact = ConnectClass.Download_CRC_TABLE_Compact();
					if (MyParentClass.OriCRC_Table_Compact != null)
						UploadSuccess = UploadState.Success;
					else
						UploadSuccess = UploadState.Error;
				}
				else if (ConnectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
				{
					MyParentClass.CRC_Table_Modular = MyParentClass.OriCRC_Table_Modular = ConnectClass.Download_CRC_TABLE_Modular();
					if (MyParentClass.OriCRC_Table_Modular != null)
						UploadSuccess = UploadState.Success;
					else
						UploadSuccess = UploadState.Error;
				}

				// The serial number is sent only over TCP, and only after a successful readback.
				if (ConnectClass.Connection_Media == DynEnums.ValueOf("Connect_Media.TCP", DeviceId) && UploadSuccess == UploadState.Success)
					ConnectClass.Request_SendSerial(DeviceSerialNumber);

				// reset old device-state
				if (Old_Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
				{
					if (!ConnectClass.GotoStop)
					{ }
				}
				else
				{
					if (!ConnectClass.GotoRun)
					{ }
				}

				// A readback failure is reported only after the device state has been restored.
				if (UploadSuccess != UploadState.Success)
				{
					error_message = FastTranslate.Translate("Cannot read CRC table !", MyParentClass.languageID);
					if (warn)
						DiMessageHelper.ShowMessage(error_message);
					return false;
				}

				return true;
			}
		}

		/// <summary>
		/// The extension check ignores case, so ".pdf" and ".PDF" both give PDF. A name with no
		/// extension, or any other extension, gives VOID. A null name throws at ToUpper, because
		/// GetExtension returns null for it.
		/// </summary>
		public static ReportGenerator.ReportType GetReoprtType(string filename)
		{
		    switch (Path.GetExtension(filename).ToUpper())
		    {
		        case ".XLSX":
		            return ReportGenerator.ReportType.XLSX;
		        case ".PDF":
		            return ReportGenerator.ReportType.PDF;
		        default:
		            return ReportGenerator.ReportType.VOID;
		    }
		}
	}
}
