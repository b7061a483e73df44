using System;
using System.IO;
using System.Linq;
using Ionic.Zip;
using Microsoft.Extensions.Options;
using Prism.Events;
using Prism.Ioc;
using SafePlc.Common.Localization.Extensions;
using SafePLC.Common;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Core;
using SafePmt.Application.Application;
using SafePmt.Application.Core.Infrastructure.Extensions;
using SafePmt.Application.Core.Pmt;
using SafePmt.Application.SafePlcAdapter.ViewAdapters.DataView;
using SafePmt.Application.Views.Browser;
using SafePmt.Model;
using Xunit;

/// <summary>
/// SafePMT2's file jobs through the started program (ShellSession): the ribbon's Open, Save, Save As and
/// Compile, the core's file service and the SafePLC adapter that loads an opened file into the engineering
/// core and prepares its compiler file. Each test opens the files it works on.
/// </summary>
public class ShellTests
{
    private static IContainerProvider Program => ShellSession.Current.Services;

    private static IPmtService Files => Program.Resolve<IPmtService>();

    private static ApplicationInfoViewModel Window => Program.Resolve<ApplicationInfoViewModel>();

    private static PmtExportablePropertyNumeric<int?> Limit => (PmtExportablePropertyNumeric<int?>)Files.Pmt.MetaDataView.ExportableProperties[0];

    private static void Click(string title, params string[] dialogAnswers)
    {
        ShellSession.User.Paths.Clear();
        foreach (var answer in dialogAnswers)
            ShellSession.User.Paths.Enqueue(answer);
        ShellSession.Current.Button(title.L()).Command.Execute(null);
    }

    private static void Edit(int value)
    {
        Limit.CustomValue = value;
        Files.Pmt.OnUserChangedPmtData(true, null, Limit.Id);
    }

    [Fact]
    public void TheFileNamedOnTheCommandLineIsOpenWhenTheWindowShows()
    {
        ShellSession.Run(() => Assert.Equal("test - SafePMT2", ShellSession.Current.TitleAtStart));
    }

    [Fact]
    public void AnOpenedFileShowsItsTreeAndCompilesWhenItsValuesAreShown()
    {
        ShellSession.Run(() =>
        {
            Click("IDS_Control_Open", ShellSession.WriteProject("tree"));
            var master = Program.Resolve<BrowserViewModel>().Content.Single();
            Assert.Equal("Sheet", master.DisplayName);
            Assert.Equal("PSC", master.Children.Single(c => c.DisplayName == "Safety").Children.Single().DisplayName);

            // Compile checks the values of the shown data view first: none is shown yet.
            var compile = ShellSession.Current.Button("IDS_Pmt_Compile".L());
            compile.Command.Execute(null);
            Assert.Equal(LocalizationMgr.GetString("IDS_Home_Not_Compiled"), compile.Content);

            // What the document view's XAML builds: the data grid's sheet over the open file.
            var dataView = new DataHierarchyViewModel(Files.Pmt);
            ShellSession.Errors.Clear();
            compile.Command.Execute(null);
            Assert.Equal(LocalizationMgr.GetString("IDS_Home_Compiled"), compile.Content);
            Assert.Empty(ShellSession.Errors);
            GC.KeepAlive(dataView);
        });
    }

    [Fact]
    public void AFileThatFailsToCompileStaysNotCompiledAndTheMessagesSayWhy()
    {
        ShellSession.Run(() =>
        {
            Click("IDS_Control_Open", ShellSession.WriteProject("unknown-class", 0x7777));
            var dataView = new DataHierarchyViewModel(Files.Pmt);
            ShellSession.Errors.Clear();
            var compile = ShellSession.Current.Button("IDS_Pmt_Compile".L());
            compile.Command.Execute(null);
            Assert.Equal(LocalizationMgr.GetString("IDS_Home_Not_Compiled"), compile.Content);
            Assert.Contains(ShellSession.Errors, e => e.Contains("7777"));
            GC.KeepAlive(dataView);
        });
    }

    [Fact]
    public void OpenEditSaveAndSaveAsWriteTheValuesThatReopen()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("save"), copy = Path.Combine(Path.GetDirectoryName(source), "copy.pmt2");
            Click("IDS_Control_Open", source);
            Assert.Equal(500, Limit.CustomValue);
            ShellSession.Errors.Clear();

            Edit(700);
            Assert.True(Window.IsEdited);
            Click("IDS_Control_Save");
            Assert.False(Window.IsEdited);
            Edit(800);
            Click("IDS_Control_Save_As", copy);
            Assert.Equal("copy - SafePMT2", Window.Title);
            Assert.Empty(ShellSession.Errors);

