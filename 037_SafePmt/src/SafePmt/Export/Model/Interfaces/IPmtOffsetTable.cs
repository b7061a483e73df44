/*
 * Describes where a property value lives: TOC index, entry class and index, byte offset, encoding
 * and normalization name.
 */
using SafePmt.Model;

namespace SafePmt.Export.Model.Interfaces
{
    public interface IPmtOffsetTable
    {
        string Name { get; set; }

        ushort TOCIndex { get; set; }

        ushort EntryClassID { get; set; }

        ushort EntryIndex { get; set; }

        ushort ByteOffset { get; set; }

        ushort Encoding { get; set; }

        string Normalization { get; set; }
    }
}
