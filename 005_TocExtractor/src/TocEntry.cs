/*
 * Parses one table-of-contents entry from a binary image and rebuilds and checksums the data under
 * it. Each entry has an 8-byte header: a class id, an offset, an element size and an element
 * count. Elements whose class maps to "HEAD" become nested TocHead objects that are read
 * recursively. Elements of other classes known to the header parser are cloned into CStruct
 * objects or passed to a report. After the data is loaded, the caller can run CalcCRC to write
 * checksums into each nested head, or OffsetTable_CRCPoints to collect where those checksums sit,
 * visiting heads in the same order.
 */
using System;
using System.IO;
using System.Collections.Generic;
using LibSMXReport;

namespace TocExtractor
{
    /// <summary>
    /// Holds one decoded entry header plus whatever was read below it: nested heads for "HEAD"
    /// entries or struct instances for other known classes.
    /// </summary>
    public class TocEntry
    {
        // private members
        private ushort _classId;
        /// <summary>
        /// Data offset relative to the dataOffset the caller passes in, not an absolute position;
        /// CalcCRC and OffsetTable_CRCPoints overwrite it with a newly laid-out value.
        /// </summary>
        private ushort _offset;
        private ushort _elementSize;
        private ushort _elementCount;
        /// <summary>
        /// Filled only for "HEAD" entries and left empty otherwise; the report overload of
        /// ReadRecurently sets it to null instead.
        /// </summary>
        private List<TocHead> _headers;
        private List<CStruct> _cstruct;

        // accessors
        public List<TocHead> Get_headers { get { return _headers; } }
        public List<CStruct> Get_cstruct { get { return _cstruct; } }

        public ushort ClassId
        {
            get
            {
                return _classId;
            }
        }

        /// <summary>
        /// Added to every offset sent to the report and copied into child heads, so reported
        /// positions are shifted by this length.
        /// </summary>
        public short ConfigHeaderLen { get; internal set; }

        /// <summary>
        /// read the 8 byte header of an entry in TOC
        /// </summary>
        public bool ReadTocEntry(BinaryReader reader)
        {
            try
            {
                // Field order in the header is class id, offset, element size, element count, each
                // two bytes, which is why GetHeaderSize returns 8.
                _classId = reader.ReadUInt16();
                _offset = reader.ReadUInt16();
                _elementSize = reader.ReadUInt16();
                _elementCount = reader.ReadUInt16();
            }
            catch
            {
                // A stream ending partway through the header gives false, and the fields read
                // before the failure keep their new values.
                return false;
            }
            return true;
        }

