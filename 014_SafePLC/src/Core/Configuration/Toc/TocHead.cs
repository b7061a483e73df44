#region Usings
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;

using SafePLC.Core.Utilities;
using SafePLC.MVVM.ViewModel.Document;
using SafePLC.MVVM.Model;
#endregion

namespace SafePLC.Core.Configuration.Toc
{
    /// <summary>
    /// Node of the nested table of contents: a fixed 32-byte header followed by one TocEntry header
    /// per child and then the children's data. Child entries may themselves hold a TocHead, so
    /// sizes, fills, reads and searches all recurse.
    /// </summary>
    class TocHead
    {
        #region Fields

        private ushort _classId;
        private ushort _pmtInfo;
        private uint _timestamp;
        private uint _compilerId;
        private uint _crc;
        private ushort _dataOffset;
        private ushort _dataLen;
        private ushort _entryCount;
        /// <summary>
        /// Five reserved ushorts fill the header out to 32 bytes: 2+2+4+4+4+2+2+2 = 22 bytes of
        /// fields plus 5*2 = 10. They are read and logged but never written by FillData.
        /// </summary>
        private ushort[] _free = new ushort[5];
        private List<TocEntry> _entries = new List<TocEntry>();

        /// <summary>
        /// Struct name that marks an entry as a nested TocHead rather than a data struct.
        /// AddTocElement gives such entries element size 0 and no struct definition.
        /// </summary>
        public static string HeadStructureType = "Head";

        #endregion

        #region Public Data Access Properties

        public ushort ClassId
        {
            get { return _classId; }
            set { _classId = value; }
        }

        public ushort PmtInfo
        {
            get { return _pmtInfo; }
            set { _pmtInfo = value; }
        }

        public uint Timestamp
        {
            get { return _timestamp; }
            set { _timestamp = value; }
        }

        public uint CompilerId
        {
            get { return _compilerId; }
            set { _compilerId = value; }
        }

        public uint Crc
        {
            get { return _crc; }
            set { _crc = value; }
        }

        public ushort DataOffset
        {
            get { return _dataOffset; }
            set { _dataOffset = value; }
        }

        public ushort DataLen
        {
            get { return _dataLen; }
            set { _dataLen = value; }
        }

        public ushort EntryCount
        {
            get { return _entryCount; }
            set { _entryCount = value; }
        }

        public List<TocEntry> Entries
        {
            get { return _entries; }
        }

        #endregion

        #region Public Methods

        public TocHead()
        {
            Initialize(0); 
        }

        public TocHead(ushort classId)
        {
            Initialize(classId);
        }

        /// <summary>
        /// Try to find TocEntry directly or in child TocHeads by its classId and parent TocHead classId (thindex).
        /// If thindex is 0, then classId will be searched directly in child TocHeads
        /// </summary>
        /// <param name="classid">Class ClassId of TocEntry to be found</param>
        /// <param name="thindex">Class ClassId of parent TocHead that should contain TocEntry. If zero, ClassId is directly searched in child TocHeads</param>
        /// <returns>TocEntry if class was found or null if TocEntry does not exists.</returns>
        public TocEntry FindEntryRecursive(int classid, int thindex)
        {
            // Zero means no parent filter, so the search runs through every child. Classes using 0
            // as a real parent id cannot be targeted this way.
            if (thindex == 0)
                return FindEntryRecursive(classid);
            // Only entries whose ClassId equals thindex are searched. A match directly in this
            // head that is not below such an entry is not returned.
            foreach (TocEntry te in _entries)
                if (thindex == te.ClassId)
                {
                    TocEntry result = te.FindEntryRecursive(classid);
                    if (result != null)
                        return result;
                }
            return null;
        }

        /// <summary>
        /// Searches TocEntry by class ClassId directly or in child TocHeads. Recursively.
        /// </summary>
        /// <param name="classid">Class ClassId to search for</param>
        /// <returns>TocEntry or null if TocEntry was not found</returns>
        public TocEntry FindEntryRecursive(int classid)
        {
            foreach (TocEntry te in _entries)
            {
                TocEntry result = te.FindEntryRecursive(classid);
                if (result != null)
                    return result;
            }
            return null;
        }

