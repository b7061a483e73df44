using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Xml;
using DranoVex.Common.TocParser.Exceptions;
using DranoVex.Common.TocParser.Extensions;
using DranoVex.Common.TocParser.Model;

namespace DranoVex.Common.TocParser.Service
{
    /// <summary>
    /// Reads a binary TOC image against the structure definitions: the head at the start of the
    /// file, its entries, nested heads as devices and every struct element as a TocContentStruct.
    /// </summary>
    public class TocFileReader : ITocFileReader
    {
        private const int HeadSize = 32;
        private const int EntrySize = 8;

        public TocBinFileOrigin GetTocBinFilePair(string originFilePath, string compareFilePath)
        {
            // The compare file becomes the TocBinFile; the origin path is kept only as a string
            // here.
            return new TocBinFileOrigin(originFilePath, new TocBinFile(compareFilePath));
        }

        public HeaderStructuresDataFile GetHeaderStructuresDataFile(string headerStructDataFilePath)
        {
            var document = new XmlDocument();
            document.Load(headerStructDataFilePath);
            return new HeaderStructuresDataFile(headerStructDataFilePath, document);
        }

        /// <summary>
        /// One template per File/StructureDefinitions child that carries a ClassId.
        /// </summary>
        public List<TocContentStruct> GetTocEntriesFromHeaderStructuresDataFile(HeaderStructuresDataFile dataFile)
        {
            var result = new List<TocContentStruct>();
            // An empty document and one without StructureDefinitions under its root both give this
            // ParseException.
            var definitions = dataFile.Document.DocumentElement?["StructureDefinitions"];
            if (definitions == null)
                throw new ParseException($"{dataFile.FilePath} has no StructureDefinitions element");
            foreach (var node in definitions.ChildNodes.OfType<XmlElement>())
            {
                var classIdText = node.GetAttribute("ClassId");
                // Children without a ClassId are not structure templates and are skipped, not
                // rejected.
                if (string.IsNullOrEmpty(classIdText))
                    continue;
                // The "0x" prefix is optional and the rest is read as hex, so "0x1A" and "1A" both
                // give 26. Values above 0xFFFF fail the ushort parse.
                if (!ushort.TryParse(classIdText.Replace("0x", "").Replace("0X", ""), NumberStyles.HexNumber, CultureInfo.InvariantCulture, out var classId))
                    throw new ParseException($"Can't parse ClassId \"{classIdText}\" of {node.Name}");
                // Templates have no parent, entry or element. ReadHead copies their Node and
                // EntryPath into each element it finds.
                result.Add(new TocContentStruct(node, null, "StructureDefinitions." + node.Name, classId, null, null));
            }
            return result;
        }

        public void ParseTocBinFile(TocBinFile tocBinFile, List<TocContentStruct> _structTocEntries)
        {
            // Cleared first so that parsing the same file again replaces the tree instead of
            // appending a second root.
            tocBinFile.Entries.Clear();
            using (var reader = new BinaryReader(File.OpenRead(tocBinFile.FilePath)))
            {
                try
                {
                    var root = ReadHead(reader, 0, null, tocBinFile, _structTocEntries);
                    // ReadHead leaves the stream wherever its last read ended, so the stream is
                    // rewound before the root reads its own data.
                    reader.BaseStream.Position = 0;
                    root.Read(reader);
                    tocBinFile.Entries.Add(root);
                }
                catch (ParseException)
                {
                    throw;
                }
                catch (Exception e)
                {
                    throw new ParseException($"Can't parse {tocBinFile.FilePath}: {e.Message}");
                }
            }
        }

        /// <summary>
        /// Builds the node of the head at headPos: the config entry, the master or a slave device,
        /// with one child per element of its entries.
        /// </summary>
        private static TocDevice ReadHead(BinaryReader reader, long headPos, ITocEntry parent, TocFile tocFile, List<TocContentStruct> templates)
        {
            // Every read seeks first, because a recursive call for a nested head moves the shared
            // stream.
            reader.BaseStream.Position = headPos;
            var binary = reader.ReadStruct<HeaderStruct>();
            if (!binary.ClassId.IsHeadClassId())
                throw new ParseException($"No TOC head at offset {headPos} (class id 0x{binary.ClassId:X4})");

            var head = new TocHead(binary, parent, binary.ClassId, tocFile, headPos);
            TocDevice node;
            // Class id 0x01 is the master. Other head class ids below 0x1000 are slaves, and the
            // rest are config entries.
            if (binary.ClassId == 0x01)
                node = new TocDeviceMaster(tocFile, binary.ClassId, head, parent);
            else if (binary.ClassId < 0x1000)
                node = new TocDeviceSlave(tocFile, binary.ClassId, head, parent);
            else
                node = new ConfigEntry(tocFile, binary.ClassId, head, parent);
            node.ReaderOffset = headPos;

            // DataOffset counts from the head: a head at 0x100 with DataOffset 0x40 has its data
            // at 0x140.
            var dataStart = headPos + binary.DataOffset;
            for (var i = 0; i < binary.EntryCount; i++)
            {
                // Entries follow the 32-byte head back to back, 8 bytes each, so entry 2 of a head
                // at 0x100 sits at 0x130.
                var entryPos = headPos + HeadSize + i * EntrySize;
                reader.BaseStream.Position = entryPos;
                var entry = reader.ReadStruct<EntryStruct>();
                // Without a template for this class id, each element becomes a TocEntryUnknown,
                // unless the id is a head id.
                var template = templates.FirstOrDefault(t => t.ClassId == entry.ClassId);
                for (ushort element = 0; element < entry.ElementCount; element++)
                {
                    // With dataStart 0x140, Offset 0x10 and ElementSize 12, element 2 starts at
                    // 0x140 + 0x10 + 24 = 0x168.
                    var elementPos = dataStart + entry.Offset + element * entry.ElementSize;
                    // A head class id wins over any template: the element is read as a nested
                    // head, and its own entries are recursed into.
                    if (entry.ClassId.IsHeadClassId())
                    {
                        node.AddChild(ReadHead(reader, elementPos, node, tocFile, templates));
                    }
                    else if (template != null)
                    {
                        node.AddChild(new TocContentStruct(template.Node, node, template.EntryPath, entry.ClassId, entry, element, tocFile, entryPos)
                        {
                            ReaderOffset = elementPos
                        });
                    }
                    else
                    {
                        node.AddChild(new TocEntryUnknown(entry.ClassId, node, entry, element, tocFile, (int)elementPos, entry.ElementSize, entryPos)
                        {
                            ReaderOffset = elementPos
                        });
                    }
                }
            }
            return node;
        }
    }
}
