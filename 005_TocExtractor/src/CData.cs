using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;

namespace TocExtractor {
    /// <summary>
    /// Kind of a member of a C struct. Struct and Array are also known as DATASTRUCTURE and ARRAY.
    /// </summary>
    public enum CDataType {
        DataType_Char,
        DataType_UChar,
        DataType_Short,
        DataType_UShort,
        DataType_Int,
        DataType_UInt,
        DataType_LongLong,
        DataType_ULongLong,
        DataType_Float,
        DataType_Double,
        DataType_Struct,
        DataType_Array,
        Struct = DataType_Struct,
        Array = DataType_Array,
        DATASTRUCTURE = DataType_Struct,
        ARRAY = DataType_Array
    }

    public static class StaticFunctions {
        /// <summary>
        /// Maps a C type name to its kind; a name that is no base type is taken as a struct type.
        /// </summary>
        public static CDataType GetCDataType(string typeName) {
            switch (typeName.Replace("const ", "").Trim()) {
                case "char": case "signed char": case "int8_t": case "INT8": case "SINT8": case "bool": case "BOOL":
                    return CDataType.DataType_Char;
                case "unsigned char": case "uint8_t": case "UINT8": case "BYTE": case "USINT":
                    return CDataType.DataType_UChar;
                case "short": case "signed short": case "short int": case "int16_t": case "INT16": case "SINT16":
                    return CDataType.DataType_Short;
                case "unsigned short": case "unsigned short int": case "uint16_t": case "UINT16": case "WORD":
                    return CDataType.DataType_UShort;
                case "int": case "signed int": case "long": case "signed long": case "long int": case "int32_t": case "INT32": case "SINT32":
                    return CDataType.DataType_Int;
                case "unsigned": case "unsigned int": case "unsigned long": case "unsigned long int": case "uint32_t": case "UINT32": case "DWORD":
                    return CDataType.DataType_UInt;
                case "long long": case "signed long long": case "int64_t": case "INT64":
                    return CDataType.DataType_LongLong;
                case "unsigned long long": case "uint64_t": case "UINT64":
                    return CDataType.DataType_ULongLong;
                case "float": case "FLOAT32":
                    return CDataType.DataType_Float;
                case "double": case "FLOAT64":
                    return CDataType.DataType_Double;
                default:
                    return CDataType.DataType_Struct;
            }
        }

        /// <summary>
        /// Byte size of a base type on the 32-bit firmware; structs and arrays have no own size.
        /// </summary>
        public static int GetSize(CDataType type) {
            switch (type) {
                case CDataType.DataType_Char:
                case CDataType.DataType_UChar:
                    return 1;
                case CDataType.DataType_Short:
                case CDataType.DataType_UShort:
                    return 2;
                case CDataType.DataType_Int:
                case CDataType.DataType_UInt:
                case CDataType.DataType_Float:
                    return 4;
                case CDataType.DataType_LongLong:
                case CDataType.DataType_ULongLong:
                case CDataType.DataType_Double:
                    return 8;
                default:
                    return 0;
            }
        }
    }

    /// <summary>
    /// One member of a C struct: a base type value at an absolute byte offset. Structs are packed.
    /// </summary>
    public class CData : ICloneable {
        public string Name { get; set; }
        public string TypeName { get; set; }
        public CDataType CDataType { get; set; }
        public int Offset { get; set; }
        public int Size { get; set; }
        /// <summary>Loaded value as text; null until a binary was loaded.</summary>
        public string Value { get; set; }

        public bool OffsetComputed { get; protected set; }

        public virtual object Clone() {
            return MemberwiseClone();
        }

        /// <summary>Places this member at offset and moves offset past it.</summary>
        public virtual void ComputeOffsets(ref int offset) {
            Offset = offset;
            Size = StaticFunctions.GetSize(CDataType);
            offset += Size;
            OffsetComputed = true;
        }

        public int GetEndOffset() {
            return Offset + Size;
        }

        /// <summary>Reads the value at its absolute offset in the stream.</summary>
        public virtual void LoadBinFile(BinaryReader reader) {
            reader.BaseStream.Position = Offset;
            Value = FormatValue(reader.ReadBytes(Size), 0);
        }

        /// <summary>Reads the value from data, the owning struct starting at start.</summary>
        public virtual void LoadBinFile(byte[] data, int start) {
            Value = FormatValue(data, start);
        }

