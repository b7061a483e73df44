/*
 * Reads process diagnosis data from a connected device into byte buffers for a diagnosis tab.
 * Refresh picks the request from the device type the connection expects. Compact and Modular pass
 * fixed second arguments. SCP and Modular200 first call Get_AWL_Data and take the argument from
 * DynEnums, and Modular200 with FC enabled also fills DataFC. Data and DataFC keep their previous
 * contents whenever Refresh returns early or a branch does not assign them, and the offset given
 * to the constructor is only stored.
 */
using System.Linq.Expressions;
using ConnectionClassLibrary;
using SafePLC.Core;
using SafePLC.Core.Interfaces;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.Model.Document;
using SafePLC.MVVM.ViewModel;
using SafePLC.MVVM.ViewModel.Document;
using AlneZo;
using System.Windows;
using System.Windows.Threading;
using SafePLC.MVVM.Messages;

namespace SafePLC.MVVM.Model.DeviceInterface.Diagnosis
{
    internal class FunctionBlockM : ObjectM, IDiagnosisTabM
    {
        public byte[] Data { get; private set; }
        public byte[] DataFC { get; private set; }
        public int _SarcOffset { get; private set; }

        public FunctionBlockM(int SarcOffset)
        {
            _SarcOffset = SarcOffset;
        }

        public void Refresh(ConnectClass connectClass)
        {
            // If the emulator is updating Diagnosis
            if (!connectClass.IsSync && !connectClass.isEmulatorConnected())
            {                
                // Without sync and without an emulator, no read is made and both buffers keep
                // their last values.
                return;
            }

            // Every DynEnums lookup is keyed by a name and the connection's DeviceId, so the same
            // name may resolve differently per device.
            if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Compact", connectClass.DeviceId))
            {
                // Compact passes the fixed value 220 as the second argument, while SCP and
                // Modular200 read it from DynEnums.
                Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                220);
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
            {
                Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                820);
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.SCP", connectClass.DeviceId))
            {
                // On SCP and Modular200, Get_AWL_Data is called before the diagnosis read; keep
                // that order when editing these branches.
                connectClass.Get_AWL_Data();
                Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                DynEnums.ValueOf("Device_MAX_PROZESSDIAG2.Length", connectClass.DeviceId));
            }
            else if (connectClass.SupposedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular200", connectClass.DeviceId))
            {
                connectClass.Get_AWL_Data();
                Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                DynEnums.ValueOf("Device_MAX_PROZESSDIAG2.Length", connectClass.DeviceId));
                // DataFC is filled only on Modular200 with FC enabled; on every other path it
                // keeps whatever it last held, which may be null.
                if (connectClass.IsFCEnabled)
                {
                    connectClass.Get_AWL_FC_Data();
                    DataFC = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA_FC", connectClass.DeviceId),
                                                    DynEnums.ValueOf("Device_MAX_PROZESSDIAG_FC.Length", connectClass.DeviceId));
                }
            }
            else
            {
                // Modular may contact it with "old" Firmware Versions on Emulator                
                if (connectClass.ConnectedDeviceType == DynEnums.ValueOf("Connected_Device_Type.Modular", connectClass.DeviceId))
                {
                    // When the expected type matches none of the cases, the actually connected
                    // type decides: Modular passes 820 and anything else passes 220.
                    Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                    820);
                }
                else
                {
                      Data = connectClass.GetDiagData(DynEnums.ValueOf("Command_Code.FL_PROZESSDATA", connectClass.DeviceId),
                                                    220);
                }
            }    
        }
    }
}