        /// <summary>
        /// Adds TocEntry to current TocHead or to one of the TocEntry in child TocHead. Recursively.
        /// </summary>
        /// <param name="path">Path must be in form "ENTRY[0x1234].ENTRY[0x2345].ENTRY[0x5678]"</param>
        /// <param name="structName">Name of datatype struct</param>
        /// <param name="classId">ClassId of TocEntry to be added</param>
        /// <param name="count">Count of elements in array of structures</param>
        /// <param name="structureDefinitions">Structure definitions dictionary that contains datatypes definitions. It contains all available structures for object</param>
        /// <param name="error">Error string that will contain all found errors</param>
        /// <returns>True if new TocEntry was added to TocHead or to one of the child TocHead. False if there was problem with 
        /// path parsing or if element cannot be added.</returns>
        public bool AddTocElement(string path, string structName, ushort classId, ushort count,
            Dictionary<string, Dictionary<string, CfgProperty2>> structureDefinitions, ref string error)
        {
            // An empty path means the element belongs to this head. Otherwise the leading
            // ENTRY[id] segment chooses the child that receives the rest of the path.
            if (string.IsNullOrEmpty(path))
            {
                // Try to find duplicated classId
                foreach (TocEntry te in _entries)
                {
                    // Class ids must be unique among siblings, because lookups by path and by id
                    // take the first match.
                    if (te.ClassId == classId)
                    {
                        error += "AddTocElement: Cannot add entry with the same class Id two times. ClassId: 0x" + classId.ToString("X4") + "\r\n";
                        return false;   // Element already exists, cannot add
                    }
                }
                if (structName == TocHead.HeadStructureType) // Child TocHead
                {
                    _entries.Add(new TocEntry(classId, structName, 0, count, null));
                    return true;
                }
                else
                {
                    if (!structureDefinitions.ContainsKey(structName))
                    {
                        error += "AddTocElement: Used struct type is not found in struct definitions. Requested type: " + structName + "\r\n";
                        return false;
                    }
                    // Determine the size of TocEntry directly based on structure definition.
                    Dictionary<string, CfgProperty2> structDef = structureDefinitions[structName];
                    ushort elementSize = GetElementSize(structDef, ref error);
                    // Zero is the failure value of GetElementSize, whose error text has already
                    // been appended, so a zero-sized data struct can never be added.
                    if (elementSize == 0)
                        return false;
                    _entries.Add(new TocEntry(classId, structName, elementSize, count, structDef));
                    return true;
                }
            }
            else // Try to retrieve new TocHead from path
            {
                // A non-empty path that does not start with "ENTRY[" is rejected without adding to
                // the error text.
                if (!path.StartsWith("ENTRY["))
                    return false;

                int childClassId;
                string pathForChild;
                if (!GetClassIdAndPathForChild(path, out childClassId, out pathForChild, ref error))
                    return false;

                TocEntry childEntry = _entries.Find(e => e.ClassId == childClassId);
                if (childEntry == null)
                {
                    error += "AddTocElement: Missing child entry with class id: 0x" + childClassId.ToString("X4") +
                        ". Cannot add entry with class id: 0x" + classId.ToString("X4") + " to path: " + path + "\r\n";
                    return false;
                }
                return childEntry.AddTocElement(pathForChild, structName, classId, count, structureDefinitions, ref error);
            }
        }

        /// <summary>
        /// Gets size of TocHead's header. Size is the same as size of TocHead itself.
        /// </summary>
        /// <returns>Size of TocHead's header.</returns>
        public int GetHeaderSize()
        {
            // This must stay in step with the 32 bytes that ReadTocHeader consumes and FillData
            // lays out. Offsets of every entry are derived from it.
            return 32;  // Header has constant size = sizeof(uint16_t) * 16;
        }

        /// <summary>
        /// Gets size of all child TocEntries. Recursively.
        /// </summary>
        /// <returns>Size of all child TocEntries.</returns>
        public int GetDataSize()
        {
            int totalNodesSize = 0;
            foreach (TocEntry te in _entries)
                totalNodesSize += te.GetDataSize();
            return totalNodesSize;
        }

        /// <summary>
        /// Gets size of current TocHead + size of TocHead vector. Recursively.
        /// </summary>
        /// <returns>Size of current TocHead + size of TocHead vector.</returns>
        public int GetSize()
        {
            int size = this.GetHeaderSize();
            foreach (TocEntry te in _entries)
                size += te.GetSize();
            return size;
        }

