using System;
using System.Collections.Generic;
using System.Linq;
using TocExtractor;

/// <summary>
/// Builds TOC images in the layout of the project's TOC writer: a 32-byte head, one 8-byte
/// header per entry, then each entry's data framed by its class id and the id's complement.
/// </summary>
static class TocImage
{
    public class Head
    {
        public ushort ClassId;
        public List<Entry> Entries = new List<Entry>();
    }

    public class Entry
    {
        public ushort ClassId;
        public ushort ElementSize;
        public ushort Count;
        public byte[] Data;
        public Head Head;
    }

    static int Size(Head h) => 32 + h.Entries.Sum(e => 8 + DataSize(e));

    static int DataSize(Entry e) => 4 + (e.Head != null ? Size(e.Head) : e.Data.Length);

    public static byte[] Build(Head root)
    {
        var output = new byte[Size(root)];
        Fill(root, output, 0);
        return output;
    }

    static void Put(byte[] o, int pos, int value) => BitConverter.GetBytes((ushort)value).CopyTo(o, pos);

    static void Fill(Head h, byte[] o, int start)
    {
        int dataOffset = 32 + 8 * h.Entries.Count;
        int rel = 0;
        for (int i = 0; i < h.Entries.Count; i++)
        {
            Entry e = h.Entries[i];
            int header = start + 32 + 8 * i;
            Put(o, header, e.ClassId);
            Put(o, header + 2, rel + 2);
            Put(o, header + 4, e.Head != null ? Size(e.Head) : e.ElementSize);
            Put(o, header + 6, e.Head != null ? 1 : e.Count);
            int data = start + dataOffset + rel;
            Put(o, data, e.ClassId);
            if (e.Head != null)
                Fill(e.Head, o, data + 2);
            else
                e.Data.CopyTo(o, data + 2);
            Put(o, data + DataSize(e) - 2, ~e.ClassId);
            rel += DataSize(e);
        }
        Put(o, start, h.ClassId);
        Put(o, start + 16, dataOffset);
        Put(o, start + 18, rel);
        Put(o, start + 20, h.Entries.Count);
        BitConverter.GetBytes(TocHead.CreateCRC_TOC(o, start + 32, rel + dataOffset - 32)).CopyTo(o, start + 12);
    }

    /// <summary>
    /// Structure definitions of the sample as the project's writer lays them out; FSoE has none.
    /// </summary>
    public const string StructureXml = "<File Version=\"1\"><StructureDefinitions>" +
        "<PARAM1_TYP Struct=\"PARAM1_TYP\" ClassId=\"0x3040\"><usClassId Type=\"USHORT\" ByteSize=\"2\" Offset=\"0\" />" +
        "<usVersion Type=\"USHORT\" ByteSize=\"2\" Offset=\"2\" /><ulTimestamp Type=\"ULONG\" ByteSize=\"4\" Offset=\"4\" />" +
        "<ulCompilerId Type=\"ULONG\" ByteSize=\"4\" Offset=\"8\" /><ulCrc Type=\"ULONG\" ByteSize=\"4\" Offset=\"12\" /></PARAM1_TYP>" +
        "<PSC_TYP Struct=\"PSC_TYP\" ClassId=\"0x7020\"><Speed Type=\"USHORT\" ByteSize=\"2\" Offset=\"0\" />" +
        "<Limit Type=\"USHORT\" ByteSize=\"2\" Offset=\"2\" /></PSC_TYP></StructureDefinitions></File>";

    /// <summary>
    /// Configuration head 0x1000 with the master (PARAM1 0x3040, two PSC 0x7020 elements of two
    /// ushorts: 10/20 and 30/40) and slave 2 (PARAM1 and two FSoE 0x4040 elements of 58 bytes).
    /// </summary>
    public static byte[] Sample()
    {
        byte[] psc = { 10, 0, 20, 0, 30, 0, 40, 0 };
        var master = new Head { ClassId = 1 };
        master.Entries.Add(new Entry { ClassId = 0x3040, ElementSize = 16, Count = 1, Data = Enumerable.Range(1, 16).Select(b => (byte)b).ToArray() });
        master.Entries.Add(new Entry { ClassId = 0x7020, ElementSize = 4, Count = 2, Data = psc });
        var slave = new Head { ClassId = 2 };
        slave.Entries.Add(new Entry { ClassId = 0x3040, ElementSize = 16, Count = 1, Data = Enumerable.Repeat((byte)7, 16).ToArray() });
        slave.Entries.Add(new Entry { ClassId = 0x4040, ElementSize = 58, Count = 2, Data = new byte[116] });
        var root = new Head { ClassId = 0x1000 };
        root.Entries.Add(new Entry { ClassId = 1, Head = master });
        root.Entries.Add(new Entry { ClassId = 2, Head = slave });
        return Build(root);
    }
}
