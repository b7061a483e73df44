using System;
using System.Runtime.InteropServices;
using ConnectionClassLibrary;
using AlneZo;
using static ConnectionClassLibrary.ConnectionConfig;
using LibSMXReport;

namespace SMXDeviceInterface
{
    /// <summary>
    /// Holds device objects and functions that related to PMT.
    /// </summary>
    internal class HALDevice
    {
        /// <summary>
        /// Keeps information of which device we are currently working with.
        /// This is used as parameter to be passed in Connection Library so which library instance to use for this operation.
        /// </summary>
        private string DeviceId
        {
            // Returns null when no connection object was supplied, so the command lookups below
            // then run with a null device id.
            get => (ConnectClass != null) ? ConnectClass?.DeviceId : null;
        }

        /// <summary>
        /// Holds an instance of the connect class.
        /// </summary>
        private ConnectClass ConnectClass = null;

        /// <summary>
        /// Constructs the HALDevice.cs
        /// </summary>
        /// <param name="connectClass"></param>
        public HALDevice(ConnectClass connectClass)
        {
            // May be null; every PMT method dereferences this without a check.
            ConnectClass = connectClass;
        }
        
        /// <summary>
        /// DS Command (PMT Validation Init Command) to initialize PMT communication on a device
        /// </summary>
        /// <returns>True - Success; False - Failure</returns>
        public bool Device_PMT_Init(byte data)
        {
            Command Command = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_VALINIT", DeviceId), (byte)(UInt32)0, ConnectClass.CurrentSendMode, DeviceId, false);
            // The byte sent in the first data slot is expected back unchanged in the reply, which
            // is how success is judged below.
            Command.StopModeSendPacket.Data[0] = data;

            ConnectClass.SendCommand(ref Command);
            if (Command.RecievePacket != null)
            {
                // Success means the device echoed the same byte; a missing reply or any other
                // value counts as failure.
                if (Command.RecievePacket.Data[0] == data)
                {
                    return true;
                }
                else
                {
                    return false;
                }
            }
            return false;
        }

        /// <summary>
        /// Validation out file
        /// </summary>
        /// <returns>True - Success; False - Failure</returns>
        public bool Device_PMT_Write(byte[] data)
        {
            Command Command = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DS_PMT_VALOT", DeviceId), (byte)(UInt32)0, ConnectClass.CurrentSendMode, DeviceId, false);
            // Copies into the send packet as is; data longer than the packet buffer throws instead
            // of being truncated.
            for (int i = 0; i < data.Length; i++)
            {
                Command.StopModeSendPacket.Data[i] = data[i];
            }
            if (ConnectClass.SendCommand(ref Command) != DynEnums.ValueOf("Command_State.Success", DeviceId))
                return false;
            // Reaches here only when the send reports success.
            return true;            
        }

        public bool Device_PMT_CRC_Write(PMT_CRC_Modular CRC_Table)
        {
            Command Command = new Command(ConnectClass.ConnectedDeviceType, DynEnums.ValueOf("Command_Code.DL_PMT_CRC", DeviceId), (byte)(UInt32)0, ConnectClass.CurrentSendMode, DeviceId, false);

            // Mode and identifier are set before the checksum so both are covered by it.
            CRC_Table.Send_Mode = 1; // Modifying mode
            CRC_Table.Identifier = 0b10101001; // Identifier for new table modular

            // Calculate the new CRC-XOR8
            UInt32[] currTableForXOR = Device.StructureToUIntArray(CRC_Table, 0);
            UInt32 CRC_XOR8 = 0;

            // Only the first quarter of the returned words is XORed; e.g. 16 words gives indices 0
            // to 3.
            for (int i = 0; i < currTableForXOR.Length / 4; i++) // Go over 4 byte each time for CRC taking
            {
                CRC_XOR8 = CRC_XOR8 ^ currTableForXOR[i];
            }

            // Checksum is written after it is computed, so its old value is included in the XOR
            // input.
            CRC_Table.Checksum = CRC_XOR8;

            // Marshal the struct
            IntPtr sendBuffer = Marshal.AllocHGlobal(Marshal.SizeOf(CRC_Table));
            // Passing true frees any fields in the fresh, uninitialized buffer before copying.
            Marshal.StructureToPtr(CRC_Table, sendBuffer, true);
            Marshal.Copy(sendBuffer, Command.StopModeSendPacket.Data, 0, Marshal.SizeOf(CRC_Table));
            Marshal.FreeHGlobal(sendBuffer);

            // Only the Success state counts; any other command state returns false.
            if (ConnectClass.SendCommand(ref Command) == DynEnums.ValueOf("Command_State.Success", DeviceId))
                return true;
            else
                return false;
        }

    }

}
