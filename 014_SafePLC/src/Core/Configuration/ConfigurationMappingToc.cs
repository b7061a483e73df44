/*
 * Records configuration writes and table-of-contents (TOC) element declarations instead of writing
 * them into a byte buffer, then turns them into one byte array in CompileTocArray. Callers first
 * declare elements with AddTocElement, head first, and send values through the Set* overrides and
 * SetPMTPropertyValue. CompileTocArray then builds the TocHead tree, merges parameter-tool values
 * bit by bit into matching integer writes and applies every write. It also records the lists as
 * JSON in the open document and returns the header bytes followed by the tree's bytes.
 * AddValueByPath and its private helpers rebuild the bytes of a path from the recorded writes
 * using the structure definitions, and ConfigurationMappingTocData only carries the two lists for
 * JSON.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SafePLC.Core.Configuration.Toc;
using System.Xml.Linq;
using System.Collections;
using System.Text.RegularExpressions;
using SMXDeviceInterface;
using System.Web.Script.Serialization;

namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Same build as the LORRITOR mapping, plus parameter-tool (PMT) values merged bit by bit, JSON
    /// recorded in the open document, and checksums stored for PMT builds.
    /// </summary>
    class ConfigurationMappingToc : ConfigurationMapping
    {
        /// <summary>
        /// Maps a structure name to its fields, whose keys have the form "Struct.Field".
        /// GetStructType and GetStructTypes read it, CompileTocArray passes it to
        /// TocHead.AddTocElement, and AddStructFromExport adds to it.
        /// </summary>
        private Dictionary<string, Dictionary<string, CfgProperty2>> _structureDefinitions;
        /// <summary>
        /// Null until CompileTocArray has added the head element. Each compile sets it back to null
        /// first, so GetTocEntry and GetTocHead reflect only the last compile, and a compile that
        /// fails midway can leave a partly built tree here.
        /// </summary>
        private TocHead _tocHead;

        /// <summary>
        /// Number of bytes reserved for header text in front of the TOC data. A value of 0 means no
        /// header block, and a "Header" write then makes the compile fail.
        /// </summary>
        private int _headerSize;
        public int HeaderSize { get => _headerSize; set => _headerSize = value; }

		#region TocEntry - temporary code

		/// <summary>
		/// Useful only after CompileTocArray. It takes the first recorded element whose structure
		/// name matches, then searches the built tree by that element's class id, passing index
		/// through. It returns null before any compile or when the name was never declared.
		/// </summary>
		public TocEntry GetTocEntry(string structName, int index = 0)
        {
            if (_tocHead == null) return null;

            var item = _tocElementItems.Find(t => t.StructName == structName);

            if (item == null) return null;

            return _tocHead.FindEntryRecursive(item.ClassId, index);
        }

        /// <summary>
        /// Only records the declaration. Order matters, because CompileTocArray requires the first
        /// recorded element to be the head.
        /// </summary>
        public void AddTocElement(string path, string structName, ushort classId, ushort count)
        {
            _tocElementItems.Add(new TocElementItem(path, structName, classId, count));
        }

        public void AddTocElement(TocElementItem item)
        {
            _tocElementItems.Add(item);
        }

        /// <summary>
        /// Adds the structure definitions found under node to StructureDefinitions. Parse errors
        /// are collected in a local string and are not passed back to the caller.
        /// </summary>
        public void AddStructFromExport(XElement node)
        {
            string error = "";
            ConfigurationParser2.ParseStructureDefinitions(node, _structureDefinitions, ref error);
        }
        
		public TocHead GetTocHead => _tocHead;

        /// <summary>
        /// Returns the live list, so elements added through it take part in the next compile and in
        /// the JSON record.
        /// </summary>
        public List<TocElementItem> TocElementItems => _tocElementItems;

        /// <summary>
        /// Structures used in mapping xml file. Has to be read separately after processing data definitions of device
        /// </summary>
        public Dictionary<string, Dictionary<string, CfgProperty2>> StructureDefinitions
        {
            get { return _structureDefinitions; }
            set { _structureDefinitions = value; }
        }
        #endregion

        /// <summary>
        /// Regular writes in call order. An integer write to a path that already has one is moved
        /// to the end by SetPropertyValue(int).
        /// </summary>
        private readonly List<WriteItem> _writeItems = new List<WriteItem>();
        /// <summary>
        /// Parameter-tool writes. CompileTocArray applies them after the regular ones.
        /// </summary>
        private readonly List<WriteItem> _pmtWriteItems = new List<WriteItem>();
        /// <summary>
        /// Latest integer write per path. It lets the int overload drop the older write, and it
        /// supplies the base value for the bit merge of parameter-tool writes. Writes of other
        /// types are not tracked here.
        /// </summary>
        private readonly Dictionary<string, WriteItem> _writeItemsDict = new Dictionary<string, WriteItem>();
        /// <summary>
        /// Latest parameter-tool write per path, so that SetPMTPropertyValue replaces an earlier
        /// write instead of adding a second one.
        /// </summary>
        private readonly Dictionary<string, WriteItem> _writeItemsPmtDict = new Dictionary<string, WriteItem>();

        private readonly List<TocElementItem> _tocElementItems = new List<TocElementItem>();

        public ConfigurationMappingToc(Dictionary<string, CfgProperty2> format, string saveExtension)
            : base(format, saveExtension)
        {
        }

        /// <summary>
        /// Recorded like any other write. CompileTocArray treats a write whose path is exactly
        /// "Header" as header text and sends every other path to the tree.
        /// </summary>
        public override void SetHeaderValue(byte[] data, string configurationPath, string header, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, header));
        }

        public override void SetPropertyValue(byte[] data, string configurationPath, object value, ref string error)
        {
            // Object writes are appended without a duplicate check, so two writes to one path both
            // reach TocHead.WriteData, in call order.
            _writeItems.Add(new WriteItem(configurationPath, value));
        }

        /// <summary>
        /// Only this overload removes duplicates: a second int write to path P removes the first
        /// from _writeItems and appends the new one. P is then written once, at the later position.
        /// Example: writes P=1, Q=2, P=3 leave the list as Q=2, P=3.
        /// </summary>
        public override void SetPropertyValue(byte[] data, string configurationPath, int value, ref string error)
        {
            var item = new WriteItem(configurationPath, value);
            if (_writeItemsDict.ContainsKey(configurationPath))
            {
                _writeItems.Remove(_writeItemsDict[configurationPath]);
                _writeItemsDict[configurationPath] = item;
            }
            else
            {
                _writeItemsDict.Add(configurationPath, item);
            }
             _writeItems.Add(item);
        }

        public override void SetPropertyValue(byte[] data, string configurationPath, uint value, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, value));
        }

        public override void SetPropertyValue(byte[] data, string configurationPath, short value, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, value));
        }

        public override void SetPropertyValue(byte[] data, string configurationPath, byte value, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, value));
        }

        public override void SetPropertyFlag(byte[] data, string configurationPath, bool add, short flag, ref string error)
        {
            //NOT SUPPORTED?!?!
        }

        public override void SetPropertyBit(byte[] data, string configurationPathWithBit, bool value, ref string error)
        {
            // The path itself carries the bit selector; the bool is handed to TocHead.WriteData
            // unchanged.
            _writeItems.Add(new WriteItem(configurationPathWithBit, value));
        }

        public override int GetInt(byte[] data, string configurationPath, ref string error)
        {
            // The getters only delegate to the base class; the Set* overrides here record values
            // and leave the data buffer untouched.
            return base.GetInt(data, configurationPath, ref error);
        }

        public override int GetShort(byte[] data, string configurationPath, ref string error)
        {
            return base.GetShort(data, configurationPath, ref error);
        }

        public override int GetUshort(byte[] data, string configurationPath, ref string error)
        {
            return base.GetUshort(data, configurationPath, ref error);
        }

        public override int GetByte(byte[] data, string configurationPath, ref string error)
        {
            return base.GetByte(data, configurationPath, ref error);
        }

        public override int GetSbyte(byte[] data, string configurationPath, ref string error)
        {
            return base.GetSbyte(data, configurationPath, ref error);
        }

        public override object GetValue(byte[] data, string configurationPath, ref string error)
        {
            return base.GetValue(data, configurationPath, ref error);
        }

        /// <summary>
        /// Export and parameter-tool builds go to separate files. With ExportDataClass.Export the
        /// name "cfg" becomes "cfg_export", with ExportDataClass.PMT it becomes "cfg_pmt", and any
        /// other parameter keeps the name.
        /// </summary>
        public override bool SaveToFile(string fileName, byte[] data, string parameter)
        {
            if (parameter == ExportDataClass.Export)
            {
                return base.SaveToFile(fileName + "_export", data, parameter);
            }
            else if (parameter == ExportDataClass.PMT)
            {
                return base.SaveToFile(fileName + "_pmt", data, parameter);
            }
            return base.SaveToFile(fileName, data, parameter);
        }

        public override void Log(string text, bool configurationWrite = false)
        {
            base.Log(text, configurationWrite);
        }

        public override int GetConfigurationSize()
        {
            // Returning 0 makes ResetConfiguration create an empty buffer for this mapping; the
            // real array comes from CompileTocArray.
            return 0;
        }

        /// <summary>
        /// Runs after all writes are recorded. On failure output is null and error holds the
        /// reason. parameter only selects the JSON record name and whether checksums are stored.
        /// </summary>
        public bool CompileTocArray(out byte[] output, object parameter, ref string error)
        {
            output = null;
            _tocHead = null;

            //handle toc elements
            foreach (var element in _tocElementItems)
            {
                // The first element must be the head: empty path, head structure type and count 1.
                // Every later element is added under the tree at its path, and the first one the
                // tree rejects ends the compile.
                if (_tocHead == null)
                {
                    if (!string.IsNullOrEmpty(element.Path))
                    {
                        error += "CompileTocArray: Wrong order of adding toc elements, toc head is not created but child head is trying to add. Path: " + element.Path + "\r\n";
                        return false;
                    }

                    if (element.StructName != TocHead.HeadStructureType)
                    {
                        error += "CompileTocArray: Wrong order of adding toc elements. Try to add child element, but root head element is not existed yet. Type: " + element.StructName + "\r\n";
                        return false;
                    }

                    if (element.Count != 1)
                    {
                        error += "CompileTocArray: Wrong number of adding toc head elements. Allowed is 1, requested is: " + element.Count + "\r\n";
                        return false;
                    }

                    _tocHead = new TocHead(element.ClassId);
                }
                else if (!_tocHead.AddTocElement(element.Path, element.StructName, element.ClassId, element.Count, _structureDefinitions, ref error))
                {
                    return false;
                }
            }

            // Reached with a null head only when the element list is empty.
            if (_tocHead == null)
            {
                error += "CompileTocArray: TocHead was not created. Missing or empty Toc confinguration definition. \r\n";
                return false;
            }

            //FILL HEADER....
            byte[] headerData = null;
            if (HeaderSize != 0)
            {
                headerData = new byte[HeaderSize];
            }

            // A parameter-tool write is merged when its path (after the timer rename) also has a
            // regular integer write and its Encoding is non-zero. It keeps its own low Encoding
            // bits and takes the higher bits from the regular value. Example: regular 0xF0, tool
            // value 0x05 and Encoding 4 give 0xF5. Without a matching regular write the tool value
            // stays as recorded.
            foreach (var item in _pmtWriteItems)
            {
                if (item.ConfigurationPath.Contains("PLC_Timer_Typ"))
                {
                    // The rename runs before the dictionary lookup so tool paths can match regular
                    // paths. It changes the stored item, so later compiles already see the new
                    // path.
                    item.ConfigurationPath = item.ConfigurationPath.Replace("PLC_Timer_Typ", "PLC_TIMER");
                }

                if (_writeItemsDict.ContainsKey(item.ConfigurationPath) && item.Encoding > 0)
                {
                    // BitArray over the four BitConverter bytes; bit i is bit i of the integer on
                    // a little-endian machine.
                    BitArray bit = new BitArray(BitConverter.GetBytes((int)item.Data));

                    BitArray pmtBit = new BitArray(BitConverter.GetBytes((int)_writeItemsDict[item.ConfigurationPath].Data));
                    for (int i = 0; i < item.Encoding; i++)
                    {
                        pmtBit.Set(i, bit.Get(i));
                    }

                    // CopyTo packs the 32 bits back into one int.
                    int[] data = new int[1];
                    pmtBit.CopyTo(data, 0);

                    // Only the tool item gets the merged value; the regular item keeps its own and
                    // both are still written, the tool item last.
                    item.Data = data[0];
                }
            }

            //handle write items
            List<WriteItem> writeItems = new List<WriteItem>();
            // Regular writes first and tool writes after, so for a path that has both, the tool
            // value is written last.
            writeItems.AddRange(_writeItems);
            writeItems.AddRange(_pmtWriteItems);

            foreach (var item in writeItems)
            {
                if (item.ConfigurationPath.Contains("PLC_Timer_Typ"))
                {
                    // The same rename for regular writes, so both kinds reach the tree under one
                    // name.
                    item.ConfigurationPath = item.ConfigurationPath.Replace("PLC_Timer_Typ", "PLC_TIMER");
                }
                
                // A header write needs a configured header block and a string value.
                if (item.ConfigurationPath == "Header")
                {
                    if (headerData == null)
                    {
                        error += "CompileTocArray: Cannot write header, header is not configured. Define HeaderSize attribute of Configuration xml element. \r\n";
                        return false;
                    }

                    if (!(item.Data is string))
                    {
                        error += "CompileTocArray: Cannot write header, header is not string. \r\n";
                        return false;
                    }

                    string headerStr = (string)item.Data;

                    string tagStart = "<Header>";
                    string tagEnd = "\n</Header>";

                    // The two tags take 8 + 10 = 18 characters, so HeaderSize must be at least 18.
                    if (tagStart.Length + tagEnd.Length > HeaderSize)
                    {
                        error += "Error on writing to Header, HeaderSize is too small.";
                        return false;
                    }

                    // Example with HeaderSize 64: text of up to 46 characters fits. Longer text is
                    // cut to 46, and the message is added to error while the compile goes on.
                    if (headerStr.Length > HeaderSize - (tagStart.Length + tagEnd.Length))
                    {
                        error += "Header string too big! Header size = " + (headerStr.Length + tagStart.Length + tagEnd.Length) + " characters.\r\nTriming to: " + HeaderSize + "characters.";
                        headerStr = headerStr.Remove(HeaderSize - (tagStart.Length + tagEnd.Length));
                    }

                    int startBlockOffset = 0;
                    // The whole block is reset to spaces on each header write, so only the last
                    // header write's text remains.
                    for (int u = startBlockOffset + HeaderSize - 1; u >= startBlockOffset; u--)
                    {
                        headerData[u] = 0x20; // add spaces...
                    }
                    // "<Header>" goes at 0 and the text at 8, while the closing tag ends exactly
                    // at HeaderSize (bytes 54..63 for 64), with spaces in between. ASCII encoding
                    // turns characters above 0x7F into '?'.
                    System.Text.Encoding.ASCII.GetBytes(tagStart, 0, tagStart.Length, headerData, startBlockOffset);
                    System.Text.Encoding.ASCII.GetBytes(headerStr, 0, headerStr.Length, headerData, startBlockOffset + tagStart.Length);
                    System.Text.Encoding.ASCII.GetBytes(tagEnd, 0, tagEnd.Length, headerData, startBlockOffset + HeaderSize - tagEnd.Length);

                }
                else if (!_tocHead.WriteData(item.ConfigurationPath, item.Data, ref error))
                {
                    // TocHead.WriteData rejected the path or value; its message is in error and
                    // the compile stops at this write.
                    return false;
                }
            }

            // With an open document, the regular writes and the element list are stored as JSON;
            // the tool writes are not part of it. The record name follows parameter: null, "PMT"
            // or "Export". Any other string, such as "FC", records nothing.
            if (SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM != null)
            {
                ConfigurationMappingTocData data = new ConfigurationMappingTocData();
                data.WriteItems = _writeItems;
                data.TocElementItems = _tocElementItems;

                // JavaScriptSerializer writes the public properties of
                // ConfigurationMappingTocData, here the two lists.
                string json = new JavaScriptSerializer().Serialize(data);

                if (parameter == null)
                {
                    SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddConfigurationMappingToc("ConfigurationMappingToc", json);
                }
                else if(parameter is string)
                {
                    if (parameter.Equals("PMT"))
                    {
                        SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddConfigurationMappingToc("ConfigurationMappingToc PMT", json);
                    }
                    else if (parameter.Equals("Export"))
                    {
                        SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddConfigurationMappingToc("ConfigurationMappingToc Export", json);
                    }
                }
            }

            // Example: HeaderSize 64 and a tree reporting 200 bytes give 264 bytes, with the tree
            // written from offset 64.
            var size = HeaderSize + _tocHead.GetSize();
            output = new byte[size];

            //join header with data if exists
            if (headerData != null)
                for (int i = 0; i < headerData.Length; i++)
                {
                    output[i] = headerData[i];
                }

            // FillData writes the tree after the header. On failure output goes back to null so no
            // partial array is returned.
            if (!_tocHead.FillData(HeaderSize, output, ref error))
            {
                error += @"Toc configuration - unknown error.";
                output = null;
                return false;
            }

            // For tool builds the checksums go into the document. The tree checksum is stored as 8
            // bytes through a long, and each entry's non-zero checksum as 4 bytes under "CRC
            // tocHeader" followed by its class id.
            if (parameter is string && parameter.Equals("PMT") && SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM != null)
            {
                SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("CRC toc", BitConverter.GetBytes((long)_tocHead.Crc));

                foreach (var entry in _tocHead.Entries)
                {
                    uint crc = entry._crc;
                    if (crc > 0)
                    {
                        SafePlcApi.Current.MainVM.DocVM.ModelAsDocumentM.AddDocument("CRC tocHeader" + entry.ClassId, BitConverter.GetBytes((int)crc));
                    }
                }
            }

            return true;
        }

        /// <summary>
        /// Tool counterpart of SetPropertyValue(int): a repeated path replaces the earlier item.
        /// encoding is the number of low bits the tool value owns in the merge in CompileTocArray;
        /// 0 means no merge.
        /// </summary>
        internal void SetPMTPropertyValue(string configurationPath, int value, int encoding = 0)
        {
            var item = new WriteItem(configurationPath, value);
            item.Encoding = encoding;
            if (_writeItemsPmtDict.ContainsKey(configurationPath))
            {
                _pmtWriteItems.Remove(_writeItemsPmtDict[configurationPath]);
                _writeItemsPmtDict[configurationPath] = item;
            }
            else
            {
                _writeItemsPmtDict.Add(configurationPath, item);
            }
            _pmtWriteItems.Add(item);
        }

        /// <summary>
        /// Looks up "path.parameter", or parameter alone when path is empty, among the recorded
        /// writes and appends its bytes to targetValue. A recorded byte array is returned as is
        /// when targetValue is not a byte array. targetValue must be null, "" or a byte array.
        /// Example: targetValue {1,2}, parameter "S.F" with neither S nor F defined as a structure,
        /// and a recorded int 5 give {1,2} followed by the four BitConverter bytes of 5.
        /// </summary>
        internal byte[] AddValueByPath(object targetValue, string path, string parameter, ref string error)
        {
            var value = getItemValue((string.IsNullOrEmpty(path) ? "" : path + ".") + parameter);

            if (value is byte[] && !(targetValue is byte[]))
            {
                return (value as byte[]);
            }

            if (targetValue == null || "".Equals(targetValue))
                return GetBytes(value, parameter);

            byte[] tmpValue = GetBytes(value, parameter);
            byte[] tmpTargetValue = targetValue as byte[];
            byte[] result = new byte[tmpTargetValue.Length + tmpValue.Length];
            Buffer.BlockCopy(tmpTargetValue, 0, result, 0, tmpTargetValue.Length);
            Buffer.BlockCopy(tmpValue, 0, result, tmpTargetValue.Length, tmpValue.Length);

            return result;
        }

        /// <summary>
        /// Places value at its field position inside the byte image of structName. On the first
        /// call the empty target is sized Size + Offset of the entry found for structName. When
        /// there is no such entry, the buffer is built field by field instead.
        /// </summary>
        private byte[] joinToArray(byte[] targetValue, object value, string parameter, string structName)
        {
            // A null target yields an empty array, not an exception.
            if (targetValue == null)
                return new byte[0];

            if (targetValue.Length == 0)
            {
                var structType = GetStructType(structName);

                if (structType == null)
                {
                    return joinStructToArray(targetValue, value, parameter, structName);
                }

                targetValue = new byte[structType.Size + structType.Offset];
            }

            return GetBytesInStruct(value, targetValue, parameter);
        }

        /// <summary>
        /// Grows the buffer by each field of structName in turn and writes value at the offset of
        /// the field named by parameter. Example: an empty target and matching fields of 2 and 4
        /// bytes end as a 6-byte buffer.
        /// </summary>
        private byte[] joinStructToArray(byte[] targetValue, object value, string parameter, string structName)
        {
            byte[] tmp = new byte[targetValue.Length];

            foreach (var structType in GetStructTypes(structName))
            {
                byte[] tmp2 = new byte[tmp.Length + structType.Size];
                Buffer.BlockCopy(tmp, 0, tmp2, 0, tmp.Length);

                tmp = GetBytesInStruct(value, tmp2, parameter);
            }

            return tmp;
        }

        /// <summary>
        /// Copies the first Size bytes of the value's raw bytes to the field's Offset. The raw
        /// value must have at least Size bytes and finalData must reach Offset + Size. A null value
        /// or an unknown field leaves the buffer unchanged.
        /// </summary>
        private byte[] GetBytesInStruct(object value, byte[] finalData, string parameter)
        {
            CfgProperty2 paramType = GetStructType(parameter);

            if (value == null || paramType == null)
            {
                return finalData;
            }

            var tmp = GetBytes(value, null);

            Buffer.BlockCopy(tmp, 0, finalData, paramType.Offset, paramType.Size);
            return finalData;
        }

        /// <summary>
        /// Turns a value into raw bytes with BitConverter and, when parameter names a known field,
        /// cuts them to that field's Size. Example: int 0x01020304 with a 2-byte field gives the
        /// first two BitConverter bytes (04 03 on a little-endian machine). Null and unsupported
        /// types give an empty array.
        /// </summary>
        private byte[] GetBytes(object value, string parameter)
        {
            if (value is byte[]) return (byte[])value;

            CfgProperty2 paramType = GetStructType(parameter);

            if (value == null)
                return new byte[0];

            if (paramType != null)
            {
                byte[] tmp = new byte[paramType.Size];

                Buffer.BlockCopy(GetBytes(value, null), 0, tmp, 0, paramType.Size);

                return tmp;
            }
            else
            {
                if (value is int) return BitConverter.GetBytes((int)value);
                if (value is bool) return BitConverter.GetBytes((bool)value);
                if (value is char) return BitConverter.GetBytes((char)value);
                if (value is short) return BitConverter.GetBytes((short)value);
                if (value is long) return BitConverter.GetBytes((long)value);
                if (value is ushort) return BitConverter.GetBytes((ushort)value);
                if (value is uint) return BitConverter.GetBytes((uint)value);
                if (value is ulong) return BitConverter.GetBytes((ulong)value);
                if (value is float) return BitConverter.GetBytes((float)value);
                if (value is double) return BitConverter.GetBytes((double)value);
            }

            return new byte[0];

        }

        /// <summary>
        /// Expects at least two dot-separated segments. For "A.B.C" it looks for the field "B.C" in
        /// structure B. Failing that, when C is itself a structure, it returns that structure's
        /// last entry in dictionary enumeration order.
        /// </summary>
        private CfgProperty2 GetStructType(string parameter)
        {
            if (parameter == null) return null;

            string[] pathTab = parameter.Split('.');
            string key = pathTab[pathTab.Length - 2];
            string key2 = key + "." + pathTab[pathTab.Length - 1];

            Dictionary<string, CfgProperty2> tmpDict;
            if (_structureDefinitions.TryGetValue(key, out tmpDict))
            {
                foreach (var k in tmpDict.Keys)
                {
                    CfgProperty2 cfg;
                    if (k.Equals(key2) && tmpDict.TryGetValue(k, out cfg))
                    {
                        return cfg;
                    }
                }
            }

            if (_structureDefinitions.TryGetValue(pathTab[pathTab.Length - 1], out tmpDict))
            {
                return tmpDict.Last().Value;
            }
            return null;
        }

        /// <summary>
        /// Like GetStructType, but collects every field of B whose key starts with "B.C", so "B.C"
        /// also matches "B.Count". It never falls back to C.
        /// </summary>
        private List<CfgProperty2> GetStructTypes(string parameter)
        {
            if (parameter == null) return null;

            string[] pathTab = parameter.Split('.');
            string key = pathTab[pathTab.Length - 2];
            string key2 = key + "." + pathTab[pathTab.Length - 1];

            List<CfgProperty2> resultList = new List<CfgProperty2>();

            Dictionary<string, CfgProperty2> tmpDict;
            if (_structureDefinitions.TryGetValue(key, out tmpDict))
            {
                foreach (var k in tmpDict.Keys)
                {
                    CfgProperty2 cfg;
                    if (k.StartsWith(key2) && tmpDict.TryGetValue(k, out cfg))
                    {
                        resultList.Add(cfg);
                    }
                }
            }

            return resultList;
        }

        /// <summary>
        /// An exact path match returns that write's value at once. Otherwise the values of all
        /// writes under the path are packed into one byte image, first match first.
        /// </summary>
        private object getItemValue(string path)
        {
            byte[] tmp = new byte[0];

            foreach (var item in _writeItems) 
            {
                if (item.ConfigurationPath.Equals(path))
                {
                    return item.Data;
                }
                else if (item.ConfigurationPath.StartsWith(path))
                {
                    tmp = joinToArray(tmp, item.Data, item.ConfigurationPath, path);
                }
            }

            // Nothing was found under the path. A trailing index such as "[2]" is dropped and a
            // zero-filled image is built from the fields of the first recorded element. Example:
            // "S.A[2]" becomes "S.A", the first write "S.A[0].x" narrows the prefix to "S.A[0",
            // and each matching field write then adds a 0 at its offset.
            if (tmp.Length == 0)
            {
                string removedParam = Regex.Replace(path, @"\[\d+\]$", "");
                string removedParam2 = removedParam;

                foreach (var item in _writeItems)
                {
                    if (item.ConfigurationPath.StartsWith(removedParam))
                    {
                        if (removedParam2.Equals(removedParam))
                            removedParam = Regex.Replace(item.ConfigurationPath, @"\]\.\w+$", "");
                        tmp = joinToArray(tmp, 0, item.ConfigurationPath, path);
                    }
                }
            }

            return tmp;
        }
    }
    /// <summary>
    /// Holds the two lists that CompileTocArray serializes to JSON; the serializer writes its
    /// public properties.
    /// </summary>
    class ConfigurationMappingTocData
    {
        private List<WriteItem> _writeItems = new List<WriteItem>();
        private List<TocElementItem> _tocElementItems = new List<TocElementItem>();

        internal ConfigurationMappingTocData()
        {
        }

        public List<WriteItem> WriteItems
        {
            get
            {
                return _writeItems;
            }

            set
            {
                _writeItems = value;
            }
        }

        public List<TocElementItem> TocElementItems
        {
            get
            {
                return _tocElementItems;
            }

            set
            {
                _tocElementItems = value;
            }
        }
    }
}
