/*
 * Declares a COM-visible, IUnknown-based callback interface whose two methods receive a
 * FunctionBlockStruct. It also declares nested types of DiagnosisControl: a display mode
 * enumeration and a record that pairs a block with its grid row and a removal flag.
 */
using System.Net.Sockets;
using System.Windows.Forms;



namespace Diagnosis
{
	[System.Runtime.InteropServices.ComVisible(true)]
	[System.Runtime.InteropServices.InterfaceType(System.Runtime.InteropServices.ComInterfaceType.InterfaceIsIUnknown)]
	public interface FunctionBlockEvent
	{
		void OnValueReceive(FunctionBlockStruct Block);
		void OnSelectBlock(FunctionBlockStruct Block);
	}

	public partial class DiagnosisControl : UserControl
	{
		enum DisplayModes
		{
			/// <summary>
			/// Members count up one by one from 0, so inserting a member renumbers every member
			/// after it.
			/// </summary>
			ProcessImage = 0,
			FunctionBlock,
			SystemInfo,
			PMTInfo,
			EncoderPosition,
			EncoderInterface,
			AlarmMuting,
			PrfSmfCRC,
			FirmwareInfo,
			LogBook,
			FBus,
			SDDC,
			SMMC,
			BlinkDevice,
			FSoE_EncoderBox,
			Diag_EncoderBox,
			Analog_EncoderBox,
			PerformanceTrace,
			FC_SCU,
			Wait
		};

		private class FunctionBlockIndex
		{
			public FunctionBlockStruct FB;
			public DataGridViewRow row;  
			public bool MarkedForRemove;
		}
	}
}
