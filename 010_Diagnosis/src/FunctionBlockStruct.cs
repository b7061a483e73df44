/*
 * Defines a COM-visible value type that carries a function block's ID, symbol addresses,
 * description and 16-bit value for data exchange.
 */
using System;

namespace Diagnosis
{
	/// <summary>
	/// Struct for data exchange
	/// </summary>


	[System.Runtime.InteropServices.ComVisible(true)]
	public struct FunctionBlockStruct
	{
		public Int32 BlockID;
		public String SymbolAddress;
		public String Description;
		public UInt32 pCnctr;
		public Int16 Value;
		public string OldSymbolAddress;
		public bool isFCblock;
	}
}
