using System.Runtime.InteropServices;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// The 32-byte header of a TOC head.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct HeaderStruct
    {
        public ushort ClassId;
        public ushort PmtInfo;
        public uint Timestamp;
        public uint CompilerId;
        /// <summary>CRC of everything after this header, up to DataOffset + DataLen.</summary>
        public uint Crc;
        /// <summary>Start of the entries' data, relative to the head.</summary>
        public ushort DataOffset;
        public ushort DataLen;
        public ushort EntryCount;
        [MarshalAs(UnmanagedType.ByValArray, SizeConst = 5)]
        public ushort[] Free;
    }

    /// <summary>
    /// The 8-byte header of a TOC entry; Offset is relative to the data part of its head.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, Pack = 1)]
    public struct EntryStruct
    {
        public ushort ClassId;
        public ushort Offset;
        public ushort ElementSize;
        public ushort ElementCount;

        public override string ToString()
        {
            return $"ClassId = 0x{ClassId:X4}, Offset = {Offset}, ElementSize = {ElementSize}, ElementCount = {ElementCount}";
        }
    }
}
