/*
 * Collects configuration writes and table-of-contents element definitions in memory, then compiles
 * them on demand into one byte array: an optional fixed-size text header followed by TOC data. The
 * setter overrides ignore the data buffer passed to them and only queue WriteItem records.
 * AddTocElement queues TocElementItem records. CompileTocArray builds a TocHead from the queued
 * elements and replays the queued writes into it or into the header. It then asks the TocHead to
 * fill the output after the header. GetTocEntry only works after a compile, because _tocHead is
 * null until then.
 */
using System;
using System.Collections.Generic;
using SafePLC.Core.Configuration.Toc;

namespace SafePLC.Core.Configuration
{
    class ConfigurationMappingLORRITOR : ConfigurationMapping
    {
       /// <summary>
       /// Maps each struct name to its property map. It is handed to TocHead.AddTocElement during
       /// compile, so it must be assigned before CompileTocArray runs.
       /// </summary>
       private Dictionary<string, Dictionary<string, CfgProperty2>> _structureDefinitions;
        /// <summary>
        /// Reset to null at the start of each CompileTocArray call and rebuilt from the queued
        /// elements, so it is null before the first compile.
        /// </summary>
        private TocHead _tocHead;

        /// <summary>
        /// Number of bytes reserved for the text header at the start of the compiled output. Zero
        /// means no header, and any queued write to the path Header then makes compilation fail.
        /// </summary>
        private int _headerSize;
        public int HeaderSize { get => _headerSize; set => _headerSize = value; }

        #region TocEntry - temporary code

        /// <summary>
        /// Finds the first queued element whose StructName matches, then searches the compiled tree
        /// by that element's ClassId and the given index. Returns null if nothing has been compiled
        /// yet or if no element has that struct name.
        /// </summary>
        public TocEntry GetTocEntry(string structName, int index = 0)
        {
            if (_tocHead == null) return null;

            var item = _tocElementItems.Find(t => t.StructName == structName);

            if (item == null) return null;
            
            return _tocHead.FindEntryRecursive(item.ClassId, index);
        }

        /// <summary>
        /// Only queues the element. Order and validity are checked later in CompileTocArray, where
        /// the first element must be the root head.
        /// </summary>
        public void AddTocElement(string path, string structName, ushort classId, ushort count)
        {
            _tocElementItems.Add(new TocElementItem(path, structName, classId, count));
        }

        public TocHead GetTocHead => _tocHead;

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
        /// Writes are kept in call order and replayed in that order during compile, so a later
        /// write to the same path is applied after an earlier one.
        /// </summary>
        private readonly List<WriteItem> _writeItems = new List<WriteItem>();
        private readonly List<TocElementItem> _tocElementItems = new List<TocElementItem>(); 

        public ConfigurationMappingLORRITOR(Dictionary<string, CfgProperty2> format, string saveExtension)
            : base(format, saveExtension)
        {
        }

