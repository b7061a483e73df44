using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Microsoft.Extensions.Options;
using Prism.Events;
using Prism.Ioc;
using Prism.Unity;
using SafePLC.Common;
using SafePLC.Common.Gui.Interactions;
using SafePLC.Common.Logger;
using SafePLC.Common.Logger.Interfaces;
using SafePLC.Common.ServiceFactory;
using SafePLC.Common.Settings;
using SafePlc.Common.Localization.Manager;
using SafePmt.Application.Application;
using SafePmt.Application.Core;
using SafePmt.Application.Core.Infrastructure.Extensions;
using SafePmt.Application.Core.Plugins;
using SafePmt.Application.Core.Pmt;
using SafePmt.Application.Core.ShellInterfaces;
using SafePmt.Model;
using Xunit;

/// <summary>
/// The file jobs as the shell runs them: the core module registered in the container, its plugin
/// puts Open/Save/Save As on the ribbon, and the adapter's handler opens the compiler file on
/// PmtModelChanged. The file dialog answers with queued paths.
/// </summary>
public class PmtServiceTests : IDisposable
{
    private readonly string _dir = Path.Combine(Path.GetTempPath(), "pmtsvc-" + Guid.NewGuid().ToString("N"));
    private readonly Shell _shell = new Shell();
    private readonly List<string> _errors = new List<string>();
    private readonly List<string> _paths = new List<string>();
    private readonly IEventAggregator _events = new EventAggregator();
    private readonly IPmtService _service;
    private bool _edited;

    public PmtServiceTests()
    {
        Directory.CreateDirectory(_dir);
        var container = new UnityContainerExtension();
        var logs = new LoggerFactory(new SettingsService(), new Transport(_errors));
        container.RegisterInstance(typeof(IEventAggregator), _events)
            .RegisterInstance(typeof(ILoggerFactory), logs)
            .RegisterInstance(typeof(IOptions<CommonModuleOptions>), Options.Create(new CommonModuleOptions()))
            .RegisterInstance(typeof(IInteractionHandler), _shell)
            .RegisterInstance(typeof(IRibbonService), _shell)
            .RegisterInstance(typeof(IIconProvider), _shell)
            .RegisterInstance(typeof(ILocalizationManager), _shell);
        ServiceLocator.Initialize(container);
        new ApplicationCoreModule().RegisterTypes(container);

        // As the SafePLC adapter does on a new model.
        _events.GetEvent<ApplicationCoreModuleEvents.PmtModelChanged>().Subscribe(m => m?.CreatePmtFile(logs.Create("PMT Application")), true);
        _events.GetEvent<ApplicationCoreModuleEvents.PmtFilePathChanged>().Subscribe(_paths.Add, true);
        _events.GetEvent<ApplicationCoreModuleEvents.PmtModelUserEdited>().Subscribe(e => _edited = e.isEdited, true);

        container.Resolve<IPluginsService>().InitializePlugins();
        _service = container.Resolve<IPmtService>();
    }

    public void Dispose()
    {
        Directory.Delete(_dir, true);
    }

    private void Run(string title, params string[] dialogAnswers)
    {
        foreach (var answer in dialogAnswers)
            _shell.Paths.Enqueue(answer);
        _shell.Commands[title].Execute(null);
    }

    private PmtExportablePropertyNumeric<int?> Limit => (PmtExportablePropertyNumeric<int?>)_service.Pmt.MetaDataView.ExportableProperties[0];

    private void Edit(int value)
    {
        Limit.CustomValue = value;
        _service.Pmt.OnUserChangedPmtData(true, null, Limit.Id);
    }

    [Fact]
    public void OpenEditSaveAndSaveAsWriteTheValuesThatReopen()
    {
        string source = PmtPackage.Write(_dir), copy = Path.Combine(_dir, "copy.pmt2");
        Assert.False(_shell.Commands["IDS_Control_Save"].CanExecute(null));

        Run("IDS_Control_Open", source);
        Assert.Empty(_errors);
        Assert.Equal(500, Limit.CustomValue);
        Assert.True(_shell.Commands["IDS_Control_Save"].CanExecute(null));
        Assert.Equal(source, _paths[0]);

        Edit(700);
        Assert.True(_edited);
        Run("IDS_Control_Save");
        Assert.False(_edited);
        Edit(800);
        Run("IDS_Control_Save_As", copy);
        Assert.Equal(copy, _paths[1]);
        Assert.Empty(_errors);

        Run("IDS_Control_Open", source);
        Assert.Equal(700, Limit.CustomValue);
        Run("IDS_Control_Open", copy);
        Assert.Equal(800, Limit.CustomValue);
        Assert.Equal(copy, _service.Pmt.FilePath);
        Assert.True(_service.Pmt.CompilePmtFile());
        Assert.Empty(_errors);
    }

