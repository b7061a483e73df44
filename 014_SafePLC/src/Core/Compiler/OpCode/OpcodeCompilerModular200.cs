using System.Collections.Generic;

namespace SafePLC.Core.Compiler.OpCode {
	/// <summary>
	/// Compiles the main instruction-list code of Modular200 devices. The device's op-code
	/// definition file (root element OpCode) has the same tables as the fast-channel one, and the
	/// code is written the same way.
	/// </summary>
	class OpcodeCompilerModular200 : FastChannelCodeCompilerModular200 {
		protected override string RootName => "OpCode";

		protected override string GeneratedCommandsTextId => "IDS_Generated_OP_Code_commands";

		/// <summary>
		/// Operand code of the operand a symbol address names (for example the code of MX for
		/// "MX.16.2"); 0 when the operand is unknown. The tables are filled by PrepareConfiguration.
		/// </summary>
		public int GetOperandCode(string symbolAddress) {
			int operandCode, bitAddress, deviceAddress;
			string error = "";
			if (!GetOperandBitAndDeviceNumbers(new Dictionary<int, int>(), "ST", symbolAddress, out operandCode, out bitAddress, out deviceAddress, ref error)) {
				return 0;
			}
			return operandCode;
		}
	}
}
