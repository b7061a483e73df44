using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// Abstract class for devices in TOC files.
    /// Corresponds to entity <C_xxx> ... </C_xxx>, where xxx - device type in TocDeviceTypeEnum
    /// </summary>
    public abstract class TocDevice : IToc, ITocEntry
    {
        /// <summary>
        /// TOC file associated with device section.
        /// </summary>
        public TocFile AssociatedTocFile { get; set; }

        /// <summary>
        /// Name of device
        /// </summary>
        public string Name { get; protected set; }

        /// <summary>
        /// TOC entry identifier
        /// </summary>
        public Guid Id { get; } = Guid.NewGuid();

        /// <summary>
        /// Gets the class identifier.
        /// </summary>
        /// <value>
        /// The class identifier.
        /// </value>
        public ushort? ClassId { get; }

        /// <summary>
        /// Gets toc entry parent.
        /// </summary>
        /// <value>
        /// Toc entry.
        /// </value>
        public ITocEntry Parent { get; protected set; }

        /// <summary>
        /// Gets toc entry's children
        /// </summary>
        /// <value>
        /// List of toc entries
        /// </value>
        public List<ITocEntry> Children { get; set; }

        /// <summary>
        /// Gets the children path.
        /// </summary>
        /// <value>
        /// The children path.
        /// </value>
        public string EntryPath => "";

        /// <summary>
        /// DATA section index of this entry in file
        /// </summary>
        public ushort? DataIndex { get; protected set; }

        /// <summary>
        /// Device's offset within DATA section
        /// </summary>
        public int Offset { get; set; }

        /// <summary>
        /// Determines whether [is origin toc].
        /// </summary>
        /// <returns><c>true</c> if [is origin toc]; otherwise, <c>false</c>.</returns>
        public bool IsOriginToc()
        {
            // Only entries attached to a TocBinFileOrigin count as origin; a null file or any
            // other TocFile subtype yields false.
            return AssociatedTocFile is TocBinFileOrigin;
        }

        /// <summary>
        /// Gets or sets the reader offset.
        /// </summary>
        /// <value>
        /// The reader offset.
        /// </value>
        public long ReaderOffset { get; set; }

        /// <summary>
        /// Gets or sets the head.
        /// </summary>
        /// <value>
        /// The head.
        /// </value>
        public TocHead Head { get; set; }

        /// <summary>
        /// Entry index in TOC section's array
        /// </summary>
        public ushort? ArrayIndex { get; }

        /// <summary>
        /// Reads entry data using BinaryReader.
        /// Reader should be already positioned with BaseStream.Position to the entry beginning
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from</param>
        public abstract void Read(BinaryReader binaryReader);

        /// <inheritdoc />
        /// <summary>
        /// Gets the unknown entries.
        /// </summary>
        /// <returns>List of not parsed toc entries</returns>
        public List<TocEntryUnknown> GetUnknownEntries()
        {
            // Collects unknown entries from the whole subtree, not just direct children. A device
            // is never itself a TocEntryUnknown, so it never adds itself.
            var unknownEntries = new List<TocEntryUnknown>();
            if (Children != null)
            {
                foreach (var entry in Children)
                {
                    // Recursion goes down every child, so nested unknown entries under structs and
                    // fields are also collected.
                    unknownEntries.AddRange(entry.GetUnknownEntries());
                }
            }
            return unknownEntries;
        }

        /// <inheritdoc />
        /// <summary>
        /// Adds entry to Children collection
        /// </summary>
        /// <param name="child">Entry to add</param>
        public void AddChild(ITocEntry child)
        {
            // Children is set in the constructor, but its setter is public; if it has been set to
            // null, the child is dropped without any error.
            Children?.Add(child);
        }

        /// <summary>
        /// Orders children
        /// </summary>
        public void OrderChildren()
        {
            // OrderBy is a stable sort, so children with equal ClassId keep their insertion order.
            // Null ClassId values sort before all others. Throws if Children is null.
            Children = new List<ITocEntry>(Children.OrderBy(g => g.ClassId));
        }

        /// <summary>
        /// Builds the dotted text lines for this device. The device name is added to the prefix
        /// before the head and children are rendered, so every line starts with it.
        /// </summary>
        public List<string> GetStringComposition(string parent)
        {
            var composition = new List<string>();
            // An empty prefix gives just Name, for example "Master device"; a prefix "Root" gives
            // "Root.Master device".
            parent += !string.IsNullOrEmpty(parent) ? "." + Name : Name ?? "";
            // The head's own composition is always empty, so it adds no lines. If Head were null,
            // AddRange would receive null and throw.
            composition.AddRange(Head?.GetStringComposition(parent));
            // ToList forces evaluation here. A null Children makes AddRange throw rather than
            // skip.
            composition.AddRange(Children?.SelectMany(f => f.GetStringComposition(parent)).ToList());
            return composition;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocDevice" /> class.
        /// </summary>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="head">The head.</param>
        /// <param name="parent">The parent.</param>
        public TocDevice(TocFile tocFile, ushort? classId, TocHead head, ITocEntry parent)
        {
            // Parent is assigned before the head is re-parented, so the head never points at the
            // device's old parent.
            Parent = parent;
            Head = head;
            // The head is re-parented to this device. A null head throws here, before Children is
            // created.
            Head.ChangeParent(this);
            // Children always starts empty and non-null, so AddChild and OrderChildren work
            // straight after construction.
            Children = new List<ITocEntry>();
            AssociatedTocFile = tocFile;
            ClassId = classId;
        }
    }

    /// <summary>
    /// Class for master device entity
    /// </summary>
    public partial class TocDeviceMaster : TocDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TocDeviceMaster"/> class.
        /// </summary>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="head">The head.</param>
        /// <param name="parent">The parent.</param>
        public TocDeviceMaster(TocFile tocFile, ushort? classId, TocHead head, ITocEntry parent) : base(tocFile, classId, head, parent)
        {
            // Fixed name; it does not depend on ClassId.
            Name = "Master device";
        }
    }

    /// <summary>
    /// Class for slave device entity
    /// </summary>
    public partial class TocDeviceSlave : TocDevice
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="TocDeviceSlave"/> class.
        /// </summary>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="head">The head.</param>
        /// <param name="parent">The parent.</param>
        public TocDeviceSlave(TocFile tocFile, ushort? classId, TocHead head, ITocEntry parent) : base(tocFile, classId, head, parent)
        {
            // The slave number is ClassId minus one, so ClassId 3 gives "Slave device #2". If
            // ClassId is null, the interpolated value is empty, giving "Slave device #".
            Name = $"Slave device #{ClassId - 1}";
        }
    }
}
