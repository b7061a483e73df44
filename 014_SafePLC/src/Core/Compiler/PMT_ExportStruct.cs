/*
 * Holds one export entry's table-of-contents index, class id, entry index, offset and encoding.
 */
namespace SafePLC.Core.Compiler
{
	internal class PMT_ExportStruct
	{
		public ushort TocIndex { get; set; }
		public int EntryClassId { get; set; }
		public ushort EntryIndex { get; set; }
		public ushort Offset { get; set; }
		public ushort Encoding { get; set; }
	}
}
