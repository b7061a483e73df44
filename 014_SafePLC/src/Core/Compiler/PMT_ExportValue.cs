/*
 * Same export location fields as PMT_ExportStruct, plus a structure path and a value set only
 * inside the assembly.
 */
namespace SafePLC.Core.Compiler
{
	internal class PMT_ExportValue
	{
		public ushort TocIndex { get; set; }
		public int EntryClassId { get; set; }
		public ushort EntryIndex { get; set; }
		public ushort Offset { get; set; }
		public ushort Encoding { get; set; }
		
		public string StructPath { get; set; }

		public int Value { get; internal set; }
	}
}
