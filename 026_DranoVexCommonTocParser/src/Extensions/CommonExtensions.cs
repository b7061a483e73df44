/*
 * Extension helpers shared by the parser: class ID range checks, marshalling fixed-layout structs
 * from a BinaryReader, flattening entry trees, XML attribute reading and building, and entry path
 * cleanup. Class IDs split into master (0x01), slave (0x02 to 0x0FFF) and config (0x1000) ranges.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Xml;
using DranoVex.Common.TocParser.Model;

namespace DranoVex.Common.TocParser.Extensions
{
    internal static class CommonExtensions
    {
        private static readonly string _arrayIndexAttributeName = "ArrayIndex";

        /// <summary>
        /// Accepts 1 through 0x1002; since the value is unsigned, the &lt;= 0 test only rejects 0,
        /// e.g. 0x1001 passes but 0x1003 fails.
        /// </summary>
        public static bool IsHeadClassId(this ushort classId)
        {
            if (classId <= 0 || classId > 0x1002)
            {
                return false;
            }
            return true;
        }


        public static T ReadStruct<T>(this BinaryReader reader) where T : struct
        {
            // Uses the marshalled size, so T's layout attributes decide how many bytes are
            // consumed.
            int length = Marshal.SizeOf(typeof(T));
            // Fails before reading when too few bytes remain, e.g. 5 bytes left for an 8-byte
            // struct throws and leaves the position unchanged.
            if (reader.BaseStream.Length - reader.BaseStream.Position < length)
            {
                throw new Exception("Can't read from binary reader. Invalid read size.");
            }
            byte[] bytesArray = reader.ReadBytes(length);
            // Pins the buffer so its address stays fixed while the struct is copied out; the
            // handle is freed right after.
            GCHandle handle = GCHandle.Alloc(bytesArray, GCHandleType.Pinned);
            T obj = (T)Marshal.PtrToStructure(handle.AddrOfPinnedObject(), typeof(T));
            handle.Free();
            return obj;
        }

        /// <summary>
        /// Flattens the tree: all top-level entries come first, then each entry's descendants in
        /// turn, so [A, B] where A has child C yields [A, B, C].
        /// </summary>
        public static List<ITocEntry> GetChildren(this List<ITocEntry> xmlEntry)
        {
            var result = new List<ITocEntry>();
            result.AddRange(xmlEntry);
            foreach (var x in xmlEntry)
            {
                result.AddRange(GetChildren(x.Children));
            }
            return result;
        }

        public static string NormalizeStructFieldEntryPath(this string path)
        {
            // Removes every occurrence of the prefix, not only a leading one.
            return path.Replace("StructureDefinitions.", "");
        }

        public static ushort? GetArrayIndex(this XmlNode node)
        {
            // Returns null when the attribute is absent; a value outside 0 to 65535 or
            // non-numeric, such as "-1", throws instead.
            XmlAttribute arrayIndexAttribute = node.Attributes.Cast<XmlAttribute>().SingleOrDefault(f => f.Name == _arrayIndexAttributeName);
            if (arrayIndexAttribute != null)
            {
                ushort index;
                if (!ushort.TryParse(arrayIndexAttribute.Value, out index))
                {
                    throw new Exception($"Can't parse element's attribute \"{_arrayIndexAttributeName}\"");
                }
                return index;
            }
            return null;
        }

        /// <summary>
        /// ClassId is nullable, so a null ID makes this and the two checks below false.
        /// </summary>
        public static bool IsMasterDevice(this IToc toc)
        {
            return toc.ClassId == 0x01;
        }

        public static bool IsSlaveDevice(this IToc toc)
        {
            return toc.ClassId > 0x01 && toc.ClassId < 0x1000;
        }

        public static bool IsConfigEntry(this IToc toc)
        {
            return toc.ClassId == 0x1000;
        }

        /// <summary>
        /// Collects ancestors nearest first: parent, grandparent, and so on up to the root.
        /// </summary>
        private static void GetParentChainRecursively(IToc toc, List<IToc> tocsParent)
        {
            if (toc.Parent == null)
            {
                return;
            }
            tocsParent.Add(toc.Parent);
            GetParentChainRecursively(toc.Parent, tocsParent);
        }

        /// <summary>
        /// The element is created by the document but not inserted; the caller must append it where
        /// needed.
        /// </summary>
        public static System.Xml.XmlElement GetNode(this XmlDocument doc, string fieldName, string structSubtype, ushort byteSize, ushort offset)
        {
            XmlElement node = doc.CreateElement(fieldName);

            XmlAttribute offsetAttribute = doc.CreateAttribute(TocEntryStructField.OffsetAttributeName);
            offsetAttribute.Value = offset.ToString();
            XmlAttribute byteSizeAttribute = doc.CreateAttribute(TocEntryStructField.ByteSizeAttributeName);
            byteSizeAttribute.Value = byteSize.ToString();
            XmlAttribute structSubtypeAttribute = doc.CreateAttribute(TocEntryStructField.StructSubtypeAttrName);
            structSubtypeAttribute.Value = structSubtype;

            node.Attributes.Append(offsetAttribute);
            node.Attributes.Append(byteSizeAttribute);
            node.Attributes.Append(structSubtypeAttribute);

            return node;
        }
    }
}
