namespace SafePLC.Core.Compiler
{
	/// <summary>
	/// Compiled parameter block for one configuration; count and free describe how ParamValues is
	/// filled, and CRC covers the parameter structure.
	/// </summary>
	internal class PMT_Config
	{
		/// <summary>The KlassenID of this configuration.</summary>
		public short KlassenID { get; set; }

		/// <summary>The compiler GeneralFlags.</summary>
		public short GeneralFlags { get; set; }

		/// <summary>The number of parameters.</summary>
		public short count { get; set; }

		/// <summary>Unused parameter count.</summary>
		public short free { get; set; }

		/// <summary>The cyclic redundancy check of the parameter structure.</summary>
		public uint CRC { get; set; }
		

		/// <summary>
		/// Holds one Parameter per entry; the array length is not checked against count anywhere
		/// here.
		/// </summary>
		public Parameter[] ParamValues;
	}


	/// <summary>
	/// One indexed parameter value with its internal data encoding.
	/// </summary>
	internal class Parameter
	{
		/// <summary>Index of the parameter.</summary>
		public short Index { get; set; }

		/// <summary>The internal data encoding.</summary>
		public short Encoding { get; set; }

		/// <summary>The parameter value.</summary>
		public int Value { get; set; }


	}
}