        /// <summary>
        /// Writes header + all child entry headers's data to output + fills data in all child TocEntries with the
        /// exception in the current TocHead own children headers. Recursively. Uses start offset to fill values inside output byte array.
        /// </summary>
        /// <param name="startAbsOffset">Represents absolute offset from which output will start referencing child offsets</param>
        /// <param name="output">Output byte array that will contain data.</param>
        /// <param name="error">Error string that will contain all found errors</param>
        /// <returns>True if data fill has succeeded. False if it fails due to array index of length is out of bounds.</returns>
        public bool FillData(int startAbsOffset, byte[] output, ref string error)
        {
            // The data area starts after this header and all entry headers. For example, 3 entries
            // with a 16-byte entry header give 32 + 3*16 = 80. The ushort cast wraps silently if
            // the entry count is very large.
            _dataOffset = (ushort)this.GetHeaderSize();
            _dataOffset += (ushort)(TocEntry.GetHeaderSize() * _entries.Count);

            // DataLen is stored as a ushort, so a total child data size above 65535 cannot be
            // encoded and the fill stops here.
            if (this.GetDataSize() > ushort.MaxValue)
            {
                error += "FillData failed, TocHead has limit of data length to " + ushort.MaxValue + ". Requested length is: " +
                    this.GetDataSize() + "\r\n";
                return false;
            }

            int entriesHeadersOffset = this.GetHeaderSize();
            int parentRelativeOffset = 0;
            // The value handed to each child is relative to this head's start and is the same for
            // every child. Each child's own position comes from parentRelativeOffset, which grows
            // by each preceding child's data size.
            int nodeAbsOffset = this.GetHeaderSize() + TocEntry.GetHeaderSize() * _entries.Count;
            foreach (TocEntry te in _entries)
            {
                // Children are filled before the header is written, because the CRC below covers
                // their bytes, including nested heads.
                if (!te.FillData(startAbsOffset, entriesHeadersOffset, parentRelativeOffset, nodeAbsOffset, output, ref error))
                    return false;

                entriesHeadersOffset += TocEntry.GetHeaderSize();
                parentRelativeOffset += te.GetDataSize();
            }
            // Sum all info
            _dataLen = (ushort)this.GetDataSize();
            _entryCount = (ushort)_entries.Count;

            // The CRC covers everything after this 32-byte header: the entry headers plus the
            // data. For example, with dataOffset 80 and dataLen 100 it spans 80 + 100 - 32 = 148
            // bytes starting at startAbsOffset + 32. The header itself, classId included, is
            // outside the CRC.
            _crc = (uint)LibraryFunctions.CreateCRC_TOC(output, startAbsOffset + this.GetHeaderSize(),
                _dataLen + _dataOffset - this.GetHeaderSize());

            // Header is filled at the end because CRC has to be calculated (CRC requires all data, even in child objects)
            BitConverter.GetBytes(_classId).CopyTo(output, startAbsOffset);
            BitConverter.GetBytes(_pmtInfo).CopyTo(output, startAbsOffset + 2);
            BitConverter.GetBytes(_timestamp).CopyTo(output, startAbsOffset + 4);
            BitConverter.GetBytes(_compilerId).CopyTo(output, startAbsOffset + 8);
            BitConverter.GetBytes(_crc).CopyTo(output, startAbsOffset + 12);
            BitConverter.GetBytes(_dataOffset).CopyTo(output, startAbsOffset + 16);
            BitConverter.GetBytes(_dataLen).CopyTo(output, startAbsOffset + 18);
            BitConverter.GetBytes(_entryCount).CopyTo(output, startAbsOffset + 20);

            return true;
        }

        public bool WriteData(string path, object data, ref string error)
        {
            // Only four header fields can be written. An unknown HEAD.* name, usClassId included,
            // falls through and returns true with nothing changed.
            if (path.StartsWith("HEAD."))
            {
                if (path == "HEAD.usPmtInfo")
                {
                    if (!WriteUshort(ref _pmtInfo, data, ref error))
                        return false;
                }
                else if (path == "HEAD.ulTimestamp")
                {
                    if (!WriteUint(ref _timestamp, data, ref error))
                        return false;
                }
                else if (path == "HEAD.ulCompilerId")
                {
                    if (!WriteUint(ref _compilerId, data, ref error))
                        return false;
                }
                else if (path == "HEAD.ulCrc")
                {
                    // A CRC written here is overwritten when FillData recalculates it.
                    if (!WriteUint(ref _crc, data, ref error))
                        return false;
                }
            }
            else
            {
                if (path.StartsWith("ENTRY["))
                {
                    int childClassId;
                    string pathForChild;
                    if (!GetClassIdAndPathForChild(path, out childClassId, out pathForChild, ref error))
                        return false;

                    TocEntry childEntry = _entries.Find(e => e.ClassId == childClassId);
                    if (childEntry == null)
                    {
                        error += "WriteData: Missing child entry with class id: 0x" + childClassId.ToString("X4") +
                            ". Cannot write data to path: " + path + "\r\n";
                        return false;
                    }
                    return childEntry.WriteData(pathForChild, data, ref error);
                }
                else
                {
                    error += "WriteData: Cannot resolve path: " + path + "\r\n";
                    return false;
                }
            }
            return true;
        }

