/*
 * Returns, as its only step, the byte array produced by the connection's GetGAMDiagData call.
 */
using System;
using ConnectionClassLibrary;
using AlneZo;


namespace DiagnosisScripts
{
	public class AlarmMutingDataFunction
	{
		public static byte[] GetData(Object viewModel, ConnectClass connectClass)
		{
            return (connectClass.GetGAMDiagData());
        }
	}
}
