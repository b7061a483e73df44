/*
 * Builds a validation report from a device configuration and moves configurations between the
 * device and the loaded project. Validation either reads the configuration, program, PRF and SMF
 * blocks back from the connected device or, in Direct mode, takes them from the in-memory project
 * after recomputing its CRCs. It then feeds them, with the report definition and parameter XML,
 * into a fresh ReportGenerator and stores the output in MyParentClass.ValidationReport.
 * UploadCurrentConfiguration sends the project to the device, and Readback replaces the project
 * configuration with the device's. All of these go through StartDevice, put the device in Stop
 * mode, and use Device.Cfg, whose first ConnectionConfig.HeaderLen bytes are a header that is
 * stripped before sending or parsing.
 */
using ConnectionClassLibrary;
using LibSMXReport;
using Scope;
using AlneZo;
using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using System.Xml;
using TocExtractor;

namespace SMXDeviceInterface {
	public partial class DataClass : IDisposable {

		/// <summary>
		/// Returns true only when the report was generated and, if warn is set, saved and opened.
		/// Each failure sets error_message, shows it when warn is true and returns false.
		/// </summary>
		public bool Validation( ReportGenerator.ReportType RType, out string error_message, bool warn = true, bool Direct = false, bool useDynamicDesc = false, SharedEnums.ReportFileType? fileType = null ) {
			// Cleared first so that a failed run leaves no report or file name from an earlier
			// call.
			MyParentClass.ValidationReport = null;
			MyParentClass.ValidationReportFileName = "";

			ReportGen = new ReportGenerator();

			error_message = "";

			if ( Direct == false ) {
				if ( ConnectClass.Connection_State != DynEnums.ValueOf( "Connect_State.Connected", DeviceId ) ) {
					ConnectClass.Connect();
				}
				MyParentClass.Device_Type = ConnectClass.ConnectedDeviceType;
				// read back device status
				int state = ConnectClass.Device_State;
				if ( StartDevice( warn, true ) == false ) {
					return false;
				}
				// read state
				if ( GetDeviceInfo( true ) == false ) {
					error_message = FastTranslate.Translate( "Device information cannot be retrived!", MyParentClass.languageID );
					if ( warn )
						DiMessageHelper.ShowMessage( error_message );
					return false;
				}
				if ( ConnectClass.GotoStop == false ) {
					error_message = FastTranslate.Translate( "Cannot goto Stop mode !", MyParentClass.languageID );
					if ( warn )
						DiMessageHelper.ShowMessage( error_message );
					return false;
				}
				// A fixed 500 ms pause after switching to Stop, before the first download request.
				ConnectClass.Wait( 500 );

				// read configuration
				Boarding = FastTranslate.Translate( "Reading Configuration", MyParentClass.languageID );
				byte[] Cfg = null;
				Cfg = ConnectClass.Download( DynEnums.ValueOf( "Command_Code.DL_REQDATABLOCK_CFG", DeviceId ), 0 );
				if ( Cfg == null ) {
					error_message = FastTranslate.Translate( "Cannot read back device configuration!", MyParentClass.languageID );
					if ( warn )
						DiMessageHelper.ShowMessage( error_message );
					return false;
				}
				// The TOC-based device types (EncoderBox, SCP, Modular200) have their
				// configuration parsed here, and their CRC is added as a report setting.
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.EncoderBox", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.SCP", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular200", DeviceId ) ) {
					// copy data from TOC buffer
					if ( Device.Cfg == null || Device.Cfg.Length < Cfg.Length + ConnectionConfig.HeaderLen ) {
						Device.Cfg = new byte[ Cfg.Length + ConnectionConfig.HeaderLen ];
					}

					Buffer.BlockCopy( Cfg, 0, Device.Cfg, ConnectionConfig.HeaderLen, Cfg.Length );

					TocHead CRCTest = new TocHead();
					Stream stream = new MemoryStream( Cfg, 0, Cfg.Length );
					BinaryReader reader = new BinaryReader( stream );

					// The class-id map and header parser are initialised from the parameter XML
					// before ReadRecurently, which fills ReportGen while it walks the TOC.
					ClassIdToClassName.InitializeClassIdToClassNameMap( MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement );
					ClassIdToClassName.InitializecHeaderParser();

					CRCTest.ReadRecurently( reader, ReportGen, 0 );
					ReportGen.AddSetting( "CRC Device Config", CRCTest.Get_CRC() );

				}

				//read program toc
				Boarding = FastTranslate.Translate( "Reading Program", MyParentClass.languageID );

				byte[] prog = null;
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
					// Only Modular devices have a separate program block, read with the
					// flash-sector-2 code as the second argument.
					prog = ConnectClass.Download( DynEnums.ValueOf( "Command_Code.DL_REQDATABLOCK_CFG", DeviceId ), DynEnums.ValueOf( "Command_Code.DS_SETFLASHSECTOR2", DeviceId ) );
					if ( prog == null ) {
						error_message = FastTranslate.Translate( "Cannot read back device program!", MyParentClass.languageID );
						if ( warn )
							DiMessageHelper.ShowMessage( error_message );
						return false;
					}
				}


