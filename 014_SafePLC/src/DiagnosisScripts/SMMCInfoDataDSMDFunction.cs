/*
 * Sends the FL_DIAG_SMMC command directly, rather than through GetDiagData, and returns the reply
 * data only when the command state is Success.
 */
using System;
using DiagnosisScripts;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
	public class SMMCInfoDataDSMDFunction
	{
		public static byte[] GetData(Object viewModel, ConnectClass connectClass)
        {
			// A null return at this point means the command is already queued, so no new command
			// is sent.
			if ( connectClass.IsCommandQeued( DynEnums.ValueOf( "Command_Code.FL_DIAG_SMMC", connectClass.DeviceId ) ) )
				return null;

			ConnectionConfig.Command command = connectClass.SendCommand( DynEnums.ValueOf( "Command_Code.FL_DIAG_SMMC", connectClass.DeviceId ), 0x06, 0 );

			if ( command.State == DynEnums.ValueOf( "Command_State.Success", connectClass.DeviceId ) )
			{
				return command.RecievePacket.Data;
			}

			return null;
		}
	}
}
