/*
 * Compiles fast-channel assembly text into opcode records inside a configuration byte image, using
 * lookup tables read from an XML definition file. Parse must succeed first, because it loads the
 * tables and the Configuration function into fields that the other methods use directly.
 * WriteToConfiguration calls PrepareConfiguration, which evaluates the tables and copies the
 * opcode and operand inputs into the configuration inputs. It then writes the configuration and
 * passes each source line through the opcode table and GetOperandBitAndDeviceNumbers, storing the
 * results in the Awl array. GetCompilationOrderNumberForSymbolAddress uses the same operand
 * decoding to build a numeric sort key.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using SafePLC.Core.Configuration;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;

namespace SafePLC.Core.Compiler.OpCode {
	/// <summary>
	/// Errors are reported by appending text to the ref error string, and most steps treat a
	/// non-empty error after a call as failure, so callers should pass in an empty or null string.
	/// </summary>
	class FastChannelCodeCompilerModular200 : IOpCodeCompiler {
		/// <summary>
		/// Maps instruction keys such as "NOT" or "X NOT" to opcodes through its Inputs; each value
		/// is read through its text, so decimal or hex forms both parse.
		/// </summary>
		IntFunction _funcOpCodeTable;
		/// <summary>
		/// Maps operand names to operand codes; each value must be a boxed int.
		/// </summary>
		IntFunction _funcOperandCodeTable;
		/// <summary>
		/// Maps operand names to whether source function or bit indexes are shifted down by one;
		/// names that are absent are not shifted.
		/// </summary>
		BoolFunction _funcReindexingAllowedTable;
		/// <summary>
		/// Optional alias table: when it is present and has a symbol address among its keys, the
		/// string value replaces that address before decoding.
		/// </summary>
		StringFunction _funcOperandCodeMappingTable;

		/// <summary>
		/// Writes the configuration image; its Inputs also supply ConfigurationMapping,
		/// ConfigurationData, PathToPLCData and SetInstructionsCount to the compiler.
		/// </summary>
		ConfigurationFunction _funcConfiguration;

		/// <summary>Root element of the definition file.</summary>
		protected virtual string RootName => "OpCodeFC";

		/// <summary>Text id of the line that reports the number of generated commands.</summary>
		protected virtual string GeneratedCommandsTextId => "IDS_Generated_FC_Code_commands";
		
		/// <summary>
		/// Elements other than Func and Configuration, and Func elements with no Name or another
		/// Name, are skipped; a repeated Func name overwrites the earlier table.
		/// </summary>
		public bool Parse(string fileName, ref string error) {
			if (string.IsNullOrEmpty(fileName)) {
				error += "File name is empty or null.\r\n";
				return false;
			}

			var provider = SafePlcApi.Current.LibraryProvider;
			var library = provider.LibrarySystem;

			if (library == null || !library.FileExists(fileName)) {
				error += "File not found. Path: " + fileName + ".\r\n";
				return false;
			}

			// A null result ends parsing without adding further text here.
			var element = XmlExtension.LoadXmlWithVersionCheck(null, fileName, ref error, RootName);
			if (element == null) {
				return false;
			}

			foreach (var el in element.Elements()) {
				if (el.Name == "Func") {
					if (el.Attribute("Name") != null && el.Attribute("Name").Value.Equals("OpCodeTable")) {
						_funcOpCodeTable = IntFunction.Parse(el, ref error);
						if (_funcOpCodeTable == null || !string.IsNullOrEmpty(error)) {
							error += "Parsing 'OpCodeTable function failed!\r\n";
							return false;
						}
					} else if (el.Attribute("Name") != null && el.Attribute("Name").Value.Equals("OperandCodeTable")) {
						_funcOperandCodeTable = IntFunction.Parse(el, ref error);
						if (_funcOperandCodeTable == null || !string.IsNullOrEmpty(error)) {
							error += "Parsing OperandCodeTable function failed!\r\n";
							return false;
						}
					} else if (el.Attribute("Name") != null && el.Attribute("Name").Value.Equals("ReindexingAllowedTable")) {
						_funcReindexingAllowedTable = BoolFunction.Parse(el, ref error);
						if (_funcReindexingAllowedTable == null || !string.IsNullOrEmpty(error)) {
							error += "Parsing ReindexingAllowedTable function failed!\r\n";
							return false;
						}
					} else if (el.Attribute("Name") != null && el.Attribute("Name").Value.Equals("OperandCodeMapping")) {
						_funcOperandCodeMappingTable = StringFunction.Parse(el, ref error);
						if (_funcOperandCodeMappingTable == null || !string.IsNullOrEmpty(error)) {
							error += "Parsing OperandCodeMappingTable function failed!\r\n";
							return false;
						}
					}
				} else if (el.Name == "Configuration") {
					_funcConfiguration = ConfigurationFunction.Parse(el, ref error);
					if (_funcConfiguration == null || !string.IsNullOrEmpty(error)) {
						error += "Parsing 'Configuration' function failed!\r\n";
						return false;
					}
				}
			}

			// The three core tables are required, while the mapping table only has to carry code
			// if it was declared at all.
			if (_funcOpCodeTable == null || _funcOpCodeTable.Code == null) { error += "No <Func> OpCodeTable defined.\r\n"; return false; }
			if (_funcOperandCodeTable == null || _funcOperandCodeTable.Code == null) { error += "No <Func> OperandCodeTable defined.\r\n"; return false; }
			if (_funcReindexingAllowedTable == null || _funcReindexingAllowedTable.Code == null) { error += "No <Func> ReindexingAllowedTable defined.\r\n"; return false; }
			if (_funcOperandCodeMappingTable != null && _funcOperandCodeMappingTable.Code == null) { error += "No <Func> OperandCodeMappingTable defined.\r\n"; return false; }

			return true;
		}

		/// <summary>
		/// Evaluates each table so that its Inputs hold resolved values, then merges the opcode and
		/// operand inputs into the configuration inputs so the Configuration function can read
		/// them; on a clash, the later key overwrites the earlier one.
		/// </summary>
		public bool PrepareConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, ref string error) {
			// get defaults
			_funcOpCodeTable.GetIntValue(ref error);
			if (!string.IsNullOrEmpty(error)) {
				error += "Evaluating OpCodeTable function failed!\r\n";
				return false;
			}

			_funcOperandCodeTable.GetIntValue(ref error);
			if (!string.IsNullOrEmpty(error)) {
				error += "Evaluating OperandCodeTable function failed!\r\n";
				return false;
			}

			_funcReindexingAllowedTable.GetBoolValue(ref error);
			if (!string.IsNullOrEmpty(error)) {
				error += "Evaluating ReindexingAllowedTable function failed!\r\n";
				return false;
			}

			if (_funcOperandCodeMappingTable != null) {
				_funcOperandCodeMappingTable.GetStringValue(ref error);
				if (!string.IsNullOrEmpty(error)) {
					error += "Evaluating OperandCodeMappingTable function failed!\r\n";
					return false;
				}
			}

			foreach (var input in _funcOpCodeTable.Inputs.ToList()) {
				_funcConfiguration.Inputs[input.Key] = input.Value;
			}

			foreach (var input in _funcOperandCodeTable.Inputs.ToList()) {
				_funcConfiguration.Inputs[input.Key] = input.Value;
			}

			return true;
		}

		/// <summary>
		/// Stops at the first bad line; slots already written stay in data, and Plc_len and the
		/// indexes are only written after every line has succeeded.
		/// </summary>
		public bool WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, string assemblyCode, ref string error) {
			// get defaults
			if (!PrepareConfiguration(masterDevice, configurations, ref error)) {
				return false;
			}

			// write configuration
			_funcConfiguration.WriteToConfiguration(masterDevice, configurations, false, ref error);
			if (!string.IsNullOrEmpty(error)) {
				error += "Evaluating 'Configuration' function failed!\r\n";
				return false;
			}

			object obj;

			if (!_funcConfiguration.Inputs.TryGetValue("ConfigurationMapping", out obj) || !(obj is ConfigurationMapping)) {
				error += "No Configuration object for writing configuration to.\r\n";
				return false;
			}

			ConfigurationMapping mapping = (ConfigurationMapping)obj;


			if (!_funcConfiguration.Inputs.TryGetValue("ConfigurationData", out obj) || !(obj is byte[])) {
				error += "No data object for writing configuration to.\r\n";
				return false;
			}

			byte[] data = (byte[])obj;

			if (!_funcConfiguration.Inputs.TryGetValue("PathToPLCData", out obj) || obj == null) {
				error += "Missing Configuration parameter: 'PathToPLCData'.\r\n";
				return false;
			}
			string pathToPLCData = obj.ToString();

			int setInstructionsCount = 0;
			// A missing or null SetInstructionsCount leaves the first slot at 0; otherwise its
			// decimal or hex text chooses the first Awl slot to fill.
			if (_funcConfiguration.Inputs.TryGetValue("SetInstructionsCount", out obj) && obj != null && !MathUtils.TryParseIntegerOrHexNumber(obj.ToString(), out setInstructionsCount)) {
				error += "Cannot parse Configuration parameter: 'SetInstructionsCount'.\r\n";
				return false;
			}

			// A null map ends compilation with whatever text the lookup appended.
			Dictionary<int, int> operandSymbolicAddressToInstanceId = OpCodeCompiler.GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref error);
			if (operandSymbolicAddressToInstanceId == null) {
				return false;
			}

			string line;
			int lineNr = 0;
			StringReader reader = new StringReader(assemblyCode);

			while ((line = reader.ReadLine()) != null) {
				lineNr++;
				// Only leading spaces are trimmed, so a tab-indented line is neither skipped as a
				// comment nor split cleanly and ends in error 001.
				line = line.TrimStart(' ');
				if (line.Length == 0 || line.StartsWith("//")) {
					continue;
				}

				mapping.Log("Compile: " + line);
				// get operand
				string op = null, symbolAddress = null;
				// Split() breaks on any whitespace and keeps empty entries, so a double space adds
				// a part; the accepted forms are "NOT", "OP ADDRESS", and "OP NOT ADDRESS", whose
				// opcode key becomes "OP NOT".
				string[] parts = line.Split();
				if (parts.Length == 1) {
					if (parts[0] == "NOT") {
						op = "NOT";
						symbolAddress = "";
					}
				} else if (parts.Length == 2) {
					op = parts[0];
					symbolAddress = parts[1];
				} else if (parts.Length == 3 && parts[1]=="NOT") {
					op = parts[0] +" "+parts[1];
					symbolAddress = parts[2];
				}

				if (op == null || symbolAddress == null) {
					error += "001 Unknown syntax in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				// get opcode value
				object objOpCode = null;
				int opCode = 0;

				if (!_funcOpCodeTable.Inputs.TryGetValue(op, out objOpCode) || objOpCode == null || !MathUtils.TryParseIntegerOrHexNumber(objOpCode.ToString(), out opCode)) {
					error += "002 Unknown instruction in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				// get bit and input device address
				int operandCode, bitAddress, deviceAddress;
				if (!GetOperandBitAndDeviceNumbers(operandSymbolicAddressToInstanceId, op, symbolAddress, out operandCode, out bitAddress, out deviceAddress, ref error)) {
					// Drops the helper's trailing line break so that the line number follows on
					// the same line of the message.
					if (error.EndsWith("\r\n")) {
						error = error.Substring(0, error.Length - 2);
					}

					error += " in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				// write configuration
				string plcData = pathToPLCData + ".Awl[" + setInstructionsCount + "]";
				mapping.SetPropertyValue(data, plcData + ".OpCode", opCode, ref error);
				mapping.SetPropertyValue(data, plcData + ".OperandCode", operandCode, ref error);
				mapping.SetPropertyValue(data, plcData + ".BitAddress", bitAddress, ref error);
				mapping.SetPropertyValue(data, plcData + ".DeviceAddress", deviceAddress, ref error);

				setInstructionsCount++;

				// Checked once after all four writes, so a failing write does not stop the other
				// writes for that slot.
				if (!string.IsNullOrEmpty(error)) {
					error += "OP Code writing failed in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}
			}

			//  write length of valid OP Codes
			mapping.SetPropertyValue(data, pathToPLCData + ".Plc_len", setInstructionsCount, ref error);

			// Index counts down to 1 from the final count, so three instructions from 0 give 3, 2,
			// 1; slots below a non-zero start are rewritten too; on compact devices the value is a
			// byte, so a count of 256 becomes 0.
			for (int i = 0; i < setInstructionsCount; i++) {
				string plcData = pathToPLCData + ".Awl[" + i + "]";
				if (masterDevice.IsCompact) {
					mapping.SetPropertyValue(data, plcData + ".Index", (byte)((setInstructionsCount - i)%256), ref error);
				} else {
					mapping.SetPropertyValue(data, plcData + ".Index", (setInstructionsCount - i), ref error);
				}
			}

			if (!string.IsNullOrEmpty(error)) {
				error += "OP Code length or index writing failed.\r\n";
				return false;
			}

			// Share of the device's instruction capacity in use, e.g. 50 of 200 gives "25.0"; the
			// invariant culture keeps the decimal point fixed.
			string percentage = ((double)setInstructionsCount / masterDevice.OpCodeInstructionCount * 100.0).ToString("F1", CultureInfo.InvariantCulture);
			ConfigurationMgr.Status += "\r\n// " + LocalizationMgr.GetStringFormat(GeneratedCommandsTextId, setInstructionsCount.ToString(), percentage) + "\r\n";

			return true;
		}

		/// <summary>
		/// Decodes a symbol address into an operand code, a bit address and a device address; all
		/// three stay 0 for a bare NOT.
		/// </summary>
		public bool GetOperandBitAndDeviceNumbers(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap, string op, string symbolAddress, out int operandCode, out int bitAddress, out int deviceAddress, ref string error) {
			operandCode = 0;
			bitAddress = 0;
			deviceAddress = 0;

			if (string.IsNullOrEmpty(symbolAddress)) {
				if (op == "NOT") {
					return true;
				}

				error += "Unknown instruction\r\n";
				return false;
			}

			if (_funcOperandCodeMappingTable != null && _funcOperandCodeMappingTable.Inputs.ContainsKey(symbolAddress)) {
				symbolAddress = (string)_funcOperandCodeMappingTable.Inputs[symbolAddress];
			}

			string[] parts = symbolAddress.Split('.');
			// SQH and SQC read the first dot part as a plain number into bitAddress and leave
			// operand and device at 0.
			if (op == "SQH" || op == "SQC") {
				// the case of a 16-bit data controller Word
				if (!MathUtils.TryParseIntegerOrHexNumber(parts[0], out bitAddress)) {
					error += "Cannot parse operand: " + parts[0] + "\r\n";
					return false;
				}
			} else {
				// check if the last part ends with non-numeric characters
				// this suffix is then removed from the last part and appended to the operand name
				string functionSuffix = "";
				// Suffix example: "AB2.7C" gives suffix "C", parts "AB2" and "7", operand "ABC",
				// device 2 and bit 7; a last part with no digits becomes empty.
				if (parts.Length > 1) {
					string lastPartName = parts[parts.Length - 1];
					for (int i = lastPartName.Length - 1; i >= 0; --i) {
						char ch = lastPartName[i];
						if (char.IsNumber(ch)) {
							break;
						}

						functionSuffix = ch + functionSuffix;
					}

					if (!string.IsNullOrEmpty(functionSuffix)) {
						if (functionSuffix.Length < lastPartName.Length) {
							parts[parts.Length - 1] = lastPartName.Substring(0, lastPartName.Length - functionSuffix.Length);
						} else {
							parts[parts.Length - 1] = "";
						}
					}
				}

				// extract the address into operand and device address
				string operand = "";
				string device = "";

				// Trailing digits of the first part form the device number and the rest is the
				// operand name; "MX" yields operand "MX" with no device, so deviceAddress stays 0.
				for (int i = parts[0].Length - 1; i >= 0; --i) {
					char ch = parts[0][i];
					if (!char.IsNumber(ch)) {
						break;
					}

					device = ch + device;
				}

				if (parts[0].Length - device.Length > 0) {
					operand = parts[0].Substring(0, parts[0].Length - device.Length);
				}

				if (!string.IsNullOrEmpty(functionSuffix)) {
					operand += functionSuffix;
				}

				bool isReindexingAllowed = false;
				// A non-bool entry is an error, and that message has no trailing line break.
				if (_funcReindexingAllowedTable.Inputs.ContainsKey(operand)) {
					if (_funcReindexingAllowedTable.Inputs[operand] is bool) {
						isReindexingAllowed = (bool)_funcReindexingAllowedTable.Inputs[operand];
					} else {
						error += "ReindexingAllowedTable value for: " + operand + " is not bool.";
						return false;
					}
				}

				// get operand code and device address
				object objOpCode = null;
				// Operand codes must be stored as int here; a numeric string is rejected as an
				// unknown operand.
				if (!_funcOperandCodeTable.Inputs.TryGetValue(operand, out objOpCode) || !(objOpCode is int)) {
					error += "Unknown operand: " + operand + "\r\n";
					return false;
				}

				operandCode = (int)objOpCode;

				if (!string.IsNullOrEmpty(device) && !MathUtils.TryParseIntegerOrHexNumber(device, out deviceAddress)) {
					error += "Cannot parse device address: " + device + "\r\n";
					return false;
				}

				// get bit address
				if (parts.Length == 2) {
					// special operator (i.e. MET.3 - timer pulse -> no bit/FC index)
					if (!MathUtils.TryParseIntegerOrHexNumber(parts[1], out bitAddress)) {
						error += "Cannot parse bit address: " + parts[1] + "\r\n";
						return false;
					}

					// With reindexing, "MET.3" gives bit address 2 instead of 3.
					if (isReindexingAllowed) {
						bitAddress = bitAddress - 1;
					}
				} else if (parts.Length == 3) {
					// normal operator (i.e. MX.16.2 - number/index/bit)
					int funcIndex, inputIndex;

					if (!MathUtils.TryParseIntegerOrHexNumber(parts[1], out funcIndex)) {
						error += "Cannot parse function index: " + parts[1] + "\r\n";
						return false;
					}

					if (!MathUtils.TryParseIntegerOrHexNumber(parts[2], out inputIndex)) {
						error += "Cannot parse input index: " + parts[2] + "\r\n";
						return false;
					}

					if (isReindexingAllowed) {
						funcIndex--;
					}

					// The function index fills the high byte: "MX.16.2" gives 256*16+2 = 4098, or
					// 256*15+2 = 3842 with reindexing; input indexes of 256 or more overlap the
					// next function.
					bitAddress = 256 * funcIndex + inputIndex;
				} else {
					// Single-part addresses of operators other than SQH/SQC, and addresses with
					// four or more parts, end here.
					error += "Not supported symbol address format (to many parts)\r\n";
					return false;
				}
			}

			return true;
		}

		/// <summary>
		/// Builds a key with device address from bit 24 up, operand code in bits 16 to 23 and bit
		/// address below; device 2, operand 5 and bit 4098 give 0x02051002; the fields stay apart
		/// only while bit &lt; 65536 and operand &lt; 256; on failure the output is ulong.MaxValue.
		/// </summary>
		public bool GetCompilationOrderNumberForSymbolAddress(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap, Dictionary<int, int> logicalDeviceAddressToDeviceSubIdMap, string symbolAddress, out ulong output, ref string error) {
			int operandCode;
			int bitAddress;
			int deviceAddress;

			if (!GetOperandBitAndDeviceNumbers(logicalDeviceAddressToDeviceIdMap, "ST", symbolAddress, out operandCode, out bitAddress, out deviceAddress, ref error)) {
				output = ulong.MaxValue;
				return false;
			}

			ulong valueDeviceId = (ulong)deviceAddress;
			ulong valueDevice = (ulong)operandCode;
			ulong valueBit = (ulong)bitAddress;

			output = (valueDeviceId << (24)) | (valueDevice << (16)) | (valueBit);
			return true;
		}
	}
}
