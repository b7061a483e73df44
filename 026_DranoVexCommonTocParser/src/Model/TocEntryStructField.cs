using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DranoVex.Common.TocParser.Extensions;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// Abstract class for entities that have fixed byte size 
    /// </summary>
    public abstract class TocEntryStructField : ITocEntry, IToc
    {
        /// <summary>
        /// The byte size attribute name
        /// </summary>
        public static string ByteSizeAttributeName = "ByteSize";

        /// <summary>
        /// The offset attribute name
        /// </summary>
        public static string OffsetAttributeName = "Offset";

        /// <summary>
        /// The struct subtype attribute name
        /// </summary>
        public static string StructSubtypeAttrName = "StructSubtypeAttr";

        /// <summary>
        /// Gets a value indicating whether this instance is content struct field.
        /// </summary>
        /// <value>
        /// <c>true</c> if this instance is content struct field; otherwise, <c>false</c>.
        /// </value>
        public bool IsContentStructField { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets the children path.
        /// </summary>
        /// <value>
        /// The children path.
        /// </value>
        public string EntryPath { get; }

        /// <summary>
        /// Gets the name of the parent entry.
        /// </summary>
        /// <value>
        /// The name of the parent entry.
        /// </value>
        public string ParentEntryName { get; }

        /// <summary>
        /// Gets the byte size.
        /// </summary>
        /// <value>
        /// The byte size.
        /// </value>
        public byte ByteSize { get; }

        /// <summary>
        /// Gets toc entry's children
        /// </summary>
        /// <value>
        /// List of toc entries
        /// </value>
        public List<ITocEntry> Children { get; set; }

        /// <summary>
        /// DATA section index of this entry in file
        /// </summary>
        public ushort? DataIndex { get; protected set; }

        /// <summary>
        /// Gets or sets the offset.
        /// </summary>
        /// <value>
        /// The offset.
        /// </value>
        public int Offset { get; set; }

        /// <summary>
        /// Gets or sets the reader offset.
        /// </summary>
        /// <value>
        /// The reader offset.
        /// </value>
        public long ReaderOffset { get; set; }

        /// <summary>
        /// Gets the class identifier.
        /// </summary>
        /// <value>
        /// The class identifier.
        /// </value>
        public ushort? ClassId { get; set; }

        /// <summary>
        /// Gets the index of the array.
        /// </summary>
        /// <value>
        /// The index of the array.
        /// </value>
        public ushort? ArrayIndex { get; }

        /// <summary>
        /// The toc file.
        /// </summary>
        private TocFile _tocFile;
        /// <summary>
        /// Toc file entry belongs to
        /// </summary>
        public TocFile AssociatedTocFile
        {
            get => _tocFile;
            set
            {
                _tocFile = value;
                if (value == null || Children == null) return;

                foreach (var child in Children)
                {
                    child.AssociatedTocFile = value;
                }
            }
        }

        /// <summary>
        /// Gets toc entry parent.
        /// </summary>
        /// <value>
        /// Toc entry.
        /// </value>
        public ITocEntry Parent { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets or sets the head.
        /// </summary>
        /// <value>
        /// The head.
        /// </value>
        public TocHead Head { get; set; }

        /// <summary>
        /// Initialize base fields for inherited classes
        /// </summary>
        /// <param name="node">Xml node</param>
        /// <param name="parent">Parent</param>
        /// <param name="classId">Entry's class id</param>
        /// <param name="parentPath">Parent path (entity path in config)</param>
        /// <param name="associatedTocFile">Associated toc file</param>
        public TocEntryStructField(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile)
        {
            Parent = parent;
            ClassId = classId;
            Name = node.Name;

            // SingleOrDefault throws if the attribute occurs more than once; in practice XML
            // parsing already rejects duplicate attributes.
            var structSubtypeAttr = node.Attributes.Cast<XmlAttribute>().ToList().SingleOrDefault(d => d.Name == StructSubtypeAttrName);
            // A field counts as content-struct-field exactly when the subtype attribute is
            // missing.
            IsContentStructField = structSubtypeAttr == null;

            // When a parent path is given, this value is overwritten just below.
            if (structSubtypeAttr != null)
                ParentEntryName = structSubtypeAttr.Value;
            if (!string.IsNullOrEmpty(parentPath))
            {
                // After normalising, the last dotted segment becomes the parent name. For "A.B.C"
                // that is "C"; a path without dots is used whole.
                EntryPath = parentPath.NormalizeStructFieldEntryPath();
                ParentEntryName = EntryPath.Contains(".") ? EntryPath.Split('.').Last() : EntryPath;
            }
            AssociatedTocFile = associatedTocFile;

            var byteSizeAttribute = node.Attributes.Cast<XmlAttribute>().ToList().SingleOrDefault(d => d.Name == ByteSizeAttributeName);
            var offsetAttribute = node.Attributes.Cast<XmlAttribute>().ToList().SingleOrDefault(d => d.Name == OffsetAttributeName);

            // The message says "byteSizeAttribute" because nameof gives the variable name, not the
            // XML attribute name.
            if (byteSizeAttribute == null) throw new ArgumentNullException($"Node {EntryPath} has no attribute {nameof(byteSizeAttribute)}");
            if (offsetAttribute == null) throw new ArgumentNullException($"Node {EntryPath} has no attribute {nameof(offsetAttribute)}");
            // ByteSize must fit a byte (0–255). It is stored only and never checked against the
            // size the reader actually uses.
            if (!byte.TryParse(byteSizeAttribute.Value, out var byteSize)) throw new Exception($"Can't parse {ByteSizeAttributeName} attribute value");
            // Offset is parsed as an int, and negative values are allowed.
            if (!int.TryParse(offsetAttribute.Value, out var offset)) throw new Exception($"Can't parse {OffsetAttributeName} attribute value");

            ArrayIndex = node.GetArrayIndex();
            // An array element is named like "Field[2]".
            Name += ArrayIndex != null ? $"[{ArrayIndex}]" : "";

            // Offset is stored raw here. The enclosing TocContentStruct later rebases it against
            // its first child.
            Offset = offset;
            ByteSize = byteSize;
            Children = new List<ITocEntry>();
        }

        /// <summary>
        /// Reads entry data using BinaryReader.
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from.</param>
        public void Read(BinaryReader binaryReader)
        {
            // The position is recorded before the value is consumed, so it marks the field's first
            // byte.
            ReaderOffset = binaryReader.BaseStream.Position;
            // Reads exactly the width of the C# type, not ByteSize. The stream advances by that
            // width, which the parent relies on to read the next field.
            ReadValue(binaryReader);
            // Children are created empty and only filled through AddChild, so usually there is
            // nothing to read here.
            foreach (var child in Children)
            {
                child.Read(binaryReader);
            }
        }

        /// <summary>
        /// Gets the unknown entries.
        /// </summary>
        /// <returns>List of not parsed toc entries</returns>
        public List<TocEntryUnknown> GetUnknownEntries()
        {
            var unknownEntries = new List<TocEntryUnknown>();
            if (Children != null)
            {
                foreach (var entry in Children)
                {
                    unknownEntries.AddRange(entry.GetUnknownEntries());
                }
            }
            return unknownEntries;
        }

        /// <summary>
        /// Determines whether [is origin toc].
        /// </summary>
        /// <returns><c>true</c> if [is origin toc]; otherwise, <c>false</c>.</returns>
        public bool IsOriginToc()
        {
            // True only for TocBinFileOrigin.
            return AssociatedTocFile is TocBinFileOrigin;
        }

        /// <summary>
        /// Adds entry to Children collection
        /// </summary>
        /// <param name="child">Entry to add</param>
        public void AddChild(ITocEntry child)
        {
            Children?.Add(child);
        }

        /// <summary>
        /// Orders children
        /// </summary>
        public void OrderChildren()
        {
            // Stable sort by ClassId, with nulls first.
            Children = new List<ITocEntry>(Children.OrderBy(f => f.ClassId));
        }

        /// <summary>
        /// Gets the string composition.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of strings.</returns>
        public List<string> GetStringComposition(string parent)
        {
            var composition = new List<string>();
            // Renders one line, such as "Dev.S.Field[1] = 0x00FF". Nested children are not
            // rendered.
            composition.Add(parent + "." + Name + " = " + GetReadableFieldValueHex());
            return composition;
        }

        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public abstract string GetReadableFieldValueHex();

        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected abstract void ReadValue(BinaryReader binaryReader);
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for UCHAR|CHAR type entities (1 byte sizes)
    /// </summary>
    public class TocEntryStructFieldUchar : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public byte Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldUchar"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        public TocEntryStructFieldUchar(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, byte val = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            // The value defaults to 0 until Read replaces it.
            Value = val;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // One byte; CHAR also maps here, so the value is shown unsigned.
            Value = binaryReader.ReadByte();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public override string GetReadableFieldValueHex()
        {
            // Two hex digits, for example 0x0A.
            return "0x" + Value.ToString("X2");
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for USHORT|UINT16 type entities (2 byte sizes)
    /// </summary>
    public class TocEntryStructFieldUshort : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public ushort Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldUshort"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        /// <param name="readerOffset">The reader offset.</param>
        public TocEntryStructFieldUshort(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, ushort val = 0, long readerOffset = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            // The reader offset given here is overwritten by Read.
            ReaderOffset = readerOffset;
            Value = val;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // BinaryReader reads little-endian, and throws EndOfStreamException if fewer than two
            // bytes remain.
            Value = binaryReader.ReadUInt16();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public override string GetReadableFieldValueHex()
        {
            // Four hex digits, for example 0x01F4.
            return $"0x{Value:X4}";
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for SHORT type entities (2 byte sizes)
    /// </summary>
    public class TocEntryStructFieldShort : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public short Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldShort"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        public TocEntryStructFieldShort(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, short val = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            Value = val;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // Signed little-endian 16-bit read.
            Value = binaryReader.ReadInt16();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public override string GetReadableFieldValueHex()
        {
            // A negative value prints its two's complement, so -1 shows as 0xFFFF.
            return $"0x{Value:X4}";
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for BYTE|UINT8 type entities (1 byte sizes)
    /// </summary>
    public class TocEntryStructFieldByte : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public byte Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldByte"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        public TocEntryStructFieldByte(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, byte val = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            Value = val;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // Same read as UCHAR; kept as a separate type for BYTE and UINT8.
            Value = binaryReader.ReadByte();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public override string GetReadableFieldValueHex()
        {
            // Two hex digits.
            return $"0x{Value:X2}";
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for ULONG|UINT32 type entities (4 byte sizes)
    /// </summary>
    public class TocEntryStructFieldUlong : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public uint Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldUlong"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        /// <param name="readerOffset">The reader offset.</param>
        public TocEntryStructFieldUlong(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, uint val = 0, long readerOffset = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            // Overwritten by Read.
            ReaderOffset = readerOffset;
            Value = val;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry's value
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // Little-endian 32-bit unsigned read. ULONG maps here, so the value is 4 bytes, not 8.
            Value = binaryReader.ReadUInt32();
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets readable value of field in hexadecimal format
        /// </summary>
        /// <returns>Num as hex string</returns>
        public override string GetReadableFieldValueHex()
        {
            // Eight hex digits.
            return $"0x{Value:X8}";
        }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for INT|LONG type entities (4 byte sizes)
    /// </summary>
    public class TocEntryStructFieldInt : TocEntryStructField
    {
        /// <summary>
        /// Gets value
        /// </summary>
        /// <value>
        /// The value.
        /// </value>
        public int Value { get; set; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryStructFieldInt"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="associatedTocFile">The associated toc file.</param>
        /// <param name="val">The value.</param>
        public TocEntryStructFieldInt(XmlNode node, ITocEntry parent, ushort? classId, string parentPath, TocFile associatedTocFile, int val = 0) : base(node, parent, classId, parentPath, associatedTocFile)
        {
            Value = val;
        }

        /// <inheritdoc />
        protected override void ReadValue(BinaryReader binaryReader)
        {
            // Signed 32-bit read; LONG maps here too.
            Value = binaryReader.ReadInt32();
        }

        /// <inheritdoc />
        public override string GetReadableFieldValueHex()
        {
            // A negative value shows as two's complement, so -1 is 0xFFFFFFFF.
            return $"0x{Value:X8}";
        }
    }

    /// <summary>
    /// Struct field creator from node
    /// </summary>
    public static class StructFieldCreator
    {
        /// <summary>
        /// The type attribute name
        /// </summary>
        private static readonly string _typeAttributeName = "Type";

        /// <summary>
        /// Creates the struct field.
        /// </summary>
        /// <typeparam name="T"></typeparam>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="tocFile">The toc file.</param>
        /// <returns>TocEntryStructField.</returns>
        /// <exception cref="ArgumentNullException">Node {parentPath} has no attribute {nameof(typeAttribute)}</exception>
        /// <exception cref="Exception">Unknown struct field type {typeAttribute.Value}</exception>
        public static TocEntryStructField CreateStructField<T>(XmlNode node, T parent, ushort? classId, string parentPath, TocFile tocFile) where T : TocEntry
        {
            // Throws if the Type attribute occurs more than once.
            var typeAttribute = node.Attributes.Cast<XmlAttribute>().ToList().SingleOrDefault(d => d.Name == _typeAttributeName);
            if (typeAttribute == null) throw new ArgumentNullException($"Node {parentPath} has no attribute {nameof(typeAttribute)}");

            // ToUpper uses the current culture, so matching can depend on the locale. The match is
            // case-insensitive, so "ushort" works.
            switch (typeAttribute.Value.ToUpper())
            {
                // Aliases share a class: CHAR/UCHAR, USHORT/UINT16, BYTE/UINT8, ULONG/UINT32 and
                // INT/LONG. The class decides how many bytes are read.
                case "UCHAR":
                    return new TocEntryStructFieldUchar(node, parent, classId, parentPath, tocFile);
                case "CHAR":
                    return new TocEntryStructFieldUchar(node, parent, classId, parentPath, tocFile);
                case "USHORT":
                    return new TocEntryStructFieldUshort(node, parent, classId, parentPath, tocFile);
                case "SHORT":
                    return new TocEntryStructFieldShort(node, parent, classId, parentPath, tocFile);
                case "UINT16":
                    return new TocEntryStructFieldUshort(node, parent, classId, parentPath, tocFile);
                case "BYTE":
                    return new TocEntryStructFieldByte(node, parent, classId, parentPath, tocFile);
                case "UINT8":
                    return new TocEntryStructFieldByte(node, parent, classId, parentPath, tocFile);
                case "ULONG":
                    return new TocEntryStructFieldUlong(node, parent, classId, parentPath, tocFile);
                case "UINT32":
                    return new TocEntryStructFieldUlong(node, parent, classId, parentPath, tocFile);
                case "INT":
                    return new TocEntryStructFieldInt(node, parent, classId, parentPath, tocFile);
                case "LONG":
                    return new TocEntryStructFieldInt(node, parent, classId, parentPath, tocFile);
                default:
                    {
                        // Any other type name stops construction of the whole containing struct.
                        throw new Exception($"Unknown struct field type \"{typeAttribute.Value}\"");
                    }
            }
        }
    }
}