        /// <summary>
        /// Queues the header string under the given path. CompileTocArray treats it as the header
        /// only when that path is exactly Header; any other path goes to TocHead.WriteData like an
        /// ordinary property.
        /// </summary>
        public override void SetHeaderValue(byte[] data, string configurationPath, string header, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, header));
        }

        /// <summary>
        /// Like the other setters, this leaves the data buffer and error untouched. Path and type
        /// problems only show up when CompileTocArray replays the item.
        /// </summary>
        public override void SetPropertyValue(byte[] data, string configurationPath, object value, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPath, value));
        }

        public override void SetPropertyValue(byte[] data, string configurationPath, int value, ref string error)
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

        /// <summary>
        /// The bit selector stays inside the path string and the value is stored as a boxed bool.
        /// Decoding both is left to TocHead.WriteData.
        /// </summary>
        public override void SetPropertyBit(byte[] data, string configurationPathWithBit, bool value, ref string error)
        {
            _writeItems.Add(new WriteItem(configurationPathWithBit, value));
        }

        public override int GetInt(byte[] data, string configurationPath, ref string error)
        {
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

        public override bool SaveToFile(string fileName, byte[] data, string parameter)
        {
            return base.SaveToFile(fileName, data, parameter);
        }

        public override void Log(string text, bool configurationWrite = false)
        {
            base.Log(text, configurationWrite);
        }

        public override int GetConfigurationSize()
        {
            return 0;
        }

        /// <summary>
        /// Returns false and appends text to error on any failure. The queued lists are never
        /// cleared, so calling again replays every element and write onto a new TocHead.
        /// </summary>
        public bool CompileTocArray(out byte[] output, ref string error)
        {
            output = null;
            _tocHead = null;

            //handle toc elements
            foreach (var element in _tocElementItems)
            {
                // The first queued element must be the root: empty path, head structure type and
                // count 1. Every element after it is added beneath that head.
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

            // The head can only still be null here if no TOC elements were queued.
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

            //handle write items
            foreach (var item in _writeItems)
            {
                // Header writes go to the separate header buffer instead of the TOC. Each Header
                // write repaints the whole buffer, so the last one wins.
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

                    // The two tags take 8 and 10 characters, so HeaderSize must be at least 18.
                    if (tagStart.Length + tagEnd.Length > HeaderSize)
                    {
                        error += "Error on writing to Header, HeaderSize is too small.";
                        return false;
                    }

                    // Text that is too long is trimmed rather than rejected: the message is
                    // appended to error, but compilation continues and can still return true. For
                    // example, HeaderSize 64 leaves 46 characters for text, so a 50-character
                    // string is cut to 46.
                    if (headerStr.Length > HeaderSize - (tagStart.Length + tagEnd.Length))
                    {
                        error += "Header string too big! Header size = " + (headerStr.Length + tagStart.Length + tagEnd.Length) + " characters.\r\nTriming to: " + HeaderSize + "characters.";
                        headerStr = headerStr.Remove(HeaderSize - (tagStart.Length + tagEnd.Length));
                    }

                    // The buffer is padded with spaces. The opening tag goes at offset 0, the text
                    // right after it, and the closing tag at the very end. With HeaderSize 64 the
                    // closing tag fills bytes 54 to 63, and any gap before it stays as spaces.
                    // ASCII encoding writes one byte per character.
                    int startBlockOffset = 0;
                    for (int u = startBlockOffset + HeaderSize - 1; u >= startBlockOffset; u--)
                    {
                        headerData[u] = 0x20; // add spaces...
                    }
                    System.Text.Encoding.ASCII.GetBytes(tagStart, 0, tagStart.Length, headerData, startBlockOffset);
                    System.Text.Encoding.ASCII.GetBytes(headerStr, 0, headerStr.Length, headerData, startBlockOffset + tagStart.Length);
                    System.Text.Encoding.ASCII.GetBytes(tagEnd, 0, tagEnd.Length, headerData, startBlockOffset + HeaderSize - tagEnd.Length);
                }
                else if (!_tocHead.WriteData(item.ConfigurationPath, item.Data, ref error))
                {
                    return false;
                }
            }

            // The header fills the first HeaderSize bytes and TOC data follows. For example,
            // HeaderSize 64 and a TOC size of 200 give 264 bytes, with TOC data starting at offset
            // 64.
            var size = HeaderSize + _tocHead.GetSize();
            output = new byte[size];

            //join header with data if exists
            if (headerData != null)
                for (int i = 0; i < headerData.Length; i++)
                {
                    output[i] = headerData[i];
                }

            // On failure output is set back to null, so callers never receive a partly filled
            // array.
            if (!_tocHead.FillData(HeaderSize, output, ref error))
            {
                error += @"Toc configuration - unknown error.";
                output = null;
                return false;
            }

            return true;
        }
    }

    /// <summary>
    /// One queued write: the target path and the value as passed to a setter, boxed when it is a
    /// value type.
    /// </summary>
    class WriteItem
    {
        public string ConfigurationPath { get; set; }
        public object Data { get; set; }
        public int Encoding { get; set; }

        public WriteItem(string configurationPath, object data)
        {
            ConfigurationPath = configurationPath;
            Data = data;
        }
    }

    /// <summary>
    /// One queued TOC element exactly as given to AddTocElement. Path is empty for the root head.
    /// </summary>
    class TocElementItem
    {
        public string Path { get; set; }
        public string StructName { get; set; }
        public ushort ClassId { get; set; }
        public ushort Count { get; set; }

        public TocElementItem(string path, string structName, ushort classId, ushort count)
        {
            Path = path;
            StructName = structName;
            ClassId = classId;
            Count = count;
        }
    }
}
