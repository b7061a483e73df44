// Stand-in for the report library LibSMXReport.dll, which is not part of the sources: it holds the
// members that the TOC reader calls and keeps what it is given for the report.
using System.Collections.Generic;

namespace LibSMXReport
{
    public partial class ReportGenerator
    {
        /// <summary>One TOC struct handed to the report: its bytes, class, element, head and file offset.</summary>
        public class TocStruct
        {
            public byte[] Data;
            public int ClassId;
            public int Index;
            public ushort Head;
            public int Offset;
        }

        private readonly List<TocStruct> _tocStructs = new List<TocStruct>();

        public List<TocStruct> TocStructs { get { return _tocStructs; } }

        public void AddTocStruct(byte[] data, int classId, int index, ushort head, int offset)
        {
            _tocStructs.Add(new TocStruct { Data = data, ClassId = classId, Index = index, Head = head, Offset = offset });
        }

        /// <summary>The bytes of the TOC struct of a class, element and head.</summary>
        public byte[] GetTocStructArray(int classId, int index, int head)
        {
            TocStruct s = _tocStructs.Find(t => t.ClassId == classId && t.Index == index && t.Head == head);
            return s == null ? null : s.Data;
        }

        /// <summary>The bytes of the first TOC struct of a class and element, and its file offset.</summary>
        public byte[] GetTocStructArrayWithOffset(int classId, int index, ref int offset)
        {
            TocStruct s = _tocStructs.Find(t => t.ClassId == classId && t.Index == index);
            if (s == null) return null;
            offset = s.Offset;
            return s.Data;
        }

        /// <summary>Writes a value of len bytes (little endian) at offset into the TOC struct of a class and element.</summary>
        public void SetTocStructArray(int classId, int index, int offset, int len, int value)
        {
            TocStruct s = _tocStructs.Find(t => t.ClassId == classId && t.Index == index);
            if (s == null) return;
            for (int i = 0; i < len && i < 4 && offset + i < s.Data.Length; i++)
                s.Data[offset + i] = (byte)(value >> (8 * i));
        }
    }
}