        protected string FormatValue(byte[] data, int pos) {
            if (pos < 0 || pos + Size > data.Length)
                return null;
            switch (CDataType) {
                case CDataType.DataType_Char: return ((sbyte)data[pos]).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_UChar: return data[pos].ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_Short: return BitConverter.ToInt16(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_UShort: return BitConverter.ToUInt16(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_Int: return BitConverter.ToInt32(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_UInt: return BitConverter.ToUInt32(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_LongLong: return BitConverter.ToInt64(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_ULongLong: return BitConverter.ToUInt64(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_Float: return BitConverter.ToSingle(data, pos).ToString(CultureInfo.InvariantCulture);
                case CDataType.DataType_Double: return BitConverter.ToDouble(data, pos).ToString(CultureInfo.InvariantCulture);
                default: return BitConverter.ToString(data, pos, Size);
            }
        }

        /// <summary>
        /// Appends one line "path: type offset size [= value]"; the root takes rootName when given.
        /// </summary>
        public virtual void CreateOutputTxt(string prefix, List<string> lines, bool isRoot, string rootName, bool withData) {
            lines.Add(GetPath(prefix, isRoot, rootName) + ": " + TypeName + " Offset " + Offset + " Size " + Size +
                      (withData ? " = " + Value : ""));
        }

        protected string GetPath(string prefix, bool isRoot, string rootName) {
            string name = (isRoot && !string.IsNullOrEmpty(rootName)) ? rootName : Name;
            return string.IsNullOrEmpty(prefix) ? name : prefix + "." + name;
        }

        /// <summary>
        /// Adds an element for this member under parent (or as the document root); index >= 0 marks an
        /// array element.
        /// </summary>
        public virtual XmlNode FillXmlDocument(XmlDocument doc, XmlNode parent, int index) {
            XmlElement node = doc.CreateElement(string.IsNullOrEmpty(Name) ? "Data" : Name);
            node.SetAttribute("Type", TypeName);
            node.SetAttribute("Offset", Offset.ToString());
            node.SetAttribute("Size", Size.ToString());
            if (index >= 0)
                node.SetAttribute("ArrayIndex", index.ToString());
            if (Value != null && !(this is CStruct))
                node.SetAttribute("Value", Value);
            if (parent == null)
                doc.AppendChild(node);
            else
                parent.AppendChild(node);
            return node;
        }
    }

    /// <summary>
    /// A C struct: its members in order, laid out one after the other.
    /// </summary>
    public class CStruct : CData {
        private List<CData> _dataList = new List<CData>();
        public List<CData> DataList {
            get { return _dataList; }
        }

        public override object Clone() {
            CStruct copy = (CStruct)MemberwiseClone();
            copy._dataList = new List<CData>();
            foreach (CData data in _dataList)
                copy._dataList.Add((CData)data.Clone());
            return copy;
        }

        public override void ComputeOffsets(ref int offset) {
            Offset = offset;
            foreach (CData data in _dataList)
                data.ComputeOffsets(ref offset);
            Size = offset - Offset;
            OffsetComputed = true;
        }

        /// <summary>
        /// Loads every member; the struct's own value lists the members' values, so two structs
        /// compare equal only when all their members do.
        /// </summary>
        public override void LoadBinFile(BinaryReader reader) {
            foreach (CData data in _dataList)
                data.LoadBinFile(reader);
            Value = string.Join(",", _dataList.Select(d => d.Value));
        }

        public override void LoadBinFile(byte[] data, int start) {
            foreach (CData member in _dataList)
                member.LoadBinFile(data, start + member.Offset - Offset);
            Value = string.Join(",", _dataList.Select(d => d.Value));
        }

        public override void CreateOutputTxt(string prefix, List<string> lines, bool isRoot, string rootName, bool withData) {
            string path = GetPath(prefix, isRoot, rootName);
            lines.Add(path + ": " + TypeName + " Offset " + Offset + " Size " + Size);
            // Array elements carry the array's name, so they are listed as name[i] beside it.
            for (int i = 0; i < _dataList.Count; i++) {
                if (CDataType == CDataType.DataType_Array)
                    _dataList[i].CreateOutputTxt(prefix, lines, true, Name + "[" + i + "]", withData);
                else
                    _dataList[i].CreateOutputTxt(path, lines, false, null, withData);
            }
        }

        public override XmlNode FillXmlDocument(XmlDocument doc, XmlNode parent, int index) {
            XmlNode node = base.FillXmlDocument(doc, parent, index);
            for (int i = 0; i < _dataList.Count; i++)
                _dataList[i].FillXmlDocument(doc, node, CDataType == CDataType.DataType_Array ? i : -1);
            return node;
        }
    }

    /// <summary>
    /// A one-dimensional array: one member per element, all under the array's name.
    /// </summary>
    public class CArray : CStruct {
    }

    /// <summary>
    /// A two-dimensional array: one element definition repeated RowCount * ColumnCount times; its
    /// value is the bytes of all elements.
    /// </summary>
    public class CArray2 : CData {
        public int RowCount { get; set; }
        public int ColumnCount { get; set; }
        public CData DataDefinition { get; set; }

        public override object Clone() {
            CArray2 copy = (CArray2)MemberwiseClone();
            if (DataDefinition != null)
                copy.DataDefinition = (CData)DataDefinition.Clone();
            return copy;
        }

        public override void ComputeOffsets(ref int offset) {
            Offset = offset;
            int elementOffset = offset;
            DataDefinition.ComputeOffsets(ref elementOffset);
            Size = DataDefinition.Size * RowCount * ColumnCount;
            offset += Size;
            OffsetComputed = true;
        }

        public override void LoadBinFile(BinaryReader reader) {
            reader.BaseStream.Position = Offset;
            byte[] bytes = reader.ReadBytes(Size);
            Value = BitConverter.ToString(bytes);
        }

        public override void LoadBinFile(byte[] data, int start) {
            Value = (start >= 0 && start + Size <= data.Length) ? BitConverter.ToString(data, start, Size) : null;
        }

        public override void CreateOutputTxt(string prefix, List<string> lines, bool isRoot, string rootName, bool withData) {
            lines.Add(GetPath(prefix, isRoot, rootName) + "[" + RowCount + "][" + ColumnCount + "]: " + TypeName +
                      " Offset " + Offset + " Size " + Size + (withData ? " = " + Value : ""));
        }

        public override XmlNode FillXmlDocument(XmlDocument doc, XmlNode parent, int index) {
            XmlElement node = (XmlElement)base.FillXmlDocument(doc, parent, index);
            node.SetAttribute("Rows", RowCount.ToString());
            node.SetAttribute("Columns", ColumnCount.ToString());
            return node;
        }
    }
}