				// prepare output stream
				bool PRF_ON = false;
				bool SMF_ON = false;

				// For Compact devices the raw bytes are pinned and marshalled onto the
				// configuration struct. A non-zero PRF or SMF General_flags marks that block as
				// present. The handle is freed straight after reading.
				if ( ConnectClass.ConnectedDeviceType == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
					GCHandle cfg = GCHandle.Alloc( Cfg, GCHandleType.Pinned );
					smx_cfg.SMXTransfer_TYP_NoHeader ConfigTransfer = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure( cfg.AddrOfPinnedObject(), typeof( smx_cfg.SMXTransfer_TYP_NoHeader ) );
					if ( ConfigTransfer.Config.Prf.General_flags != 0 ) {
						PRF_ON = true;
					}
					if ( ConfigTransfer.Config.Smf.General_flags != 0 ) {
						SMF_ON = true;
					}
					cfg.Free();
				} else if ( ConnectClass.ConnectedDeviceType != DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) && ConnectClass.ConnectedDeviceType != DynEnums.ValueOf( "Connected_Device_Type.EncoderBox", DeviceId ) && ConnectClass.ConnectedDeviceType != DynEnums.ValueOf( "Connected_Device_Type.SCP", DeviceId ) && ConnectClass.ConnectedDeviceType != DynEnums.ValueOf( "Connected_Device_Type.Modular200", DeviceId ) ) {
					Cfg = null;
				}


