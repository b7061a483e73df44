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
	/// Compiles the instruction-list text of compact and modular devices into OpCode, OperandCode,
	/// BitAddress and DeviceAddress entries, using tables read from the device's op-code definition
	/// file (root element OpCode). The device number in a symbol address is the logical device
	/// address; the program holds the device id it maps to.
	/// </summary>
	class OpCodeCompiler : IOpCodeCompiler {
		IntFunction _funcOpCodeTable;
		IntFunction _funcOperandCodeTable;
		BoolFunction _funcReindexingAllowedTable;

		ConfigurationFunction _funcConfiguration;

		public bool Parse(string fileName, ref string error) {
			if (string.IsNullOrEmpty(fileName)) {
				error += "File name is empty or null.\r\n";
				return false;
			}

			var library = SafePlcApi.Current.LibraryProvider.LibrarySystem;
			if (library == null || !library.FileExists(fileName)) {
				error += "File not found. Path: " + fileName + ".\r\n";
				return false;
			}

			var element = XmlExtension.LoadXmlWithVersionCheck(null, fileName, ref error, "OpCode");
			if (element == null) {
				return false;
			}

			// Elements other than the three named Func tables and Configuration are ignored. A
			// later element with the same name replaces the earlier one.
			foreach (var el in element.Elements()) {
				var name = el.Attribute("Name") != null ? el.Attribute("Name").Value : null;
				if (el.Name == "Func" && name == "OpCodeTable") {
					_funcOpCodeTable = IntFunction.Parse(el, ref error);
				} else if (el.Name == "Func" && name == "OperandCodeTable") {
					_funcOperandCodeTable = IntFunction.Parse(el, ref error);
				} else if (el.Name == "Func" && name == "ReindexingAllowedTable") {
					_funcReindexingAllowedTable = BoolFunction.Parse(el, ref error);
				} else if (el.Name == "Configuration") {
					_funcConfiguration = ConfigurationFunction.Parse(el, ref error);
				} else {
					continue;
				}

				// The error text is shared and only ever appended to. Any non-empty error stops
				// parsing at the first recognised element, including text the caller passed in.
				if (!string.IsNullOrEmpty(error)) {
					error += "Parsing '" + (name ?? el.Name.LocalName) + "' function failed!\r\n";
					return false;
				}
			}

			if (_funcOpCodeTable == null || _funcOpCodeTable.Code == null) { error += "No <Func> OpCodeTable defined.\r\n"; return false; }
			if (_funcOperandCodeTable == null || _funcOperandCodeTable.Code == null) { error += "No <Func> OperandCodeTable defined.\r\n"; return false; }
			// The reindexing table is optional: without it no operand is reindexed.
			if (_funcReindexingAllowedTable != null && _funcReindexingAllowedTable.Code == null) { error += "No <Func> ReindexingAllowedTable defined.\r\n"; return false; }
			if (_funcConfiguration == null) { error += "No <Configuration> defined.\r\n"; return false; }

			return true;
		}

		/// <summary>
		/// Evaluates the tables, which fills their Inputs, and hands the opcode and operand entries
		/// on to the Configuration inputs.
		/// </summary>
		public bool PrepareConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, ref string error) {
			if (_funcOpCodeTable == null || _funcOperandCodeTable == null || _funcConfiguration == null) {
				error += "Op code definition was not parsed.\r\n";
				return false;
			}

			// Only the error text is checked here. The useful result is the Inputs these calls
			// fill, which are copied below.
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

			if (_funcReindexingAllowedTable != null) {
				_funcReindexingAllowedTable.GetBoolValue(ref error);
				if (!string.IsNullOrEmpty(error)) {
					error += "Evaluating ReindexingAllowedTable function failed!\r\n";
					return false;
				}
			}

			// The opcode entries are copied first and the operand entries second. If both tables
			// share a key, the operand value wins.
			foreach (var input in _funcOpCodeTable.Inputs.ToList()) {
				_funcConfiguration.Inputs[input.Key] = input.Value;
			}

			foreach (var input in _funcOperandCodeTable.Inputs.ToList()) {
				_funcConfiguration.Inputs[input.Key] = input.Value;
			}

			return true;
		}

		public bool WriteToConfiguration(LogicalDeviceVM masterDevice, ConfigurationMgr configurations, string assemblyCode, ref string error) {
			if (!PrepareConfiguration(masterDevice, configurations, ref error)) {
				return false;
			}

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
			var mapping = (ConfigurationMapping)obj;

			if (!_funcConfiguration.Inputs.TryGetValue("ConfigurationData", out obj) || !(obj is byte[])) {
				error += "No data object for writing configuration to.\r\n";
				return false;
			}
			var data = (byte[])obj;

			if (!_funcConfiguration.Inputs.TryGetValue("PathToPLCData", out obj) || obj == null) {
				error += "Missing Configuration parameter: 'PathToPLCData'.\r\n";
				return false;
			}
			string pathToPLCData = obj.ToString();

			// Instructions the definition already wrote (the initialization commands of compact
			// devices) come first; the compiled code follows them.
			int setInstructionsCount = 0;
			// If SetInstructionsCount is absent or null, the count starts at 0. If it is present
			// but not a number, compilation fails.
			if (_funcConfiguration.Inputs.TryGetValue("SetInstructionsCount", out obj) && obj != null && !MathUtils.TryParseIntegerOrHexNumber(obj.ToString(), out setInstructionsCount)) {
				error += "Cannot parse Configuration parameter: 'SetInstructionsCount'.\r\n";
				return false;
			}

			var deviceIds = GetLogicalDeviceAddressToDeviceIdMap(masterDevice, ref error);
			if (deviceIds == null) {
				return false;
			}

			string line;
			int lineNr = 0;
			// A null program compiles as an empty one. Only the length and indexes of any preset
			// instructions are then written.
			var reader = new StringReader(assemblyCode ?? "");
			while ((line = reader.ReadLine()) != null) {
				lineNr++;
				line = line.Trim();
				// Blank lines and // lines are skipped but still counted. This way every error
				// cites the line number of the source text.
				if (line.Length == 0 || line.StartsWith("//")) {
					continue;
				}

				mapping.Log("Compile: " + line);
				string op = null, symbolAddress = null;
				// Splitting with null separators breaks on any run of whitespace. The accepted
				// forms are "NOT", "OP addr" and "OP NOT addr"; in the last form the table key
				// becomes "OP NOT".
				string[] parts = line.Split((char[])null, StringSplitOptions.RemoveEmptyEntries);
				if (parts.Length == 1 && parts[0] == "NOT") {
					op = "NOT";
					symbolAddress = "";
				} else if (parts.Length == 2) {
					op = parts[0];
					symbolAddress = parts[1];
				} else if (parts.Length == 3 && parts[1] == "NOT") {
					op = parts[0] + " " + parts[1];
					symbolAddress = parts[2];
				}

				if (op == null) {
					error += "001 Unknown syntax in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				object objOpCode;
				int opCode;
				if (!_funcOpCodeTable.Inputs.TryGetValue(op, out objOpCode) || objOpCode == null || !MathUtils.TryParseIntegerOrHexNumber(objOpCode.ToString(), out opCode)) {
					error += "002 Unknown instruction in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				int operandCode, bitAddress, deviceAddress;
				if (!GetOperandBitAndDeviceNumbers(deviceIds, op, symbolAddress, out operandCode, out bitAddress, out deviceAddress, ref error)) {
					// The trailing line break of the last message is dropped so that the line
					// information joins it on the same line.
					if (error.EndsWith("\r\n")) {
						error = error.Substring(0, error.Length - 2);
					}
					error += " in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}

				// Each compiled line takes the next Awl slot after the preset ones. For example,
				// with SetInstructionsCount 4 the first compiled line goes to Awl[4].
				string plcData = pathToPLCData + ".Awl[" + setInstructionsCount + "]";
				mapping.SetPropertyValue(data, plcData + ".OpCode", opCode, ref error);
				mapping.SetPropertyValue(data, plcData + ".OperandCode", operandCode, ref error);
				mapping.SetPropertyValue(data, plcData + ".BitAddress", bitAddress, ref error);
				mapping.SetPropertyValue(data, plcData + ".DeviceAddress", deviceAddress, ref error);
				setInstructionsCount++;

				// The four writes are checked together, after the counter has already advanced. A
				// failure in any one of them ends compilation.
				if (!string.IsNullOrEmpty(error)) {
					error += "OP Code writing failed in Line " + lineNr + ": " + line + ".\r\n";
					return false;
				}
			}

			mapping.SetPropertyValue(data, pathToPLCData + ".Plc_len", setInstructionsCount, ref error);

			// Index counts down to 1 at the last instruction; compact devices keep it in a byte.
			for (int i = 0; i < setInstructionsCount; i++) {
				string plcData = pathToPLCData + ".Awl[" + i + "]";
				if (masterDevice.IsCompact) {
					mapping.SetPropertyValue(data, plcData + ".Index", (byte)((setInstructionsCount - i) % 256), ref error);
				} else {
					mapping.SetPropertyValue(data, plcData + ".Index", (setInstructionsCount - i), ref error);
				}
			}
			if (!string.IsNullOrEmpty(error)) {
				error += "OP Code length or index writing failed.\r\n";
				return false;
			}

			// This is the share of the device's instruction capacity that is used: 50 of 200 gives
			// "25.0". The invariant culture keeps the decimal point.
			string percentage = ((double)setInstructionsCount / masterDevice.OpCodeInstructionCount * 100.0).ToString("F1", CultureInfo.InvariantCulture);
			ConfigurationMgr.Status += "\r\n// " + LocalizationMgr.GetStringFormat("IDS_Generated_OP_Code_commands", setInstructionsCount.ToString(), percentage) + "\r\n";

			return true;
		}

		/// <summary>
		/// Splits a symbol address such as "E3.16.2" (operand E, logical device 3, index 16, bit 2)
		/// or "MX.5" (operand MX, master, bit 5). A trailing letter of the last part belongs to the
		/// operand ("FC3.2.1A" is operand FCA). index is -1 when the address has two parts.
		/// </summary>
		bool SplitSymbolAddress(string op, string symbolAddress, out int operandCode, out int logicalDevice, out int index, out int bit, ref string error) {
			operandCode = 0;
			logicalDevice = 0;
			index = -1;
			bit = 0;

			// An empty address is valid only for a plain NOT. Every other op, including the "ST"
			// used for sort keys, rejects it.
			if (string.IsNullOrEmpty(symbolAddress)) {
				if (op == "NOT") {
					return true;
				}
				error += "Unknown instruction\r\n";
				return false;
			}

			string[] parts = symbolAddress.Split('.');
			string functionSuffix = "";
			if (parts.Length > 1) {
				string last = parts[parts.Length - 1];
				int cut = last.Length;
				// Non-digit characters are cut from the end of the last part: "1A" leaves bit "1"
				// and suffix "A". A last part with no digits leaves an empty number, which then
				// fails to parse.
				while (cut > 0 && !char.IsDigit(last[cut - 1])) {
					cut--;
				}
				functionSuffix = last.Substring(cut);
				parts[parts.Length - 1] = last.Substring(0, cut);
			}

			int digits = 0;
			// Trailing digits of the first part give the logical device: "E3" is operand E, device
			// 3. "MX" has none, so the device stays 0, the master.
			while (digits < parts[0].Length && char.IsDigit(parts[0][parts[0].Length - 1 - digits])) {
				digits++;
			}
			string operand = parts[0].Substring(0, parts[0].Length - digits) + functionSuffix;
			string device = parts[0].Substring(parts[0].Length - digits);

			object objOperandCode;
			if (!_funcOperandCodeTable.Inputs.TryGetValue(operand, out objOperandCode) || objOperandCode == null || !MathUtils.TryParseIntegerOrHexNumber(objOperandCode.ToString(), out operandCode)) {
				error += "Unknown operand: " + operand + "\r\n";
				return false;
			}

			if (device.Length > 0 && !MathUtils.TryParseIntegerOrHexNumber(device, out logicalDevice)) {
				error += "Cannot parse device address: " + device + "\r\n";
				return false;
			}

			bool isReindexingAllowed = false;
			// Operands missing from the table are not reindexed. An entry whose value is not a
			// bool is an error.
			if (_funcReindexingAllowedTable != null && _funcReindexingAllowedTable.Inputs.ContainsKey(operand)) {
				if (!(_funcReindexingAllowedTable.Inputs[operand] is bool)) {
					error += "ReindexingAllowedTable value for: " + operand + " is not bool.\r\n";
					return false;
				}
				isReindexingAllowed = (bool)_funcReindexingAllowedTable.Inputs[operand];
			}

			if (parts.Length == 2) {
				if (!MathUtils.TryParseIntegerOrHexNumber(parts[1], out bit)) {
					error += "Cannot parse bit address: " + parts[1] + "\r\n";
					return false;
				}
				// Reindexing turns a 1-based number into a 0-based one: "MX.5" gives bit 4. With
				// three parts only the index shifts, never the bit.
				if (isReindexingAllowed) {
					bit--;
				}
			} else if (parts.Length == 3) {
				if (!MathUtils.TryParseIntegerOrHexNumber(parts[1], out index)) {
					error += "Cannot parse function index: " + parts[1] + "\r\n";
					return false;
				}
				if (!MathUtils.TryParseIntegerOrHexNumber(parts[2], out bit)) {
					error += "Cannot parse input index: " + parts[2] + "\r\n";
					return false;
				}
				if (isReindexingAllowed) {
					index--;
				}
			} else {
				error += "Not supported symbol address format (to many parts)\r\n";
				return false;
			}

			return true;
		}

		/// <summary>
		/// The device address written into the program is the device id of the logical device the
		/// symbol address names; the master (no device number) is 0.
		/// </summary>
		public bool GetOperandBitAndDeviceNumbers(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap, string op, string symbolAddress, out int operandCode, out int bitAddress, out int deviceAddress, ref string error) {
			int logicalDevice, index, bit;
			bitAddress = 0;
			deviceAddress = 0;
			if (!SplitSymbolAddress(op, symbolAddress, out operandCode, out logicalDevice, out index, out bit, ref error)) {
				return false;
			}

			// "E3.16.2" gives 256 * 16 + 2 = 4098. Addresses stay distinct only while the bit is
			// below 256.
			bitAddress = index < 0 ? bit : 256 * index + bit;
			// Device number 0 is never looked up and is always written as device 0, even if the
			// map holds an entry for address 0.
			if (logicalDevice != 0 && !logicalDeviceAddressToDeviceIdMap.TryGetValue(logicalDevice, out deviceAddress)) {
				error += "Unknown logical device address: " + logicalDevice + "\r\n";
				return false;
			}
			return true;
		}

		/// <summary>
		/// Byte and bit of a symbol address in its process image: "E3.16.2" is byte 16, bit 2;
		/// "MX.13" is byte 1, bit 5.
		/// </summary>
		public bool GenerateAddressIndexes(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap, Dictionary<int, int> logicalDeviceAddressToDeviceSubIdMap, string op, string symbolAddress, out int byteIndex, out int bitIndex, ref string error) {
			int operandCode, logicalDevice, index, bit;
			byteIndex = 0;
			bitIndex = 0;
			if (!SplitSymbolAddress(op, symbolAddress, out operandCode, out logicalDevice, out index, out bit, ref error)) {
				return false;
			}
			if (logicalDevice != 0 && !logicalDeviceAddressToDeviceIdMap.ContainsKey(logicalDevice)) {
				error += "Unknown logical device address: " + logicalDevice + "\r\n";
				return false;
			}

			// Reindexing has already been applied at this point: with reindexing, "MX.13" becomes
			// bit 12, which is byte 1, bit 4.
			byteIndex = index < 0 ? bit / 8 : index;
			bitIndex = index < 0 ? bit % 8 : bit;
			return true;
		}

		/// <summary>
		/// Sort key of a symbol address: device id, device sub id, operand code and bit address,
		/// from the highest bits down.
		/// </summary>
		public bool GetCompilationOrderNumberForSymbolAddress(Dictionary<int, int> logicalDeviceAddressToDeviceIdMap, Dictionary<int, int> logicalDeviceAddressToDeviceSubIdMap, string symbolAddress, out ulong output, ref string error) {
			int operandCode, logicalDevice, index, bit;
			// On failure the key is the largest possible value, so addresses that cannot be
			// resolved sort last.
			output = ulong.MaxValue;
			if (logicalDeviceAddressToDeviceIdMap == null || !SplitSymbolAddress("ST", symbolAddress, out operandCode, out logicalDevice, out index, out bit, ref error)) {
				return false;
			}

			int deviceId = 0, subId = 0;
			if (logicalDevice != 0) {
				if (!logicalDeviceAddressToDeviceIdMap.TryGetValue(logicalDevice, out deviceId)) {
					error += "Unknown logical device address: " + logicalDevice + "\r\n";
					return false;
				}
				if (logicalDeviceAddressToDeviceSubIdMap != null) {
					// A device with no sub id entry sorts with sub id 0.
					logicalDeviceAddressToDeviceSubIdMap.TryGetValue(logicalDevice, out subId);
				}
			}

			int bitAddress = index < 0 ? bit : 256 * index + bit;
			// Bits 40 and up hold the device id, 32–39 the sub id, 16–31 the operand code and 0–15
			// the bit address; wider values are cut to their field. For example, device 2, sub 1,
			// operand 5 and bit address 4098 give 0x0201_0005_1002.
			output = ((ulong)(uint)deviceId << 40) | ((ulong)(byte)subId << 32) | ((ulong)(ushort)operandCode << 16) | (ushort)bitAddress;
			return true;
		}

		/// <summary>
		/// Logical device address (IDP_LogDevAddr) to device id (IDP_Device_Id) of the master and
		/// every device below it. Null, with the reason in error, when an address is not a number
		/// or is used twice.
		/// </summary>
		public static Dictionary<int, int> GetLogicalDeviceAddressToDeviceIdMap(LogicalDeviceVM masterDevice, ref string error) {
			return GetLogicalDeviceAddressMap(masterDevice, Constants.DynPropertyID_DeviceId, ref error);
		}

		/// <summary>
		/// Logical device address to device sub id (IDP_Device_Var), like the device id map.
		/// </summary>
		public static Dictionary<int, int> GetLogicalDeviceAddressToDeviceSubIdMap(LogicalDeviceVM masterDevice, ref string error) {
			return GetLogicalDeviceAddressMap(masterDevice, Constants.DynPropertyID_DeviceSubId, ref error);
		}

		static Dictionary<int, int> GetLogicalDeviceAddressMap(LogicalDeviceVM masterDevice, string valueProperty, ref string error) {
			if (masterDevice == null) {
				error += "No master device.\r\n";
				return null;
			}

			var map = new Dictionary<int, int>();
			// The master comes first, then its descendants. Devices without a logical address are
			// left out. A device without the value property maps to 0.
			foreach (var device in new[] { masterDevice }.Concat(masterDevice.GetAllDescendantsAs<LogicalDeviceVM>())) {
				if (!device.HasDynamicProperty(Constants.DynPropertyID_LogicalDeviceAddress)) {
					continue;
				}

				int address, value = 0;
				var addressValue = device[Constants.DynPropertyID_LogicalDeviceAddress];
				if (addressValue == null || !MathUtils.TryParseIntegerOrHexNumber(addressValue.ToString(), out address)) {
					error += "Invalid logical device address of device: " + device.Name + ".\r\n";
					return null;
				}

				if (device.HasDynamicProperty(valueProperty)) {
					var idValue = device[valueProperty];
					if (idValue == null || !MathUtils.TryParseIntegerOrHexNumber(idValue.ToString(), out value)) {
						error += "Invalid " + valueProperty + " of device: " + device.Name + ".\r\n";
						return null;
					}
				}

				// Any duplicate address discards the whole map, so callers never get a partial
				// one.
				if (map.ContainsKey(address)) {
					error += "Logical device address " + address + " is used twice (device: " + device.Name + ").\r\n";
					return null;
				}
				map.Add(address, value);
			}

			return map;
		}
	}
}
