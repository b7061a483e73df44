using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text;
using Ionic.Zip;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Settings;
using SafePmt.Application.Core.Pmt.Model;
using IxbeNor.SafePmt.Compiler.Core.Localization;
using SafePmt.Model;
using SafePmt.Application.Core.Common;
using SafePmt.Application.Core.Infrastructure;
using SafePmt.Model.Helpers;
using Xunit;

public class PmtModelTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "pmtapp-" + Guid.NewGuid().ToString("N"));

    public PmtModelTests()
    {
        Directory.CreateDirectory(_dir);
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private class ListTransport : ILoggerTransport
    {
        public readonly List<string> Errors = new List<string>();
        public void Log(LogLevels level, string component, string message) { if (level == LogLevels.Error) Errors.Add(message); }
    }

    /// <summary>
    /// A .pmt2 package with one int property (500, bounds 0..1000) on field Limit of PSC element 1.
    /// </summary>
    private string Create(ushort entryClassId = 0x7020)
    {
        var property = new PmtExportablePropertyNumeric<int?>
        {
            Id = "IDP_Limit", ExportableName = "Limit", OriginalValue = 40, UserMinValue = 0, UserMaxValue = 1000,
            CustomValue = 500, IsCustomValueProvided = true,
            PMTOffsetTable = new PmtOffsetTable { TOCIndex = 1, EntryClassID = entryClassId, EntryIndex = 1, ByteOffset = 2, Encoding = 16, Normalization = "" }
        };
        var sheet = new PmtExportableSheet { Name = "Sheet", NodeId = "Node", LogicalElements = new List<PmtExportableLogicalElement>
            { new PmtExportableLogicalElement("Lib", "PSC1", "PSC", new List<PmtExportableProperty> { property }) } };
        string path = Path.Combine(_dir, "test.pmt2");
        using (var zip = new ZipFile())
        {
            zip.AddEntry("PMTMetaDataView.xml", Encoding.Unicode.GetBytes(new PmtData(new List<PmtExportableSheet> { sheet }).PmtToString()));
            zip.AddEntry("Configuration.toc", TocImage.Sample());
            zip.AddEntry("StructureDefinition.xml", Encoding.UTF8.GetBytes(TocImage.StructureXml));
            zip.AddEntry("ExportTreeView.xml", Encoding.UTF8.GetBytes("<Tree><Normalization><Variables /><Definitions /></Normalization></Tree>"));
            zip.AddEntry("Library/Dispatch.xml", Encoding.UTF8.GetBytes("<Dispatch />"));
            zip.Save(path);
        }
        return path;
    }

    // PmtModel holds WPF images and PmtFile.Load reads the package's XAML resources with WPF,
    // which Mono lacks: the test takes the compiler file and its logging the way PmtModel does.
    [Fact]
    public void CompilerErrorsReachTheLog()
    {
        var log = new ListTransport();
        var adapter = new PmtModel.PmtFileLoggerAdapter(new LoggerFactory(new SettingsService(), log).Create("test"));
        var good = new IxbeNor.SafePmt.Compiler.Core.PmtFile(Create(), new DefaultPmtStringLocalizer(null), adapter);
        Assert.True(good.Compile().IsSuccessful);
        Assert.Empty(log.Errors);

        var bad = new IxbeNor.SafePmt.Compiler.Core.PmtFile(Create(entryClassId: 0x7777), new DefaultPmtStringLocalizer(null), adapter);
        Assert.False(bad.Compile().IsSuccessful);
        Assert.Contains(log.Errors, e => e.Contains("7777"));
    }

    private class Keyed : IKeyable
    {
        public string Key { get; set; }
    }

    [Fact]
    public void AKeyableCollectionRejectsASecondItemWithTheSameKey()
    {
        var items = new KeyableObservableCollection<Keyed>(new[] { new Keyed { Key = "a" } });
        items.Add(new Keyed { Key = "b" });
        Assert.Equal("b", items["b"].Key);
        Assert.Null(items["c"]);
        Assert.Throws<InvalidOperationException>(() => items.Add(new Keyed { Key = "a" }));
        Assert.Throws<InvalidOperationException>(() => items[0] = new Keyed { Key = "b" });
        Assert.Equal(2, items.Count);
    }
}
