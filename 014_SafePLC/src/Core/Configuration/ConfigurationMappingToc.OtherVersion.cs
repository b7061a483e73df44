using System;
using System.IO;
using System.Linq;
using System.Collections.Generic;
using System.Text;
using SafePLC.Core.Utilities;
using SafePLC.MVVM.Model;
using SafePLC.MVVM.ViewModel.Document;
using PropertyEvaluator = SafePLC.MVVM.ViewModel.Document.PropertyEvaluator;
using SafePLC.MVVM.ViewModel.Document.Base;
using SafePLC.Core;
using SafePLC.Core.Compiler.OpCode;
using SafePLC.Core.Configuration.Toc;
using SafePLC;

namespace SafePLC.Core.Configuration
{
    /// <summary>
    /// Maps configuration for parsing to TOC format
    /// </summary>
    class ConfigurationMappingToc : ConfigurationMapping
    {
        /// <summary>
        /// Keyed by structure name, then by property name. Passed to every child AddTocElement call
        /// when the TOC hierarchy is built.
        /// </summary>
        Dictionary<string, Dictionary<string, CfgProperty2>> _structureDefinitions;
        TocHead _tocHead;
        /// <summary>
        /// Zero means the image has no text header, and any "Header" write then fails the compile.
        /// </summary>
        int _headerSize;

        /// <summary>
        /// All dictionaries of structure defintions
        /// </summary>
        public Dictionary<string, Dictionary<string, CfgProperty2>> StructureDefinitions
        {
            get
            {
                return _structureDefinitions;
            }
            set
            {
                _structureDefinitions = value;
            }
        }
        /// <summary>
        /// Size of Header on Header start. This is a place for user text which can be used for versioning
        /// </summary>
        public int HeaderSize
        {
            get
            {
                return _headerSize;
            }
            set
            {
                _headerSize = value;
            }
        }
        /// <summary>
        /// Head of TOC format. Content will become available after use CompileTocArray.
        /// </summary>
        public TocHead GetTocHead
        {
            get
            {
                return _tocHead;
            }
        }
        /// <summary>
        /// Represents all WriteDatat calls
        /// </summary>
        List<WriteItem> _writeItems = new List<WriteItem>();
        /// <summary>
        /// Represents all AddTocElement calls
        /// </summary>
        List<TocElementItem> _tocElementItems = new List<TocElementItem>();


        /// <summary>
        /// Only prepares mapping for TOC format
        /// </summary>
        /// <param name="format"></param>
        public ConfigurationMappingToc(Dictionary<string, CfgProperty2> format, string saveExtension) : base(format, saveExtension)
        {
        }
        
        /// <summary>
        /// Gets toc entry in current parsed elements
        /// Search by structure name, which must be unique
        /// </summary>
        /// <param name="structName"></param>
        /// <returns></returns>
        public TocEntry GetTocEntry(string structName)
        {
            // The TOC head exists only after CompileTocArray, so before that every lookup returns
            // null.
            if (_tocHead == null)
            {
                return null;
            }
            //find in all TOC item data, which were defined
            TocElementItem tocItemToReturn = _tocElementItems.Find(t => t.StructName == structName);
            if (tocItemToReturn == null)
            {
                return null;
            }//take this item and search in current hierarchy
            // The struct name is resolved to the ClassId recorded with AddTocElement, and that id
            // is what is searched in the built hierarchy.
            return _tocHead.FindEntryRecursive(tocItemToReturn.ClassId);
        }

        /// <summary>
        /// Store TOC element add
        /// Data is not processed here, only stored
        /// </summary>
        /// <param name="path"></param>
        /// <param name="structName"></param>
        /// <param name="classId"></param>
        /// <param name="count"></param>
        public void AddTocElement(string path, string structName, ushort classId, ushort count)
        {
            // Items are kept in call order. The first one must be the head: an empty path, the
            // TocHead.HeadStructureType struct, and a count of 1.
            _tocElementItems.Add(new TocElementItem(path, structName, classId, count));
                
        }
        public override void SetHeaderValue(byte[] data, string configurationPath, string header, ref string error)
        {
            // The data buffer is ignored. Writes are only recorded and are replayed by
            // CompileTocArray in the same order.
            _writeItems.Add(new WriteItem(configurationPath, header));
        }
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
            //will not work, left as NOT SUPPORTED currently
        }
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

        public override bool SaveToFile(string fileName, byte[] data)
        {
            return base.SaveToFile(fileName, data);
        }
        public override void Log(string text, bool configurationWrite = false)
        {
            base.Log(text, configurationWrite);
        }

        /// <summary>
        /// Currently we are not able to get size from current definition at this point
        /// Because this configuration is Toc TYPE and this configuration requires define some head and so on - current definition looks different
        /// This call returns always zero for TOC configuration
        /// </summary>
        /// <returns></returns>
        public override int GetConfigurationSize()
        {
            // ResetConfiguration therefore allocates an empty array for this mapping.
            // ConfigurationMgr.Write replaces it with the compiled TOC image.
            return 0;
        }

