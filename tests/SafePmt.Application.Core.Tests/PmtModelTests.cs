using System;
using System.Collections.Generic;
using System.IO;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.Settings;
using SafePmt.Application.Core.Pmt.Model;
using IxbeNor.SafePmt.Compiler.Core.Localization;
using SafePmt.Application.Core.Common;
using SafePmt.Application.Core.Infrastructure;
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

    // PmtModel holds WPF images and PmtFile.Load reads the package's XAML resources with WPF,
    // which Mono lacks: the test takes the compiler file and its logging the way PmtModel does.
    [Fact]
    public void CompilerErrorsReachTheLog()
    {
        var log = new ListTransport();
        var adapter = new PmtModel.PmtFileLoggerAdapter(new LoggerFactory(new SettingsService(), log).Create("test"));
        var good = new IxbeNor.SafePmt.Compiler.Core.PmtFile(PmtPackage.Write(_dir), new DefaultPmtStringLocalizer(null), adapter);
        Assert.True(good.Compile().IsSuccessful);
        Assert.Empty(log.Errors);

        var bad = new IxbeNor.SafePmt.Compiler.Core.PmtFile(PmtPackage.Write(_dir, 0x7777), new DefaultPmtStringLocalizer(null), adapter);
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
