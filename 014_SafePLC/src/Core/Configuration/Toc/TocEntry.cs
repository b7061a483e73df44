/*
 * Models one TOC record as an 8-byte descriptor (class id, offset, element size, element count)
 * plus a data block framed by the class id at its start and its bitwise complement at its end. An
 * entry either owns a list of TocHead children (head structures) or a flat byte buffer of
 * elementCount × elementSize bytes described by a field dictionary. Entries are built by the
 * creation constructor or read by ReadRecurently, get field values through WriteData paths of the
 * form "DATA[i].field", and are serialized by FillData. FillData recomputes the offset and, for
 * head entries, the element size, so GetSize and GetDataSize must agree with what FillData writes.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using SafePLC.Core.Utilities;

namespace SafePLC.Core.Configuration.Toc
{
    //represent one object
    class TocEntry
    {       
        //TOC ENTRY

        //It seems this block contains description of one object class
        private UInt16 _classId;
        /// <summary>
        /// Relative position of the data block, written by FillData and used by ReadRecurently to
        /// locate child headers.
        /// </summary>
        private UInt16 _offset;
        private UInt16 _elementSize;
        private UInt16 _elementCount;

        /// <summary>
        /// Set only for head entries; the creation constructor fills either this or _data, never
        /// both.
        /// </summary>
        private List<TocHead> _headers; //only if classid reprezents headers, then it can contains 1-n headers
        /// <summary>
        /// Allocated only by the creation constructor for non-head structures; entries read through
        /// ReadRecurently leave it null.
        /// </summary>
        private byte[] _data; //contains other objects then headers        
        
        /// <summary>
        /// Maps a field key to its CfgProperty2, whose Offset, Size and TypeString decide where and
        /// how WriteData encodes a value.
        /// </summary>
        private Dictionary<string, CfgProperty2> _structureDefinition;

        public ushort ClassId
        {
            get
            {
                return _classId;
            }
            set
            {
                _classId = value;
            }
        }

        public ushort Offset
        {
            get
            {
                return _offset;
            }
            set
            {
                _offset = value;
            }
        }

        /// <summary>
        /// For head entries FillData replaces this with the total size of all headers.
        /// </summary>
        public ushort ElementSize
        {
            get
            {
                return _elementSize;
            }
            set
            {
                _elementSize = value;
            }
        }

        public ushort ElementCount
        {
            get
            {
                return _elementCount;
            }
            set
            {
                _elementCount = value;
            }
        }

        /// <summary>
        /// CRC of the first header; 0 for raw-data entries and for entries whose header list is
        /// empty.
        /// </summary>
        public UInt32 _crc
        {
            get 
            {
                if (_headers != null && _headers.Count > 0)
                {
                    return _headers[0].Crc;
                }
                else { return 0; }
            }
        }

        /// <summary>
        /// Returns the internal array itself, so changes made through it also change what FillData
        /// writes.
        /// </summary>
        public byte[] GetData 
        {
            get 
            {
                return this._data; 
            }
        }

        /// <summary>
        /// Constructor for Recursive reader
        /// </summary>
        public TocEntry() 
        {
            
        }

        /// <summary>
        /// Constructor for toc creation - used by ConfigurationMgr
        /// </summary>
        /// <param name="classId">Id of the class - created structure</param>
        public TocEntry(UInt16 classId, string structName, UInt16 elementSize, UInt16 elementCount, Dictionary<string, CfgProperty2> structureDefinition)
        {
            this._classId = classId;
            this._offset = 0; //set during fill in TocMgr
            this._elementSize = elementSize;
            this._elementCount = elementCount;

            // A head structure gets exactly one TocHead with the same class id and no buffer or
            // definition; every other structure gets a zero-filled buffer and keeps its definition
            // for WriteData.
            if (structName == TocHead.HeadStructureType)
            {      
                this._headers = new List<TocHead>();
                TocHead head = new TocHead(classId);
                this._headers.Add(head);
                this._data = null;
                this._structureDefinition = null;                
            }
            else
            {
                // Example: elementSize 12 and elementCount 3 give a 36-byte buffer; _headers stays
                // null, which is what GetDataSize and FillData test to choose the raw-data path.
                this._data = new byte[elementSize * elementCount];
                this._structureDefinition = structureDefinition;
            }          
        }

        /// <summary>
        /// Initializes new element with given template.
        /// </summary>
        /// <param name="path">object path</param>
        /// <returns>true - template initialized, false on error</returns>
        public bool AddTocElement(string path, string structName, UInt16 classId, UInt16 count, Dictionary<string,
            Dictionary<string, CfgProperty2>> structureDefinitions,
            ref string error)
        {
            // Only the first header receives new elements; an entry without headers appends a
            // message to error and refuses.
            if (this._headers == null || this._headers.Count < 1)
            {
                error += "TocEntry.AddTocElement doesn't contain head, cannot add entry.\r\n";
                return false;
            }
            return this._headers[0].AddTocElement(path, structName, classId, count, structureDefinitions, ref error);            
        }        

        /// <summary>
        /// Size of this object in toc
        /// </summary>
        /// <returns>Size of this object in bytes</returns>
        static public int GetHeaderSize() 
        {
            // Four 16-bit fields, 8 bytes, in the same order FillData writes them and ReadTocEntry
            // reads them.
            return 2 /*ClassId*/ + 2 /*Offset*/ + 2 /*ElementSize*/ + 2 /*ElementCount*/;
        }
            
        //total size
        //one value of data size
        //plus values of all children headers
        public int GetDataSize()
        {
            //dataStart ~ ClassId
            int size = 0;
            // Leading class-id marker of the data block.
            size += 2;
            // Head entries count the sizes of all headers; raw entries count their elements.
            // Example: elementSize 12, elementCount 3 gives 2 + 36 + 2 = 40 bytes.
            if (this._headers != null)
            {
                foreach (TocHead head in _headers)
                {
                    size += head.GetSize();
                }
            }
            else 
            {
                size += this._elementSize * this._elementCount;
            }
            size += 2; //dataEnd = ~ClassId
                        
            return size;
        }

        /// <summary>
        /// Size of this item in bytes.
        /// </summary>
        /// <returns>Size of this item/object in bytes</returns>
        public int GetSize() 
        {
            // Descriptor plus data block; for the example above 8 + 40 = 48 bytes.
            return GetHeaderSize() + GetDataSize();

           
        }        

        /// <summary>
        /// Fills data in the output parameter.
        /// </summary>
        /// <param name="startAbsOffset">Usually 500 (headerSize) = start of toc data</param>
        /// <param name="entryRelativeOffset">current relative position when filling - for headers it's "dataEntry.offset" because it's the object header</param>
        /// <param name="dataEntryRelativeOffset">current relative position when filling - for headers it's "begin of data"</param>        
        /// <param name="output">target object that stores filled data</param>
        /// <param name="error"></param>
        /// <returns>success</returns>
        public bool FillData(int startAbsOffset, int entryRelativeOffset, int dataEntryRelativeOffset, int offsetStartToDataPart, byte[] output, ref string error)
        {          
            //dataEntry.Offset
            if (dataEntryRelativeOffset + 2 > 0xFFFF)
            {
                // The offset is stored as a 16-bit value, so a data block starting past 0xFFFF is
                // rejected before anything is written into output; error is appended to, not
                // replaced.
                error = error + "DataOffset is bigger than 16bit limit. Requested data offset: " + (dataEntryRelativeOffset + 2).ToString() + "\r\n";
                return false; }
            // The stored offset points past the leading class-id marker, e.g. a data block at
            // relative position 40 gives offset 42. This value is recomputed on every fill.
            this._offset = (UInt16)(dataEntryRelativeOffset + 2); //skip ClassId 

            //dataEntry.structSize
            if (this._headers != null)
            {
                // Head entries store the combined size of all headers here, not a per-element
                // size; raw entries keep the size given at construction.
                int elementSize = 0;
                foreach (TocHead head in this._headers) 
                {
                    elementSize += head.GetSize();
                }
                if (elementSize > 0xFFFF)
                {
                    error = error + "ElementSize is bigger than 16bit limit. Requested element size: " + elementSize.ToString() + "\r\n";
                    return false; 
                }
                this._elementSize = (UInt16)elementSize;
            }            
            
            // The descriptor goes to startAbsOffset + entryRelativeOffset in the machine's byte
            // order, as classId, offset, elementSize, elementCount at +0, +2, +4 and +6.
            Buffer.BlockCopy(BitConverter.GetBytes(this._classId), 0, output, startAbsOffset + entryRelativeOffset, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(this._offset), 0, output, startAbsOffset + entryRelativeOffset + 2, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(this._elementSize), 0, output, startAbsOffset + entryRelativeOffset + 4, 2);
            Buffer.BlockCopy(BitConverter.GetBytes(this._elementCount), 0, output, startAbsOffset + entryRelativeOffset + 6, 2);
            
            // The data block lives at startAbsOffset + offsetStartToDataPart +
            // dataEntryRelativeOffset, while the stored offset is relative and leaves out both of
            // the first two terms.
            Buffer.BlockCopy(BitConverter.GetBytes(this._classId), 0, output, startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset, 2);
            
            //fill one data at a time
            if (this._headers != null)
            {
                // Headers are written back to back after the marker; each one advances the
                // position by its GetSize, the same sum used for the element size and GetDataSize,
                // so the end marker lands right after the last header.
                int offset = 0;
                foreach (TocHead head in _headers)
                {
                    // A failing header stops the fill; bytes already written into output stay
                    // there.
                    if (!head.FillData(startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset + 2 + offset, output, ref error)) 
                    {
                        return false;
                    }
                    offset += head.GetSize();
                }
            }
            else
            {
                //not a head                
                Buffer.BlockCopy(this._data, 0 //data offset
                                , output, startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset + 2 
                                , this._data.Length); //element data               
            }
            // ~ on a ushort yields an int, whose first two bytes are copied; on a little-endian
            // machine these are the low 16 bits of the complement. Example: classId 0x0102 gives
            // 0xFFFFFEFD, and bytes FD FE are written as the end marker.
            Buffer.BlockCopy(BitConverter.GetBytes(~(this._classId)), 0, output, startAbsOffset + offsetStartToDataPart + dataEntryRelativeOffset + this.GetDataSize() - 2
                , 2); //dataend - ~classid
            return true;
        }

        /// <summary>
        /// Resolves "DATA[i]" followed by a child path: head children ("HEAD." or "ENTRY[") are
        /// forwarded to header i, and anything else is treated as a field key whose value is
        /// encoded into the buffer. Paths that do not start with "DATA[" return false without
        /// adding any error text.
        /// </summary>
        public bool WriteData(string path, object data, ref string error) 
        {
            //path: DATA[X], index in data
            if (path.StartsWith("DATA["))
            {
                int index;
                string pathForChild;
                if (!GetIndexAndPathForChild(path, out index, out pathForChild, ref error)) { return false; }

                // The index is checked against elementCount; for a count of 3 only 0, 1 and 2
                // pass.
                if (index < 0 || index >= this._elementCount)
                {
                    error = error + "WriteData: Index : " + index.ToString() + " is out of range. Cannot write value to path: " + path + "\r\n"; return false;
                }
               
                // A path that names a whole element, such as "DATA[1]" or "DATA[1].", has no child
                // part and is rejected.
                if (string.IsNullOrEmpty(pathForChild))
                {
                    error = error + "WriteData: Cannot write data because cannot resolve path: " + path + "\r\n";
                    return false;
                }
                else if (pathForChild.StartsWith("HEAD.") || pathForChild.StartsWith("ENTRY["))
                {                    
                    //1. obtain head
                    if (this._headers == null || index >= this._headers.Count) 
                    {
                        // For head entries the index selects a header in the list, so it must also
                        // be below the number of headers present.
                        error = error + "WriteData: Cannot resolve path (missing head with index " + index.ToString() + "): " + path + "\r\n"; return false; //if missing headers or index of head <= elementCount of headers -> big problem
                    }                                       

                    //write value in header !!
                    return this._headers[index].WriteData(pathForChild, data, ref error);                  
                }
                else
                {
                    // The field key is everything after "DATA[i]." and must match a dictionary key
                    // exactly.
                    if (this._structureDefinition == null) 
                    { error = error + "WriteData: Cannot resolve path (missing structure definition): " + path + "\r\n"; return false; }

                    if (!this._structureDefinition.ContainsKey(pathForChild)) 
                    { error = error + "WriteData: Cannot resolve path: " + path + " becase cannot obtain property for sub path: " + pathForChild + "\r\n"; return false; }

                    //obtain property
                    CfgProperty2 configParam = this._structureDefinition[pathForChild];

                    // Example: elementSize 12, index 2 and field offset 4 put the value at byte 28
                    // of the buffer.
                    int offset = index * this._elementSize; //inside data container !!
                    offset += configParam.Offset;
                    
                    //only some types are supported now
                    if (data == null) 
                    {
                        // Null is rejected before any type test, because GetType would fail on it.
                        error = error + "WriteData: Null is not supported as input data.\r\n";
                        return false;
                    }
                    else if (data.GetType() == typeof(string))
                    {
                        //how the string will be stored in C++??? as char array???
                        error = error + "WriteData: Writing of type: " + data.GetType().ToString() + " is not implemented yet.\r\n";
                        return false;
                    }
                    else if (data.GetType() == typeof(int) || data.GetType() == typeof(uint))
                    {
                        // intData carries the value used by all the range checks below.
                        int intData = 0;
                        // A uint input is taken into intData, capped at int.MaxValue so the range
                        // checks below reject it; the unsigned 32-bit branch converts the uint
                        // itself.
                        if (data.GetType() == typeof(int)) { intData = (int)data; }
                        else { uint uintValue = (uint)data; intData = uintValue > int.MaxValue ? int.MaxValue : (int)uintValue; }
                        // Each target branch requires TypeString and Size to match together, so an
                        // "int" field declared with size 2 falls through to the unsupported-type
                        // error.
                        if ((configParam.TypeString == "long" || configParam.TypeString == "int") && configParam.Size == 4)
                        {
                            // A uint above int.MaxValue is rejected here rather than being stored
                            // as the capped value.
                            if (data.GetType() == typeof(uint) && (uint)data > int.MaxValue)
                            {
                                error = error + "Error on writing to " + path + "." +
                                    "Cannot set property value due value is out of int range. Value: " + data.ToString() + " range: " + Int32.MinValue + ", " + Int32.MaxValue;
                                return false;
                            }
                            Buffer.BlockCopy(BitConverter.GetBytes(intData), 0, this._data, offset, configParam.Size);
                            return true;
                        } 
                        else if ((configParam.TypeString == "ULONG" || configParam.TypeString == "UINT32" || configParam.TypeString == "unsigned long") && configParam.Size == 4)
                        {
                            if (data.GetType() == typeof(int))
                            {
                                // A negative int is stored as its two's complement bit pattern,
                                // e.g. -1 becomes FF FF FF FF.
                                Buffer.BlockCopy(BitConverter.GetBytes(intData), 0, this._data, offset, configParam.Size);
                            }
                            else if (data.GetType() == typeof(uint))
                            {
                                // The full unsigned range is accepted here, up to 0xFFFFFFFF.
                                uint uintData = (uint)Convert.ChangeType(data, typeof(uint));
                                Buffer.BlockCopy(BitConverter.GetBytes(uintData), 0, this._data, offset, configParam.Size);
                            }
                            return true;
                        }
                        else if (configParam.TypeString == "short" && configParam.Size == 2)
                        {
                            // Accepted range is -32768 to 32767; 40000 is rejected.
                            int min = Int16.MinValue;
                            int max = Int16.MaxValue;
                            // Values outside the short range are rejected below.
                            if (intData < min || intData > max) 
                            {
                                error = error + "Error on writing to " + path + "." +
                                    "Cannot set property value due value is out of short range. Value: " + intData.ToString() + " range: " + Int16.MinValue + ", " + Int16.MaxValue;
                                return false;                             
                            }
                            Buffer.BlockCopy(BitConverter.GetBytes((Int16)intData), 0, this._data, offset, configParam.Size);
                            return true;
                        }
                        else if ((configParam.TypeString == "unsigned short" || configParam.TypeString == "USHORT" || configParam.TypeString == "UINT16") && configParam.Size == 2)
                        {
                            // Accepted range is 0 to 65535; both -1 and 70000 are rejected.
                            int min = 0;
                            int max = UInt16.MaxValue;
                            if (intData < min || intData > max)
                            {
                                error = error + "Error on writing to " + path + "." +
                                    "Cannot set property value due value is out of ushort range. Value: " + intData.ToString() + " range: " + UInt16.MinValue + ", " + UInt16.MaxValue;
                                return false;
                            }
                            Buffer.BlockCopy(BitConverter.GetBytes((UInt16)intData), 0, this._data, offset, configParam.Size);
                            return true;

                        }
                        else if ((configParam.TypeString == "char" || configParam.TypeString == "UCHAR" || configParam.TypeString == "BYTE" || configParam.TypeString == "UINT8") && configParam.Size == 1)
                        {
                            // "char" is handled as an unsigned byte here, so -1 is rejected and
                            // 200 is accepted.
                            int min = 0;
                            int max = Byte.MaxValue;
                            if (intData < min || intData > max)
                            {
                                error = error + "Error on writing to " + path + "." +
                                    "Cannot set property value due value is out of byte range. Value: " + intData.ToString() + " range: " + Byte.MinValue + ", " + Byte.MaxValue;
                                return false;
                            }
                            // The 16-bit conversion produces two bytes but only Size (1) is
                            // copied; on a little-endian machine that is the value byte.
                            Buffer.BlockCopy(BitConverter.GetBytes((Int16)(Byte)intData), 0, this._data, offset, configParam.Size);
                            return true;
                        }

                        // Reached when no TypeString and Size combination above matched.
                        error = error + "Error on writing to " + path + ".";
                        error = error + "Cannot write value to configuration due to target property has not supported type. Type: " + configParam.TypeString;
                        return false;                      
                    }
                    else if (data.GetType() == typeof(Int16))
                    {
                        //short                        
                        error = error + "WriteData: Writing of type: " + data.GetType().ToString() + " is not implemented yet.\r\n";
                        // Only boxed int and uint values are encoded; a boxed short is rejected
                        // even when the target field is a short.
                        return false;
                    }
                    else if (data.GetType() == typeof(byte))
                    {
                        error = error + "WriteData: Writing of type: " + data.GetType().ToString() + " is not implemented yet.\r\n";
                        // A boxed byte is rejected even when the target field is one byte wide.
                        return false;
                    }
                    else if (data.GetType() == typeof(bool))
                    {
                        error = error + "WriteData: Writing of type: " + data.GetType().ToString() + " is not implemented yet.\r\n";
                        // A boxed bool is rejected whatever the target field's type is.
                        return false;
                    }
                    else 
                    {
                        error = error + "WriteData: Not supported type of source data. Type: " + data.GetType().ToString() + "\r\n";
                        return false; 
                    }            
                }
            }
            else { return false; }

        }

        //recursive reader
        public bool ReadTocEntry(BinaryReader reader) 
        {
            // Reads the 8-byte descriptor in the order FillData writes it. Any read exception,
            // such as end of stream, becomes false, and fields read before it keep their new
            // values.
            try
            {
                this._classId = reader.ReadUInt16();
                this._offset = reader.ReadUInt16();
                this._elementSize = reader.ReadUInt16();
                this._elementCount = reader.ReadUInt16();
            }
            catch
            {
                return false;
            }
            return true;
        }
        /// <summary>
        /// Reads a descriptor at the current position and, for class ids 1 to 4096, reads each
        /// child header from the data area. Afterwards the stream is put back right after the
        /// descriptor, so the caller can read the next descriptor in sequence. Raw-data entries
        /// load only their descriptor, not their data bytes.
        /// </summary>
        public bool ReadRecurently(BinaryReader reader, long dataOffset)
        {
            // Clearing first keeps a repeated read from appending to headers from an earlier read.
            this._headers = null; //remove if already alloacted
            if (!this.ReadTocEntry(reader)) { return false; }
            
            // Position just after the 8-byte descriptor, restored on every exit after this point.
            long readerPosition = reader.BaseStream.Position;
            
            //special rule for head -> needs recursion
            if (this._classId >= 1 && this._classId <= 4096)
            {               
               // Header i is read at dataOffset + offset + i × elementSize, e.g. dataOffset 500,
               // offset 42 and elementSize 20 give 542, 562 and so on.
               for (int i = 0; i < this._elementCount; i++)
                {
                    long headPos = dataOffset + this._offset + i * _elementSize;
                    reader.BaseStream.Seek(headPos, SeekOrigin.Begin);
                    TocHead head = new TocHead();
                    // On failure the stream is restored but headers already read remain in the
                    // list.
                    if (!head.ReadRecurently(reader, headPos)) { reader.BaseStream.Seek(readerPosition, SeekOrigin.Begin); return false; }
                    if (this._headers == null) { this._headers = new List<TocHead>(); }
                    this._headers.Add(head);                
                }
            }
            reader.BaseStream.Seek(readerPosition, SeekOrigin.Begin);
            return true;
        }

        /// <summary>
        /// Writes one line per descriptor field under the given prefix; header children are logged
        /// under prefix.DATA[i], the same form WriteData paths use, and raw elements appear only as
        /// placeholders showing their byte size.
        /// </summary>
        public void LogData(StringBuilder log, string prefix)
        {
            log.AppendLine(prefix + ".usClassId = 0x" + _classId.ToString("X4"));
            log.AppendLine(prefix + ".usOffset = " + _offset.ToString());
            log.AppendLine(prefix + ".usElementSize = " + _elementSize.ToString());
            log.AppendLine(prefix + ".usElementCount = " + _elementCount.ToString());
            
            if (this._headers != null)
            {
                int i = 0;
                foreach (TocHead head in this._headers)
                {
                    head.LogData(log, prefix + ".DATA["+i.ToString()+"]");
                    i++;
                }
            }
            else
            {
                for (int i = 0; i < this._elementCount; i++)
                    log.AppendLine(prefix + ".DATA[" + i.ToString() + "] = ??? (" + _elementSize.ToString() + " B)");
            }
        }

        /// <summary>
        /// find toc entry of given class id
        /// </summary>
        public TocEntry FindEntryRecursive(int classid)
        {
            // Depth-first search that checks this entry first and then each header in list order;
            // the first match wins, and null means no entry in this subtree has the class id.
            if (this._classId == classid) { return this; }
            if (this._headers != null)
            {
                foreach (TocHead head in this._headers)
                {                    
                    TocEntry entry = head.FindEntryRecursive(classid);
                    if (entry != null) { return entry; }
                }
            }
            return null;
        }

        /// <summary>
        /// parses path in "DATA[X]." pattern
        /// </summary>
        private bool GetIndexAndPathForChild(string path, out int index, out string pathForChild, ref string error) 
        {
            // The outputs get defaults so every early return leaves them assigned.
            index = 0; 
            pathForChild = "";
                       
            // Uses the first "]" in the path; the caller has already checked that the path starts
            // with "DATA[".
            int pos = path.IndexOf("]");
            if (pos == -1)
            {
                error = error + "GetIndexAndPathForChild: Missing ] in path: " + path + "\r\n";
                return false;
            }
            // Takes the text between "DATA[" and "]", e.g. "2" from "DATA[2].field".
            string indexString = path.Substring("DATA[".Length, pos - "DATA[".Length);
            // "DATA[]" yields an empty index string and is rejected.
            if (string.IsNullOrEmpty(indexString))
            {
                error = error + "GetIndexAndPathForChild: Empty entry class Id in path: " + path + "\r\n";
                return false;
            }

            if (! MathUtils.TryParseIntegerOrHexNumber(indexString, out index))
            {
                error = error + "GetIndexAndPathForChild: Cannot parse: " + indexString + "\r\n";
                return false;
            }
            // Skips the "]" and the one separator after it: for "DATA[2].field" pos is 6, so the
            // child path starts at 8 and is "field"; for "DATA[2]." the child path stays empty.
            if (path.Length > pos + 2) { pathForChild = path.Substring(pos + 2); }
                
            return true;
        }
    }
}