            Click("IDS_Control_Open", source);
            Assert.Equal(700, Limit.CustomValue);
            Click("IDS_Control_Open", copy);
            Assert.Equal(800, Limit.CustomValue);
            Assert.Equal(copy, Files.Pmt.FilePath);
        });
    }

    [Fact]
    public void AReportInTheOutputsFolderIsSavedIntoTheFile()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("report");
            Click("IDS_Control_Open", source);
            new MemoryStream(new byte[] { 1, 2, 3 }).WriteToDirectory(Files.Pmt.ReportOutputsDirectoryPath, "report.pdf");
            Click("IDS_Control_Save");

            Click("IDS_Control_Open", source);
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(Files.Pmt.ReportOutputsDirectoryPath, "report.pdf")));
        });
    }

    [Fact]
    public void TheTitleMarksEditsThatClosingWithYesSaves()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("title");
            Click("IDS_Control_Open", source);
            Edit(700);
            Assert.True(Window.IsEdited);
            Assert.Equal("test - SafePMT2*", Window.Title);

            Window.SaveProjectCallback(true);
            Assert.False(Window.IsEdited);
            Assert.Equal("test - SafePMT2", Window.Title);
            Click("IDS_Control_Open", source);
            Assert.Equal(700, Limit.CustomValue);
        });
    }

    [Fact]
    public void OpeningOverUnsavedEditsSavesThemWhenTheUserSaysYes()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("unsaved");
            Click("IDS_Control_Open", source);
            Edit(700);
            var model = Files.Pmt;
            int asked = ShellSession.User.Asked;

            ShellSession.User.Answer = ResultOptions.Yes;
            Click("IDS_Control_Open", new string[] { null });
            Assert.Equal(asked + 1, ShellSession.User.Asked);
            Assert.Same(model, Files.Pmt);

            ShellSession.User.Answer = ResultOptions.No;
            Edit(900);
            Click("IDS_Control_Open", source);
            Assert.Equal(asked + 2, ShellSession.User.Asked);
            Assert.Equal(700, Limit.CustomValue);
        });
    }

    [Fact]
    public void OpeningOverUnsavedEditsThatFailToSaveKeepsThemOpen()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("unsaved-gone"), other = ShellSession.WriteProject("other");
            Click("IDS_Control_Open", source);
            var model = Files.Pmt;
            Edit(700);
            File.Delete(source);
            ShellSession.Errors.Clear();

            ShellSession.User.Answer = ResultOptions.Yes;
            Click("IDS_Control_Open", other);
            ShellSession.User.Answer = ResultOptions.No;
            Assert.Contains(ShellSession.Errors, e => e.Contains("Failed to save PMT file"));
            Assert.Same(model, Files.Pmt);
            Assert.Equal(700, Limit.CustomValue);
            Assert.True(Window.IsEdited);
        });
    }

    [Fact]
    public void AFileThatFailsToOpenIsLoggedAndTheOpenFileStaysInUse()
    {
        ShellSession.Run(() =>
        {
            string source = ShellSession.WriteProject("broken"), broken = Path.Combine(Path.GetDirectoryName(source), "broken.pmt2");
            File.WriteAllText(broken, "not a package");
            Click("IDS_Control_Open", source);
            var model = Files.Pmt;

            Click("IDS_Control_Open", broken);
            Assert.Contains(ShellSession.Errors, e => e.Contains("Can't open pmt file"));
            Assert.Same(model, Files.Pmt);
            Edit(600);
            Assert.True(Window.IsEdited);

            ShellSession.Errors.Clear();
            Click("IDS_Control_Save_As", Path.Combine(Path.GetDirectoryName(source), "missing", "x.pmt2"));
            Assert.Contains(ShellSession.Errors, e => e.Contains("Failed to save PMT file"));
            Assert.True(Window.IsEdited);
        });
    }

    [Fact]
    public void AFileWhoseResourcesHoldMoreThanTextsIsNotOpened()
    {
        ShellSession.Run(() =>
        {
            const string dictionary = "<ResourceDictionary xmlns=\"http://schemas.microsoft.com/winfx/2006/xaml/presentation\" "
                + "xmlns:x=\"http://schemas.microsoft.com/winfx/2006/xaml\" xmlns:sys=\"clr-namespace:System;assembly=mscorlib\">{0}</ResourceDictionary>";
            string texts = ShellSession.WriteProject("texts"), button = ShellSession.WriteProject("button");
            using (var zip = ZipFile.Read(texts))
            {
                zip.AddEntry("Resources/Localization/Localization.en-US.xaml", string.Format(dictionary, "<sys:String x:Key=\"ResourceDictionaryName\">Localization-en-US</sys:String>"));
                zip.Save();
            }
            using (var zip = ZipFile.Read(button))
            {
                zip.AddEntry("Resources/Localization/Localization.en-US.xaml", string.Format(dictionary, "<Button x:Key=\"IDS_Open\" />"));
                zip.Save();
            }
            Click("IDS_Control_Open", texts);
            Assert.Equal(texts, Files.Pmt.FilePath);
            var model = Files.Pmt;

            ShellSession.Errors.Clear();
            Click("IDS_Control_Open", button);
            Assert.Contains(ShellSession.Errors, e => e.Contains("Can't open pmt file"));
            Assert.Same(model, Files.Pmt);
        });
    }

    [Fact]
    public void AMissingStartupFileIsLoggedAndTheFileServiceStillStarts()
    {
        ShellSession.Run(() =>
        {
            ShellSession.Errors.Clear();
            var options = Options.Create(new CommonModuleOptions { StartupFilePath = Path.Combine(ShellSession.Dir, "missing.pmt2") });
            var files = new PmtService(ShellSession.User, Program.Resolve<IEventAggregator>(), Program.Resolve<ILoggerFactory>(), options);
            Assert.Null(files.Pmt);
            Assert.Contains(ShellSession.Errors, e => e.Contains("Can't open pmt file"));
        });
    }
}
