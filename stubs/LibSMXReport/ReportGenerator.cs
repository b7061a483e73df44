// Stand-in for the report library LibSMXReport.dll, which is not part of the sources: it holds the
// members that the TOC reader calls and keeps what it is given for the report.
using System.Collections.Generic;

namespace LibSMXReport
{
    public class ReportGenerator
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
    }
}
