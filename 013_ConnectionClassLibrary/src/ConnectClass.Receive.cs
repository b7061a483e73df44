/*
 * Decodes raw packets that a connected device sends back, and drives the connection's state from
 * them. Receive_Packet first settles the connected device type from the supposed type, the DCS
 * flag and the buffer length, since that choice picks the decoder and the byte order. It then
 * completes the head entry of Commands when the acknowledge code matches it. Finally it moves
 * Device_State, Connection_State and Transmit_State according to that code. TimeoutEventHandler
 * runs as a polling loop over the same Commands list and marks the head command for retry or
 * timeout. Both take the lock on Commands, so neither sees a half-updated head entry.
 */
#region

using System;
using System.IO.Ports;
using System.Threading;
using ConnectionClassLibrary.Properties;
using AlneZo;
using Timer = System.Windows.Forms.Timer;

#endregion

namespace ConnectionClassLibrary
{
	public partial class ConnectClass : IDisposable, Connection, IConnectClass
	{
		public bool WriteIsDone
		{
			get { return b; }
			set { b = value; }
		}

		#region private functions


		/// <summary>
		/// Returns false only for a null or empty buffer; otherwise it fills Response and returns
		/// true. Bytes 0 to 4 are read the same way for every device type, and bytes 1 and 2 form
		/// the packet counter through BitConverter. For the device types below, any non-empty
		/// buffer shorter than 12 bytes throws IndexOutOfRangeException.
		/// </summary>
		public bool ConvertReceivePacket(byte[] buf, ref ConnectionConfig.RecievePacket Response)
		{
			if (buf == null || buf.Length == 0)
			{
				return false;
			}
			Response.StartSign = buf[0];
			Response.Packet_Counter = BitConverter.ToUInt16(buf, 1);
			Response.CommandAck = buf[3];
			Response.Betriebsart = buf[4];
			//check error state byte
			if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId)))
			{
				{
					Response.AlarmCode = (UInt16)(buf[5] << 8); Response.AlarmCode += buf[6];
					Response.FehlerCode = (UInt16)(buf[7] << 8); Response.FehlerCode += buf[8];
					Response.Systemticker = (UInt16)(buf[9] << 8); Response.Systemticker += buf[10];
					Response.Reserved = buf[11];
				}
			}
			else if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId)) || (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
			{
				{
					// Modular, Modular200 and SCP send the low byte first, so the same bytes 0x01
					// and 0x02 give AlarmCode 0x0201 = 513.
					Response.AlarmCode = (UInt16)(buf[6] << 8); Response.AlarmCode += buf[5];
					Response.FehlerCode = (UInt16)(buf[8] << 8); Response.FehlerCode += buf[7];
					Response.Systemticker = (UInt16)(buf[10] << 8); Response.Systemticker += buf[9];
					Response.Reserved = buf[11];
				}
			}

			// Everything after the 12-byte header becomes the payload, so a 32-byte packet gives
			// 20 data bytes and a 140-byte packet gives 128. With exactly 12 bytes, Data is not
			// assigned.
			if (buf.Length > 12)
			{
				Response.Data = new Byte[buf.Length - 12];
				for (int i = 0; i < buf.Length - 12; i++)
				{
					Response.Data[i] = buf[i + 12];
				}
			}

			return true;


		}

		/// <summary>
		/// Cleared by Receive_Packet each time a packet arrives.
		/// </summary>
		public bool IsDCSInStop { get; set; }

		/// <summary>
		/// Sets the caller's flag to false only when the acknowledge is FL_WRITE_READY_CFG; any
		/// other acknowledge sets it to true. Receive_Packet passes IsWritingNotDone here.
		/// </summary>
		public void send_status_check_command(ref bool IsWritingNotDoneYet,ConnectionConfig.RecievePacket recievePacket)
		{

			if (recievePacket.CommandAck == DynEnums.ValueOf("Command_Code.FL_WRITE_READY_CFG", DeviceId))
			{
				IsWritingNotDoneYet = false;
			}
			else
				IsWritingNotDoneYet = true;
		}

		private void Receive_Packet(byte[] RecBuffer)
		{

			// Every received packet counts as a sign of life: the retry counter goes back to zero
			// and the receive time is stamped before anything is decoded.
			ReceiveCounter++;
			RetryCounter = 0;
			RecieveTime = DateTime.Now;
			IsDCSInStop = false;


			// An expected EncoderBox is accepted as the connected type without checking the
			// length, and its packet length is fixed at 32.
			if (SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId))
			{
				ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.EncoderBox", DeviceId);
				RecievePacketLength = 32;
			}
			else if (dcs_Check && RecBuffer.Length == 32) // device type is not known but a dcs ist connected
			{
				SupposedDeviceType = ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId);
				RecievePacketLength = 32;
			}


			// The type is guessed from length only while it is still Unknown. A 32-byte packet
			// means DCS when dcs_Check is set and Compact otherwise, and a 140-byte packet means
			// Modular. Any other length leaves the type Unknown.
			if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Unknown", DeviceId))
			{
				if (RecBuffer.Length == 32)
				{
					if (dcs_Check)
					{
						SupposedDeviceType = ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.DCS", DeviceId);
						RecievePacketLength = 32;
					}
					else
					{
						SupposedDeviceType = ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId);
						RecievePacketLength = 32;
					}
				}
				if (RecBuffer.Length == 140)
				{
					SupposedDeviceType = ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId);
					RecievePacketLength = 140;
				}
			}

			// The type chosen above matters here because ConvertReceivePacket picks the byte order
			// of the alarm, error and ticker fields by ConnectedDeviceType.
			ConnectionConfig.RecievePacket Response = new ConnectionConfig.RecievePacket();

			if (dcs_Check)
			{
				ConvertReceive_DCS_Packet(RecBuffer, ref Response);
			}
			else
			{
				ConvertReceivePacket(RecBuffer, ref Response);
			}


			///here i deal with DCS start pulse 
			if (Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId))
			{
				Response.FehlerCode = Response.AlarmCode = 0;
			}

			// The first locked block matches the reply against the head command only. A reply with
			// acknowledge 0, or one that arrives while the queue is empty, completes nothing.
			lock (Commands)
			{
				//normal command execution
				if (Response.CommandAck != 0 && Commands.Count != 0)
				{
					// The latest acknowledged packet is kept in Packet even when it matches no
					// queued command.
					Packet = Response;

					// A head command can succeed in three ways. Its Act is Any, so the first
					// nonzero acknowledge completes it. Or the configured acknowledge for its Cmd
					// equals the reply. Or, further down, its Act equals the reply.
					if (Commands[0].State == DynEnums.ValueOf("Command_State.Execute", DeviceId) && Commands[0].Act == DynEnums.ValueOf("Command_Code.Any", DeviceId))
					{
						Commands[0].RecievePacket = Response;
						Commands[0].State = DynEnums.ValueOf("Command_State.Success", DeviceId);
					}
					else if (Commands[0].State == DynEnums.ValueOf("Command_State.Execute", DeviceId) && ConnectionConfig.ContainsCommand_Ack(Commands[0].Cmd, ConnectedDeviceType, DeviceId) && ConnectionConfig.Command_Ack(Commands[0].Cmd, ConnectedDeviceType, DeviceId) == Response.CommandAck)
					{
						Commands[0].RecievePacket = Response;
						Commands[0].State = DynEnums.ValueOf("Command_State.Success", DeviceId);
					}

					// For a DCS in Stop, a reply that is not the acknowledge expected for the head
					// command puts that command back to Wait.
					if (ConnectionConfig.Command_Ack(Commands[0].Cmd, ConnectedDeviceType,DeviceId) != Response.CommandAck && Device_State == DynEnums.ValueOf("Device_State.Stop", DeviceId) && dcs_Check)
					{
						Commands[0].State = DynEnums.ValueOf("Command_State.Wait", DeviceId);
					}





					// During a DCS flash write, a FL_WRITE_READY_CFG reply to FL_WRITE_STATUS_CFG
					// clears IsWritingNotDone through send_status_check_command and sets
					// Transmit_State to Idle. In that case the Act comparison below is skipped.
					if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_WRITE_READY_CFG", DeviceId) && Commands[0].Cmd == DynEnums.ValueOf("Command_Code.FL_WRITE_STATUS_CFG", DeviceId) && dcs_Check)
					{
						send_status_check_command(ref IsWritingNotDone, Response);
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					}
					else if (Commands[0].State == DynEnums.ValueOf("Command_State.Execute", DeviceId) && Commands[0].Act == Response.CommandAck)
					{
						Commands[0].RecievePacket = Response;
						Commands[0].State = DynEnums.ValueOf("Command_State.Success", DeviceId);
					}
				}
			}
			// Bit 7 of the reserved byte carries the safe-mode flag: Reserved 0x81 gives true, and
			// 0x01 gives false.
			Safe_Mode = ((Response.Reserved & 128) != 0);

			// The second locked block is the state machine keyed on the acknowledge code. Each
			// branch sets the transfer state that the rest of the class acts on next.
			lock (Commands)
			{
				if (Response.CommandAck == DynEnums.ValueOf("Command_Code.SYSTEM_CONNECT_ACK", DeviceId))
				{
					// The communication id comes from the first raw byte, which is the same byte
					// the decoder stores as StartSign.
					KommunikationsID = RecBuffer[0];
					Device_State = Response.Device_State;
					Connection_State = DynEnums.ValueOf("Connect_State.Connected", DeviceId);
					// The first payload byte refines the type: subtypes 4, 6 and 7 map to
					// Modular200 and subtype 5 maps to SCP. Other subtypes keep the type that was
					// guessed from the packet length.
					if (Response.Data != null)
					{
						ConnectedDeviceSubType = (int)Response.Data[0];
					}
					if (ConnectedDeviceSubType == 4)
					{
						ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId);
					}
					if (ConnectedDeviceSubType == 5)
					{
						ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId);
					}

					if (ConnectedDeviceSubType == 6)
					{
						ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId);
					}
					if (ConnectedDeviceSubType == 7)
					{
						ConnectedDeviceType = DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId);
					}



					// OnConnect is raised after the type has been refined, so handlers already see
					// Modular200 or SCP. It runs while this thread still holds the Commands lock.
					if (OnConnect != null)
					{
						OnConnect(this, new EventArgs());
					}

					// Compact reports its verification bits as they are, while the Modular family
					// reports them inverted. Any other type leaves the flags unchanged.
					if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						Config_Verify = Response.Is_Config_Verified;
						Serial_Verify = Response.Is_ValidKI;

					}
					else if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))||(ConnectedDeviceType==DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))||(ConnectedDeviceType==DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
					{
						Config_Verify = !Response.Is_Config_Verified;
						Program_Verify = !Response.Is_Program_Verified;
						Serial_Verify = !Response.Is_ValidKI;

					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.SYSTEM_DISCONECT_ACK", DeviceId))
				{

					// The head command, if one is queued, is marked as done.
					if (Commands.Count != 0)
						Commands[0].State = DynEnums.ValueOf("Command_State.Success", DeviceId);

					// Runs only after the head command has been marked Success, so the command is
					// completed before the disconnect is finalized.
					FinlizeDisconnect();
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.SYSTEM_GOTORUN_ACK", DeviceId))
				{

					// A go-to-run acknowledge puts the device in Init rather than Run.
					Device_State = DynEnums.ValueOf("Device_State.Init", DeviceId);
					Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.SYSTEM_GOTOSTOP_ACK", DeviceId))
				{
					Device_State = DynEnums.ValueOf("Device_State.Stop", DeviceId);
					Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.SYSTEM_IDLE_ACK", DeviceId))
				{

					Device_State = Response.Device_State;



					// The type checks are made in a fixed order. Compact is tested first, then any
					// DCS connection, which also returns the transfer to Idle, and then the
					// Modular family with its inverted bits.
					if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						Config_Verify = Response.Is_Config_Verified;
						Serial_Verify = Response.Is_ValidKI;
					}
					else if (dcs_Check)
					{
						Config_Verify = Response.Is_Config_Verified;
						Serial_Verify = Response.Is_ValidKI;
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					}
					else if ((ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))||(ConnectedDeviceType==DynEnums.ValueOf("Connected_Device_Type.Modular200", DeviceId))||(ConnectedDeviceType==DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId)))
					{
						Config_Verify = !Response.Is_Config_Verified;
						Program_Verify = !Response.Is_Program_Verified;
						Serial_Verify = !Response.Is_ValidKI;
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DL_DATADNLOAD_ACK_CFG", DeviceId)) //Firmware download
				{
					// Download acknowledges never overwrite Abort, so a transfer that the user has
					// cancelled stays cancelled while late replies arrive.
					if (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.DownloadBinary", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DL_DATADNLOAD_ACK_FRAM", DeviceId) //ontime download packet
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DL_DATADNLOAD_ACK_FW", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_ACK_OFFSET", DeviceId) //data for firmware download
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_TEST_OFFSET_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DNLDATABLOCK_CRC_ACK", DeviceId)) //crc
				{
					if (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Download", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_PRF", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_PRF", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_PRF", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_INIT_PRF", DeviceId))
				{
					// Upload acknowledges for PRF and SMF switch state even when the current state
					// is Abort.
					Transmit_State = DynEnums.ValueOf("Transmit_State.UploadPrf", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_SMF", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_SMF", DeviceId))
				{
					Transmit_State = DynEnums.ValueOf("Transmit_State.UploadSmf", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATACHECK_INIT_ACK_CFG", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATACHECK_INIT_ACK_OFFSET", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATACHECK_ACK_OFFSET", DeviceId))
				{
					if (Transmit_State != DynEnums.ValueOf("Transmit_State.Abort", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.CheckValid", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_OFFSET", DeviceId)) //only Compact
				{
					// This acknowledge starts an upload only on a Compact; for other types
					// Transmit_State stays as it was.
					if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_OFFSET", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_CRC", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_CRC", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_CFG", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_DVID", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_CFG", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_FRAM", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_ACK_FW", DeviceId))
				{
					if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_SET_ACKN_BUTTON_ACK", DeviceId) && ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					}
					else
						Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SYSTEM_INFO_ACK", DeviceId)) //device info
				{
					Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_PMT_VAL_ACK", DeviceId)) //parameter list optimized
				{
					if (ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_INIT_ACK_FW", DeviceId)) //Firmware upload
				{
					// The same acknowledge either starts a firmware upload or, if the state is
					// Verify, ends the transfer at Idle.
					if (Transmit_State != DynEnums.ValueOf("Transmit_State.Verify", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
					}
					else
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_PROZESSDATA_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SPEED_ENCODER_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCESS3_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCESS4_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCOPE_ELC_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE2FILTER_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_MSC1_ACHSE1FILTER_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_PSC1_ACHSE1FILTER_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCOPEENCODER_ACHSE2_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCOPE_ENCODER_PASS1_ACK", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_SCESS1_ACHSE2_ACK", DeviceId))
				{

				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DL_PROZESSABBILD_TABLE_ACK", DeviceId))
				{

				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_WRITE_START_ACK_CFG", DeviceId) && dcs_Check)
				{
					Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_WRITE_RUNNING_CFG", DeviceId) && dcs_Check) //DCS only
				{
					Transmit_State = DynEnums.ValueOf("Transmit_State.WriteToFlash", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.FL_WRITE_READY_CFG", DeviceId) && dcs_Check) //DCS only
				{
					//used for stop in between dcs progress
					Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATACHECK_FIN_ACK_CFG", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_FIN_ACK_CRC", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_UPLDATABLOCK_FIN_ACK_OFFSET", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATACHECK_FIN_ACK_OFFSET", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_CFG", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_DVID", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_FW", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_PRF", DeviceId)
					|| Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_SMF", DeviceId))
				{
					// On an SCP, finishing the DVID upload moves on to Diagnosis; every other
					// finish acknowledge returns to Idle.
					if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_DATAUPLOAD_FIN_ACK_DVID", DeviceId) && ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Diagnosis", DeviceId);
					}
					else
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_SET_ZUGRIFFSINDEX_ACK", DeviceId))
				{
					// On an SCP, the access-index acknowledge leaves Transmit_State unchanged.
					if (ConnectedDeviceType != DynEnums.ValueOf("Connected_Device_Type.SCP", DeviceId))
					{
						Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
					}
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_NET_PRJ_STORE_ACK", DeviceId))
				{

					Transmit_State = DynEnums.ValueOf("Transmit_State.Upload", DeviceId);
				}
				else if (Response.CommandAck == DynEnums.ValueOf("Command_Code.DS_NET_PRJ_LOAD_ACK", DeviceId))
				{
					Transmit_State = DynEnums.ValueOf("Transmit_State.Download", DeviceId);
				}
				else
				{
					// Any acknowledge not listed above, including 0 unless it equals one of the
					// listed codes, returns the transfer to Idle.
					Transmit_State = DynEnums.ValueOf("Transmit_State.Idle", DeviceId);
				}
			}
		}




		/// <summary>
		/// Removes the command from the list before disposing it, all under the lock, so the
		/// polling loop never reads a disposed head entry. An index out of range throws
		/// ArgumentOutOfRangeException.
		/// </summary>
		private void RemoveCommand(int Index)
		{
			lock (Commands)
			{
				ConnectionConfig.Command T = Commands[Index];
				Commands.RemoveAt(Index);
				T.Dispose();
			}
		}

		/// <summary>
		/// Polls the head command about every 50 ms. The elapsed time is measured from its
		/// StartPoint. For example, with TimeOutInterval 500 and MaxRetry 1, the first pass after
		/// 500 ms sets MaxRetry to 0 and the state to Retry.
		/// </summary>
		private void TimeoutEventHandler()
		{
			do
			{
				Wait(50);
				lock (Commands)
				{
					// In a do-while loop, continue jumps to the loop condition, so an empty queue
					// still lets the loop see the abort request.
					if (Commands.Count == 0) continue;
					if (DateTime.Now.Subtract(Commands[0].StartPoint).TotalMilliseconds >= Commands[0].TimeOutInterval)
					{
						// The retry budget is spent on every expired pass, even when the command
						// is not executing. Only an executing command is moved to Retry.
						if (Commands[0].MaxRetry > 0)
						{
							Commands[0].MaxRetry--;
							if (Commands[0].State != DynEnums.ValueOf("Command_State.Execute", DeviceId)) continue;
							Commands[0].State = DynEnums.ValueOf("Command_State.Retry", DeviceId);
						}
						else if (Commands[0].State == DynEnums.ValueOf("Command_State.Execute", DeviceId))
						{
							Commands[0].State = DynEnums.ValueOf("Command_State.Timeout", DeviceId);
						}
					}
				}
			} while (TimeoutHandler.ThreadState != ThreadState.AbortRequested);
		}
		#endregion
	}
}