				ReportGen.AddBinary( Cfg );
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) )
					ReportGen.AddBinary( prog );

				// PRF data is read when either PRF or SMF is enabled, while SMF data is read only
				// when SMF is enabled.
				if ( PRF_ON | SMF_ON ) {
					int PRFcrc_c;
					byte[] PRF = ConnectClass.Download_PRF( out PRFcrc_c );
					if ( PRF != null ) {
						ReportGen.AddBinary( PRF );
						ReportGen.AddSetting( "CRC_PRF", PRFcrc_c );
					} else {
						error_message = FastTranslate.Translate( "Cannot read back device PRF Data!", MyParentClass.languageID );
						if ( warn )
							DiMessageHelper.ShowMessage( error_message );

						// On this failure the generator is dropped along with the data collected
						// so far.
						ReportGen = null;
						return false;
					}
				}

				ConnectClass.Wait( 500 );
				if ( SMF_ON ) {
					int SMFcrc_c;
					byte[] SMF = ConnectClass.Download_SMF( out SMFcrc_c );
					if ( SMF != null ) {
						// The downloaded SMF is passed through ReconstructSMF_Device2Prog before
						// it is added, which gives it the same layout that the Direct branch
						// produces from the project's SMF.
						ReportGen.AddBinary( MyParentClass.ReconstructSMF_Device2Prog( SMF ) );
						ReportGen.AddSetting( "CRC_SMF", SMFcrc_c );
					} else {
						error_message = FastTranslate.Translate( "Cannot read back device SMF Data!", MyParentClass.languageID );
						if ( warn )
							DiMessageHelper.ShowMessage( error_message );
						ReportGen = null;
						return false;
					}
				}
				// Restore Value
				if ( state == DynEnums.ValueOf( "Device_State.Stop", DeviceId ) ) {
					if ( ConnectClass.GotoStop ) {
					}
				} else {
					if ( ConnectClass.GotoRun ) {
					}
				}

			} else {
				// Direct
				byte[] Cfg = new byte[ Device.Cfg.Length - ConnectionConfig.HeaderLen ];
				// copy data from TOC buffer
				Buffer.BlockCopy( Device.Cfg, ConnectionConfig.HeaderLen, Cfg, 0, Cfg.Length );

				uint CRC = 0;

				// set CRC
				List<short> m_OffsetTable = new List<short>();
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
					// Compact configurations shorter than 6000 bytes get a recomputed CRC, which
					// is written back into Device.Cfg. Longer ones are reported as they are.
					if ( Cfg.Length < 6000 ) {
						Cfg = Device.StructureToByteArray( MyParentClass.SetCRC_Compact( Cfg ), 0 );
						Buffer.BlockCopy( Cfg, 0, Device.Cfg, ConnectionConfig.HeaderLen, Cfg.Length );
					}
				} else if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
					// Modular CRCs cover both the configuration and MyParentClass.ProgBuffer, and
					// both are updated in place through ref.
					MyParentClass.SetCRC_Modular( ref Cfg, ref MyParentClass.ProgBuffer );
				} else if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.EncoderBox", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.SCP", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular200", DeviceId ) ) {
					// SetCRC_TOC returns the updated TOC buffer and fills CRC and m_OffsetTable,
					// which are not used further here. The buffer is then copied back into
					// Device.Cfg and parsed like the device readback.
					Cfg = MyParentClass.SetCRC_TOC( Cfg, out CRC, ref m_OffsetTable );
					Buffer.BlockCopy( Cfg, 0, Device.Cfg, ConnectionConfig.HeaderLen, Cfg.Length );

					TocHead CRCTest = new TocHead();
					Stream stream = new MemoryStream( Cfg, 0, Cfg.Length );
					BinaryReader reader = new BinaryReader( stream );

					ClassIdToClassName.InitializeClassIdToClassNameMap( MyParentClass.SMXDeviceInterface_pmt_xml_org.DocumentElement );
					ClassIdToClassName.InitializecHeaderParser();

					CRCTest.ReadRecurently( reader, ReportGen, 0 );
					ReportGen.AddSetting( "CRC Device Config", CRCTest.Get_CRC() );
				}

				// add configuration
				ReportGen.AddBinary( Cfg );
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
					// A copy of ProgBuffer is added, so later changes to the project buffer do not
					// reach the report.
					byte[] Prog = new byte[ MyParentClass.ProgBuffer.Length ];
					Buffer.BlockCopy( MyParentClass.ProgBuffer, 0, Prog, 0, Prog.Length );
					ReportGen.AddBinary( Prog );
				}

				// add PRF, SMF
				bool PRF_ON = false;
				bool SMF_ON = false;

				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
					GCHandle cfg = GCHandle.Alloc( Cfg, GCHandleType.Pinned );
					smx_cfg.SMXTransfer_TYP_NoHeader ConfigTransfer = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure( cfg.AddrOfPinnedObject(), typeof( smx_cfg.SMXTransfer_TYP_NoHeader ) );
					if ( ConfigTransfer.Config.Prf.General_flags != 0 ) {
						PRF_ON = true;
					}
					if ( ConfigTransfer.Config.Smf.General_flags != 0 ) {
						SMF_ON = true;
					}
					cfg.Free();
				}

				if ( PRF_ON | SMF_ON ) {
					// Without a device, a fixed 0xffff is recorded for CRC_PRF. The online branch
					// records the CRC returned by Download_PRF instead.
					int PRFcrc_c = 0xffff;
					byte[] PRF = MyParentClass.PRF;
					ReportGen.AddBinary( PRF );
					ReportGen.AddSetting( "CRC_PRF", PRFcrc_c );
				}

				// This pause runs even in Direct mode, where no device call follows it.
				ConnectClass.Wait( 500 );
				if ( SMF_ON ) {
					int SMFcrc_c = 0xffff;
					byte[] SMF = MyParentClass.ReconstructSMF_Device2Prog( MyParentClass.SMF );
					ReportGen.AddBinary( SMF );
					ReportGen.AddSetting( "CRC_SMF", SMFcrc_c );
				}
			}

			XmlDocument XMLdoc = new XmlDocument();

			// The report definition file must exist before any template paths can be resolved from
			// it.
			if ( File.Exists( GetReportPath() ) == false ) {
				error_message = FastTranslate.Translate( "Cannot read Report Definition file!", MyParentClass.languageID );
				if ( warn )
					DiMessageHelper.ShowMessage( error_message );
				return false;
			} else {
				XMLdoc.Load( GetReportPath() );
			}

			// VendorID is written as two digits, so vendor 7 gives "OEM07".
			ReportGen.SetCfgType( string.Format( "OEM{0:00}", MyParentClass.VendorID ) );

			// The section of the report definition is chosen by device type: Modular gives
			// "FilesM", the TOC types give "FilesTOC", and all others use "Files". Its xlsm and
			// xml entries are taken relative to the report directory.
			string node = "Files";
			if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) )
				node += "M";
			if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.EncoderBox", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.SCP", DeviceId ) || MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular200", DeviceId ) )
				node += "TOC";
			ReportGen.SetTemplate( GetReportDirPath() + XMLdoc[ "ReportDef" ][ node ][ "xlsm" ].InnerText );
			ReportGen.SetXML( GetReportDirPath() + XMLdoc[ "ReportDef" ][ node ][ "xml" ].InnerText );
			ReportGen.AddSetting( "language", MyParentClass.languageID );
			if ( Direct == false ) {
				ReportGen.AddSetting( "FIRMWARE_SERIAL", DeviceSerialNumber );
				ReportGen.AddSetting( "FIRMWARE_VERSION", DeviceFirmwareVersion );
				ReportGen.AddSetting( "FIRMWARE_UPLOAD_CNT", DeviceUploadCounter );
			} else {
				// Direct mode has no firmware to query, so fixed serial, version and upload-count
				// values are written.
				ReportGen.AddSetting( "FIRMWARE_SERIAL", 999 );
				ReportGen.AddSetting( "FIRMWARE_VERSION", "9.9.9.9" );
				ReportGen.AddSetting( "FIRMWARE_UPLOAD_CNT", 9999 );
			}

			// Generate OEMDESC buffer
			FillReportWithDescriptions( useDynamicDesc );

			// With no project file name the bare Config.ValidationReport name is used. Otherwise
			// the name is built from the project's directory, its name without extension and that
			// suffix, for example "proj" plus the suffix.
			if ( MyParentClass.outputFilename.Length == 0 )
				MyParentClass.ValidationReportFileName = Config.ValidationReport;
			else
				MyParentClass.ValidationReportFileName = MyParentClass.GetDirectoryNameX( MyParentClass.outputFilename ) + Path.GetFileNameWithoutExtension( MyParentClass.outputFilename ) + Config.ValidationReport;

			Stream ms = new MemoryStream();
			// The parameter XML is serialised into memory and handed over as bytes.
			// StreamToByteArray rewinds the stream before reading it.
			if ( MyParentClass.SMXDeviceInterface_pmt_xml_org != null ) {
				MyParentClass.SMXDeviceInterface_pmt_xml_org.Save(ms);
				ReportGen.SetParamDesc(StreamToByteArray(ms), 1000u);
			}

			// Only Compact and Modular set NormilizedOffsetTable. The TOC types leave it unset.
			if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
				ReportGen.AddSetting( "NormilizedOffsetTable", true );
			} else if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
				ReportGen.AddSetting( "NormilizedOffsetTable", false );
			}

			// The parameter export is loaded only when peXml has content.
			if ( MyParentClass.peXml.InnerText != "" ) {
				ms = new MemoryStream();
				MyParentClass.peXml.Save( ms );
				ReportGen.LoadParamExport( StreamToByteArray( ms ) );
			}

			// The PDFReport configuration setting overrides the report type passed in.
			if ( Config.PDFReport ) {
				RType = ReportGenerator.ReportType.PDF;
			}

			ReportGen.SetReportType( RType );
			// ReportGeneration is true only while RunStandalone runs. A return value of 1 means
			// success.
			ReportGeneration = true;
			int result = ReportGen.RunStandalone( fileType );
			if ( result != 1 ) {
				ReportGeneration = false;
				error_message = FastTranslate.Translate( "Cannot Execute Validation Report !", MyParentClass.languageID );
				if ( warn )
					DiMessageHelper.ShowMessage( error_message );
				ReportGen = null;
				return false;
			} else {
				ReportGeneration = false;
			}
			if ( ReportGen.OutStream == null ) {
				ReportGeneration = false;
				error_message = FastTranslate.Translate( "Cannot Execute Validation Report !", MyParentClass.languageID );
				if ( warn )
					DiMessageHelper.ShowMessage( error_message );
				ReportGen = null;
				return false;
			} else {
				// The whole output stream is copied into ValidationReport. The extension is then
				// chosen from the type the generator actually produced, and other types get none.
				MyParentClass.ValidationReport = new byte[ ReportGen.OutStream.Length ];
				ReportGen.OutStream.Read( MyParentClass.ValidationReport, 0, (int)ReportGen.OutStream.Length );
				switch ( ReportGen.GetReportType() ) {
					case ReportGenerator.ReportType.Excel:
						MyParentClass.ValidationReportFileName += ".xlsx";
						break;
					case ReportGenerator.ReportType.PDF:
						MyParentClass.ValidationReportFileName += ".pdf";
						break;
					default:
						break;
				}

				// With warn set, the user picks a save path, and the file is written and opened
				// through the shell. A cancelled dialog returns null, which counts as a failure.
				// With warn cleared, the report stays only in ValidationReport.
				if ( warn ) {
					string savedFileName = GetSaveAsPath( MyParentClass.ValidationReportFileName, MyParentClass.ValidationReportFileName, ReportGen.GetReportType() );
					if ( MyParentClass.ValidationReport != null && MyParentClass.ValidationReport.Length != 0 && savedFileName != null ) {
						try {
							FileStream f = new FileStream( savedFileName, FileMode.Create, FileAccess.Write, FileShare.None );
							f.Write( MyParentClass.ValidationReport, 0, MyParentClass.ValidationReport.Length );
							f.Close();
							System.Diagnostics.Process.Start( savedFileName );
						} catch ( Exception error ) {
							ReportGeneration = false;
							error_message = error.Message;
							if ( warn )
								DiMessageHelper.ShowMessage( error_message );
							ReportGen = null;
							return false;
						}
					} else {
						error_message = FastTranslate.Translate( "Report file not saved!", MyParentClass.languageID );
						if ( warn )
							DiMessageHelper.ShowMessage( error_message );
						ReportGen = null;
						return false;
					}
				}

				ReportGen = null;
				return true;
			}
		}

		/// <summary>
		/// Throws ArgumentException for an unreadable stream. A seekable stream is read from its
		/// start, even if its position was at the end after writing.
		/// </summary>
		public static byte[] StreamToByteArray( Stream inputStream ) {
			if ( !inputStream.CanRead ) {
				throw new ArgumentException();
			}

			// This is optional
			if ( inputStream.CanSeek ) {
				inputStream.Seek( 0, System.IO.SeekOrigin.Begin );
			}

			// The buffer is sized from Length, so the stream must support Length. The whole buffer
			// is filled by a single Read call.
			byte[] output = new byte[ inputStream.Length ];
			int bytesRead = inputStream.Read( output, 0, output.Length );
			return output;
		}

		// load file to buffer
		public static byte[] LoadFileToBuffer(string fileName, int headerlength) {
			FileStream FS = null;
			FS = new FileStream(fileName, FileMode.Open, FileAccess.Read);
			if (FS.Length <= headerlength) {
				FS.Close();
				return null;
			}
			byte[] a_buffer = new byte[FS.Length - headerlength];
			FS.Position = headerlength;
			FS.Read(a_buffer, 0, a_buffer.Length);
			FS.Close();
			return a_buffer;
		}

		/// <summary>
		/// Returns Error when StartDevice fails or the hardware differs from the project type, and
		/// Success only when every upload step succeeds. If the device cannot enter Stop mode, or
		/// the project type is neither Compact nor Modular, it returns None.
		/// </summary>
		public UploadState UploadCurrentConfiguration() {
			if ( StartDevice( true, true ) == false ) {
				return UploadState.Error;
			}
			UploadState UploadError = UploadState.None;

			if ( ConnectClass.GotoStop == true ) {
				// A 1000 ms pause after entering Stop mode, before the buffer is prepared.
				ConnectClass.Wait( 1000 );
				Boarding = FastTranslate.Translate( "Sending Configuration", MyParentClass.languageID );
				byte[] Cfg = new byte[ Device.Cfg.Length - ConnectionConfig.HeaderLen ];
				Buffer.BlockCopy( Device.Cfg, ConnectionConfig.HeaderLen, Cfg, 0, Cfg.Length );

				// CRCs are recomputed on a copy without the header. For Modular the project's
				// ProgBuffer is also updated in place.
				if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
					Cfg = Device.StructureToByteArray( MyParentClass.SetCRC_Compact( Cfg ), 0 );
				} else if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
					MyParentClass.SetCRC_Modular( ref Cfg, ref MyParentClass.ProgBuffer );
				}

				// Both CRC preparation and the type check happen before anything is sent, so an
				// incompatible device receives nothing.
				if ( MyParentClass.Device_Type != ConnectClass.ConnectedDeviceType ) {
					UploadError = UploadState.NotCompatible;
					DiMessageHelper.ShowMessage( FastTranslate.Translate( "Hardware is not compatible !", MyParentClass.languageID ) );
					return UploadState.Error;
				}

				if ( UploadError == UploadState.None ) {
					// send configuration
					Boarding = FastTranslate.Translate( "Sending Configuration", MyParentClass.languageID );
					if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
						if ( ConnectClass.Upload( Cfg, DynEnums.ValueOf( "UploadCommand.Config", DeviceId ) ) == DynEnums.ValueOf( "Upload_State.Success", DeviceId ) )
							UploadError = UploadState.Success; //Goto Upload Program if success
					} else if ( MyParentClass.Device_Type == DynEnums.ValueOf( "Connected_Device_Type.Modular", DeviceId ) ) {
						// Modular uploads happen in order: select flash sector 1 and send the
						// configuration, then select sector 2 and send ProgBuffer. Each step runs
						// only if the one before it succeeded.
						if ( ConnectClass.SetFlashSector( DynEnums.ValueOf( "Command_Code.DS_SETFLASHSECTOR1", DeviceId ) ) ) {
							if ( ConnectClass.Upload( Cfg, DynEnums.ValueOf( "UploadCommand.Config", DeviceId ) ) == DynEnums.ValueOf( "Upload_State.Success", DeviceId ) ) {
								if ( ConnectClass.SetFlashSector( DynEnums.ValueOf( "Command_Code.DS_SETFLASHSECTOR2", DeviceId ) ) ) {
									if ( ConnectClass.Upload( MyParentClass.ProgBuffer, DynEnums.ValueOf( "UploadCommand.Config", DeviceId ) ) == DynEnums.ValueOf( "Upload_State.Success", DeviceId ) )
										UploadError = UploadState.Success; //Goto Upload Program if success
								}
							}
						}
					}
				}
			}
			// The progress text is cleared on every path that reaches here, including one where
			// the device would not stop.
			Boarding = "";
			if ( UploadError == UploadState.Success )
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "Sending Successfull.", MyParentClass.languageID ), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );

			return UploadError;
		}

		/// <summary>
		/// Overwrites the project configuration with the device's after three checks: a project is
		/// loaded, the device CRC table matches the project's, and the user confirms. It returns
		/// true only when the download succeeded.
		/// </summary>
		public bool Readback() {
			bool result = false;
			if ( !MyParentClass.IsConfigLoaded ) {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "No Project loaded !", MyParentClass.languageID ) );
				return result;
			}

			if ( StartDevice( true, true ) == false ) {
				return result;
			}

			ConnectionClassLibrary.ConnectionConfig.PMT_CRC_Compact CRC_Table_Compact = ConnectClass.Download_CRC_TABLE_Compact();

			// The Compact CRC table from the device is compared with the project's. This is how
			// the code detects that the device configuration was created from a different
			// parameter project.
			if ( !MyParentClass.CRC_Table_Compact.Equals( CRC_Table_Compact ) ) {
				//Dialog
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "The values cannot be used because the configuration on the device was created with a different PMT project.", MyParentClass.languageID ) );
				return result;
			}

			string message = FastTranslate.Translate( "Are you sure that you want to discard all changes and take the values of all parameters from the device?", MyParentClass.languageID );
			string caption = FastTranslate.Translate( "User Confirmation", MyParentClass.languageID );

			if ( DiMessageHelper.ShowMessage( FastTranslate.Translate( message, MyParentClass.languageID ), caption, MessageBoxButtons.YesNo, MessageBoxIcon.Question ) != DialogResult.Yes ) {
				return result;
			}

			if ( ConnectClass.GotoStop == true ) {
				Boarding = FastTranslate.Translate( "Reading Configuration", MyParentClass.languageID );
				byte[] Cfg = ConnectClass.Download( DynEnums.ValueOf( "Command_Code.DL_REQDATABLOCK_CFG", DeviceId ), 0 );
				if ( Cfg != null ) {
					// The downloaded block is written after the header of the existing Device.Cfg.
					// CopyTo throws if that array is shorter than HeaderLen plus the block length.
					Cfg.CopyTo( Device.Cfg, ConnectionConfig.HeaderLen );
					// A new BinFileHandler is created over the updated buffer, so later reads see
					// the device values.
					MyParentClass.binfilehandler = new BinFileHandler( Device.Cfg );
					result = true;
					DiMessageHelper.ShowMessage( FastTranslate.Translate( "Configuration exchanged successfully.", MyParentClass.languageID ), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				} else {
					DiMessageHelper.ShowMessage( FastTranslate.Translate( "Cannot read back device configuration!", MyParentClass.languageID ), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
				}
			} else {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "Cannot goto Stop mode !", MyParentClass.languageID ), "", MessageBoxButtons.OK, MessageBoxIcon.Asterisk );
			}
			return result;
		}

		/// <summary>
		/// Reports whether the device configuration has PRF and SMF blocks enabled, without
		/// downloading them. Only Compact devices set the out flags, so for other types it returns
		/// true with both flags false.
		/// </summary>
		public bool ReadbackSMFPRF( out bool PRFExists, out bool SMFExists ) {
			PRFExists = false;
			SMFExists = false;

			if ( StartDevice( true, true ) == false ) {
				return false;
			}
			Boarding = FastTranslate.Translate( "Checking Firmware Version ...", MyParentClass.languageID );
			// IsSupportVersion returns 2 for firmware older than MinPRFSMFVersion and 0 when
			// device information cannot be read. Any other value lets the check continue.
			int version = IsSupportVersion( Config.MinPRFSMFVersion );
			if ( version == 2 ) {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "This firmware version does not support for this functions!", MyParentClass.languageID ) );
				Boarding = "";
				return false;
			} else if ( version == 0 ) {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "Device information cannot be retrived!", MyParentClass.languageID ) );
				Boarding = "";
				return false;
			}
			Boarding = FastTranslate.Translate( "Preparing Device ...", MyParentClass.languageID );
			if ( ConnectClass.GotoStop == false ) {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "Cannot goto Stop mode !", MyParentClass.languageID ) );
				return false;
			}
			// The same 500 ms pause after Stop that Validation uses, before the configuration
			// download.
			ConnectClass.Wait( 500 );
			// read configuration
			Boarding = FastTranslate.Translate( "Reading Configuration", MyParentClass.languageID );
			byte[] Cfg = null;
			Cfg = ConnectClass.Download( DynEnums.ValueOf( "Command_Code.DL_REQDATABLOCK_CFG", DeviceId ), 0 );
			if ( Cfg == null ) {
				DiMessageHelper.ShowMessage( FastTranslate.Translate( "Cannot read back device configuration!", MyParentClass.languageID ) );
				return false;
			}

			if ( ConnectClass.ConnectedDeviceType == DynEnums.ValueOf( "Connected_Device_Type.Compact", DeviceId ) ) {
				GCHandle cfg = GCHandle.Alloc( Cfg, GCHandleType.Pinned );
				smx_cfg.SMXTransfer_TYP_NoHeader ConfigTransfer = (smx_cfg.SMXTransfer_TYP_NoHeader)Marshal.PtrToStructure( cfg.AddrOfPinnedObject(), typeof( smx_cfg.SMXTransfer_TYP_NoHeader ) );
				if ( ConfigTransfer.Config.Prf.General_flags != 0 ) {
					PRFExists = true;
				}
				if ( ConfigTransfer.Config.Smf.General_flags != 0 ) {
					SMFExists = true;
				}
				cfg.Free();
			}
			return true;
		}
	}
}
