using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using LibSMXReport;
using TocExtractor;
using Xunit;

public class TocHeadTests
{
    static TocHeadTests()
    {
        ClassIdToClassName.InitializeClassIdToClassNameMap();
        ClassIdToClassName.InitializecHeaderParser();
    }

    [Fact]
    public void ReadsTheTreeOfHeadsEntriesAndStructs()
    {
        byte[] image = TocImage.Sample();
        var root = new TocHead();
        Assert.True(root.ReadRecurently(new BinaryReader(new MemoryStream(image)), 0));

        Assert.Equal(0x1000, root.Get_classId);
        Assert.Equal((uint)TocHead.CreateCRC_TOC(image, 32, image.Length - 32), root.Get_CRC());
        Assert.Equal(new ushort[] { 1, 2 }, root.Get_entries.Select(e => e.ClassId));
        TocHead master = root.Get_entries[0].Get_headers.Single();
        Assert.Equal(new ushort[] { 0x3040, 0x7020 }, master.Get_entries.Select(e => e.ClassId));
        List<CStruct> psc = master.Get_entries[1].Get_cstruct;
        Assert.Equal(new[] { "10", "30" }, psc.Select(s => s.DataList[0].Value));
        Assert.Equal("513,1027,134678021,202050057,269422093", master.Get_entries[0].Get_cstruct[0].Value);
        CData crc = master.Get_entries[0].Get_cstruct[0].DataList.Single(d => d.Name == "ulCrc");
        Assert.Equal(BitConverter.ToUInt32(new byte[] { 13, 14, 15, 16 }, 0).ToString(), crc.Value);
        Assert.Equal(image.Length, root.GetSize());
    }

    [Fact]
    public void CalcCrcRewritesTheChecksumsOfTheImage()
    {
        byte[] image = TocImage.Sample();
        var toc = new TocHead(ref image);
        Assert.True(toc.ReadRecurently(0));
        TocHead slave = toc.Get_entries[1].Get_headers[0];
        int param1 = slave.Get_entries[0].Get_cstruct[0].Offset;
        int fsoe1 = slave.Get_entries[1].Get_cstruct[1].Offset;
        image[param1] = 99;

        Assert.True(toc.CalcCRC(0));
        uint param1Crc = BitConverter.ToUInt32(image, param1 + 12);
        Assert.Equal(param1Crc, BitConverter.ToUInt32(image, fsoe1 + 18));
        Assert.Equal((uint)TocHead.CreateCRC_TOC(image, 32, image.Length - 32), BitConverter.ToUInt32(image, 12));
        Assert.Equal(BitConverter.ToUInt32(image, 12), toc.Get_CRC());

        var points = new List<short>();
        Assert.True(toc.OffsetTable_CRCPoints(0, ref points));
        Assert.Contains((short)(param1 + 12), points);
        Assert.Contains((short)(fsoe1 + 18), points);
        Assert.Contains((short)12, points);
    }

    [Fact]
    public void ReportReadingHandsEveryStructToTheReport()
    {
        var report = new ReportGenerator();
        var root = new TocHead { ConfigHeaderLen = 500 };
        Assert.True(root.ReadRecurently(new BinaryReader(new MemoryStream(TocImage.Sample())), report, 0));

        Assert.Equal(6, report.TocStructs.Count);
        var psc = report.TocStructs.Where(s => s.ClassId == 0x7020).ToList();
        Assert.Equal(new[] { 0, 1 }, psc.Select(s => s.Index));
        Assert.All(psc, s => Assert.Equal(1, s.Head));
        Assert.Equal(psc[0].Offset + 4, psc[1].Offset);
        Assert.Equal(new byte[] { 30, 0, 40, 0 }, psc[1].Data);
    }

    [Fact]
    public void ClassMapFromXmlKeepsDeviceIdsAsHeads()
    {
        var doc = new System.Xml.XmlDocument();
        doc.LoadXml("<PMT><ClassID_Def><HEAD><ID>0x0001</ID></HEAD><PSC_TYP><ID>0x7020</ID></PSC_TYP></ClassID_Def></PMT>");
        try
        {
            ClassIdToClassName.InitializeClassIdToClassNameMap(doc.DocumentElement);
            Assert.Equal("PSC_TYP", ClassIdToClassName.ClassIdToClassNameMap[0x7020]);
            Assert.Equal("HEAD", ClassIdToClassName.ClassIdToClassNameMap[1]);
            Assert.False(ClassIdToClassName.ClassIdToClassNameMap.ContainsKey(0x3040));
        }
        finally
        {
            ClassIdToClassName.InitializeClassIdToClassNameMap();
        }
    }

    [Fact]
    public void HeaderParserLaysOutDefinesArraysAndNestedStructs()
    {
        string header = "#define N 3\n" +
            "typedef struct\n{\n    unsigned char a;\n    unsigned short b[N];\n} INNER;\n" +
            "typedef struct\n{\n    INNER in[2];\n    unsigned long m[2][3];\n    float f;\n} OUTER;\n";
        string output = null;
        var parser = new CHeaderParser();
        parser.ParseFromString(header, ref output);

        CStruct outer = parser.Structs["OUTER"];
        Assert.Equal(7, parser.Structs["INNER"].Size);
        Assert.Equal(new[] { 0, 14, 38 }, outer.DataList.Select(d => d.Offset));
        Assert.Equal(42, outer.Size);
        var inner = (CArray)outer.DataList[0];
        Assert.Equal(7, inner.DataList[1].Offset);
        Assert.Equal(24, outer.DataList[1].Size);

        byte[] data = new byte[50];
        data[8 + 7] = 5;
        BitConverter.GetBytes(1.5f).CopyTo(data, 8 + 38);
        outer.LoadBinFile(data, 8);
        Assert.Equal("5", ((CStruct)inner.DataList[1]).DataList[0].Value);
        Assert.Equal("1.5", outer.DataList[2].Value);
        Assert.Contains("<OUTER", output);
    }

    [Fact]
    public void HeaderParserKeepsCodeAfterABlockCommentAndSkipsOtherBraces()
    {
        string header = "typedef enum { M0, M1 } MODE;\n" +
            "typedef struct\n{\n    /* first */ unsigned char a;\n    unsigned short b;\n} S;\n";
        string output = null;
        var parser = new CHeaderParser();
        parser.ParseFromString(header, ref output);

        Assert.Equal(3, parser.Structs["S"].Size);
        Assert.Equal(2, parser.Structs["S"].DataList.Count);
    }

    [Fact]
    public void HeaderParserReadsAParenthesisedDefineAsArrayLength()
    {
        string output = null;
        var parser = new CHeaderParser();
        parser.ParseFromString("#define N (2u)\ntypedef struct\n{\n    unsigned short b[N];\n    unsigned char c;\n} S;\n", ref output);

        Assert.Equal(5, parser.Structs["S"].Size);
        Assert.Equal(4, parser.Structs["S"].DataList[1].Offset);
    }
}