    [Fact]
    public void AReportInTheOutputsFolderIsSavedIntoTheFile()
    {
        string source = PmtPackage.Write(_dir);
        Run("IDS_Control_Open", source);
        new MemoryStream(new byte[] { 1, 2, 3 }).WriteToDirectory(_service.Pmt.ReportOutputsDirectoryPath, "report.pdf");
        Run("IDS_Control_Save");

        Run("IDS_Control_Open", source);
        Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(Path.Combine(_service.Pmt.ReportOutputsDirectoryPath, "report.pdf")));
    }

    [Fact]
    public void CompilerErrorsReachTheLog()
    {
        Run("IDS_Control_Open", PmtPackage.Write(_dir, 0x7777));
        Assert.False(_service.Pmt.CompilePmtFile());
        Assert.Contains(_errors, e => e.Contains("7777"));
    }

    [Fact]
    public void TheTitleNamesTheFileAndMarksEditsThatClosingWithYesSaves()
    {
        var window = new ApplicationInfoViewModel(_events, _service);
        string source = PmtPackage.Write(_dir);
        Run("IDS_Control_Open", source);
        Assert.Equal("test - SafePMT2", window.Title);
        Edit(700);
        Assert.True(window.IsEdited);
        Assert.Equal("test - SafePMT2*", window.Title);

        window.SaveProjectCallback(true);
        Assert.False(window.IsEdited);
        Assert.Equal("test - SafePMT2", window.Title);
        Run("IDS_Control_Open", source);
        Assert.Equal(700, Limit.CustomValue);
    }

    [Fact]
    public void OpeningOverUnsavedEditsSavesThemWhenTheUserSaysYes()
    {
        string source = PmtPackage.Write(_dir);
        Run("IDS_Control_Open", source);
        Edit(700);
        var model = _service.Pmt;

        _shell.Answer = ResultOptions.Yes;
        Run("IDS_Control_Open", new string[] { null });
        Assert.Equal(1, _shell.Asked);
        Assert.Same(model, _service.Pmt);

        _shell.Answer = ResultOptions.No;
        Edit(900);
        Run("IDS_Control_Open", source);
        Assert.Equal(2, _shell.Asked);
        Assert.Equal(700, Limit.CustomValue);
    }

    [Fact]
    public void AFileThatFailsToOpenIsLoggedAndTheOpenFileStaysInUse()
    {
        string source = PmtPackage.Write(_dir), broken = Path.Combine(_dir, "broken.pmt2");
        File.WriteAllText(broken, "not a package");
        Run("IDS_Control_Open", source);
        var model = _service.Pmt;

        Run("IDS_Control_Open", broken);
        Assert.Contains(_errors, e => e.Contains("Can't open pmt file"));
        Assert.Same(model, _service.Pmt);
        Edit(600);
        Assert.True(_edited);

        _errors.Clear();
        Run("IDS_Control_Save_As", Path.Combine(_dir, "missing", "x.pmt2"));
        Assert.Contains(_errors, e => e.Contains("Failed to save PMT file"));
        Assert.True(_edited);
    }

    private class Transport : ILoggerTransport
    {
        private readonly List<string> _errors;
        public Transport(List<string> errors) { _errors = errors; }
        public void Log(LogLevels level, string component, string message) { if (level == LogLevels.Error) _errors.Add(message); }
    }

    /// <summary>The shell's services the core calls: file dialog, warning question, ribbon, icons, texts.</summary>
    private class Shell : IInteractionHandler, IRibbonService, IIconProvider, ILocalizationManager
    {
        public readonly Queue<string> Paths = new Queue<string>();
        public readonly Dictionary<string, ICommand> Commands = new Dictionary<string, ICommand>();
        public ResultOptions Answer = ResultOptions.No;
        public int Asked;

        public string GetFilePath(GetFilePathReason reason, IEnumerable<FileFilter> filters, string fileName) => Paths.Dequeue();
        public ResultOptions ShowWarningConfirmationMessage(string title, string message) { Asked++; return Answer; }
        public void RegisterRibbonCommand(IRibbonCommand command) => Commands.Add(command.Title, command.Command);
        public ImageSource GetIcon(string key) => null;
        public string Translate(string key) => key;

        public bool ShowDialog(DialogWindowDescriptor dialogWindowDescriptor, IDialogControl content) => throw new NotSupportedException();
        public void ShowMessage(string title, string message) => throw new NotSupportedException();
        public bool ShowEnquiry(string title, string question) => throw new NotSupportedException();
        public string GetFilePath(GetFilePathReason reason) => throw new NotSupportedException();
        public ResultOptions PerformRequest(IRequestData data) => throw new NotSupportedException();
        public void RegisterApplicationMenuCommand(IRibbonCommand command) => throw new NotSupportedException();
        public bool UnregisterRibbonCommandGroup(string pageName, string groupName) => throw new NotSupportedException();
        public void ChangeCommandIconsAndName(string ribbonCommandKey, ImageSource glyph, ImageSource largeGlyph, string newName = null) => throw new NotSupportedException();
        public ImageSource GetIcon(string key, IconSource source) => throw new NotSupportedException();
        public void RegisterDefaultLocalizationGroup(string localizationFolderPath) => throw new NotSupportedException();
        public void RegisterLocalizationGroup(string groupKey, string localizationFolderPath) => throw new NotSupportedException();
        public void RegisterLocalizationGroup(string groupKey, IEnumerable<ResourceDictionary> resourceDictionaries) => throw new NotSupportedException();
        public void UnregisterLocalizationGroup(string groupKey) => throw new NotSupportedException();
        public void SwitchLanguage(CultureInfo culture) => throw new NotSupportedException();
        public IEnumerable<CultureInfo> GetAvailableCultures() => throw new NotSupportedException();
        public CultureInfo GetCurrentCulture() => throw new NotSupportedException();
    }
}