        /// <summary>
        /// Reads header of TocHead without entries
        /// </summary>
        /// <param name="reader">BinaryReader created on file or memory stream on which binary reading is performed</param>
        /// <returns>True if data are valid and header was read succesfully. False if read fails.</returns>
        public bool ReadTocHeader(System.IO.BinaryReader reader)
        {
            try
            {
                _classId = reader.ReadUInt16();
                _pmtInfo = reader.ReadUInt16();
                _timestamp = reader.ReadUInt32();
                _compilerId = reader.ReadUInt32();
                _crc = reader.ReadUInt32(); // CRC of vector without the classID of header
                // The entry data offset is relative to the start of this head. ReadRecurently adds
                // it to the parent offset so each child can locate its data absolutely.
                _dataOffset = reader.ReadUInt16(); // Pointer relative to start of byte array defined by classID and dataLen -> dataSize = 32 (Header) + dataLen.
                _dataLen = reader.ReadUInt16();
                _entryCount = reader.ReadUInt16();
                // The reserved words are read only to advance the reader past the 32-byte header.
                for (int i = 0; i < _free.Length; i++)
                    _free[i] = reader.ReadUInt16();
            }
            catch
            {
                return false;
            }
            return true;
        }

        /// <summary>
        /// Reads TocHead with attached childs. Recursively
        /// </summary>
        /// <param name="reader">BinaryReader created on file or memory stream on which binary reading is performed</param>
        /// <param name="dataOffset">dataOffset of parent TocHead. It is used to calculate childs offsets.</param>
        /// <returns>True if data are valid and header was read succesfully. False if read fails.</returns>
        public bool ReadRecurently(BinaryReader reader, long dataOffset)
        {
            if (!ReadTocHeader(reader))
                return false;

            // Entry headers are expected to follow the head header directly in the stream, one per
            // EntryCount. A failure part way leaves the entries read so far in place.
            for (int i = 0; i < _entryCount; i++)
            {
                TocEntry newTocEntry = new TocEntry();
                if (!newTocEntry.ReadRecurently(reader, dataOffset + _dataOffset))
                    return false;

                _entries.Add(newTocEntry);
            }
            return true;
        }

        /// <summary>
        /// Produces one line per field in the same dotted HEAD/ENTRY[0x....] path form that
        /// WriteData and AddTocElement accept.
        /// </summary>
        public void LogData(StringBuilder log, string prefix)
        {
            if (!String.IsNullOrEmpty(prefix))
                prefix += ".";
            log.AppendLine(prefix + "HEAD.usClassId = 0x" + _classId.ToString("X4"));
            log.AppendLine(prefix + "HEAD.usPmtInfo = " + _pmtInfo.ToString());
            log.AppendLine(prefix + "HEAD.ulTimestamp = " + _timestamp.ToString());
            log.AppendLine(prefix + "HEAD.ulCompilerId = " + _compilerId.ToString());
            log.AppendLine(prefix + "HEAD.ulCrc = " + _crc.ToString());
            log.AppendLine(prefix + "HEAD.usDataOffset = " + _dataOffset.ToString());
            log.AppendLine(prefix + "HEAD.usDataLen = " + _dataLen.ToString());
            log.AppendLine(prefix + "HEAD.usEntryCount = " + _entryCount.ToString());
            log.AppendLine(prefix + "HEAD.usFree[0 - 4] = " + _free[0].ToString() + ", " + _free[1].ToString() + ", " +
                _free[2].ToString() + ", " + _free[3].ToString() + ", " + _free[4].ToString());
            int i = 0;
            foreach (TocEntry te in _entries)
            {
                te.LogData(log, prefix + "ENTRY[0x" + te.ClassId.ToString("X4") + "]");
                i++;
            }
        }