        /// <summary>
        /// This does main compilation of TOC format based on defined header and toc elements added
        /// </summary>
        /// <param name="output"></param>
        /// <param name="error"></param>
        /// <returns></returns>
        public bool CompileTocArray(out byte[] output, ref string error)
        {
            // Cleared so each compile rebuilds the hierarchy from the recorded items.
            output = null; _tocHead = null;
            //first create toc root
            foreach(TocElementItem tocItem in _tocElementItems)
            {
                if (_tocHead != null)
                {
                    //child, TOC head is already defined
                    if(_tocHead.AddTocElement(tocItem.Path, tocItem.StructName, tocItem.ClassId, tocItem.Count, StructureDefinitions, ref error))
                    {
                        continue;
                    }
                    else
                    {
                        return false;
                    }
                }
                else
                {
                    //missing TOC head
                    //this must be head item, missing head definition is not supported
                    if(!string.IsNullOrEmpty(tocItem.Path))
                    {
                        error += "CompileTocArray: Wrong order of adding toc elements, toc head is not created but child head is trying to add. Path: " + tocItem.Path + "\r\n";
                        return false;
                    }
                    if(tocItem.StructName != TocHead.HeadStructureType)
                    {
                        error += "CompileTocArray: Wrong order of adding toc elements. Try to add child element, but root head element is not existed yet. Type: " + tocItem.StructName + "\r\n";
                        return false;
                    }
                    if(tocItem.Count != 1)
                    {
                        error += "CompileTocArray: Wrong number of adding toc head elements. Allowed is 1, requested is: " + tocItem.Count.ToString() + "\r\n";
                        return false;
                    }
                    // Every later item is added as a child of this head, and a failure there
                    // aborts the compile.
                    _tocHead = new TocHead(tocItem.ClassId);
                }
            }
            if(_tocHead == null)
            {
                error += "CompileTocArray: TocHead was not created. Missing or empty Toc confinguration definition. \r\n";
                return false;
            }
            //now header
            byte[] headerData = null;
            if(HeaderSize != 0)
            {
                headerData = new byte[HeaderSize];
            }
            //now process all WriteDataItems
            foreach (WriteItem writeItem in _writeItems)
            {
                // The path must be exactly "Header"; every other path is routed to the TOC
                // hierarchy.
                if(writeItem.ConfigurationPath == "Header")
                {//header
                    if(headerData == null)
                    {
                        error += "CompileTocArray: Cannot write header, header is not configured. Define HeaderSize attribute of Configuration xml element. \r\n";
                        return false;
                    }
                    if(!(writeItem.Data is string))
                    {
                        error += "CompileTocArray: Cannot write header, header is not string. \r\n";
                        return false;
                    }
                    string text = (string) writeItem.Data;
                    //header should be always parsable xml
                    string headerHead = "<Header>";
                    string headerFoot = "\n</Header>";
                    // The wrapper takes 18 bytes (8 for the opening tag, 10 for the newline and
                    // closing tag), so HeaderSize must be at least 18.
                    if(  (headerHead.Length + headerFoot.Length) > HeaderSize )
                    {
                        error += "Error on writing to Header, HeaderSize is too small.";
                        return false;
                    }
                    // Oversized text is cut to fit and the message is added to error, but the
                    // compile carries on and can still return true. Example: HeaderSize 64 leaves
                    // room for 46 characters.
                    if(text.Length > (HeaderSize - (headerHead.Length + headerFoot.Length) )  )
                    {
                        error += "Header string too big! Header size = " + (text.Length + headerHead.Length + headerFoot.Length).ToString() +" characters.\r\n" + "Triming to: " + HeaderSize.ToString() + "characters.";
                        text = text.Remove(HeaderSize - (headerHead.Length + headerFoot.Length));
                    }
                    
                    //now replace spaces till header size;
                    int charStart = 0;
                    // The whole buffer is first set to ASCII spaces, so the bytes between the text
                    // and the footer are spaces. A later "Header" write fully overwrites an
                    // earlier one.
                    for (int i = charStart + HeaderSize - 1; i >= charStart; i--)
                    {
                        headerData[i] = 0x20;
                    }

                    Encoding.ASCII.GetBytes(headerHead, 0, headerHead.Length, headerData, charStart);
                    Encoding.ASCII.GetBytes(text, 0, text.Length, headerData, charStart + headerHead.Length);
                    // The footer is anchored at the end of the buffer. Example: HeaderSize 64 with
                    // text "v1" gives the opening tag at 0–7, "v1" at 8–9, spaces at 10–53, and
                    // the footer at 54–63.
                    Encoding.ASCII.GetBytes(headerFoot, 0, headerFoot.Length, headerData, charStart + HeaderSize - (headerFoot.Length));
                }
                else
                {
                    //TOC element
                    if(_tocHead.WriteData(writeItem.ConfigurationPath, writeItem.Data, ref error) == false)
                    {
                        return false;
                    }
                }
            }
            // Layout: the header bytes come first and the TOC data starts right at offset
            // HeaderSize.
            int totalLength = HeaderSize + _tocHead.GetSize();
            output = new byte[totalLength];
            //copy header
            if(headerData != null)
            {
                for(int i = 0; i < headerData.Length; i++)
                {
                    output[i] = headerData[i];
                }
            }
            if (_tocHead.FillData(HeaderSize, output, ref error) == false)
            {
                error += "Toc configuration - unknown error.";
                output = null;
                return false;
            }
            return true;
        }
    }
}
