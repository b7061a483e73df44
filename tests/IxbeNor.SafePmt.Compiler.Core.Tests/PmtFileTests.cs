using System;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using IxbeNor.SafePmt.Compiler.Core;
using IxbeNor.SafePmt.Compiler.Core.Exceptions;
using IxbeNor.SafePmt.Compiler.Core.Localization;
using IxbeNor.SafePmt.Compiler.Parser;
using TocExtractor;
using Xunit;

public class PmtFileTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "pmt-" + Guid.NewGuid().ToString("N"));

    public PmtFileTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private PmtFile Create(ushort entryClassId = 0x7020, string normalization = "", string variables = "")
    {
        return new PmtFile(PmtPackage.Write(_dir, entryClassId, normalization, variables), new DefaultPmtStringLocalizer(), null);
    }

    private static PmtProperty Limit(PmtFile file) => file.Elements.Single().Properties.Single();

    [Fact]
    public void SetValueChecksTheBoundsAndSaveKeepsTheValue()
    {
        PmtFile file = Create();
        PmtProperty limit = Limit(file);
        Assert.Equal(500, (int?)limit.Value);

        limit.SetValue<int?>(600);
        Assert.ThrowsAny<SetValueException>(() => limit.SetValue<int?>(1001));
        Assert.Equal(600, (int?)limit.Value);

        file.Save();
        Assert.Equal(600, (int?)Limit(new PmtFile(Path.Combine(_dir, "test.pmt2"), new DefaultPmtStringLocalizer(), null)).Value);
    }

    [Fact]
    public void CompileWritesTheValuesTableAndThePatchedToc()
    {
        PmtFile file = Create();
        CompilationResult result = file.Compile(_dir);
        Assert.True(result.IsSuccessful);

        byte[] values = File.ReadAllBytes(Path.Combine(_dir, "PMTValues.bin"));
        Assert.Equal(0x1004, BitConverter.ToInt16(values, 0));
        Assert.Equal(3, BitConverter.ToInt16(values, 4));
        Assert.Equal(1, BitConverter.ToUInt16(values, 8));
        Assert.Equal(500u, BitConverter.ToUInt32(values, 12));
        Assert.Equal(8 + 3 * 8 + 4, values.Length);
        Assert.Equal(TocHead.CreateCRC_TOC(values, 0, values.Length - 4), BitConverter.ToInt32(values, values.Length - 4));

        byte[] toc = File.ReadAllBytes(Path.Combine(_dir, "configNew.toc"));
        Assert.Equal(toc, ((MemoryStream)result.PmtProgram).ToArray());
        ClassIdToClassName.InitializeClassIdToClassNameMap();
        ClassIdToClassName.InitializecHeaderParser();
        var root = new TocHead();
        Assert.True(root.ReadRecurently(new BinaryReader(new MemoryStream(toc)), 0));
        TocHead master = root.Get_entries[0].Get_headers[0];
        Assert.Equal(500, BitConverter.ToUInt16(toc, master.Get_entries[1].Get_cstruct[1].Offset + 2));
        Assert.Equal((uint)TocHead.CreateCRC_TOC(toc, 32, toc.Length - 32), root.Get_CRC());
        Assert.Equal(BitConverter.ToUInt32(values, 20), master.Get_CRC());
        Assert.Equal(BitConverter.ToUInt32(values, 28), root.Get_CRC());
    }

    [Fact]
    public void AValueWithoutTocEntryFailsTheCompilation()
    {
        CompilationResult result = Create(entryClassId: 0x7777).Compile(_dir);
        Assert.False(result.IsSuccessful);
        Assert.Contains(result.CompilationMessages, m => m.Severity == 4 && m.Message.Contains("7777"));
    }

    [Fact]
    public void AnUnknownFormulaVariableFailsTheValue()
    {
        CompilationResult result = Create(normalization: "Scale", variables: "<Variable Name=\"Scale\" Formula=\"{Value}*k\" />").Compile(_dir);
        Assert.False(result.IsSuccessful);
        Assert.Contains(result.CompilationMessages, m => m.Severity == 4 && m.Message.Contains("variable k"));
    }

    [Fact]
    public void AFormulaSubtractsAndAddsFromLeftToRight()
    {
        CompilationResult result = Create(normalization: "Scale", variables: "<Variable Name=\"Scale\" Formula=\"{Value}-400+100\" />").Compile(_dir);
        Assert.True(result.IsSuccessful);
        Assert.Equal(200u, BitConverter.ToUInt32(File.ReadAllBytes(Path.Combine(_dir, "PMTValues.bin")), 12));
    }

    [Fact]
    public void AnInnerFormulaPartKeepsItsFractionUnderADecimalCommaCulture()
    {
        CultureInfo culture = Thread.CurrentThread.CurrentCulture;
        Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
        try
        {
            var parser = new ExprParser();
            parser.AddVariableMarks("{", "}");
            parser.AddVariable("a", 1);
            parser.AddVariable("b", 0.5);
            Assert.Equal(2.5, parser.Parse("{a}+{b}+{a}"));
        }
        finally
        {
            Thread.CurrentThread.CurrentCulture = culture;
        }
    }
}
