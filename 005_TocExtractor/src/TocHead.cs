using System;
using System.IO;
using System.Collections.Generic;
using LibSMXReport;

namespace TocExtractor
{
    /// <summary>
    /// Node of the table of contents: a 32-byte header (classId, pmtInfo, timestamp, compilerId,
    /// crc at 12, dataOffset at 16, dataLen at 18, entryCount at 20, 5 free words), then one 8-byte
    /// TocEntry header per entry, then the entries' data. The crc covers everything after the header.
    /// </summary>
    public class TocHead
    {
        // private members
        private ushort _classId;
        private ushort _pmtInfo;
        private uint _timestamp;
        private uint _compilerId;
        private uint _crc;
        private ushort _dataOffset;
        private ushort _dataLen;
        private ushort _entryCount;
        private ushort[] _free = new ushort[5];
        private List<TocEntry> _entries = new List<TocEntry>();
        private byte[] _data;

        /// <summary>
        /// Read cursor of the byte array variants, shared by all heads and entries.
        /// </summary>
        public static int CurrentOffset;

        // accessors
        public ushort Get_classId { get { return _classId; } }
        public List<TocEntry> Get_entries { get { return _entries; } }
        public byte[] Data { get { return _data; } }
        public short ConfigHeaderLen { get; set; }

        public TocHead()
        {
        }

        public TocHead(ref byte[] Data)
        {
            _data = Data;
        }

        public uint Get_CRC()
        {
            return _crc;
        }

        public static int GetHeaderSize()
        {
            return 32;
        }

        public int GetSize()
        {
            int size = GetHeaderSize();
            foreach (TocEntry e in _entries)
                size += e.GetSize();
            return size;
        }

        /// <summary>
        /// read the 32 byte header
        /// </summary>
        public bool ReadTocHeader(BinaryReader reader)
        {
            try
            {
                _classId = reader.ReadUInt16();
                _pmtInfo = reader.ReadUInt16();
                _timestamp = reader.ReadUInt32();
                _compilerId = reader.ReadUInt32();
                _crc = reader.ReadUInt32();
                _dataOffset = reader.ReadUInt16();
                _dataLen = reader.ReadUInt16();
                _entryCount = reader.ReadUInt16();
                for (int i = 0; i < _free.Length; i++)
                    _free[i] = reader.ReadUInt16();
            }
            catch
            {
                return false;
            }
            return true;
        }

        private bool ReadTocHeader()
        {
            try
            {
                _classId = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                _pmtInfo = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                _timestamp = BitConverter.ToUInt32(_data, CurrentOffset); CurrentOffset += 4;
                _compilerId = BitConverter.ToUInt32(_data, CurrentOffset); CurrentOffset += 4;
                _crc = BitConverter.ToUInt32(_data, CurrentOffset); CurrentOffset += 4;
                _dataOffset = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                _dataLen = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                _entryCount = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                for (int i = 0; i < _free.Length; i++)
                {
                    _free[i] = BitConverter.ToUInt16(_data, CurrentOffset); CurrentOffset += 2;
                }
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads the head at the reader's position; dataOffset is the head's start in the stream.
        /// </summary>
        public bool ReadRecurently(BinaryReader reader, long dataOffset)
        {
            _entries.Clear();
            if (!ReadTocHeader(reader))
                return false;
            for (int i = 0; i < _entryCount; i++)
            {
                TocEntry entry = new TocEntry();
                if (!entry.ReadRecurently(reader, dataOffset + _dataOffset))
                    return false;
                _entries.Add(entry);
            }
            return true;
        }

        /// <summary>
        /// Reporting variant: the structs of the entries go to the report, marked with this head's
        /// class id.
        /// </summary>
        public bool ReadRecurently(BinaryReader reader, ReportGenerator Rep, long dataOffset)
        {
            _entries.Clear();
            if (!ReadTocHeader(reader))
                return false;
            for (int i = 0; i < _entryCount; i++)
            {
                TocEntry entry = new TocEntry() { ConfigHeaderLen = ConfigHeaderLen };
                if (!entry.ReadRecurently(reader, Rep, dataOffset + _dataOffset, _classId))
                    return false;
                _entries.Add(entry);
            }
            return true;
        }

        /// <summary>
        /// Reads the head starting at offset of Data.
        /// </summary>
        public bool ReadRecurently(int offset)
        {
            _entries.Clear();
            CurrentOffset = offset;
            if (!ReadTocHeader())
                return false;
            for (int i = 0; i < _entryCount; i++)
            {
                TocEntry entry = new TocEntry();
                if (!entry.ReadRecurently(_data, offset + _dataOffset))
                    return false;
                _entries.Add(entry);
            }
            return true;
        }

        /// <summary>
        /// Recomputes the checksums of the nested heads and then of this head (at startAbsOffset of
        /// Data) and writes them into Data.
        /// </summary>
        public bool CalcCRC(int startAbsOffset)
        {
            int entriesHeadersOffset = GetHeaderSize();
            int parentRelativeOffset = 0;
            int nodeAbsOffset = GetHeaderSize() + TocEntry.GetHeaderSize() * _entries.Count;
            foreach (TocEntry e in _entries)
            {
                if (!e.CalcCRC(startAbsOffset, entriesHeadersOffset, parentRelativeOffset, nodeAbsOffset))
                    return false;
                entriesHeadersOffset += TocEntry.GetHeaderSize();
                parentRelativeOffset += e.GetDataSize();
            }
            _crc = (uint)CreateCRC_TOC(_data, startAbsOffset + GetHeaderSize(), _dataLen + _dataOffset - GetHeaderSize());
            Array.Copy(BitConverter.GetBytes(_crc), 0, _data, startAbsOffset + 12, 4);
            return true;
        }

        /// <summary>
        /// Collects the offsets of the checksum slots that CalcCRC writes, this head's own included.
        /// </summary>
        public bool OffsetTable_CRCPoints(int startAbsOffset, ref List<short> Sectors)
        {
            int entriesHeadersOffset = GetHeaderSize();
            int parentRelativeOffset = 0;
            int nodeAbsOffset = GetHeaderSize() + TocEntry.GetHeaderSize() * _entries.Count;
            foreach (TocEntry e in _entries)
            {
                if (!e.OffsetTable_CRCPoints(startAbsOffset, entriesHeadersOffset, parentRelativeOffset, nodeAbsOffset, ref Sectors))
                    return false;
                entriesHeadersOffset += TocEntry.GetHeaderSize();
                parentRelativeOffset += e.GetDataSize();
            }
            if (!Sectors.Exists(item => item == startAbsOffset + 12))
                Sectors.Add((short)(startAbsOffset + 12));
            return true;
        }

        /// <summary>
        /// The TOC checksum, used by the TOC writer and by every reader: CRC-32 over len bytes from
        /// start, polynomial 0x04C11DB7, initial value 0xFFFFFFFF, MSB first, no final XOR.
        /// </summary>
        public static int CreateCRC_TOC(byte[] data, int start, int len)
        {
            uint crc = 0xFFFFFFFF;
            for (int i = start; i < start + len; i++)
            {
                crc ^= (uint)data[i] << 24;
                for (int bit = 0; bit < 8; bit++)
                    crc = (crc & 0x80000000) != 0 ? (crc << 1) ^ 0x04C11DB7 : crc << 1;
            }
            return (int)crc;
        }
    }
}
