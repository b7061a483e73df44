/*
 * Sends the FL_PASS1_PT command with the arguments 0x06 and 0, and returns the received packet's
 * data when the command state is Success.
 */
using System;
using DiagnosisScripts;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
    public class PerformanceTraceFunction
    {
        public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {
            // Returning null here, before SendCommand, avoids a second copy of a command that is
            // still waiting in the queue.
            if (connectClass.IsCommandQeued(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", connectClass.DeviceId)))
                return null;
            ConnectionConfig.Command command = connectClass.SendCommand(DynEnums.ValueOf("Command_Code.FL_PASS1_PT", connectClass.DeviceId), 0x06, 0);
            if (command.State == DynEnums.ValueOf("Command_State.Success", connectClass.DeviceId))
                return command.RecievePacket.Data;

            return null;
        }
    }
}