        #endregion

        #region Private Helper Methods

        private void Initialize(ushort classId)
        {
            _classId = classId;
            _pmtInfo = 0;
            _timestamp = 0;
            _compilerId = 0;
            _crc = 0;
            _dataOffset = 0;
            _dataLen = 0;
            _entryCount = 0;
            for (int i = 0; i < _free.Length; i++)
                _free[i] = 0;
            _entries.Clear();
        }

        private bool WriteUshort(ref ushort output, object input, ref string error)
        {
            if (input == null)
            {
                error += "WriteUshort: Cannot write null.\r\n";
                return false;
            }
            if (input.GetType() == typeof(int))
            {
                int valInt = (int)input;
                // ushort.MinValue is 0, so this rejects negative values and values above 65535.
                if (valInt < ushort.MinValue || valInt > ushort.MaxValue)
                {
                    error += "WriteUshort: Cannot write int to ushort because value is out of range ushort. Int value: " +
                        valInt.ToString() + "\r\n";
                    return false;
                }
                output = (ushort)valInt;
            }
            else if (input.GetType() == typeof(ushort))
                output = (ushort)input;
            else
            {
                error += "WriteUshort: Not supported input type: " + input.GetType().ToString() + "\r\n";
                return false;
            }
            return true;
        }

        private bool WriteUint(ref uint output, object input, ref string error)
        {
            if (input == null)
            {
                error += "WriteUint: Cannot write null.\r\n";
                return false;
            }
            if (input.GetType() == typeof(int))
            {
                int valInt = (int)input;
                // Every non-negative int fits in a uint, so only the sign needs checking. Other
                // integer types, such as long, are rejected even when in range.
                if (valInt < 0)
                {
                    error += "WriteUint: Cannot write int to UInt32 because value is out of range ushort. Int value: " +
                        valInt.ToString() + "\r\n";
                    return false;
                }
                output = (uint)valInt;
            }
            else if (input.GetType() == typeof(uint))
                output = (uint)input;
            else
            {
                error += "WriteUint: Not supported input type: " + input.GetType().ToString() + "\r\n";
                return false;
            }
            return true;
        }

        private bool GetClassIdAndPathForChild(string path, out int childClassId, out string pathForChild, ref string error)
        {
            childClassId = 0;
            pathForChild = "";
            int bracketPos = path.IndexOf("]");
            if (bracketPos == -1)
            {
                error += "GetClassIdAndPathForChild: Missing ] in path: " + path + "\r\n";
                return false;
            }
            // This assumes the path starts with "ENTRY[", which both callers check before calling.
            // The id is the text up to the first ']', taken as decimal or hex.
            string entryClassIdStr = path.Substring("ENTRY[".Length, bracketPos - "ENTRY[".Length);
            if (String.IsNullOrEmpty(entryClassIdStr))
            {
                error += "GetClassIdAndPathForChild: Empty entry class Id in path: " + path + "\r\n"; ;
                return false;
            }
            if (!MathUtils.TryParseIntegerOrHexNumber(entryClassIdStr, out childClassId))
            {
                error += "GetClassIdAndPathForChild: Cannot parse: " + entryClassIdStr + "\r\n";
                return false;
            }
            // If there is End ENTRY or "Data"
            if (path.Length > bracketPos + 2)
                pathForChild = path.Substring(bracketPos + 2);

            return true;
        }

        private ushort GetElementSize(Dictionary<string, CfgProperty2> structDef, ref string error)
        {
            if (structDef == null || structDef.Count == 0)
            {
                error += "GetElementSize: Missing or empty structure definition.\r\n";
                return 0;
            }
            int elementSize = 0;
            // Element size is the biggest Offset + Size of all structure members
            foreach (KeyValuePair<string, CfgProperty2> kvp in structDef)
                if (kvp.Value.Offset + kvp.Value.Size > elementSize)
                    elementSize = kvp.Value.Offset + kvp.Value.Size;
            // Exactly 65535 is also rejected, because this is a strict less-than.
            if (elementSize < ushort.MaxValue)
                return (ushort)elementSize;
            else
            {
                error += "GetElementSize: Counted size is bigger than ushort maximum. Counted size is: " +
                    elementSize.ToString() + " Maximum is: " + ushort.MaxValue.ToString() + "\r\n";
                return 0;
            }
        }

        #endregion
    }
}
