/*
 * Hands out numbered symbolic addresses for generated code, with one counter per address family.
 * The GeneteraNext methods advance a counter and report whether it is still within its limit, and
 * the matching getters format the current value, returning a form ending in "?" once past the
 * limit. Getters never advance, so advance first and then read.
 */
using SafePLC.Core.Compiler.OpCode;

namespace SafePLC.Core.Compiler {
	internal class SymbolAddressGenerator {
		private uint _lastUsedMemorySymbolAddressIndex;
		private uint _lastUsedMET;
		private uint _maxMET;
		private uint _lastUsedMETF;
		private uint _lastUsedMETF_EN;
		private uint _maxMETF;
		private uint _maxMETF_EN;
		private uint _lastUsedMEA;
		private uint _maxMEA = 2;
		private uint _lastUsedSMF;
		private uint _lastUsedFC_MX;
		private uint _maxFC_MX;

		/// <summary>
		/// METF limits are twice maxMetF and METF_EN limits four times it, so the default of 64
		/// allows 128 and 256.
		/// </summary>
		public SymbolAddressGenerator(uint startMXAddress = 1, uint maxMet = 64, uint maxMetF = 64, uint maxMEA = 2, uint maxFC_MX = 144) {
			_lastUsedMemorySymbolAddressIndex = startMXAddress - 1;
			_maxMET = maxMet;
			_maxFC_MX = maxFC_MX;
			_maxMETF = maxMetF * 2;
			_maxMETF_EN = maxMetF * 4;
			_maxMEA = maxMEA;
		}

		/// <summary>
		/// Increments first, so the first call returns "MX." plus startMXAddress, which is "MX.1"
		/// by default.
		/// </summary>
		public string GetNextSymbolAddress() {
			_lastUsedMemorySymbolAddressIndex++;
			return "MX." + _lastUsedMemorySymbolAddressIndex;
		}

		/// <summary>
		/// Returns the last index handed out, including the start offset: with a start of 10 and
		/// one call, it returns 10.
		/// </summary>
		public uint GetCountOfUsedSymbolAddresses() {
			return _lastUsedMemorySymbolAddressIndex;
		}

		/// <summary>
		/// The counter grows even past the limit, so once this returns false, later calls also
		/// return false.
		/// </summary>
		public bool GeneteraNextMET() {
			_lastUsedMET++;
			return _lastUsedMET <= _maxMET;
		}

		public string Get_META_EN() {
			if (_lastUsedMET > _maxMET)
				return "META_EN.?";

			return "META_EN." + _lastUsedMET;
		}

		// special - code for Safety module
		public string Get_SCUMETA_EN() {
			// Each MET takes an even and odd enable pair: MET 3 maps to META_EN.4 here and to
			// METB_EN.5 in Get_SCUMETB_EN.
			if (_lastUsedMET > _maxMET)
				return "META_EN.?";

			return "META_EN." + ((_lastUsedMET - 1) * 2);
		}

		public string Get_METB_EN() {
			if (_lastUsedMET > _maxMET)
				return "METB_EN.?";

			return "METB_EN." + _lastUsedMET;
		}

		// special - code for Safety module
		public string Get_SCUMETB_EN() {
			if (_lastUsedMET > _maxMET)
				return "METB_EN.?";

			return "METB_EN." + ((_lastUsedMET - 1) * 2 + 1);
		}

		public string Get_MET() {
			if (_lastUsedMET > _maxMET)
				return "MET.?";

			return "MET." + _lastUsedMET;
		}

		public bool GeneteraNextMETF() {
			_lastUsedMETF++;
			return _lastUsedMETF <= _maxMETF;
		}

		public bool GeneteraNextMETF_EN() {
			_lastUsedMETF_EN++;
			return _lastUsedMETF_EN <= _maxMETF_EN;
		}

		public string Get_METFA_EN() {
			if (_lastUsedMETF > _maxMETF_EN)
				return "METFA_EN.?";
			return "METFA_EN." + _lastUsedMETF_EN;
		}

		public string Get_METFB_EN() {
			if (_lastUsedMETF > _maxMETF_EN)
				return "METFB_EN.?";
			return "METFB_EN." + _lastUsedMETF_EN;
		}

		public string Get_METFC_EN() {
			if (_lastUsedMETF > _maxMETF_EN)
				return "METFC_EN.?";
			return "METFC_EN." + _lastUsedMETF_EN;
		}

		/// <summary>
		/// A and B use the neighbours of the METF counter: at 5, METFA is 6 and METFB is 4; at 0
		/// the unsigned subtraction wraps, so METFB gives the "?" form.
		/// </summary>
		public string Get_METFA() {
			if ((_lastUsedMETF + 1) > _maxMETF)
				return "METFA.?";

			return "METFA." + (_lastUsedMETF + 1);
		}

		public string Get_METFB() {
			if ((_lastUsedMETF - 1) > _maxMETF)
				return "METFB.?";

			return "METFB." + (_lastUsedMETF - 1);
		}

		public bool GeneteraNextMEA() {
			_lastUsedMEA++;
			return _lastUsedMEA <= _maxMEA;
		}

		/// <summary>
		/// Each MEA gets two enable indexes, 2n-1 here and 2n in Get_MEAA_EN_2, so MEA 2 gives 3
		/// and 4; no limit is checked.
		/// </summary>
		public string Get_MEAA_EN_1() {
			if (_lastUsedMEA % 2 == 1)
				return "MEAA_EN." + (_lastUsedMEA * 2 - 1);
			else if (_lastUsedMEA % 2 == 0)
				return "MEAA_EN." + (_lastUsedMEA * 2 - 1);
			else
				return "MEAA_EN.?";
		}

		public string Get_MEAA_EN_2() {
			if (_lastUsedMEA % 2 == 1)
				return "MEAA_EN." + (_lastUsedMEA * 2);
			else if (_lastUsedMEA % 2 == 0)
				return "MEAA_EN." + (_lastUsedMEA * 2);
			else
				return "MEAA_EN.?";
		}

		public string Get_MEA() {
			if (_lastUsedMEA > _maxMEA)
				return "MEA.?";

			return "MEA." + _lastUsedMEA;
		}

		/// <summary>
		/// SMF numbering starts at 1 and has no limit.
		/// </summary>
		public string GetNextSMF() {
			_lastUsedSMF++;
			return "SMF." + _lastUsedSMF;
		}

		public bool GeneteraNextFC_MX() {
			_lastUsedFC_MX++;
			return _lastUsedFC_MX <= _maxFC_MX;
		}

		public string Get_FC_MX() {
			if (_lastUsedFC_MX > _maxFC_MX)
				return "FC_MX.?";

			return "FC_MX." + _lastUsedFC_MX;
		}
	}
}