        public bool ReadTocEntry(byte[] Data)
        {
            try
            {
                // Reads from the shared static cursor TocHead.CurrentOffset and moves it 8 bytes
                // forward, so callers must set that cursor before calling.
                _classId = BitConverter.ToUInt16(Data, TocHead.CurrentOffset); TocHead.CurrentOffset += 2;
                _offset = BitConverter.ToUInt16(Data, TocHead.CurrentOffset); TocHead.CurrentOffset += 2;
                _elementSize = BitConverter.ToUInt16(Data, TocHead.CurrentOffset); TocHead.CurrentOffset += 2;
                _elementCount = BitConverter.ToUInt16(Data, TocHead.CurrentOffset); TocHead.CurrentOffset += 2;
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Returns the raw bytes of element Index, or null when the class id has no name or no
        /// parsed struct; the reader's position is put back before returning in both cases.
        /// </summary>
        public byte[] ReadBuffer(BinaryReader reader, long dataOffset, int Index, out int offsetFromStart)
        {
            offsetFromStart = 0;
            long savedPos = reader.BaseStream.Position;
            byte[] buffer = null;
            if (ClassIdToClassName.ClassIdToClassNameMap.ContainsKey(_classId))
            {
                string className = ClassIdToClassName.ClassIdToClassNameMap[_classId];
                if (ClassIdToClassName.cHeaderParser.Structs.ContainsKey(className))
                {
                    // For example, dataOffset 100, _offset 32, _elementSize 16 and Index 2 give
                    // 100 + 32 + 32 = 164.
                    long ctstructOffset = dataOffset + _offset + (Index * _elementSize);
                    reader.BaseStream.Position = ctstructOffset;
                    offsetFromStart = (int)ctstructOffset;
                    buffer = reader.ReadBytes(_elementSize);
                }
            }
            reader.BaseStream.Seek(savedPos, SeekOrigin.Begin);
            return buffer;
        }

        /// <summary>
        /// Report-only pass: it builds no objects and sends struct element bytes straight to the
        /// report, tagged with class id, element index and head index.
        /// </summary>
        public bool ReadRecurently(BinaryReader reader, ReportGenerator Rep, long dataOffset, ushort Headi)
        {
            _headers = null;
            if (!ReadTocEntry(reader))
                return false;

            // This position is just past the 8-byte header, where the caller expects the next
            // entry to start once nested reads have moved the stream.
            long savedPos = reader.BaseStream.Position;
            if (ClassIdToClassName.ClassIdToClassNameMap.ContainsKey(_classId))
            {
                string className = ClassIdToClassName.ClassIdToClassNameMap[_classId];
                if (className == "HEAD")
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        long _dataOffset = dataOffset + _offset + (i * _elementSize);
                        reader.BaseStream.Seek(_dataOffset, SeekOrigin.Begin);
                        // Each child head is placed at its element's absolute start and is given
                        // ConfigHeaderLen so its own reported offsets are shifted the same way.
                        TocHead head = new TocHead() { ConfigHeaderLen = ConfigHeaderLen };
                        if (!head.ReadRecurently(reader, Rep, _dataOffset))
                        {
                            reader.BaseStream.Seek(savedPos, SeekOrigin.Begin);
                            return false;
                        }
                    }
                }
                else if (ClassIdToClassName.cHeaderParser.Structs.ContainsKey(className))
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        int offsetFromStart;
                        byte[] buffer = ReadBuffer(reader, dataOffset, i, out offsetFromStart);
                        // For an unknown struct class ReadBuffer would return null, but this
                        // branch runs only when the struct exists, so the buffer is filled here.
                        Rep.AddTocStruct(buffer, (int)_classId, i, Headi, offsetFromStart + ConfigHeaderLen);
                    }
                }
            }
            reader.BaseStream.Seek(savedPos, SeekOrigin.Begin);
            return true;
        }

        /// <summary>
        /// Object-building pass: it fills _headers or _cstruct, which GetDataSize, CalcCRC and
        /// OffsetTable_CRCPoints later depend on.
        /// </summary>
        public bool ReadRecurently(BinaryReader reader, long dataOffset)
        {
            _headers = new List<TocHead>();
            _cstruct = new List<CStruct>();

            if (!ReadTocEntry(reader))
                return false;

            long savedPos = reader.BaseStream.Position;
            if (ClassIdToClassName.ClassIdToClassNameMap.ContainsKey(_classId))
            {
                string className = ClassIdToClassName.ClassIdToClassNameMap[_classId];
                if (className == "HEAD")
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        long _dataOffset = dataOffset + _offset + (i * _elementSize);
                        reader.BaseStream.Seek(_dataOffset, SeekOrigin.Begin);
                        TocHead head = new TocHead();
                        if (!head.ReadRecurently(reader, _dataOffset))
                        {
                            reader.BaseStream.Seek(savedPos, SeekOrigin.Begin);
                            return false;
                        }
                        _headers.Add(head);
                    }
                }
                else if (ClassIdToClassName.cHeaderParser.Structs.ContainsKey(className))
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        long _dataOffset = dataOffset + _offset + (i * _elementSize);
                        // Clones the parsed template so each element gets its own CStruct instead
                        // of sharing one.
                        CStruct cstruct = (CStruct)ClassIdToClassName.cHeaderParser.Structs[className].Clone();
                        // ComputeOffsets takes its start by ref, so a copy is passed and
                        // _dataOffset is not changed by it.
                        int tempOffset = (int)_dataOffset;
                        cstruct.ComputeOffsets(ref tempOffset);
                        cstruct.LoadBinFile(reader);
                        _cstruct.Add(cstruct);
                    }
                }
            }
            reader.BaseStream.Seek(savedPos, SeekOrigin.Begin);
            return true;
        }

        /// <summary>
        /// Same as the reader overload but over a byte array, using TocHead.CurrentOffset as the
        /// cursor.
        /// </summary>
        public bool ReadRecurently(byte[] Data, int dataOffset)
        {
            _headers = new List<TocHead>();
            _cstruct = new List<CStruct>();

            if (!ReadTocEntry(Data))
                return false;

            // Saved after the header so the static cursor can be restored once nested heads have
            // moved it; a failing child head returns before this restore.
            int savedPos = TocHead.CurrentOffset;

            if (ClassIdToClassName.ClassIdToClassNameMap.ContainsKey(_classId))
            {
                string className = ClassIdToClassName.ClassIdToClassNameMap[_classId];
                if (className == "HEAD")
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        int _dataOffset = dataOffset + _offset + (i * _elementSize);
                        // The child is built over the same array and reads at _dataOffset through
                        // the shared static cursor.
                        TocHead head = new TocHead(ref Data);
                        if (!head.ReadRecurently(_dataOffset))
                        {
                            return false;
                        }
                        _headers.Add(head);
                    }
                }
                else if (ClassIdToClassName.cHeaderParser.Structs.ContainsKey(className))
                {
                    for (int i = 0; i < _elementCount; i++)
                    {
                        int _dataOffset = dataOffset + _offset + (i * _elementSize);
                        CStruct cstruct = (CStruct)ClassIdToClassName.cHeaderParser.Structs[className].Clone();
                        int tempOffset = _dataOffset;
                        cstruct.ComputeOffsets(ref tempOffset);
                        cstruct.LoadBinFile(Data, _dataOffset);
                        _cstruct.Add(cstruct);
                    }
                }
            }
            TocHead.CurrentOffset = savedPos;
            return true;
        }

        /// <summary>
        /// Size of the four two-byte header fields.
        /// </summary>
        public static int GetHeaderSize()
        {
            return 8;
        }

        /// <summary>
        /// Size of the entry's data area: 2 marker bytes, the payload, then 2 closing bytes; for
        /// example, element size 12 with count 3 gives 2 + 36 + 2 = 40.
        /// </summary>
        public int GetDataSize()
        {
            int dSize = 0;
            // 2 bytes in weird CT0 marker
            dSize += 2;
            // Uses _headers, so one of the list-building ReadRecurently overloads must have run
            // first.
            if (_headers.Count != 0)
            {
                foreach (TocHead h in _headers)
                {
                    dSize += h.GetSize();
                }
            }
            else
            {
                // Used for non-HEAD entries, and also for HEAD entries with zero elements, where
                // the product is zero.
                dSize += _elementSize * _elementCount;
            }
            // includes 2 NIL +2
            dSize += 2; // NIL
            return dSize;
        }

        /// <summary>
        /// Header plus data, for example 8 + 40 = 48 for the entry above.
        /// </summary>
        public int GetSize()
        {
            int size = 0;
            size += GetHeaderSize();
            size += GetDataSize();
            return size;
        }

        /// <summary>
        /// Lays out _offset, then writes checksums into each nested head in order, computing each
        /// head's absolute start from the sizes of the heads before it.
        /// </summary>
        public bool CalcCRC(int startAbsOffset, int entryRelativeOffset, int dataEntryRelativeOffset, int offsetStartToDataPart)
        {
            // _offset is a ushort, so a relative offset past 65535 cannot be stored and the method
            // fails instead of truncating it.
            if (dataEntryRelativeOffset + 2 > 65535)
            {
                return false;
            }
            // The +2 skips the 2-byte marker counted at the start of GetDataSize.
            _offset = (ushort)((dataEntryRelativeOffset + 2));
            if (_headers != null)
            {
                int dataSize = 0;
                foreach (TocHead h in _headers)
                {
                    // Only heads with class ids 2 to 9 that contain a 0x3040 entry get this inner
                    // checksum.
                    if (h.Get_classId > 1 && h.Get_classId < 10)
                    {
                        if (h.Get_entries.Exists(item => item._classId == 0x3040))
                        {
                            TocEntry TSQC = h.Get_entries.Find(item => item._classId == 0x3040);
                            int Param1Offset = TSQC.Get_cstruct[0].Offset;
                            // The 4-byte checksum field is zeroed first so its old value does not
                            // change the checksum computed over the area that contains it.
                            Array.Clear(h.Data, Param1Offset + 12, 4);
                            // Covers the 0x3040 entry's data from its first struct's offset, four
                            // bytes shorter than its GetDataSize.
                            int Param1CRC = TocHead.CreateCRC_TOC(h.Data, Param1Offset, TSQC.GetDataSize() - 4);
                            Array.Copy(BitConverter.GetBytes((uint)Param1CRC), 0, h.Data, Param1Offset + 12, 4);
                            TocEntry FSoE = h.Get_entries.Find(item => item._classId == 0x4040);
                            // The same checksum value is also copied into the second struct of the
                            // 0x4040 entry, 18 bytes in.
                            Array.Copy(BitConverter.GetBytes((uint)Param1CRC), 0, h.Data, FSoE.Get_cstruct[1].Offset + 18, 4);
                        }
                    }
                    // For example, startAbsOffset 0, offsetStartToDataPart 40 and
                    // dataEntryRelativeOffset 10 give 52 for the first head; if it is 30 bytes
                    // long, the second starts at 82.
                    if (!h.CalcCRC(startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset + 2 + dataSize))
                    {
                        return false;
                    }
                    // Runs after the child's own checksum, so each head is placed directly after
                    // the previous one.
                    dataSize += h.GetSize();
                }
            }
            return true;
        }
        /// <summary>
        /// Walks the heads the same way CalcCRC does but only records the positions of the two
        /// checksum fields, and sets _offset in the same way.
        /// </summary>
        public bool OffsetTable_CRCPoints(int startAbsOffset, int entryRelativeOffset, int dataEntryRelativeOffset, int offsetStartToDataPart, ref List<short> Sectors)
        {
            if (dataEntryRelativeOffset + 2 > 65535)
            {
                return false;
            }
            _offset = (ushort)((dataEntryRelativeOffset + 2));
            if (_headers != null)
            {
                int dataSize = 0;
                foreach (TocHead h in _headers)
                {
                    if (h.Get_classId > 1 && h.Get_classId < 10)
                    {
                        if (h.Get_entries.Exists(item => item._classId == 0x3040))
                        {
                            TocEntry TSQC = h.Get_entries.Find(item => item._classId == 0x3040);
                            int Param1Offset = TSQC.Get_cstruct[0].Offset;

                            // Each position is added once, so heads sharing a layout do not add
                            // duplicates to Sectors.
                            if (!Sectors.Exists(item => item == Param1Offset + 12))
                                Sectors.Add((short)(Param1Offset + 12));

                            TocEntry FSoE = h.Get_entries.Find(item => item._classId == 0x4040);

                            if (!Sectors.Exists(item => item == FSoE.Get_cstruct[1].Offset + 18))
                                Sectors.Add((short)(FSoE.Get_cstruct[1].Offset + 18));
                        }
                    }
                    // Passes the same absolute start as CalcCRC so nested heads add their own
                    // checksum positions to the same list.
                    if (!h.OffsetTable_CRCPoints(startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset + 2 + dataSize, ref Sectors))
                    {
                        return false;
                    }
                    dataSize += h.GetSize();
                }
            }
            return true;
        }
    }
}
