using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Xml;
using DranoVex.Common.TocParser.Extensions;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// Abstract class for TOC entries
    /// </summary>
    public abstract class TocEntry : ITocEntry, IToc
    {
        /// <summary>
        /// Backing field, so that assigning a file can push the same file down to the children.
        /// </summary>
        private TocFile _tocFile;

        /// <summary>
        /// Entry identifier
        /// </summary>
        public Guid Id { get; }

        /// <summary>
        /// Entry parent's name
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// Struct field PATH
        /// </summary>
        public string EntryPath { get; protected set; }

        /// <summary>
        /// Entry class index (structure index)
        /// </summary>
        public ushort? ClassId { get; protected set; }

        /// <summary>
        /// Entry index in TOC section's array
        /// </summary>
        public ushort? ArrayIndex { get; protected set; }

        /// <summary>
        /// Children entries
        /// </summary>
        public List<ITocEntry> Children { get; set; }

        /// <summary>
        /// DATA section index of this entry in file
        /// </summary>
        public ushort? DataIndex { get; protected set; }

        /// <summary>
        /// Entry's offset within toc file
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Gets the entry structure.
        /// </summary>
        /// <value>
        /// The entry structure.
        /// </value>
        public EntryStruct? EntryStruct { get; }

        /// <summary>
        /// Toc file entry belongs to
        /// </summary>
        public TocFile AssociatedTocFile
        {
            // Returns the field directly, without walking up to the parent.
            get => _tocFile;
            set
            {
                // The field is stored even when the value is null. Only the push to children is
                // skipped for null.
                _tocFile = value;
                // At construction time Children is still null, so the file from the constructor is
                // not pushed to children created later. Those children get it through their own
                // constructor arguments instead.
                if (value == null || Children == null) return;
                // Assignment cascades recursively, because each child's own setter pushes the
                // value further down.
                foreach (var entry in Children)
                    entry.AssociatedTocFile = value;
            }
        }

        /// <summary>
        /// Structure of data section entity to which belongs this entry 
        /// </summary>
        public ITocEntry Parent { get; }

        /// <summary>
        /// Gets or sets the head.
        /// </summary>
        /// <value>
        /// The head.
        /// </value>
        public TocHead Head { get; set; }

        /// <summary>
        /// Gets the unknown entries.
        /// </summary>
        /// <returns>List of not parsed toc entries</returns>
        public List<TocEntryUnknown> GetUnknownEntries()
        {
            // Unlike device and field versions, an unknown entry includes itself here.
            var result = new List<TocEntryUnknown>();
            // Each unknown entry adds itself, so its parent only collects what the children return.
            if (this is TocEntryUnknown self) result.Add(self);
            if (Children != null)
            {
                foreach (var entry in Children)
                {
                    // The recursive call also returns the child itself if it is unknown.
                    result.AddRange(entry.GetUnknownEntries());
                }
            }
            return result;
        }

        /// <summary>
        /// Determines whether [is origin toc].
        /// </summary>
        /// <returns><c>true</c> if [is origin toc]; otherwise, <c>false</c>.</returns>
        public bool IsOriginToc()
        {
            // Only TocBinFileOrigin counts as origin.
            return AssociatedTocFile is TocBinFileOrigin;
        }

        /// <summary>
        /// Adds entry to Children collection
        /// </summary>
        /// <param name="child">Entry to add</param>
        public void AddChild(ITocEntry child)
        {
            // Silently ignored if Children is null. TocEntryUnknown never initialises Children, so
            // it always ignores adds.
            Children?.Add(child);
        }

        /// <summary>
        /// Orders children
        /// </summary>
        public void OrderChildren()
        {
            // Stable sort by ClassId with nulls first. Throws for a TocEntryUnknown, whose
            // Children is null.
            Children = new List<ITocEntry>(Children.OrderBy(f => f.ClassId));
        }

        /// <summary>
        /// Gets the string composition.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of strings representing composition.</returns>
        public List<string> GetStringComposition(string parent)
        {
            // A dot is always prepended, so an empty prefix gives ".Name". The extended prefix is
            // passed to children only, and this entry's own struct line does not use it.
            parent += "." + Name;
            var composition = new List<string>();
            // The entry struct line is added only when DataIndex is null or zero. A null
            // EntryStruct adds a null string to the list.
            if (!(DataIndex > 0)) composition.Add(EntryStruct?.ToString());
            if (Children != null)
                composition.AddRange(Children.SelectMany(g => g.GetStringComposition(parent)));
            return composition;
        }

        /// <summary>
        /// Name of struct attribute to create child structs
        /// </summary>
        protected readonly string _structAttrName = "Struct";

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntry" /> class.
        /// </summary>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="entryDataStruct">The entry data structure.</param>
        /// <param name="dataIndex">Index of the data.</param>
        /// <param name="tocFile">The toc file.</param>
        public TocEntry(ushort? classId, ITocEntry parent, EntryStruct? entryDataStruct, ushort? dataIndex, TocFile tocFile)
        {
            // DataIndex must be set before derived constructors read it to build Name.
            DataIndex = dataIndex;
            Parent = parent;
            ClassId = classId;
            Id = Guid.NewGuid();
            // Assigned while Children is null, so nothing is cascaded at this point.
            AssociatedTocFile = tocFile;
            EntryStruct = entryDataStruct;
        }

        /// <summary>
        /// Gets or sets the entry structure reader offset.
        /// </summary>
        /// <value>
        /// The entry structure reader offset.
        /// </value>
        public long EntryStructReaderOffset { get; protected set; }

        /// <summary>
        /// Gets or sets the reader offset.
        /// </summary>
        /// <value>
        /// The reader offset.
        /// </value>
        public abstract long ReaderOffset { get; set; }

        /// <summary>
        /// Reads entry data using BinaryReader.
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        public abstract void Read(BinaryReader binaryReader);
    }

    /// <summary>
    /// Class for content struct entity
    /// </summary>
    public class TocContentStruct : TocEntry
    {
        /// <summary>
        /// Gets the Node that entity construct from.
        /// </summary>
        /// <value>
        /// The node.
        /// </value>
        public XmlNode Node { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocContentStruct"/> class.
        /// </summary>
        /// <param name="node">The node.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="parentPath">The parent path.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="entryDataStruct">The entry data structure.</param>
        /// <param name="dataIndex">Index of the data.</param>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="entryStructReaderOffset">The entry structure reader offset.</param>
        public TocContentStruct(XmlNode node, ITocEntry parent, string parentPath, ushort? classId, EntryStruct? entryDataStruct, ushort? dataIndex, TocFile tocFile = null, long entryStructReaderOffset = 0) : base(classId, parent, entryDataStruct, dataIndex, tocFile)
        {
            // Set first, since the base constructor cannot take this offset.
            EntryStructReaderOffset = entryStructReaderOffset;
            Name = node.Name;
            Node = node;
            EntryPath = parentPath;
            Children = new List<ITocEntry>();

            // Naming order: node name, then ".DATA[i]" if DataIndex is set, then "[a]" for an
            // array index. For example, DataIndex 2 with array index 0 on node "S" gives
            // "S.DATA[2][0]".
            ushort? arrayIndex = node.GetArrayIndex();
            Name += DataIndex != null ? $".DATA[{DataIndex}]" : "";
            Name += arrayIndex != null ? $"[{arrayIndex}]" : "";

            // Every child node becomes either a nested struct or a typed field. Text or comment
            // nodes have null Attributes and would throw here.
            foreach (var structField in node.ChildNodes.Cast<XmlNode>())
            {
                if (structField.Attributes.Cast<XmlAttribute>().Any(f => f.Name == _structAttrName))
                {
                    // Nested structs get the path of this entry plus the child's name. The same
                    // variable is reused, so fields that follow a nested struct get that struct's
                    // path instead of this entry's.
                    parentPath = EntryPath + "." + structField.Name;
                    // Nested structs get no class id, data struct or data index, so their name
                    // carries no ".DATA" suffix.
                    Children.Add(new TocContentStruct(structField, this, parentPath, null, null, null, AssociatedTocFile));
                }
                else
                {
                    // Throws if the field node has no Type, ByteSize or Offset attribute, or if
                    // their values cannot be parsed.
                    Children.Add(StructFieldCreator.CreateStructField(structField, this, null, parentPath, AssociatedTocFile));
                }
            }
            // Offsets become relative to the first child. If the children have Offset 8, 10 and
            // 14, they become 0, 2 and 6.
            if (Children.Any())
            {
                // Uses the first child in XML order, not the smallest offset. A child listed later
                // with a lower offset ends up negative.
                var firstOffset = Children.First().Offset;
                foreach (var entry in Children)
                {
                    entry.Offset -= firstOffset;
                }
            }
            // A struct always starts at 0 relative to its own container.
            Offset = 0;
        }

        /// <summary>
        /// Reads entry data using BinaryReader.
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        public override void Read(BinaryReader binaryReader)
        {
            // The position is cast to int, which truncates streams longer than int.MaxValue.
            ReaderOffset = (int)binaryReader.BaseStream.Position;
            // Children are read one after another from the current position, in XML order. Their
            // Offset values are not used to seek, so the XML order must match the binary layout.
            foreach (var child in Children)
            {
                child.Read(binaryReader);
            }
        }

        /// <summary>
        /// Gets or sets the reader offset.
        /// </summary>
        /// <value>
        /// The reader offset.
        /// </value>
        public override long ReaderOffset { get; set; }
    }

    /// <inheritdoc />
    /// <summary>
    /// Class for entities that are unknown yet
    /// </summary>
    public class TocEntryUnknown : TocEntry
    {
        /// <summary>
        /// Gets entry's binary representation.
        /// </summary>
        /// <value>
        /// The binary.
        /// </value>
        public byte[] Binary { get; private set; }

        /// <summary>
        /// Represents offset of the entry
        /// </summary>
        public int OffsetInFile { get; }

        /// <summary>
        /// Represents length of the entry
        /// </summary>
        public int EntrySize { get; }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocEntryUnknown"/> class.
        /// </summary>
        /// <param name="classId">The class identifier.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="entryDataStruct">The entry data structure.</param>
        /// <param name="dataIndex">Index of the data.</param>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="offsetInFile">The offset in file.</param>
        /// <param name="entrySize">Size of the entry.</param>
        /// <param name="entryStructReaderOffset">The entry structure reader offset.</param>
        public TocEntryUnknown(ushort classId, ITocEntry parent, EntryStruct? entryDataStruct, ushort dataIndex, TocFile tocFile, int offsetInFile, int entrySize, long entryStructReaderOffset) : base(classId, parent, entryDataStruct, dataIndex, tocFile)
        {
            // Children is never created for this type, so it stays null and AddChild ignores every
            // add.
            EntryStructReaderOffset = entryStructReaderOffset;
            Name = "Unknown entry";
            // For DataIndex 3 this gives "Unknown entry.DATA[3]".
            Name += DataIndex != null ? $".DATA[{DataIndex}]" : "";
            OffsetInFile = offsetInFile;
            EntrySize = entrySize;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry data using BinaryReader.
        /// </summary>
        /// <param name="reader">BinaryReader to read entry from.</param>
        public override void Read(BinaryReader reader)
        {
            // Records where the raw bytes began, for later lookup.
            ReaderOffset = reader.BaseStream.Position;
            // Start position, kept so the stream can be restored after the raw read.
            var toSeek = (int)reader.BaseStream.Position;
            // ReadBytes returns fewer bytes at the end of the stream without throwing, so Binary
            // can be shorter than EntrySize.
            Binary = reader.ReadBytes(EntrySize);
            // Rewinds to the start, so the caller must advance the stream itself. An unknown entry
            // consumes no bytes.
            reader.BaseStream.Seek(toSeek, SeekOrigin.Begin);
        }

        /// <summary>
        /// Gets or sets the reader offset.
        /// </summary>
        /// <value>
        /// The reader offset.
        /// </value>
        public override long ReaderOffset { get; set; }
    }
}
