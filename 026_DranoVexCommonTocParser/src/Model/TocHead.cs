using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace DranoVex.Common.TocParser.Model
{
    /// <summary>
    /// Class for configuration sections (head) 
    /// </summary>
    public class TocHead : ITocEntry, IToc
    {
        /// <summary>
        /// Gets the class identifier.
        /// </summary>
        /// <value>
        /// The class identifier.
        /// </value>
        public ushort? ClassId { get; }

        /// <summary>
        /// Gets binary part of heading
        /// </summary>
        /// <value>
        /// The binary.
        /// </value>
        public HeaderStruct Binary { get; }

        /// <summary>
        /// Gets the identifier.
        /// </summary>
        /// <value>
        /// The identifier.
        /// </value>
        public Guid Id { get; }

        /// <summary>
        /// Gets the name.
        /// </summary>
        /// <value>
        /// The name.
        /// </value>
        public string Name { get; }

        /// <summary>
        /// Gets or sets the toc config file.
        /// </summary>
        /// <value>
        /// The toc config file.
        /// </value>
        public TocFile AssociatedTocFile { get; set; }

        /// <summary>
        /// Gets the index of the array.
        /// </summary>
        /// <value>
        /// The index of the array.
        /// </value>
        public ushort? ArrayIndex { get; }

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
        public string EntryPath => null;

        /// <summary>
        /// DATA section index of this entry in file
        /// </summary>
        public ushort? DataIndex { get; protected set; }

        /// <summary>
        /// Offset of heading inside containing entry.
        /// </summary>
        public int Offset { get; set; }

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
        /// Changes the parent.
        /// </summary>
        /// <param name="parent">The parent.</param>
        public void ChangeParent(ITocEntry parent)
        {
            // Only the parent link changes; nothing is added to or removed from any Children list.
            Parent = parent;
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="TocHead" /> class.
        /// </summary>
        /// <param name="binary">The binary.</param>
        /// <param name="parent">The parent.</param>
        /// <param name="classId">The class identifier.</param>
        /// <param name="tocFile">The toc file.</param>
        /// <param name="readerOffset">The reader offset.</param>
        public TocHead(HeaderStruct binary, ITocEntry parent, ushort classId, TocFile tocFile, long readerOffset)
        {
            // ReaderOffset is stored as given. Read does nothing, so this value is never updated
            // from a stream.
            ReaderOffset = readerOffset;
            Parent = parent;
            Binary = binary;
            ClassId = classId;
            Id = Guid.NewGuid();
            AssociatedTocFile = tocFile;
            Children = new List<ITocEntry>();
            // ClassId 1 names the master device. Values 2 to 4095 name slaves, numbered ClassId
            // minus one, so 5 gives "Slave device 4". Zero and values of 4096 or more use the
            // config name.
            if (classId == 1)
            {
                // Same text as TocDeviceMaster's name, so a master head and its device read alike.
                Name = "Master device";
            }
            else if (classId > 1 && classId < 4096)
            {
                // Unlike TocDeviceSlave, this format has no "#", so head and device names differ
                // for the same ClassId.
                Name = $"Slave device {classId - 1}";
            }
            else
            {
                // Used for classId 0 as well as for 4096 and above.
                Name = ConfigEntry.ConfigName;
            }
        }

        /// <inheritdoc />
        /// <summary>
        /// Gets the unknown entries.
        /// </summary>
        /// <returns>System.Collections.Generic.List&lt;DranoVex.Common.TocParser.Model.TocEntryUnknown&gt;.</returns>
        public List<TocEntryUnknown> GetUnknownEntries()
        {
            // A head never reports unknown entries, so the search across the tree stops here.
            return new List<TocEntryUnknown>();
        }

        /// <inheritdoc />
        /// <summary>
        /// Determines whether [is origin toc].
        /// </summary>
        /// <returns><c>true</c> if [is origin toc]; otherwise, <c>false</c>.</returns>
        public bool IsOriginToc()
        {
            // True only when the associated file is a TocBinFileOrigin.
            return AssociatedTocFile is TocBinFileOrigin;
        }

        /// <inheritdoc />
        /// <summary>
        /// Reads entry data using BinaryReader.
        /// </summary>
        /// <param name="binaryReader">BinaryReader to read entry from.</param>
        public void Read(BinaryReader binaryReader)
        {
        }

        /// <inheritdoc />
        /// <summary>
        /// Adds entry to Children collection
        /// </summary>
        /// <param name="child">Entry to add</param>
        public void AddChild(ITocEntry child)
        {
            // The constructor creates Children; it is null only if set to null from outside,
            // and this call is then a no-op.
            Children?.Add(child);
        }

        /// <summary>
        /// Orders children
        /// </summary>
        public void OrderChildren()
        {
            // Throws if Children has been set to null from outside.
            Children = new List<ITocEntry>(Children.OrderBy(f => f.ClassId));
        }

        /// <summary>
        /// Gets the string composition.
        /// </summary>
        /// <param name="parent">The parent.</param>
        /// <returns>List of strings.</returns>
        public List<string> GetStringComposition(string parent)
        {
            // A head contributes no text lines to the rendered tree.
            return new List<string>();
        }
    }
}
